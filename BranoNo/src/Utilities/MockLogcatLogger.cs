/*
 * Logs an exception's message and stack trace to Logcat at error level; nothing is written to a
 * file.
 */
using System;
using Android.Util;
using Android.Content;
using MelviNex.Interface;

namespace BranoNo.Utilities
{
	internal class MockLogcatLogger : IExceptionLogger
	{
		private readonly Context context;

		public MockLogcatLogger(Context context)
		{
			this.context = context;
		}

		public void SaveExceptionToFile(Exception e)
		{
			Log.Error("JMI.50", e.Message + " STACK TRACE: " + e.StackTrace);
		}
	}
}
