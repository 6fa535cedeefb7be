/*
 * Supplies the MelviNex device identifier from the content resolver passed to the constructor.
 * DevID prefers the Secure android_id on SDK 28 and above, otherwise uses the build serial, and
 * returns "UNKNOWN" when nothing is found.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Widget;
using MelviNex.Interface;

namespace BranoNo
{
	public class MachineNumberProvider : IMachineNumber
	{
		ContentResolver _contentResolver { get; }
		public MachineNumberProvider(ContentResolver ContResolv)
		{
			_contentResolver = ContResolv;
		}
		public string DevID()
		{
			string androiId = string.Empty;

			if ((int)(Build.VERSION.SdkInt) >= 28)
            {
				androiId = Settings.Secure.GetString(_contentResolver, "android_id");
				if (!string.IsNullOrEmpty(androiId))
					return androiId;
			}

			// This is reached on SDK levels below 28, or when android_id came back empty.
			if (string.IsNullOrEmpty(androiId))
			{
				try
				{
					androiId = Build.GetSerial();
				}
				catch (Exception)
				{
					androiId = Build.Serial;
				}
			}
			
			if (string.IsNullOrEmpty(androiId)) 
				return "UNKNOWN";
			
			// Only the last 10 characters are kept. For example, "0123456789abcdef" (16
			// characters) becomes "6789abcdef".
			if (androiId.Length > 10) 
				androiId = androiId.Substring(androiId.Length-10);
			
			return androiId;
		}
      
	}
	
}
