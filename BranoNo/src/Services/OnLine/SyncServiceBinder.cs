/*
 * Binder handed to clients that bind to the sync service; it keeps the service instance and passes
 * a product download request on to it, returning the status the service gives back.
 */
using System;
using System.Threading.Tasks;

using Android.OS;

using Android.Util;
using JRetailCommon.Models.Enums;

namespace BranoNo.Services.OnLine
{
   public class SyncServiceBinder: Binder
    {
        private static readonly string TAG = typeof(SyncServiceBinder).FullName;

        public SyncServiceBinder(SynchronisationService service)
        {
            this.Service = service;
        }

        public SynchronisationService Service
        {
            get;
        }

        public async Task<StatusEnum> StartProductDownload()
        {
            var r = await Service.StartProductDownload();
            return r;
        }
    }
}
