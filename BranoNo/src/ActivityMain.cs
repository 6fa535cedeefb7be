/*
 * Main launcher screen. On creation it loads saved parameters into the static Parametry class,
 * applies the stored language and activates licensed modules. It then runs the database upgrade
 * steps in ascending version order, reads selected settings from the database, builds the menu and
 * wires each button to another activity, usually after resetting shared document state in
 * Parametry. OnResume repeats the upgrades and the settings read, redraws the header, checks
 * license expiry and recreates the screen when the language has changed. The static online updater
 * gets the database, the device id and a handler that turns download progress into a notification;
 * OnDestroy detaches that handler. A password dialog switches manager mode, which sets the
 * header's text and colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BranoNo.Configuration;
using BranoNo.Services;
using BranoNo.Utilities;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Content.PM;
using Android.Runtime;
using Android.Media;
using Android.Database;
using AndroidX.Core.App;
using JRetailCommon.Models;
using Plugin.Permissions;
using BranoNo.Services.OnLine;
using MelviNex.Interface;
using MelviNex.Services;
using BranoNo.Services.LocalDB;
using System.IO;
using JRetailCommon.Models.Enums;
using static BranoNo.Services.OnLine.LocalDbOnlineUpdater;
using static BranoNo.Services.OnLine.DocumentToApiTransmitter;
using static Xamarin.Essentials.Platform;

namespace BranoNo
{
	/// <summary>
	/// MainLauncher makes this the app's entry screen. SingleTop means an intent for this activity,
	/// arriving while it is already on top of the stack, goes to the existing instance instead of
	/// creating a second one. The orientation is locked to portrait.
	/// </summary>
	[Activity(Label = "Jretail", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait
    , Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen"
        , LaunchMode = LaunchMode.SingleTop
    )]
    public class ActivityMain : Activity
    {
        private readonly string LOGTAG = typeof(ActivityMain).Name;

        private LicenseIntegratorForJRetail licenseIntegratorForJRetail;

        private TextView txtapp_version, txtapp_baza_count, txtapp_dokumenty_count, txt_app_kierownik_info;
        private TextView txtapp_info_dokumenty, txtapp_info_weryfikacja, txtapp_info_drukowanie, txtapp_info_zdjecia, txtapp_info_towary_z_dnia;
        /// <summary>
        /// Bound by SetUpActivityElements, which must run before OnCreate attaches the click
        /// handlers below; otherwise the fields are null when the handlers are attached.
        /// </summary>
        private Button btnDokumenty, btnDokumentyCc, btnDrukowanie, btnDrukowanieWyprzedaz, btnWeryfikacja, btnFotografowanie, btnRfidInwentory;
        /// <summary>
        /// ImageButtons carry icons only, so SetUpActivityElements sets no text on them, unlike the
        /// Buttons above.
        /// </summary>
        private ImageButton btnClose, btnSynchronizacja, btnSynchronizacjaPlikowa, btnParametry, btnTrybPracy;
        private TextView _txtDb, _txtDocAmount, _txtFilesDate, _txtOperationMode, _txtLicense;
        private TextView _txtDocument, _txtVerifi, _txtPrint, _txtPhotos;
        /// <summary>
        /// PokazNaglowekKierownikInfo recolours this bar: manager colour when
        /// Parametry.Par0_kierownik is true, worker colour otherwise.
        /// </summary>
        private LinearLayout headerBar;

        /// <summary>
        /// Created in OnCreate after SetContentView; used for user messages from the manager
        /// dialog, the sync button and the permission check.
        /// </summary>
        private BranoNo.Utilities.Message localMessage;

        /// <summary>
        /// Locale language recorded right after the stored language is applied. OnResume compares
        /// it with Parametry.currentLanguageSymbol, so a language changed on another screen
        /// triggers Recreate when the user returns here.
        /// </summary>
        private string _languageAtAppOpening;

        /// <summary>
        /// Manager and builder are created once in OnCreate and reused for every sync status
        /// update, so each notification overwrites the builder's previous title and text.
        /// </summary>
        private NotificationManagerCompat notificationManager1;
        private NotificationCompat.Builder noteBuilder1;

        /// <summary>
        /// Starts true and is cleared on every pause, so it stays true only until the activity is
        /// first paused.
        /// </summary>
        private bool activityFirstRun = true;

        /// <summary>
        /// The order of steps matters. Parameters are loaded first because the language symbol and
        /// the license key come from them. Upgrades run before the settings read. The layout must
        /// be set before views are looked up. The program version must be read before
        /// ApiSynchronisationPrepare sends it as SoftwareVersion.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // everything in preparation for creation of the the view
            LoadConfigurationParametersFromFile();
            // Copies sample import files to the shared folder. This may fail before storage
            // permission is granted, so OnRequestPermissionsResult runs it again.
            LoadFileSynchExample();
            LanguageTools.SetLanguageFromSettings(this, Parametry.currentLanguageSymbol);
            // Recorded after SetLanguageFromSettings so it reflects the applied language, not the
            // device default.
            _languageAtAppOpening = Resources.Configuration.Locale.Language;
            // Needs Parametry.Par0_key, which LoadConfigurationParametersFromFile has just loaded.
            InitLicenseMechanismAndActivateAppModules();
            // Each upgrade step opens its own SQLiteHelper. Steps run oldest to newest, so each
            // one starts from the schema the previous step left.
            UpdateCurrentDbTo_54();
            UpdateCurrentDbTo_510();
            UpdateCurrentDbTo_5132();
            UpdateCurrentDbTo_5139();
            UpdateCurrentDbTo_51331();
            // Reads settings after all upgrade steps have run.
            ReadCurrentDbSettings();

            // create the view
            SetContentView(Resource.Layout.ActivityMain);
		
            localMessage  = new BranoNo.Utilities.Message(this);

            SetUpActivityElements();
		    // Xamarin.Essentials needs the current activity and bundle before its activity-bound
		    // features are used.
		    Xamarin.Essentials.Platform.Init(this, bundle);
            // Loads the sound pool that the manager-mode toggle plays from.
            SoundMy.SoundInit(this);

            // Fills Parametry.Par0_JMI_wersja_programu from the package manifest.
            Czytaj_WersjeProgramu();

            //obsługa zdarzeń na ekranie - przycisków //TRYB PRACY
            btnTrybPracy.Click += (sender, e) =>
            {
                // Shared by the dialog callbacks below; an empty string means there is no message
                // to show.
                string komunikat = "";
                //jeżeli jest na jpjekcie kierownik to tłumaczymy ikonę na pracownika i odwrotnie
                if (!Parametry.Par0_kierownik)
                { //jest pracownik więc będzie kierownik
                    // Worker mode: ask for the manager password in a dialog built from the shared
                    // user/password layout.
                    LayoutInflater layoutInflater = LayoutInflater.From(this);
                    View promptView = layoutInflater.Inflate(Resource.Layout.CommonUserPasswordDialog, null);
                    AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

                    alert.SetTitle(GetString(Resource.String.app_text_haslo_operacja));
                    alert.SetMessage(Resource.String.app_text_wprowadz_haslo);
                    alert.SetView(promptView);

                    // The password field reuses the editTextDocNr id from the shared dialog
                    // layout.
                    EditText userdata = promptView.FindViewById<EditText>(Resource.Id.editTextDocNr);
                    userdata.Text = "";
                    userdata.RequestFocus();

                    alert.SetCancelable(false)
                        .SetPositiveButton(Resource.String.app_text_OK_button, delegate
                    {
                        // Plain string equality with the stored manager password. A match switches
                        // the whole app to manager mode through the static flag and redraws the
                        // header.
                        if (userdata.Text == Parametry.Par0_haslo_kierownika)
                        {   // tak to kierownik
                            Parametry.Par0_kierownik = true;
                            komunikat = "";
                            HideKeyboard(userdata);
                            PokazNaglowekKierownikInfo();
                        }
                        else
                        { //to nie kierownik
                            komunikat = this.GetString(Resource.String.app_text_Dostep_niedozwolony);
                            // CallOnClick re-runs this same handler. The flag is still false, so
                            // the password dialog opens again; the user keeps getting it until the
                            // password matches or Przerwij is pressed.
                            btnTrybPracy.CallOnClick();
                        }

                        // Only the failed-password path leaves a message here.
                        if (komunikat != "")
                        {
                            //info o wyniku operacji
                            localMessage.ShowMessage(komunikat, true);
                        }
                    })
                        .SetNeutralButton(Resource.String.app_text_Przerwij_button, delegate
                        {
                            // Przerwij closes the dialog without changing the mode and hides the
                            // keyboard that ShowKeyboard forced open.
                            alert.Dispose();
                            HideKeyboard(userdata);
                        });

                    Dialog dialog = alert.Create();
                    dialog.Show();

                    // Forces the soft keyboard up for the password field just after the dialog is
                    // shown.
                    ShowKeyboard(userdata);

                }
                else
                {   //jest kierownik
                    // Manager mode: ask for confirmation before switching back to worker mode.
                    AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle(Resource.String.app_text_haslo_operacja);
                    alert.SetMessage(Resource.String.app_text_Zmiana_na_pracownika);

                    alert.SetCancelable(false);
                    // Clears the static manager flag and redraws the header with worker colour and
                    // device name.
                    alert.SetPositiveButton(Resource.String.app_text_Zmien_button, delegate
                    {
                        // zmiana na pracownika
                        Parametry.Par0_kierownik = false;
                        komunikat = this.GetString(Resource.String.app_text_Zmiana_na_pracownika_wykonana);
                        PokazNaglowekKierownikInfo();
                    });

                    alert.SetNeutralButton(Resource.String.app_text_Przerwij_button, delegate
                    {
                        //nic nie zmieniamy 
                    });

                    Dialog dialog = alert.Create();
                    dialog.Show();
                	//Play a sound with a custom volume level
					SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[0], 1, 1, 1, 0, 1);
                }
            };

            //obsługa zdarzeń na ekranie - przycisków //BACK
            btnClose.Click += (sender, e) =>
            {
                // Sends the close button through OnBackPressed, so it gets the same exit
                // confirmation as the hardware back key.
                OnBackPressed();
            };

            //obsługa zdarzeń na ekranie - przycisków // DOKUMENTY
            btnDokumenty.Click += (sender, e) =>
            {
                Intent activity = new Intent(this, typeof(ActivityDokumentyLista));
                StartActivity(activity);
            };

            //obsługa zdarzeń na ekranie - przycisków // DOKUMENTY
            btnDokumentyCc.Click += (sender, e) =>
            {
                Intent activity = new Intent(this, typeof(ActivityDokumentyCcLista));
                StartActivity(activity);
            };


            //obsługa zdarzeń na ekranie - przycisków //SYNCHRONIZACJA
            btnSynchronizacja.Click += (sender, e) =>
            {
                // Counts the enabled sync modes. For example, USB and API enabled gives 2, which
                // opens the chooser screen. Exactly one opens that mode's screen directly. Zero
                // shows a message instead.
                int numberOfModes = 0;
                if (Parametry.UsbSyncAllowed)
                {
                    numberOfModes += 1;
                }
                if (Parametry.FileSyncAllowed)
                {
                    numberOfModes += 1;
                }
                if (Parametry.ApiSyncAllowed)
                {
                    numberOfModes += 1;
                }
                if (numberOfModes > 1)
                {
                    Intent activity = new Intent(this, typeof(ActivitySyncWybor));
                    // Opens the chooser for a result with request code 0.
                    StartActivityForResult(activity, 0);
                }
                else if (numberOfModes == 1)
                {
                    // With a count of exactly 1, only one of the three flags is true, so exactly
                    // one assignment below runs and the intent is never null at StartActivity.
                    Intent activity = null;
                    if (Parametry.ApiSyncAllowed)
                    {
                        activity = new Intent(this, typeof(ActivityOnlineSync));
                    }
                    if (Parametry.UsbSyncAllowed)
                    {
                        activity = new Intent(this, typeof(ActivityWymianaDanych));
                    }
                    if (Parametry.FileSyncAllowed)
                    {
                        activity = new Intent(this, typeof(ActivityFileSync)); 
                    }
                    StartActivity(activity);
                }
                else
                {
                    localMessage.ShowMessage(GetString(Resource.String.app_text_brak_mozliwosci_zdefiniowanych_synchronizacji), true);
                }
            };

            //obsługa zdarzeń na ekranie - przycisków //SYNCHRONIZACJA PLIKI
            btnSynchronizacjaPlikowa.Click += (sender, e) =>
            {
                // This button opens file sync directly and does not check
                // Parametry.FileSyncAllowed.
                Intent activity = new Intent(this, typeof(ActivityFileSync));
                StartActivity(activity);
            };

            //obsługa zdarzeń na ekranie - przycisków //ZMIANA PARAMETROW
            btnParametry.Click += (sender, e) =>
            {
                Intent activity = new Intent(this, typeof(ActivityParametry));
                StartActivity(activity);
            };


            //obsługa zdarzeń na ekranie - przycisków //DRUKOWANIE
            btnDrukowanie.Click += (sender, e) =>
            {
                // Label printing requires a Bluetooth or a TCP/IP printer to be enabled. With
                // neither, the user gets a message and no screen opens.
                if (!Parametry.Par461_printer_bluetooth && !Parametry.Par461_printer_tcpip)
                {
                    localMessage.ShowMessage(GetString(Resource.String.app_text_drukarka_bluetooth_zle_paramentry), true);
                    return;
                }
                // Resets the shared document id to 0 and loads the STD document-type parameters,
                // which the scan screen then reads from Parametry.
                Parametry.DocId = 0;
                Parametry.SetParametersForDocType("STD");        //Parametry documentu ustawiamy odpowiednio tu w zależności od documentu
                // Emptying both last-check markers makes the next FTP sync check treat the files
                // as not yet checked.
                Parametry.FtpSynchLastCheck = "";                                              //dla synchronizacji , żeby sprwdzała w kolejnym kroku zawsze
                Parametry.FtpSynchLabelsLastCheck = "";                                        // b ten sam plik
                Intent activity = new Intent(this, typeof(ActivityScanAddPrint));
                StartActivity(activity);   
            };

            //obsługa zdarzeń na ekranie - przycisków //DRUKOWANIE WYPRZEDAŻ
            btnDrukowanieWyprzedaz.Click += (sender, e) =>
            {
                // Same printer check and state reset as the print button, but opens the sale-label
                // print screen.
                if (!Parametry.Par461_printer_bluetooth && !Parametry.Par461_printer_tcpip)
                {
                    localMessage.ShowMessage(GetString(Resource.String.app_text_drukarka_bluetooth_zle_paramentry), true);
                    return;
                }
                Parametry.DocId = 0;
                Parametry.SetParametersForDocType("STD");        //Parametry documentu ustawiamy odpowiednio tu w zależności od documentu
                Parametry.FtpSynchLastCheck = "";                                              //dla synchronizacji , żeby sprwdzała w kolejnym kroku zawsze
                Parametry.FtpSynchLabelsLastCheck = "";                                        // b ten sam plik
                Intent activity = new Intent(this, typeof(ActivityScanAddPrintSale));
                StartActivity(activity);
            };

            //obsługa zdarzeń na ekranie - przycisków //WERYFIKACJA
            btnWeryfikacja.Click += (sender, e) =>
            {
                // Verification and photo screens get the same document reset as printing but need
                // no printer.
                Parametry.DocId = 0;
                Parametry.SetParametersForDocType("STD");        //Parametry documentu ustawiamy odpowiednio tu w zależności od documentu
                Intent activity = new Intent(this, typeof(ActivityScanAddView));
                StartActivity(activity);
            };

            //obsługa zdarzeń na ekranie - przycisków //FOTOGRAFOWANIE
            btnFotografowanie.Click += (sender, e) =>
            {
                Parametry.DocId = 0;
                Parametry.SetParametersForDocType("STD");        //Parametry documentu ustawiamy odpowiednio tu w zależności od documentu
                Intent activity = new Intent(this, typeof(ActivityScanAddPhoto));
                StartActivity(activity);
            };
	    	

            //obsługa zdarzeń na ekranie - przycisków //RFID INVENTORY
            btnRfidInwentory.Click += (sender, e) =>
            {
                // Opens RFID item search with no document reset.
                Intent activity = new Intent(this, typeof(ActivityRfidSearchItems));
                StartActivity(activity);
            };

            // The returned task is not awaited, so OnCreate continues while the storage permission
            // request is still pending.
            PermissionRequirement();

            // The channel must exist before notifications posted on Android 8 and later can
            // appear. The builder refers to it by Parametry.NotificationChannelId.
            CreateNotificationChannel();
            notificationManager1 = NotificationManagerCompat.From(this);
            noteBuilder1 = new NotificationCompat.Builder(this, Parametry.NotificationChannelId);

            // Runs last, after the program version is known, because that version goes into the
            // transmitter's device data.
            ApiSynchronisationPrepare();
        }

        /// <summary>
        /// OnResume also runs right after OnCreate, so on first start the upgrades and settings
        /// read run a second time.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            //po zmianie języka odtwarzamy widok
            if (_languageAtAppOpening != Parametry.currentLanguageSymbol)
            {
                // Recreate destroys and rebuilds the activity so OnCreate applies the new
                // language. The rest of this method still runs on the current instance first.
                Recreate();
            }

            UpdateCurrentDbTo_54();
            UpdateCurrentDbTo_510();
            UpdateCurrentDbTo_5132();
            UpdateCurrentDbTo_5139();
            UpdateCurrentDbTo_51331();
            ReadCurrentDbSettings();
            // Redraws the header in case manager mode or the device name changed on another
            // screen.
            PokazNaglowekKierownikInfo();
            // Checks each time the screen resumes whether the stored license expiry date has been
            // reached.
            LicenseMonitorCheckStatus();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Cleared on every pause, so after the first pause it stays false for the life of this
            // instance.
            activityFirstRun = false;
        }

        protected override void OnDestroy()
        {
            // DownloadStatusChanged is a static event subscribed in each OnCreate. Detaching it
            // here stops a destroyed instance, for example one replaced by Recreate, from still
            // getting callbacks and staying referenced.
            LocalDbOnlineUpdater.DownloadStatusChanged -= LocalDbOnlineUpdaterDownloadStatusChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Replaces the default back behaviour with an exit confirmation.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);


            alert.SetTitle(Resource.String.app_text_pytanie);
            alert.SetMessage(Resource.String.app_text_Czy_na_pewno_wyjsc_z_programu);

            alert.SetCancelable(false)
                .SetPositiveButton(Resource.String.app_text_OK_button, delegate
                {
                    // Ends the whole process with status 0 rather than only finishing this
                    // activity.
                    Java.Lang.JavaSystem.Exit(0);       //wychodzimy z programu
                })
                .SetNeutralButton(Resource.String.app_text_Przerwij_button, delegate
                {

                });

            Dialog dialog = alert.Create();
            dialog.Show();
        }

        /// <summary>
        /// Sets up both static online services. Each gets its own SQLiteHelper, and both get the
        /// same id from MachineNumberProvider: the updater as its device id, the transmitter inside
        /// DeviceData together with the program version.
        /// </summary>
        private void ApiSynchronisationPrepare()
        {
            // One provider instance supplies the device id to both services below.
            MachineNumberProvider machineNumberProvider = new MachineNumberProvider(ContentResolver);
            LocalDbOnlineUpdater.SelectDbToProcess(new SQLiteHelper(this));
            LocalDbOnlineUpdater.SetDeviceId(machineNumberProvider.DevID());
            // The handler runs for every status change during download; OnDestroy removes it.
            LocalDbOnlineUpdater.DownloadStatusChanged += LocalDbOnlineUpdaterDownloadStatusChanged;

            DocumentToApiTransmitter.SelectDbToProcess(new SQLiteHelper(this));
            DocumentToApiTransmitter.SetDeviceData(new DeviceData() { UniqueIdentifier = machineNumberProvider.DevID(), SoftwareVersion = Parametry.Par0_JMI_wersja_programu});
        }

        /// <summary>
        /// Maps updater status to notification title and text. For example, ongoing with
        /// InsertedToDbAmount 200 and LeftToProcessAmount 800 gives " 200 stock items inserted. \n
        /// Another 800 to download." Statuses outside these four post nothing.
        /// </summary>
        private void LocalDbOnlineUpdaterDownloadStatusChanged(ItemsProcessedEventArgs args)
        {
            switch (args.OperationStatus)
            {
                case StatusEnum.criticalError:
                    notificationSettingHelper(GetString(Resource.String.app_text_synchronizacja_online_notification_header_error),args.ProcessingMessage);
                    break;
                case StatusEnum.starts:
                    notificationSettingHelper(GetString(Resource.String.app_text_synchronizacja_online_notification_header_start), "Communication init...");
                    break;
                case StatusEnum.ongoing:
                    notificationSettingHelper(GetString(Resource.String.app_text_synchronizacja_online_notification_header_downloading), $" {args.InsertedToDbAmount} stock items inserted. \n Another {args.LeftToProcessAmount} to download.");
                    break;
                case StatusEnum.ends:
                    notificationSettingHelper(GetString(Resource.String.app_text_synchronizacja_online_notification_header_finished), $"{args.InsertedToDbAmount} products inserted to DB. {args.AmountInDb} stock items in DB.");
                    break;
                default:
                    //unwanted states
                    break;
            }
        }

        /// <summary>
        /// The builder is always updated, but posting depends on Parametry.NotificationsAllowed.
        /// The fixed id 1001 makes each post replace the previous notification instead of stacking.
        /// </summary>
        private void notificationSettingHelper(string title, string content)
        {
            noteBuilder1.SetContentText(content)
                        .SetContentTitle(title)
                        .SetSmallIcon(Resource.Drawable.capsule_logo_notification)
                        .SetAutoCancel(true);
            if (Parametry.NotificationsAllowed)
                notificationManager1.Notify(1001, noteBuilder1.Build());
        }

        /// <summary>
        /// On Android 8 and later, creating a channel with an id that already exists does not add a
        /// second channel, so running this on every OnCreate is harmless.
        /// </summary>
        private void CreateNotificationChannel()
        {
            // NotificationChannels are required for Notifications on O (API 26) and above.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // Channel name and description come from Parametry, so they are what the user sees in
            // the system notification settings.
            var name = Parametry.NotificationChannelName;
            var description = Parametry.NotificationChannelDescription;

            var channel = new NotificationChannel(Parametry.NotificationChannelId, name, NotificationImportance.Default)
            {
                Description = description
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }




        /// <summary>
        /// Metoda ustala parametry dla elementów widoku
        /// </summary>
        private void SetUpActivityElements()
        {
            //SHAPE header bar
            {
                // All lookups depend on SetContentView having set Resource.Layout.ActivityMain; an
                // id missing from that layout gives null here.
                headerBar = FindViewById<LinearLayout>(Resource.Id.main_header_bar);
                txtapp_version = FindViewById<TextView>(Resource.Id.app_version_text);

                btnClose = FindViewById<ImageButton>(Resource.Id.app_close_button);
            }

            //ikony głównego menu
            {
                //powiazanie przycisków USTAWIEN I OPERACJI
                btnDokumenty = FindViewById<Button>(Resource.Id.btn_doc);
                btnDokumentyCc = FindViewById<Button>(Resource.Id.btn_doc_cc);
                btnSynchronizacja = FindViewById<ImageButton>(Resource.Id.btn_synchro);
                btnSynchronizacjaPlikowa = FindViewById<ImageButton>(Resource.Id.btn_synchro_file);
                btnParametry = FindViewById<ImageButton>(Resource.Id.btn_parametry);
                btnTrybPracy = FindViewById<ImageButton>(Resource.Id.btn_pracownik);
                btnDrukowanie = FindViewById<Button>(Resource.Id.btn_print);
                btnDrukowanieWyprzedaz = FindViewById<Button>(Resource.Id.btn_print_wyprzedaz);
                btnWeryfikacja = FindViewById<Button>(Resource.Id.btn_view);
                btnFotografowanie = FindViewById<Button>(Resource.Id.btn_foto);
                btnRfidInwentory = FindViewById<Button>(Resource.Id.btn_rfidInwentory);

                // Button labels come from string resources at creation, so they follow the
                // language applied earlier in OnCreate.
                btnDokumenty.Text = GetString(Resource.String.app_text_dokumenty);
                btnDokumentyCc.Text = GetString(Resource.String.app_text_dokumenty_cc);
                btnDrukowanie.Text = GetString(Resource.String.app_text_drukowanie);
                btnWeryfikacja.Text = GetString(Resource.String.app_text_weryfikacja);
                btnFotografowanie.Text = GetString(Resource.String.app_text_fotografowanie);
                btnRfidInwentory.Text = GetString(Resource.String.app_text_rfidInwentory);
            }
           
        }
        #region Permission related methods

        /// <summary>
        /// Forwards the result to Plugin.Permissions so its pending RequestPermissionAsync
        /// completes. It then retries copying the sample files, which may have failed before
        /// storage access was granted.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            LoadFileSynchExample();
        }

        /// <summary>
        /// Requests storage access. When it is refused and Android says a rationale should be
        /// shown, the user is pointed to the app's Android settings. When it is granted, nothing
        /// else happens here.
        /// </summary>
        private async Task PermissionRequirement()
        {
            var status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();

            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage))
                {
                    localMessage.ShowMessage("Please allow access to storage for application in Android settings ", true);
                }
                return;
            }
        }
        #endregion
        /// <summary>
        /// Sets up the license vault with a device id provider, the package name, the stored key, a
        /// license file name, a directory under the app's private data folder, a subfolder name, a
        /// license web API address and a logger. SanitizeVault runs before the active modules are
        /// listed. Those modules are passed into the application config. A failure in that step is
        /// shown as a toast and startup continues.
        /// </summary>
        private void InitLicenseMechanismAndActivateAppModules()
        {
            BasicLicenseVault.Init(new MachineNumberProvider(ContentResolver)
                                        , GetString(Resource.String.packageName)
                                        , Parametry.Par0_key
                                        , "jretail.lic"
                                        , $"/data/data/{ParametryGlobal.PackageName}/"
                                        , "Licenses"
                                        , "http://licenses.example/GenerateLicenseWebAPI/api"
                                        , new MockLogcatLogger(this)
                                        );
            BasicLicenseVault.SanitizeVault();
            try
            {
                LicenseIntegratorForJRetail.SetParametersInApplicationConfig(BasicLicenseVault.ListActiveModules());
            }
            catch (Exception e)
            {
                Toast.MakeText(ApplicationContext, e.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// LicenseMonitorExpiredLicense is a nullable date; null skips the check. The comparison
        /// uses &gt;=, so the expiry day itself already triggers the toast and the license
        /// clear-and-refresh.
        /// </summary>
        private async void LicenseMonitorCheckStatus()
        {
            if (Parametry.LicenseMonitorExpiredLicense != null)
            {
                DateTime today = DateTime.Today;
                if (today >= Parametry.LicenseMonitorExpiredLicense)
                {
                    Toast.MakeText(ApplicationContext, GetString(Resource.String.licence_validity_message), ToastLength.Long).Show();
                    try
                    {
                        LicenseIntegratorForJRetail.LicenseMonitorClearAndRefreshLicense(this);
                    }
                    catch (Exception e)
                    {
                        Toast.MakeText(ApplicationContext, e.Message, ToastLength.Long).Show();
                    }
                }
            }
        }

        /// <summary>
        /// Kopiujemy przykładowy plik do importu do katalogu Download czyli tego co widzi użytkownik
        /// </summary>
        private void LoadFileSynchExample()
        {
            // Makes sure the file-exchange directory exists, then copies the default product
            // import file and the second default file from the app assets into it. Any failure is
            // shown as a toast only.
            try
            {
                Parametry.CreateOrGetDirectoryForFileExchange();
                Parametry.CopyDefaultProductsToImport(Assets);
                Parametry.CopyDefaultForAdi(Assets);
            }
            catch (Exception ex)
            {
                Toast.MakeText(ApplicationContext, ex.Message, ToastLength.Long).Show();
            }
        }

        //przepisujemy zapamietane wcześniej parametry
        private void LoadConfigurationParametersFromFile()
        {
            // LoadParameters runs first so later steps see the stored values. The serial is then
            // set from the device id, replacing any stored value; ReadCurrentDbSettings later
            // removes this serial from the stored device name. The file-sync settings for product
            // CSV import load last.
            try
            {
                Parametry.LoadParameters();
                Parametry.Par0_serial = new MachineNumberProvider(ContentResolver).DevID();
                Parametry.LoadParameters_ForFileSynch(Parametry.EnumDynamicSettings.ImpProdCsv);
            }
            catch (Exception e)
            {
                Toast.MakeText(ApplicationContext, e.Message, ToastLength.Long).Show();
            }
        }
#region Keyboard methods
        /// <summary>
        /// Useful method to force the software keyboard to open if it is not opening by itself
        /// </summary>
        /// <param name="pView"></param>
        public void ShowKeyboard(View pView)
        {
            // Focuses the view, then asks the input manager both to show the keyboard for it and
            // to toggle soft input, each with the Forced flag.
            pView.RequestFocus();
            InputMethodManager inputManager = (InputMethodManager)Application.GetSystemService(Context.InputMethodService);

            inputManager.ShowSoftInput(pView, ShowFlags.Forced);
            inputManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.Implicit);
        }
        public void HideKeyboard(View pView)
        {
            // Hides the keyboard for the window that holds the given view, using its window token;
            // flags 0 means no extra hide conditions.
            InputMethodManager inputManager = (InputMethodManager)Application.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(pView.WindowToken, 0);
        }
#endregion

        /// <summary>
        /// Uzupełniamy globalną zmienną wersji programu
        /// </summary>
        private void Czytaj_WersjeProgramu() 
        {
            // Reads VersionName from the installed package's manifest. On failure a toast appears
            // and the stored version keeps its previous value.
            try
            {
                //Pobieramy wersję programu odczytaną z pliku Manifest
                PackageManager manager = this.PackageManager;
                PackageInfo info = manager.GetPackageInfo(this.PackageName, 0);
                Parametry.Par0_JMI_wersja_programu =  info.VersionName;
            }
            catch (Exception e)
            {
                Toast.MakeText(ApplicationContext, e.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// metoda czyta wartość wybranych parametrow z tabeli SQlite - system
        /// </summary>
        private void ReadCurrentDbSettings()
        {
            // Two independent try blocks, so a failure in the doc-type part still lets the
            // device-name part run. The helper is closed after both.
            SQLiteHelper sqlHelper = new SQLiteHelper(this);
            string conditionValue = "?";
            try
            {
                //wyszukujemy stan parametru niezbędnego do wczytywania plikow Xml po DocTypes opisujących child'y modułu sprzedaży
                conditionValue = sqlHelper.GetSQLiteUniversal("select wartosc from Table1Info where Parametr_Name = '" + Parametry.Par491_base_par_info_doctype_xml + "'");
                Parametry.Par491_base_par_info_doctype_xml_value = conditionValue;

                DocTypeReaderTool docTypesReader = new DocTypeReaderTool();
                // Runs after the value above is stored in Parametry, so the doc-type list loaded
                // from assets sees the current setting.
                docTypesReader.GetDocTypeList(Assets);
            }
            catch (Exception e)
            {
                Toast.MakeText(ApplicationContext, e.Message, ToastLength.Long).Show();
            }

            try
            {
                Dictionary<string, string> settingsFromDb = sqlHelper.ReadSettings();

                //zmian nazwy IP dla FTP sharing 2019.05.29
                string nameOfDevice = string.Empty;
                // When the key is absent, TryGetValue sets nameOfDevice to null, which the
                // whitespace check below rejects.
                settingsFromDb.TryGetValue("info_device_name", out nameOfDevice);

                if (!string.IsNullOrWhiteSpace(nameOfDevice))
                {
                    //jeżeli coś pobraliśmy a w nazwie IP jest serial number to go usuwamy bo to pozostałość po starej wersji parametrów
                    if (nameOfDevice.Contains(Parametry.Par0_serial))
                    {
                        //usuwamy serial z sufiksem w postaci serial_ żeby zostawić tylko oryginalny suffiks wpisany przez usera i nie podbijać go za każdym razem
                        string infoDeviceName = nameOfDevice.Replace(Parametry.Par0_serial + "_", "");
                        Parametry.InfoDeviceName = infoDeviceName;
                        Parametry.SaveParameters();
                    }
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(ApplicationContext, e.Message, ToastLength.Long).Show();
            }

            sqlHelper.Close();
        }

        #region DBvupgrade

        /// <summary>
        /// Each step opens its own SQLiteHelper and applies one versioned upgrade. OnCreate and
        /// OnResume call the steps in ascending version order.
        /// </summary>
        private void UpdateCurrentDbTo_54()
        {
            SQLiteHelper sqlHelper = new SQLiteHelper(this);
            sqlHelper.UpdateToVersion_54();
        }
        private void UpdateCurrentDbTo_510()
        {
            SQLiteHelper sqlHelper = new SQLiteHelper(this);
            sqlHelper.UpdateToVersion_510();
        }

        /// <summary>
        /// Variant of the 5.11 upgrade for Android 9; it closes its helper after the step.
        /// </summary>
        private void UpdateCurrentDbTo_511_ForAndroid9()
        {
            SQLiteHelper sqlHelper = new SQLiteHelper(this);
            sqlHelper.UpdateToVersion_511_Android9();
            sqlHelper.Close();

        }

        private void UpdateCurrentDbTo_5132()
        {
            SQLiteHelper sqlHelper = new SQLiteHelper(this);
            sqlHelper.UpdateToVersion_5132();
        }

        private void UpdateCurrentDbTo_5139()
        {
            SQLiteHelper sqlHelper = new SQLiteHelper(this);
            sqlHelper.UpdateToVersion_5139();
        }

        private void UpdateCurrentDbTo_51331()
        {
            SQLiteHelper sqlHelper = new SQLiteHelper(this);
            sqlHelper.UpdateToVersion_51331();
        }

        #endregion
        /// <summary>
        /// Builds the header text and colour from the current mode.
        /// </summary>
        private void PokazNaglowekKierownikInfo()
        {
            //metoda ma za zadanie zmienić info w nagłówku
            //o aktywnym kierowniku, i jego kolorze
            

            //podmieniamy nazwę projektu zgodnie z dystrybutorem
            string name = GetString(Resource.String.app_head_description) ?? "";
            // When a distributor is set, every space in the description is replaced by that
            // distributor's phrase. With one space the phrase sits between the two words; with two
            // spaces it appears twice.
            if (ParametryGlobal.DistributionBy == BranoNo.Configuration.Parametry.Par512_DistributionBy_Enum.ByPridatro)
            {
                name = name.Replace(" ", " for PRIDATRO ");
            }
            if (ParametryGlobal.DistributionBy == BranoNo.Configuration.Parametry.Par512_DistributionBy_Enum.ByDranovio)
            {
                name = name.Replace(" ", " for DRANOVIO ");
            }
            // Manager mode shows the manager note; worker mode shows the device name. Each mode
            // has its own header colour from resources.
            if (Parametry.Par0_kierownik)
            {

                txtapp_version.Text = name + " - " + GetString(Resource.String.app_text_kierownik_chodzi_po_sklepie) + " ";

                // ContextCompat.GetColor returns the packed ARGB int of the resource, which is
                // wrapped into a Color for the header background.
                Android.Graphics.Color back_color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.kierownik));
                headerBar.SetBackgroundColor(back_color);
            }
            else
            {
                
                txtapp_version.Text = name + " " + Parametry.InfoDeviceName;

                Android.Graphics.Color back_color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.pracownik));
                headerBar.SetBackgroundColor(back_color);
            }
        }

        /// <summary>
        /// Copies the database between the app's private databases folder and the public Download
        /// folder, asking the user which way to copy.
        /// </summary>
        private void KopiujBaze()
        {
            string _wykaz_plikow;
            //***************************************
            //Zgrywamy bazę danych z telefonu do folderu Download
            //***************************************
            //
            string sciezka_folder_zrodlowy = "";
            string sciezka_folder_docelowy = "Download";

            string nazwa_pliku_zrodlowego = "";
            string nazwa_pliku_docelowego = "";
            string komunikat = "";
            // Working database in app-private storage.
            string path_baza_work = "/data/data/com.fentevo.branono/databases/BranoNoDatabase3.5v4.db";
            // Copy in the public Download folder that the user can reach.
            string path_baza_wymiana = "/storage/emulated/0/" + sciezka_folder_docelowy + "/" + "BranoNoDatabase3.5v4.db";
            string path_baza_wymiana_folder = "/storage/emulated/0/" + sciezka_folder_docelowy;

            try
            {
                //*********************tworzymy folder
                if (!System.IO.Directory.Exists(path_baza_wymiana_folder))
                {
                    System.IO.Directory.CreateDirectory(path_baza_wymiana_folder);
                }

                //odświeżenie innych serwisów co do istnienia folderu
                Android.Media.MediaScannerConnection.ScanFile(this, new string[] { path_baza_wymiana_folder }, null, null);

                //sprawdzamy co tam mamy
                if (System.IO.File.Exists(path_baza_work) || System.IO.File.Exists(path_baza_wymiana))
                {
                    // Both may exist: the user chooses to replace the working database with the
                    // Download copy, or to write the working database over the Download copy.
                    if (System.IO.File.Exists(path_baza_wymiana))
                    {
                        // czy wymienić?
                        AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

                        alert.SetTitle(Resource.String.app_text_pytanie);
                        alert.SetMessage(Resource.String.app_text_wymienic_plik_docelowy);

                        alert.SetPositiveButton(Resource.String.app_text_wymien, delegate
                        {
                            komunikat = this.GetString(Resource.String.app_text_plik_wymieniony);
                            // Overwrites the working database, then deletes the Download copy so
                            // it is not imported twice.
                            System.IO.File.Copy(path_baza_wymiana, path_baza_work, true);
                            System.IO.File.Delete(path_baza_wymiana);

                            //odświeżenie innych serwisów co do istnienia pliku
                            Android.Media.MediaScannerConnection.ScanFile(this, new string[] { path_baza_wymiana }, null, null);

                            if (komunikat != "")
                            {
                                Toast.MakeText(ApplicationContext, komunikat, ToastLength.Long).Show();
                            }
                        })
                        .SetNegativeButton(Resource.String.app_text_Odwrotnie, delegate
                        {
                            komunikat = this.GetString(Resource.String.app_text_plik_zapisany);
                            // Deletes the copy first because File.Copy without the overwrite flag
                            // throws when the target exists.
                            System.IO.File.Delete(path_baza_wymiana);
                            System.IO.File.Copy(path_baza_work, path_baza_wymiana);

                            //odświeżenie innych serwisów co do istnienia pliku
                            Android.Media.MediaScannerConnection.ScanFile(this, new string[] { path_baza_wymiana }, null, null);

                            if (komunikat != "")
                            {
                                Toast.MakeText(ApplicationContext, komunikat, ToastLength.Long).Show();
                            }
                        })
                        .SetNeutralButton(Resource.String.app_text_Przerwij_button, delegate
                        {

                        });

                        Dialog dialog = alert.Create();
                        dialog.Show();
                    }
                    else //tylko bieżąca baza
                    {
                        // Only the working database exists: the one offer is to save it to
                        // Download.
                        AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

                        alert.SetTitle(Resource.String.app_text_pytanie);
                        alert.SetMessage(Resource.String.app_text_zapisac_plik);

                        alert.SetPositiveButton(Resource.String.app_text_Odwrotnie, delegate
                        {
                            komunikat = this.GetString(Resource.String.app_text_plik_zapisany);
                            // No overwrite flag is needed here; the target was missing when
                            // checked.
                            System.IO.File.Copy(path_baza_work, path_baza_wymiana);

                            //odświeżenie innych serwisów co do istnienia pliku
                            Android.Media.MediaScannerConnection.ScanFile(this, new string[] { path_baza_wymiana }, null, null);

                            if (komunikat != "")
                            {
                                Toast.MakeText(ApplicationContext, komunikat, ToastLength.Long).Show();
                            }
                        })

                        .SetNeutralButton(Resource.String.app_text_Przerwij_button, delegate
                        {

                        });

                        Dialog dialog = alert.Create();
                        dialog.Show();
                    }
                }
                else
                {   //nie ma ŻADNEGO PLIKU
                    nazwa_pliku_zrodlowego = Resource.String.app_text_brak_plikow.ToString();
                }
            }
            catch (Exception e)
            {
                // Catches failures from directory creation, the scan and the existence checks. The
                // copy callbacks run later, after this method has returned, so they are outside
                // this try.
                AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

                alert.SetTitle(Resource.String.app_text_pytanie);
                alert.SetMessage(GetString(Resource.String.app_text_blad) + "\n" + e.Message);

                alert.SetPositiveButton(Resource.String.app_text_OK_button, delegate
                {

                });

                Dialog dialog = alert.Create();
                dialog.Show();
            }
        }
    }
}
