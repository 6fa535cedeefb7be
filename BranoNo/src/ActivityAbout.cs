/*
 * Shows a fixed information screen. The header joins the app name and the info menu label with " -
 * ", and two text views show the program version and a further-information text taken from
 * configuration values. The back button finishes the activity, and the hardware back key is routed
 * through that button.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using BranoNo.Utilities;

namespace BranoNo
{
    [Activity(Label = "O programie", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop,
        Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen")]
    public class ActivityAbout : Activity
    {
        private ImageButton btnBack;
        private TextView _lblHeader;
        private TextView txt_VersionValue;
        private TextView txt_MoreInformationValue;
        private ImageButton btnMenu;
        private Utilities.Message localMessage;

        /// <summary>
        /// SetContentView has to come before SetUpActivityElements, because the view lookups there
        /// search the loaded layout, and btnBack must be assigned before its Click handler is
        /// attached.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ActivityAbout);
            SetUpActivityElements();
            localMessage = new Utilities.Message(this);

            // connect buttons to events 
            btnBack.Click += (object sender, EventArgs e) =>
            {
                this.Finish();
            };
        }

        private void SetUpActivityElements()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            _lblHeader = FindViewById<TextView>(Resource.Id.textViewHeader);
            this._lblHeader.Text = this.GetString(Resource.String.app_name) +
                                   " - " +
                                   this.GetString(Resource.String.MenuInfo);

            txt_VersionValue = FindViewById<TextView>(Resource.Id.textViewVersion_Value);
            this.txt_VersionValue.Text = Configuration.Parametry.Par0_JMI_wersja_programu;

            txt_MoreInformationValue = FindViewById<TextView>(Resource.Id.textViewMoreInformation_Value);
            this.txt_MoreInformationValue.Text = Configuration.ParametryGlobal.MoreInformation;
        }

        /// <summary>
        /// Base OnBackPressed is not called, so the system back key only closes the screen when
        /// btnBack is enabled and visible; otherwise the press is ignored.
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
