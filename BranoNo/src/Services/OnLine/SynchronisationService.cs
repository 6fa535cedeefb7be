/*
 * Android bound service whose binder lets a connected activity start a stock item download. The
 * download itself runs through the static updater, so its single-run guard applies across every
 * client that binds.
 */
using System;

using System.Threading.Tasks;

using Android.App;

using Android.Content;

using Android.OS;

using Android.Util;

using Android.Widget;
using JRetailCommon.Models.Enums;

namespace BranoNo.Services.OnLine
{
    [Service]
    public class SynchronisationService : Service
    {
        private static readonly string TAG = typeof(SynchronisationService).FullName;

        public IBinder Binder { get; private set; }

        public override IBinder OnBind(Intent intent)
        {
            Log.Debug(TAG, "OnBind");

            // A new binder is created on each bind call and kept in Binder, which OnDestroy
            // clears.
            Binder = new SyncServiceBinder(this);
            return Binder;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            Log.Debug(TAG, "OnCreate");
        }

        public override bool OnUnbind(Intent intent)
        {
            Log.Debug(TAG, "OnUnbind");

            return base.OnUnbind(intent);
        }
        public override void OnDestroy()
        {
            Log.Debug(TAG, "OnDestroy");

            Binder = null;

            base.OnDestroy();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // NotSticky means that if the system kills the service after a start request, it is
            // not restarted on its own.
            return StartCommandResult.NotSticky;
        }

        public async Task<StatusEnum> StartProductDownload()
        {
            var result = await LocalDbOnlineUpdater.UpdateStockItemsAsync();
            return result;
        }
    }
}
