/*
 * Applies a locale to the app resources so strings resolve in the chosen language.
 */
using Android.Content;
using Android.Views;
using Java.Util;
using System;

namespace BranoNo.Utilities
{
	public static class LanguageTools
	{
		public static Locale CurrentLocale { get; set; } = null;

		internal static void SetLanguageFromSettings(Context activityObject, string currentparametersSetting)
		{
			var res = activityObject.Resources;

			var dm = res.DisplayMetrics;
			var conf = res.Configuration;
			// The setting is read only on the first call; later calls reuse the cached locale even
			// if the setting changed.
			if (CurrentLocale == null)
			{
				CurrentLocale = new Locale(currentparametersSetting.ToLower());
			}
			conf.SetLocale(CurrentLocale);

			res.UpdateConfiguration(conf, dm);
		}
	}
}
