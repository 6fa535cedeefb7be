/*
 * Dialog-style screen that lets the user choose how tags are put onto a document and returns that
 * choice to the calling activity as a result code before closing. Only the 'all' and 'known'
 * buttons are visible. They return Result.FirstUser and FirstUser + 1, the hidden third button
 * returns FirstUser + 2, and back returns Canceled. SetUpActivityElements must run before the
 * handlers are attached in OnCreate.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using BranoNo;
using BranoNo.Configuration;
using BranoNo.Utilities;

namespace BranoNo
{
    /// <summary>
    /// Dialog theme without a title; SingleInstance keeps at most one instance.
    /// </summary>
    [Activity(Label = "", Theme = "@android:style/Theme.DeviceDefault.Light.Dialog", LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    public class ActivityTagsToDocChoose : Activity
    {
        ImageButton btnBack;
        Button btnSyncFiles;
        Button btnSyncUSB;
        Button btnSyncWiFi;
        Button btnTagsToDoc_All;
        Button btnTagsToDoc_Known;
        Button btnTagsToDoc_ExistOnDoc;
        Button btnPrzerwij;
        TextView txtKomentarz;
        TextView _lblHeader;
        TextView _lblTextViewNo;
        ImageButton btnMenu;
        Utilities.Message localMessage;
        LinearLayout titleLayout;

        protected override void OnCreate(Bundle bundle)
        {
            // A window feature must be requested before content is set, so this call comes ahead
            // of SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ActivityTagsToDocChoose);
            SetUpActivityElements();
            localMessage = new Utilities.Message(this);

            btnMenu.Click += (sender, e) =>
            {
            };

            btnTagsToDoc_All.Click += (sender, e) =>
            {
                // The choice codes are offset from FirstUser so they stay apart from Ok and
                // Canceled.
                this.SetResult(Result.FirstUser);
               
                Finish();
            };
            btnTagsToDoc_Known.Click += (sender, e) =>
            {
                this.SetResult(Result.FirstUser + 1);

                Finish();
            };
            btnTagsToDoc_ExistOnDoc.Click += (sender, e) =>
            {
                this.SetResult(Result.FirstUser + 2);

                Finish();
            };
            btnBack.Click += (sender, e) =>
            {
                this.SetResult(Result.Canceled);

                Finish();
            };
            btnPrzerwij.Click += (sender, e) => 
            {
            };

        }

        void SetUpActivityElements()
        {
            btnTagsToDoc_All = FindViewById<Button>(Resource.Id.buttonTagsToDoc_All);
            btnTagsToDoc_All.Visibility = ViewStates.Visible;
            btnTagsToDoc_Known = FindViewById<Button>(Resource.Id.buttonTagsToDoc_Known);
            btnTagsToDoc_Known.Visibility = ViewStates.Visible;
            btnTagsToDoc_ExistOnDoc = FindViewById<Button>(Resource.Id.buttonTagsToDoc_ExistOnDoc);
            // The exist-on-document choice is hidden, so only two modes can be picked here.
            btnTagsToDoc_ExistOnDoc.Visibility = ViewStates.Gone;


            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnPrzerwij = FindViewById<Button>(Resource.Id.btnPrzerwij);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btnMenu.Visibility = ViewStates.Gone;
            txtKomentarz = FindViewById<TextView>(Resource.Id.txtKomentarz);

            _lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            _lblTextViewNo = FindViewById<TextView>(Resource.Id.lblTextViewNo);

            btnPrzerwij.Text = GetString(Resource.String.lblRezygnujCaps);
            _lblHeader.Text = GetString(Resource.String.lblDocument) + " - " + GetString(Resource.String.lblOperationParameters);
            _lblTextViewNo.Text = GetString(Resource.String.lblRecord);

            // The record label, comment, menu and title layout are filled in but kept hidden in
            // this dialog.
            _lblTextViewNo.Visibility = ViewStates.Gone;
            txtKomentarz.Text = GetString(Resource.String.lblComment);
            txtKomentarz.Visibility = ViewStates.Gone;

                titleLayout = FindViewById<LinearLayout>(Resource.Id.titleLayout);
                titleLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Hardware back acts like the back button and returns Canceled, but only while that button
        /// is both enabled and visible; otherwise back is ignored.
        /// </summary>
        public override void OnBackPressed()
        {
            if (btnBack.Enabled && btnBack.Visibility == ViewStates.Visible)
            {
                btnBack.CallOnClick();
            }
        }
    }
}
