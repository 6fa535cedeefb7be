/*
 * Tracks the binding to the sync service for one activity. When the system delivers a binder, it
 * is kept only if it is a SyncServiceBinder, and the outcome is logged and shown in the activity's
 * status text. Download requests are forwarded through that binder while connected.
 */
using System;
using System.Threading.Tasks;

using Android.Content;

using Android.OS;

using Android.Util;
using JRetailCommon.Models.Enums;

namespace BranoNo.Services.OnLine
{
    public class SyncServiceConnection : Java.Lang.Object, IServiceConnection
    {
        private static readonly string TAG = typeof(SyncServiceConnection).FullName;

        private ActivityOnlineSync mainActivity;

        public SyncServiceConnection(ActivityOnlineSync activity)
        {
            IsConnected = false;
            Binder = null;
            mainActivity = activity;
        }


        public SyncServiceBinder Binder { get; set; }

        public bool IsConnected { get; set; }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // A binder of any other type becomes null here, which leaves IsConnected false.
            Binder = service as SyncServiceBinder;

            IsConnected = this.Binder != null;

            string message = "onServiceConnected - ";

            Log.Debug(TAG, "OnServiceConnected " + name.ClassName);

            if (IsConnected)
            {
                message = message + " bound to service " + name.ClassName;
            }
            else
            {
                message = message + " not bound to service " + name.ClassName;
            }

            Log.Info(TAG, message);
            mainActivity.StatusDisplayText.Text = message;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            Log.Debug(TAG, "OnServiceDisconnected " + name.ClassName);

            // Both fields are cleared, so StartProductDownload returns NOT_CONNECTED until the
            // service binds again.
            IsConnected = false;

            Binder = null;
        }

        public async Task<StatusEnum> StartProductDownload()
        {
            // Returns NOT_CONNECTED without contacting the service when no binder was accepted.
            if (!IsConnected)
            {
                return await Task.FromResult(StatusEnum.NOT_CONNECTED);
            }

            var result = await Binder?.StartProductDownload();
            return result;
        }
    }
}
