/*
 * Lets the user fix a current barcode and take photos with the system camera app, naming each
 * saved JPEG after that barcode and listing downsized copies on screen. The code reaches
 * txtkodkreskowy in one of two ways: typed into txtOdczytanyKod and confirmed with the button or
 * Enter, or read by the ZXing camera scanner. GetCamera asks for permissions, creates an empty
 * file under MyApp._dir and hands its FileProvider URI to the camera. OnActivityResult then
 * decodes that same MyApp._file and adds a thumbnail to listPhotosItems, which backs lv_photos. A
 * long press on a list row offers to delete that photo's file and its list entry.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using BranoNo.Services.LocalDB;
using BranoNo.Utilities;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Timers;
using ZXing.Mobile;

namespace BranoNo
{
    /// <summary>
    /// Portrait only; SingleTop keeps a second instance from being stacked when this activity is
    /// already on top of the task.
    /// </summary>
    [Activity(Label = "Zdjęcia", Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class ActivityScanAddPhoto : Activity
    {
        string kod_szukany = "";
        string kod_zapisany = "";
        /// <summary>
        /// Set in GetCamera just before the camera starts and read in OnActivityResult to label the
        /// new list entry, so only the most recent capture's name is held.
        /// </summary>
        string tmp_photo_name;
        Bitmap tmp_photo_bitmap;
        /// <summary>
        /// Photos taken while this activity lives; the adapter is rebuilt from this list after
        /// every change, so list view positions match indexes here.
        /// </summary>
        IList<Table_Photos> listPhotosItems = new List<Table_Photos>();
        private PopupMenu menu_docpoz = null;
        private TcpClient Par_46_client;
        private NetworkStream Par_46_stream;
        private Stream Par_46_outputstream;
        private Stream Par_46_inputstream;
        //Button
        Button btnSearch;
        Button btnDocPos;
        Button btnAfterRead;
        Button btnCancel;
        ImageButton btnSkaner;
        ImageButton btnBack;
        ImageButton btnCamera;
        TextView txtapp_info;
        TextView txtkodkreskowy;
        bool enter_po_odczycie;
        bool jest_massage;
        bool par_use_empty;
        /// <summary>
        /// Decimal separator characters for the current culture, filled in by SprawdzPrzecinek.
        /// </summary>
        private string Par_przecinek_ok_char = ".";
        private string Par_przecinek_nook_char = ",";
        /// <summary>
        /// One-shot timer that hides the soft keyboard shortly after start when the barcode field
        /// is meant to keep focus.
        /// </summary>
        private System.Timers.Timer t;
        private float iloscSpisano;
        private float iloscZadano;
        private float iloscSpisanoGrupa;
        private int iloscPozNaDokumencie;
        TextView txtKomunikat;
        TextView txtDescription;
        private readonly string LOGTAG = typeof(ActivityScanAddPhoto).Name;
        ListView lv;
        ListView lv_docinfo;
        ListView lv_photos;
        private IList<Table_ReadCodeInfoSimple> listItems;
        IList<DocTable1> listDocInfoItems;
        bool Par_local_pokazywac_imager = false;
        bool Par_local_demo;
        private EditText txtOdczytanyKod;
        private BranoNo.Utilities.Message localMessage;
        static string SCAN = "com.google.zxing.client.android";
        /// <summary>
        /// Order matters: the layout must be set and SetUpActivityElements must find the views
        /// before any handler or text field below is used, or those fields are still null.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
          
            // Create your application here
            SetContentView(Resource.Layout.add_photo_layout);
            localMessage = new BranoNo.Utilities.Message(this);
            SetUpActivityElements();
            SetHandlers();
            #region textboxes
            if (Parametry.Par52_focus_OnBarcodeInput == false)
            {
                // With this parameter off, the field's input type is set to none so focusing it
                // does not bring up the soft keyboard; key presses still reach
                // TxtOdczytanyKod_KeyPress.
                txtOdczytanyKod.SetRawInputType(Android.Text.InputTypes.Null);//blokada klawaitury 
            }
            txtOdczytanyKod.KeyPress += TxtOdczytanyKod_KeyPress;
            // Tapping the field opens the keyboard and sets par_use_empty, so confirming an empty
            // field afterwards still copies the empty text and clears the current code.
            txtOdczytanyKod.Click += delegate
            {
                ShowKeyboard(txtOdczytanyKod);
                par_use_empty = true;
            };

            #endregion

            //sprawdza czy pokazywać imager - parametr w Global.Config
            Par_local_pokazywac_imager = Parametry.Par0_pokazywac_scan_from_imager;

            Par_local_demo = Parametry.Par0_demo1_zdjecia;

            if (Par_local_demo)
            {
                // Demo mode shows extra info in the header and a message at start.
                txtapp_info.Text = GetString(Resource.String.app_name) + " - " + GetString(Resource.String.c_address) + " " + Parametry.DistributionChangeDEMO(GetString(Resource.String.c_info));
                localMessage.ShowMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.massegeSekretne)), true);
            }

            if (Par_local_pokazywac_imager)
            {
                // The scanner is initialised only when the imager button is shown, which is the
                // only way to reach RunSkanerAsync.
                MobileBarcodeScanner.Initialize(Application);
                btnSkaner.Visibility = ViewStates.Visible;
            }
            else
            {
                btnSkaner.Visibility = ViewStates.Invisible;
            }
            ShowImagerButtonReader(true);

            //obsługa glównych przycisków
            btnBack.Click += delegate
            {
                Finish();
            };

            btnCamera.Click += delegate
            {
                GetCamera();
            };

            // Copies the typed code into txtkodkreskowy, the value later used in photo names.
            // Example: typing "A/12" and confirming sets the label to "A/12" and empties the
            // field. An empty field only overwrites the label if par_use_empty was set by a tap;
            // otherwise the previous code stays.
            btnAfterRead.Click += delegate
            {
                HideKeyboard(txtOdczytanyKod);
                if (txtOdczytanyKod.Text != "")
                {
                    txtkodkreskowy.Text = txtOdczytanyKod.Text;
                    txtOdczytanyKod.Text = "";
                    par_use_empty = false;
                }
                else
                {
                    if (par_use_empty)
                    {
                        txtkodkreskowy.Text = txtOdczytanyKod.Text;
                        txtOdczytanyKod.Text = "";
                        par_use_empty = false;
                    }
                }
                // LoadKodInfo does no lookup here; it only re-enables, focuses and hides the
                // keyboard.
                LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.massegeWczytywanieKodu), false, -1);
            };

            btnSkaner.Click += delegate
            {
                RunSkanerAsync();
            };
            SprawdzPrzecinek();

            LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.empty), false, -1);
            #region timer
            // Ticks every 500 ms on a thread-pool thread; started only when focus on the barcode
            // input is wanted, and t_Elapsed stops it after the first tick.
            t = new System.Timers.Timer();
            t.Interval = 500;
            t.Elapsed += new ElapsedEventHandler(t_Elapsed);
            if (Parametry.Par52_focus_OnBarcodeInput == true)
                t.Start();
            #endregion

            // Sets MyApp._dir, which GetCamera and UsuwaniePozycji build file paths from, so it
            // must run before any photo is taken.
            CreateDirectoryForPictures();
        }

        // Receive the permissions request result 
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passes the result to Plugin.Permissions so the awaited RequestPermissionAsync calls
            // in GetCamera can complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Looks up the views and sets their initial texts; the IDs must exist in add_photo_layout
        /// or the later uses fail on null.
        /// </summary>
        private void SetUpActivityElements()
        {
            btnAfterRead = FindViewById<Button>(Resource.Id.btnAfterRead);
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnSkaner = FindViewById<ImageButton>(Resource.Id.btnSkaner);
            btnCamera = FindViewById<ImageButton>(Resource.Id.btnCamera);
            txtOdczytanyKod = FindViewById<EditText>(Resource.Id.txtOdczytanyKod);
            txtkodkreskowy = FindViewById<TextView>(Resource.Id.txtkodkreskowy);
            txtapp_info = FindViewById<TextView>(Resource.Id.txt_app_info);

            lv = FindViewById<ListView>(Resource.Id.list);
            lv_docinfo = FindViewById<ListView>(Resource.Id.list_doc_info);
            lv_photos = FindViewById<ListView>(Resource.Id.listPhotos);

            txtapp_info.Text = GetString(Resource.String.app_name) + " - " + GetString(Resource.String.c_address);
            txtOdczytanyKod.Hint = GetString(Resource.String.empty);
            txtDescription = FindViewById<TextView>(Resource.Id.txt_description);
            txtDescription.Text = GetString(Resource.String.c_description);
        }

        private void SetHandlers()
        {
            lv_photos.ItemLongClick += lv_ItemLongClick;
        }

        /// <summary>
        /// Uses DCIM/JMIPhoto on shared external storage; Mkdirs also creates missing parent
        /// folders, and its result is not checked.
        /// </summary>
        private void CreateDirectoryForPictures()
        {
            MyApp._dir = new Java.IO.File(
                       Android.OS.Environment.GetExternalStoragePublicDirectory(
                           Android.OS.Environment.DirectoryDcim), "JMIPhoto");

            if (!MyApp._dir.Exists())
            {
                MyApp._dir.Mkdirs();
            }
        }

        /// <summary>
        /// The scale factors are the requested size divided by the actual size. The bitmap is
        /// rotated 90 degrees unless width is greater than height. From OnActivityResult the
        /// bitmap's own size is passed, so both factors are 1 and only rotation happens. For
        /// example, 300x400 becomes 400x300, while 400x300 is left unrotated.
        /// </summary>
        public Bitmap resizeAndRotate(Bitmap image, int width, int height)
        {

            Matrix matrix = new Matrix();

            float scaleWidth = ((float)width) / image.Width;
            float scaleHeight = ((float)height) / image.Height;
            int degrees = 90;
            if (width > height) //tylko wtedy w poziomie
            {
                degrees = 0;
            }
            matrix.PostRotate(degrees);
            matrix.PreScale(scaleWidth, scaleHeight);

            //recreate the new Bitmap and set it back  
            return Bitmap.CreateBitmap(image, 0, 0, image.Width, image.Height, matrix, true);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any result other than Ok, such as a cancelled capture, leaves the placeholder file
            // from GetCamera to be removed by UsuwaniePustegoZdjecia.
            if (resultCode == Result.Ok)
            {
                try
                {
                    base.OnActivityResult(requestCode, resultCode, data);
                    try
                    {   //zamiana pliku na częściowy plik
                        // The camera wrote the full image to MyApp._file. Each side is cut to a
                        // tenth with integer division: 4000x3000 becomes 400x300 and stays level,
                        // while 3000x4000 becomes 300x400 and is turned to 400x300. The full-size
                        // file on disk is left as written.
                        MyApp._bitmap = global::Android.Graphics.BitmapFactory.DecodeFile(MyApp._file.ToString());
                        Bitmap resize_bitmap = global::Android.Graphics.Bitmap.CreateScaledBitmap(MyApp._bitmap, MyApp._bitmap.Width / 10, MyApp._bitmap.Height / 10, true);
                        Bitmap rotate_bitmap = resizeAndRotate(resize_bitmap, resize_bitmap.Width, resize_bitmap.Height);
                        // Asks the media scanner on the UI thread to index the new file so
                        // galleries show it.
                        RunOnUiThread(() =>
                        {
                            //ustawia informacje,że są bitmapy
                            Android.Media.MediaScannerConnection.ScanFile(this, new string[] { MyApp._file.ToString() }, null, null);
                        });
                        Table_Photos table1 = new Table_Photos();
                        table1.photo_bitmap = rotate_bitmap;
                        table1.photo_name = tmp_photo_name;
                        listPhotosItems.Add(table1);
                        lv_photos.Adapter = new SQLiteBaseAdapter_ReadPhotos(this, listPhotosItems);
                        GC.Collect();
                        // Frees the full-size pixels once the thumbnail is stored in the list
                        // entry; the thumbnail is a separate bitmap.
                        MyApp._bitmap.Recycle();
                    }
                    catch (Exception ex)
                    {
                        localMessage.ShowMessage(MessageCreator.Save(GetString(Resource.String.massege_blad_przetwarzania_zdjecia), this, false) + " " + ex.Message, true);
                    }
                }
                catch (Exception ex)
                {
                    localMessage.ShowMessage(MessageCreator.Save(GetString(Resource.String.massege_blad_przetwarzania_zdjecia), this, false) + " " + ex.Message, true);
                }
            }
            else
            {   //KASOWANIE GDY ZOSTAŁ ANULOWANY
                // Removes the empty file left behind when the capture did not finish with Ok.
                UsuwaniePustegoZdjecia();
            }
        }

        [Obsolete]
        private async void GetCamera()
        {
            try
            {
                #region uprawnienia
                PermissionStatus statusCamera = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                PermissionStatus statusFiles = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
 #pragma warning disable CS0618 // Typ lub składowa jest przestarza
                if (statusCamera != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Camera))
                    {
                        localMessage.ShowMessage("Please allow access to camera for application in Android settings ", true);
                    }
 #pragma warning restore CS0618 // Typ lub składowa jest przestarza
                }

 #pragma warning disable CS0618 // Typ lub składowa jest przestarza
                if (statusFiles != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage))
                    {
                        localMessage.ShowMessage("Please allow access to storage for application in Android settings ", true);
                    }
 #pragma warning restore CS0618 // Typ lub składowa jest przestarza
                }
                #endregion uprawnienia

                // Both operands are plain bools, so the non-short-circuit & gives the same result
                // as &&.
                if (statusCamera == PermissionStatus.Granted & statusFiles == PermissionStatus.Granted)
                {
                    // Each call counts one attempt in demo mode, so a refused attempt is counted
                    // as well.
                    if (!DemoPrzekroczonaIlosc())
                    {
                        try
                        {
                            Intent intent_CameraPhoto = new Intent(MediaStore.ActionImageCapture);
                            // The name has the pattern JMI_<barcode>_<yyyy-MM-dd_HHmmss>.jpg, so
                            // each photo is tied to the current code ("/" in the code becomes "_",
                            // so the file stays in the photo folder). Two captures in the same
                            // second for the same code would produce the same name.
                            tmp_photo_name = String.Format("JMI_{1}_{0}.jpg", DateTime.Now.ToString("yyyy-MM-dd_HHmmss"), txtkodkreskowy.Text.Replace('/', '_'));
                            MyApp._file = new Java.IO.File(MyApp._dir, tmp_photo_name);
                            // The empty file exists from now on; UsuwaniePustegoZdjecia deletes it
                            // if the capture is cancelled.
                            MyApp._file.CreateNewFile();
                            // The camera runs in another app, so it gets a content URI from
                            // FileProvider; the authority string must match the provider declared
                            // for the app.
                            Android.Net.Uri photoURI = FileProvider.GetUriForFile(this, BranoNo.Configuration.ParametryGlobal.UpdateProvider, MyApp._file);
                                //odpowiedzialność za zostanie zapisany plik i na zewnątrz i na wewnątrz
 #pragma warning disable CS0618 // Typ lub składowa jest przestarza
                            intent_CameraPhoto.PutExtra(MediaStore.ExtraOutput, photoURI);
 #pragma warning restore CS0618 // Typ lub składowa jest przestarza
                            // Returns at once, so the LoadKodInfo call below runs before the photo
                            // is taken.
                            StartActivityForResult(intent_CameraPhoto, 0);
                        }
                        catch (Exception ex)
                        {
                            string comm = this.GetString(Resource.String.massege_blad_robienia_zdjecia);
                            localMessage.ShowMessage(comm + " " + ex.Message, true);
                        }
                        LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.massegeWczytywanieKodu), false, -1);
                    }
                    else
                    {
                        localMessage.ShowMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.massegeSekretne)), true);
                    }
                }
                else
                {
                    localMessage.ShowMessage("This function needs access to camera and storage", true);
                }
              
            }
            catch (Exception ex)
            {
                string comm = this.GetString(Resource.String.massege_blad_robienia_zdjecia);
                localMessage.ShowMessage(comm + " " + ex.Message, true);
            }
        }

        /// <summary>
        /// Builds a fresh popup menu on every long press, anchored to the first visible row. Any
        /// previous menu is closed and disposed first, so only one exists at a time.
        /// </summary>
        void lv_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            int pos = 0;
            if (e.Position + 1 <= lv_photos.Count)
            {
                pos = e.Position + 1;
            }


            //tworzenie menu pojedynczej pozycji
            // This constructor is used to create the PopupMenu for API level 11 and higher.
            try
            {
                if (menu_docpoz != null)
                {
                    menu_docpoz.Menu.Close();
                    menu_docpoz.Dispose();
                    menu_docpoz = null;
                }

                // The constructor with gravity is tried first; if it throws, the two-argument
                // constructor is used instead.
                menu_docpoz = new PopupMenu(this, lv_photos.GetChildAt(0), GravityFlags.Right);
            }
            catch
            {
                menu_docpoz = new PopupMenu(this, lv_photos.GetChildAt(0));
            }


            // Reaches the popup's internal mPopup field by reflection and calls
            // setForceShowIcon(true) so the icon is drawn next to the menu text.
            Java.Lang.Reflect.Field mFieldPopup = menu_docpoz.Class.GetDeclaredField("mPopup");
            mFieldPopup.Accessible = true;
            Java.Lang.Object mPopup = mFieldPopup.Get(menu_docpoz);
            Java.Lang.Reflect.Method mMethodShowIcon = mPopup.Class.GetDeclaredMethod("setForceShowIcon", new Java.Lang.Class[] { Java.Lang.Boolean.Type });
            mMethodShowIcon.Invoke(mPopup, new Java.Lang.Object[] { true });

            // The menu resource is inflated and then cleared, leaving only the single delete entry
            // added below.
            menu_docpoz.Inflate(Resource.Menu.OodczytuPoz_Menu);
            menu_docpoz.Menu.Clear();

            menu_docpoz.Menu.Add("   " + GetString(Resource.String.massege_usun_zdjecie));
            menu_docpoz.Menu.GetItem(0).SetIcon(Resource.Drawable.icons8_error_20);

            menu_docpoz.MenuItemClick += (s1, arg1) =>
            {
                // Deletion is offered only when Par02_grupuj is off; otherwise a toast says the
                // function is not available.
                if (Parametry.Par02_grupuj == false)
                {
                    // The clicked item is recognised by comparing its title with the first item's
                    // title.
                    if (arg1.Item.TitleFormatted.ToString() == menu_docpoz.Menu.GetItem(0).TitleFormatted.ToString())
                    {
                        RunOnUiThread(() => { menu_docpoz.Menu.Close(); });
                        // e.Position is used directly as the index into listPhotosItems, which the
                        // adapter is built from.
                        UsuwaniePozycji(e.Position);
                    }
                }
                else
                {
                    Android.Widget.Toast.MakeText(this, GetString(Resource.String.massege_brak_wtej_funkcji), Android.Widget.ToastLength.Long).Show();
                }
                
            };
            menu_docpoz.DismissEvent += (s2, arg2) =>
            {
            };
            menu_docpoz.Show();
        }

        /// <summary>
        /// Deletes MyApp._file only when it exists on disk and no decoded bitmap is held, meaning
        /// _bitmap is null or has a zero byte count. It then rescans the path so the media store
        /// forgets the file.
        /// </summary>
        public void UsuwaniePustegoZdjecia()
        {
            if (System.IO.File.Exists(MyApp._file.ToString()))
            {
                if ((MyApp._bitmap?.ByteCount == 0) || (MyApp._bitmap == null))
                {
                    System.IO.File.Delete(MyApp._file.ToString());
                    RunOnUiThread(() =>
                    {
                        //ustawia informacje, że bitmapa została usunięta
                        Android.Media.MediaScannerConnection.ScanFile(this, new string[] { MyApp._file.ToString() }, null, null);
                    });
                }
            }
        }

        /// <summary>
        /// Asks for confirmation before deleting. On yes, the path is rebuilt from MyApp._dir and
        /// the stored name, and MyApp._file is reassigned. The list entry is removed and the
        /// adapter rebuilt only if the file still exists, so a missing file leaves the list
        /// unchanged. On no, a click is performed on the same row.
        /// </summary>
        public void UsuwaniePozycji(int no)
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.SetTitle(GetString(Resource.String.app_name));
            builder.SetMessage(string.Format("{0} {1}?", GetString(Resource.String.massege_usun_zdjecie), listPhotosItems[no].photo_name));
            builder.SetPositiveButton(GetString(Resource.String.tak), (sender, args) =>
            {
                MyApp._file = new Java.IO.File(MyApp._dir, listPhotosItems[no].photo_name);
                if (System.IO.File.Exists(MyApp._file.ToString()))
                {
                    System.IO.File.Delete(MyApp._file.ToString());
                    listPhotosItems.RemoveAt(no);
                    RunOnUiThread(() =>
                    {
                        //ustawia informacje, że bitmapa została usunięta
                        Android.Media.MediaScannerConnection.ScanFile(this, new string[] { MyApp._file.ToString() }, null, null);
                    });
                    lv_photos.Adapter = new SQLiteBaseAdapter_ReadPhotos(this, listPhotosItems);
                }
            });
            builder.SetNeutralButton(GetString(Resource.String.nie), (sender, args) =>
            {
                lv_photos.PerformItemClick(lv_photos, no, lv_photos.GetItemIdAtPosition(no));
            });

            Dialog dialog = builder.Create();
            dialog.Show();
        }

        /// <summary>
        /// The counter lives in static Parametry, so it outlives this activity. With MaxIle 1 and
        /// the counter starting at 0, the first call raises it to 1 and is allowed, and the second
        /// raises it to 2 and is refused. Outside demo mode the counter is untouched and the method
        /// returns false.
        /// </summary>
        private bool DemoPrzekroczonaIlosc()
        {
            bool bylaPrzekroczona = false;
            int MaxIle = 1;

            if (Par_local_demo)
            {
                Parametry.Par0_demo1_zdjecia_ilosc_odczytow++;
                if (Parametry.Par0_demo1_zdjecia_ilosc_odczytow > MaxIle)
                {
                    bylaPrzekroczona = true;
                }
            }
            return bylaPrzekroczona;
        }

        /// <summary>
        /// Formats 1.1 in the current culture and strips the ones, leaving the separator: "1.1"
        /// gives "." and "1,1" gives ",", and the other character is set to the opposite one. Any
        /// other separator leaves Par_przecinek_nook_char at its starting ",".
        /// </summary>
        private void SprawdzPrzecinek()
        {
            double t1 = 1.1;//zamienić , na kropkę gdy potrzeba
            Par_przecinek_ok_char = t1.ToString().Replace("1", "");
            if (Par_przecinek_ok_char == ".")
            {
                Par_przecinek_nook_char = ",";
            }
            else if (Par_przecinek_ok_char == ",")
            {
                Par_przecinek_nook_char = ".";
            }
        }

        /// <summary>
        /// The button is visible only when both the parameter and the argument are true.
        /// </summary>
        private void ShowImagerButtonReader(bool pokaz)
        {
            if ((Par_local_pokazywac_imager & pokaz))
                btnSkaner.Visibility = ViewStates.Visible;
            else
                btnSkaner.Visibility = ViewStates.Invisible;
        }

        #region timer
        /// <summary>
        /// Runs on the timer's thread and stops the timer first, so the keyboard is hidden once.
        /// </summary>
        protected void t_Elapsed(Object sender, ElapsedEventArgs e)
        {
            t.Stop();
            HideKeyboard(txtOdczytanyKod);
        }
        #endregion

        #region keyboard_function
        /// <summary>
        /// Focus is requested first so the forced soft input attaches to this view.
        /// </summary>
        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            var inputMethodManager = Application.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            inputMethodManager.ShowSoftInput(pView, Android.Views.InputMethods.ShowFlags.Forced);
            inputMethodManager.ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);
        }

        /// <summary>
        /// Hiding works through the view's window token, so the view must be attached to a window.
        /// </summary>
        public void HideKeyboard(View pView)
        {
            var inputMethodManager = Application.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            inputMethodManager.HideSoftInputFromWindow(pView.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }
        #endregion

        /// <summary>
        /// Sends the back key through the same path as the on-screen back button, which finishes
        /// the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            btnBack.CallOnClick();
        }

        /// <summary>
        /// Enter sets enter_po_odczycie and runs the confirm button's handler; other keys are left
        /// unhandled so the EditText processes them itself.
        /// </summary>
        private void TxtOdczytanyKod_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter)
            {
                enter_po_odczycie = true;
                btnAfterRead.CallOnClick();
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Restores the input state after a code or photo action: it shows the imager button if
        /// allowed, enables back and the field, focuses the field and hides the keyboard. Any
        /// exception is shown as a message.
        /// </summary>
        private void LoadKodInfo(string szukany_kod_temp, string komunikat, bool p9_po_akceptacji, int p9_wartosc)
        {
            string wynik = "";
            try
            {
                ShowImagerButtonReader(true);
                btnBack.Enabled = true;
                txtOdczytanyKod.Enabled = true;
                txtOdczytanyKod.RequestFocus();
                HideKeyboard(txtOdczytanyKod);
            }
            catch (Exception ex)
            {
                localMessage.ShowMessage(ex.Message, true);
            }
        }

        /// <summary>
        /// Empties the text field and opens the ZXing scanner. A null result, as when the scan is
        /// cancelled, changes nothing; otherwise the read text becomes the current code used in
        /// later photo names. Errors are shown as a toast.
        /// </summary>
        private async void RunSkanerAsync()
        {
            txtOdczytanyKod.Text = "";
            #region Odczyt kodu
            try
            {
                MobileBarcodeScanner scanner = new MobileBarcodeScanner();
                ZXing.Result result;
                result = await scanner.Scan();
                if (result != null)
                {
                    txtkodkreskowy.Text = result.ToString();
                    LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.massegeWczytywanieKodu), false, -1);
                }

            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(this.ApplicationContext, ex.Message, Android.Widget.ToastLength.Long).Show();
            }
            #endregion


        }
    }
}
