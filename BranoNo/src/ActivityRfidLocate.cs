/*
 * Shows how near one chosen RFID tag is. The tag's EPC comes from the static RfidInventoryTable; a
 * reader trigger press starts locating that EPC, and releasing the trigger stops it. Each tag-read
 * event writes the tag's relative distance into a text box and a 0–100 progress bar. The handlers
 * are attached to the reader provider held by ActivityRfidSearchItems in OnCreate and OnRestart
 * and detached in OnStop. Errors from the reader calls are shown as long toasts.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using BranoNo.Configuration;
using BranoNo.DataStructures;

namespace BranoNo
{
    [Activity(Label = "Lokalizacja taga Rfid", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop,
      Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen")]
    public class ActivityRfidLocate : Activity
    {
        /// <summary>
        /// Must be assigned before this activity is created; SetUpActivityElements and
        /// HHTriggerEvent read its Epc, which throws if it is null.
        /// </summary>
        public static RfidSearchProductsTable RfidInventoryTable = null;

        private ImageButton btnBack;
        private EditText txtRfidRss;
        private TextView txtRfidTag;
        private ProgressBar pbRfidRssi;

        /// <summary>
        /// Separate locks let trigger handling and tag-read handling each run one call at a time
        /// without blocking each other.
        /// </summary>
        private readonly object rfidTriggerEventLock = new object();
        private readonly object tagReadLock = new object();

        /// <summary>
        /// Counts every trigger event, including failed ones; the count prefixes error toasts, e.g.
        /// "(3) message" for the third event.
        /// </summary>
        private int rfidTriggerEventQty = 0;

        /// <summary>
        /// Pairs with OnRestart: handlers detached here are re-attached there, which keeps each
        /// handler attached at most once.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            this.UpdateOut();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            this.UpdateIn();
        }

        protected override void OnCreate(Bundle bundle)
        {
            this.UpdateIn();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ActivityRfidLocate);

            //Set up elements
            this.SetUpActivityElements();

            btnBack.Click += (object sender, System.EventArgs e) =>
            {
                this.OnBackPressed();
            };
        }
        private void SetUpActivityElements()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            this.txtRfidRss = FindViewById<EditText>(Resource.Id.txtRfidRss);
            this.pbRfidRssi = FindViewById<ProgressBar>(Resource.Id.pbRfidRssi);
            // Range 0–100 for the distance bar; a RelativeDistance of 57 fills it to 57 percent.
            this.pbRfidRssi.Max = 100;
            this.pbRfidRssi.Min = 0;
            this.txtRfidRss.Text = "0";
            this.txtRfidTag = FindViewById<TextView>(Resource.Id.txtRfidTag);

            this.txtRfidTag.Text = RfidInventoryTable.Epc;
        }
        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            InputMethodManager inputManager = Application.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
            inputManager.ShowSoftInput(pView, ShowFlags.Forced);
            inputManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }
        public void HideKeyboard(View pView)
        {
            InputMethodManager inputManager = Application.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
            inputManager.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        //RFID
        public void HHTriggerEvent(object sender, bool isPressed)
        {
            rfidTriggerEventQty++;
            lock (rfidTriggerEventLock)
            {
                try
                {
                    if (isPressed)
                    {
                        ActivityRfidSearchItems.RfidProvider.StartLocate(RfidInventoryTable.Epc, null);
                    }
                    else
                    {
                        ActivityRfidSearchItems.RfidProvider.StopLocate();
                    }
                }
                catch (Exception ex)
                {
                    // The toast is posted through RunOnUiThread so it is shown on the UI thread
                    // whichever thread raised the event.
                    this.RunOnUiThread(() => Toast.MakeText(this.ApplicationContext, $"({rfidTriggerEventQty}) {ex.Message}", ToastLength.Long).Show());
                }
            }
        }
        public void TagReadEvent(object sender, RfidReader.TagItem[] tags)
        {
            lock (tagReadLock)
            {
                try
                {
                    foreach (RfidReader.TagItem item in tags)
                    {
                        this.RunOnUiThread(() =>
                        {
                            // A tag without a RelativeDistance clears the text box and sets the
                            // bar to 0 through GetValueOrDefault; with several tags in one event,
                            // the updates are posted in order, so the last tag's value remains
                            // shown.
                            this.txtRfidRss.Text = item.RelativeDistance.HasValue ? item.RelativeDistance.GetValueOrDefault().ToString() : null;
                            this.pbRfidRssi.Progress = item.RelativeDistance.GetValueOrDefault();
                        });
                    }
                }
                catch (Exception ex)
                {
                    this.RunOnUiThread(() => Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show());
                }
            }
        }
        public void StatusEvent(object sender, RfidReader.StatusEventData statusEvent)
        {
        }
        public void ReaderConnectionEvent(object sender, bool connection)
        {
        }

        //Update RFID subscribtion
        internal void UpdateIn()
        {
            ActivityRfidSearchItems.RfidProvider.TagRead += TagReadEvent;
            ActivityRfidSearchItems.RfidProvider.TriggerEvent += HHTriggerEvent;
            ActivityRfidSearchItems.RfidProvider.ReaderConnectionEvent += ReaderConnectionEvent;
        }
        internal void UpdateOut()
        {
            ActivityRfidSearchItems.RfidProvider.TagRead -= TagReadEvent;
            ActivityRfidSearchItems.RfidProvider.TriggerEvent -= HHTriggerEvent;
            ActivityRfidSearchItems.RfidProvider.ReaderConnectionEvent -= ReaderConnectionEvent;
        }
    }
}
