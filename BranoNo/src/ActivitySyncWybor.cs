/*
 * Shows a small chooser dialog that opens one of three synchronisation screens: USB exchange,
 * online API sync or file sync. Which buttons appear depends on the Parametry flags. OnCreate
 * first finds and configures the views, then attaches the click handlers. Each mode button starts
 * its activity, sets Result.Ok and finishes. Hardware back is routed through the on-screen back
 * button, so both ways of leaving run the same code.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.Utilities;

namespace BranoNo
{
    /// <summary>
    /// Chooser dialog that opens one synchronisation screen and then closes itself.
    /// </summary>
    [Activity(Label = "", Theme = "@android:style/Theme.DeviceDefault.Light.Dialog", LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    public class ActivitySyncWybor : Activity
    {
        ImageButton btnBack;
        Button btnSyncFiles;
        Button btnSyncUSB;
        Button btnSyncWiFi;
        Button btnPrzerwij;
        TextView txtKomentarz;
        TextView _lblHeader;
        TextView _lblTextViewNo;
        ImageButton btnMenu;
        Utilities.Message localMessage;
        LinearLayout titleLayout;

        protected override void OnCreate(Bundle bundle)
        {
            // Window features can only be requested before any content is added, so this comes
            // ahead of base.OnCreate and SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ActivitySyncWybor);
            // The handlers below subscribe to fields that this call fills from FindViewById.
            // Moving it after the subscriptions would leave those fields null and throw.
            SetUpActivityElements();
            localMessage = new Utilities.Message(this);

            btnMenu.Click += (sender, e) =>
            {
            };

            // The target activity is started before Finish so it takes over; this dialog always
            // reports Ok, even when the user only backs out.
            btnSyncUSB.Click += (sender, e) =>
            {
                Intent i = new Intent(this, typeof(ActivityWymianaDanych));
                StartActivity(i);
                this.SetResult(Result.Ok);
                Finish();
            };
            btnSyncWiFi.Click += (sender, e) => 
            {
                // Opens the online sync screen shown earlier in this document. Its button is
                // visible only when ApiSyncAllowed is set.
                Intent i = new Intent(this, typeof(ActivityOnlineSync));
                StartActivity(i);
                this.SetResult(Result.Ok);
                Finish();
            };
            btnSyncFiles.Click += (sender, e) =>
            {
                // Opens the file sync screen. Its button is visible only when FileSyncAllowed is
                // set.
                Intent i = new Intent(this, typeof(ActivityFileSync));
                StartActivity(i);
                this.SetResult(Result.Ok);
                Finish();
            };
            btnBack.Click += (sender, e) =>
            {
                this.SetResult(Result.Ok);
                Finish();
            };
            btnPrzerwij.Click += (sender, e) => 
            {
            };

        }

        /// <summary>
        /// Each sync mode button is shown only when its Parametry flag allows it; if all three
        /// flags are off, only back remains.
        /// </summary>
        void SetUpActivityElements()
        {
            btnSyncUSB = FindViewById<Button>(Resource.Id.btnSyncUSB);
            btnSyncUSB.Visibility = Parametry.UsbSyncAllowed ? ViewStates.Visible : ViewStates.Gone;
            btnSyncWiFi = FindViewById<Button>(Resource.Id.btnSyncWiFi);
            btnSyncWiFi.Visibility = Parametry.ApiSyncAllowed ? ViewStates.Visible : ViewStates.Gone;
            btnSyncFiles = FindViewById<Button>(Resource.Id.btnSyncFiles);
            btnSyncFiles.Visibility = Parametry.FileSyncAllowed ? ViewStates.Visible : ViewStates.Gone;

            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnPrzerwij = FindViewById<Button>(Resource.Id.btnPrzerwij);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btnMenu.Visibility = ViewStates.Gone;
            txtKomentarz = FindViewById<TextView>(Resource.Id.txtKomentarz);

            // The header and record labels get their texts here, but the record label, the comment
            // and the title layout are hidden further down.
            _lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            _lblTextViewNo = FindViewById<TextView>(Resource.Id.lblTextViewNo);

            btnPrzerwij.Text = GetString(Resource.String.lblRezygnujCaps);
            _lblHeader.Text = GetString(Resource.String.lblDocument) + " - " + GetString(Resource.String.lblOperationParameters);
            _lblTextViewNo.Text = GetString(Resource.String.lblRecord);

            _lblTextViewNo.Visibility = ViewStates.Gone;
            txtKomentarz.Text = GetString(Resource.String.lblComment);
            txtKomentarz.Visibility = ViewStates.Gone;

                // With the whole title layout gone, the dialog shows only the sync mode buttons
                // that remain visible and the back button.
                titleLayout = FindViewById<LinearLayout>(Resource.Id.titleLayout);
                titleLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Back is ignored unless the back button is enabled and visible, mirroring the on-screen
        /// control.
        /// </summary>
        public override void OnBackPressed()
        {
            if (btnBack.Enabled && btnBack.Visibility == ViewStates.Visible)
            {
                // CallOnClick runs the handler attached in OnCreate, so hardware back also sets
                // Result.Ok and finishes. It never falls through to the default back behaviour.
                btnBack.CallOnClick();
            }
        }
    }
}
