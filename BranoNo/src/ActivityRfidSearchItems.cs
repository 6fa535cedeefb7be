/*
 * Runs a dialog-style Android screen that collects RFID tags from a shared Zebra reader provider,
 * looks each tag up in the local SQLite database and can write the collected tags into the current
 * document. OnCreate connects the static provider, subscribes the activity's handlers through
 * UpdateIn and wires the views. The reader trigger starts and stops inventory, and each batch of
 * reads goes through TagReadEvent, which filters tags by identification mode and EPC prefix and
 * then merges them on the UI thread into listItemsAdapter, the list the ListView shows. Sending
 * tags opens a chooser whose result code picks the insert mode. Closing unsubscribes the handlers
 * and disconnects the shared provider.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using BranoNo.Services.LocalDB;
using BranoNo.DataStructures;
using BranoNo.Configuration;
using System.Timers;
using BranoNo.Utilities;
using Android.Views.InputMethods;
using Android.Text;
using ZXing.Mobile;
using Xamarin.Essentials;
using Android.App;
using Android.Content;
using Java.IO;
using System.Linq;
using Android.Runtime;

namespace BranoNo
{
    [Activity(Label = "Wyszukiwanie produktów Rfid"
           , Theme = "@android:style/Theme.DeviceDefault.Light.Dialog"
           , LaunchMode = Android.Content.PM.LaunchMode.SingleTop
          )]
    public class ActivityRfidSearchItems : Activity
    {
        /// <summary>
        /// Static, so every instance of this screen and ActivityRfidLocate's caller share one
        /// reader; RfidInit replaces it on each OnCreate and Dispose disconnects it.
        /// </summary>
        public static RfidReader.IRfidProvider RfidProvider;
        private SQLiteHelper dbVals;
        private ProgressBar progressBar;
        private LinearLayout titleLayout;
        private Button btnSearch, btnHome, btnTagAddTest;
        private ImageButton btnSkaner,
             btnClearTags,
            btnTagsToDoc,
            btnBack;
        private EditText txtSearch,
            txtTransmitPowerIndex;
        private TextView
            txtFilter,
            qtyTags;
        private string filterDocOpis = string.Empty;
        /// <summary>
        /// Filled in OnCreate with "? " plus a resource string; the lookup methods treat a database
        /// name equal to this text as "product not found".
        /// </summary>
        private string txt_NoItemInBase = string.Empty;
        private ListView lv;
        private TextView _lblHeader, _lr_docsType;
        IList<DocTable1> listDocs;
        /// <summary>
        /// The list the adapter displays and the merge target of TagReadEvent; it must stay a List
        /// because several places cast it to List when building the adapter.
        /// </summary>
        IList<RfidSearchProductsTable> listItemsAdapter;
        IList<RfidSearchProductsTable> listItems;
        PopupMenu menu;
        PopupMenu menu_doc_type_change;
        Utilities.Message localMessage;
        TableLayout searchLayout;


        TagDataTranslation.TDTEngine engineRFID_TDTEngine = new TagDataTranslation.TDTEngine();

        /// <summary>
        /// Copied once when the instance is built, so TagReadEvent keeps using the values from that
        /// moment even if the parameters change later, while the test button and the insert read
        /// Parametry directly.
        /// </summary>
        private string local_Par513_RfidEPCPrefixes = Parametry.Par513_RfidEPCPrefixes;
        private bool local_Par513_RfidIdentyficationEPC = Parametry.Par513_RfidIdentyficationEPC;
        /// <summary>
        /// Guards UpdateIn and UpdateOut so the provider handlers are attached at most once and
        /// only detached when attached.
        /// </summary>
        private bool AddedEvents;
        private static string SCAN = "com.google.zxing.client.android";

        bool Par_local_pokazywac_imager;

        int qtyTagTestClick;
        DateTime qtyTagTestClickFirst;

        /// <summary>
        /// Serializes trigger start and stop calls, which can arrive from the reader on a thread
        /// other than the UI thread.
        /// </summary>
        readonly object rfidTriggerEventLock = new object();
        readonly object tagReadLock = new object();

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            // Re-attaches the reader handlers that UpdateOut removed when another activity, such
            // as the locate screen, was opened on top of this one.
            UpdateIn();
        }

        protected override void OnCreate(Bundle bundle)
        {
            // The provider is created and connected and the handlers attached before the layout
            // exists; reader callbacks that touch views go through RunOnUiThread, so they run
            // after OnCreate finishes.
            RfidInit();
            System.Threading.Thread.Sleep(1000);

            UpdateIn();

            // Must be set before any tag lookup, because the lookups compare database names
            // against it.
            txt_NoItemInBase = "? " + GetString(Resource.String.b_spojnik2);

            base.OnCreate(bundle);

            // Create your application here
            SetContentView(Resource.Layout.ActivityRfidSearchItems);
            SetUpActivityElements();

            // With the parameter off, the field gets no input type so focusing it does not raise
            // the soft keyboard; tapping it still opens the keyboard through ShowKeyboard.
            if (Parametry.Par52_focus_OnBarcodeInput == false)
            {
                txtSearch.SetRawInputType(InputTypes.Null);
            }
            txtSearch.RequestFocus();

            txtSearch.KeyPress += TxtSearch_KeyPress;
            txtSearch.Click += (object e, EventArgs i) =>
            {
                ShowKeyboard(txtSearch);
            };

            localMessage = new Utilities.Message(this);

            btnBack.Click += delegate
            {
                Close(Result.Canceled);
            };

            // The test button simulates reads without hardware; the click checks the
            // identification mode at click time to decide which kind of fake tag to inject.
            btnTagAddTest.Visibility = Parametry.Par57_RFID_ShowAddTagTestButton ? ViewStates.Visible : ViewStates.Gone;

            btnTagAddTest.Click += delegate
            {
                if (Parametry.Par513_RfidIdentyficationEPC)
                {
                    RunRfidTestAddTags_Epc();
                    return;
                }
                RunRfidTestAddTags_TagId();
                return;
            };

            btnClearTags.Click += delegate
            {
                ClearTags();
            };

            btnTagsToDoc.Click += delegate
            {
                TagsToDoc();
            };

            Par_local_pokazywac_imager = Parametry.Par0_pokazywac_scan_from_imager;

            // For the RFD8500 the transmit power field is not filled in SetUpActivityElements;
            // instead a timer fills it once, five seconds after creation.
            if (RfidProvider.RfidDeviceType == RfidReader.RfidDeviceTypes.RFD8500) 
            {
                t = new System.Timers.Timer();
                t.Interval = 5000; // In milliseconds here
                t.Elapsed += t_Elapsed;
                t.Start();
            }
        }



        void HandleExceptions(object sender, System.UnhandledExceptionEventArgs e)
        {
            Android.Widget.Toast.MakeText(this.ApplicationContext, "TEST", ToastLength.Long).Show();
        }

        void HandleAndroidException(object sender, Android.Runtime.RaiseThrowableEventArgs e)
        {
            Android.Widget.Toast.MakeText(this.ApplicationContext, $"{e.Exception.Message.ToString()}", ToastLength.Long).Show();
        }

        System.Timers.Timer t;
        /// <summary>
        /// System.Timers raises Elapsed on a thread pool thread, so the timer is stopped first to
        /// make it fire only once and the view is updated through RunOnUiThread.
        /// </summary>
        protected void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            t.Stop();
            RunOnUiThread(() =>
            {
                // A saved power value wins over the reader's current value; setting the text
                // raises TextChanged, which pushes the value to the reader.
                if (!String.IsNullOrEmpty(Parametry.Par513_RfidTransmitPower))
                {
                    txtTransmitPowerIndex.Text = Parametry.Par513_RfidTransmitPower;
                }
                else
                {
                    txtTransmitPowerIndex.Text = $"{RfidProvider.GetTransmitPowerIndex()}";
                }
            });
        }

        /// <summary>
        /// Applies the typed power index to the reader and saves it as a parameter only when it
        /// differs from the stored one. An empty field is ignored; text that is not a number from 0
        /// to 65535 makes UInt16.Parse throw, which is caught and shown as a toast, e.g. "300" sets
        /// index 300 while "abc" or "70000" only shows the error.
        /// </summary>
        private void TxtTransmitPowerIndex_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                if (!String.IsNullOrEmpty(txtTransmitPowerIndex.Text))
                {
                    RfidProvider.SetTransmitPowerIndex(UInt16.Parse(txtTransmitPowerIndex.Text));

                    if (txtTransmitPowerIndex.Text != Parametry.Par513_RfidTransmitPower)
                    {
                        Parametry.Par513_RfidTransmitPower = txtTransmitPowerIndex.Text;
                        Parametry.SaveParameters();
                    }

                }
            }

            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
                    Android.Widget.Toast.MakeText(this.ApplicationContext, $"SetTransmitPowerIndex {ex.Message}", ToastLength.Long).Show();
                });

            };
        }

        // Metoda Inicjalizuje widok na aktywnosci
        private void SetUpActivityElements()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);

            txtSearch = FindViewById<EditText>(Resource.Id.txtSearch);
            txtFilter = FindViewById<TextView>(Resource.Id.txtFilter);
            searchLayout = FindViewById<TableLayout>(Resource.Id.searchLayout);
            btnTagAddTest = FindViewById<Button>(Resource.Id.btnTagAddTest);
            lv = FindViewById<ListView>(Resource.Id.lv);
            txtSearch = FindViewById<EditText>(Resource.Id.txtSearch);
            txtTransmitPowerIndex = FindViewById<EditText>(Resource.Id.txtTransmitPowerIndex);
            // The handler is attached before the initial text is set, so filling the field below
            // also sends that value to the reader.
            txtTransmitPowerIndex.TextChanged += TxtTransmitPowerIndex_TextChanged;
            if (RfidProvider.RfidDeviceType != RfidReader.RfidDeviceTypes.RFD8500)
            {
                if (!String.IsNullOrEmpty(Parametry.Par513_RfidTransmitPower))
                {
                    txtTransmitPowerIndex.Text = Parametry.Par513_RfidTransmitPower;
                }
                else
                {
                    txtTransmitPowerIndex.Text = $"{RfidProvider.GetTransmitPowerIndex()}";
                }
            }
           
            qtyTags = FindViewById<TextView>(Resource.Id.qtyTags);
            btnClearTags = FindViewById<ImageButton>(Resource.Id.btnClearTags);
            btnTagsToDoc = FindViewById<ImageButton>(Resource.Id.btnTagsToDoc);

            titleLayout = FindViewById<LinearLayout>(Resource.Id.titleLayout);

            titleLayout.Visibility = ViewStates.Gone;

            // The lists are only created when missing, so a repeat call keeps the tags already
            // collected.
            if (listItems == null)
            {
                listItems = new List<RfidSearchProductsTable>();
            }
            if (listItemsAdapter == null)
            {
                listItemsAdapter = new List<RfidSearchProductsTable>();
            }
            // The adapter wraps the same list instance that TagReadEvent and ClearTags modify.
            lv.Adapter = new RfidSearchProductsListAdapter(this, (List<RfidSearchProductsTable>)listItemsAdapter);
            lv.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lv_ItemClick);
            lv.ItemLongClick += new EventHandler<AdapterView.ItemLongClickEventArgs>(lv_ItemLongClick);

            _lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            _lblHeader.Text = GetString(Resource.String.TrescMenu20) + " - " + GetString(Resource.String.Tresc35);

            txtSearch.Hint = GetString(Resource.String.Tresc221);

            SetTitle(Resource.String.TrescMenu20);

            ShowFilter();
        }

        
        /// <summary>
        /// The hardware back key acts only through btnBack, and only while that button is enabled
        /// and visible; otherwise it does nothing because the base method is not called.
        /// </summary>
        public override void OnBackPressed() //default back button
        {
            if (btnBack.Enabled==true && btnBack.Visibility == ViewStates.Visible)
            {
                btnBack.CallOnClick();
            }
        }

        /// <summary>
        /// Order matters: handlers are detached, the result is set before Finish so the caller
        /// receives it, and Dispose then disconnects the shared reader, which the next OnCreate
        /// reconnects.
        /// </summary>
        private void Close(Android.App.Result result)
        {
            UpdateOut();
            SetResult(result);
            Finish();
            Dispose();
        }

        /// <summary>
        /// Opens the ZXing camera scanner; the search box is cleared first, and a null result, as
        /// when the scan is cancelled, leaves it empty without searching.
        /// </summary>
        private async void RunSkanerAsync()
        {
            txtSearch.Text = "";


            try
            {
                MobileBarcodeScanner scanner = new MobileBarcodeScanner();
                var result = await scanner.Scan();

                if (result != null)
                {
                    txtSearch.Text = $"{result.ToString()}";

                    // Plays a feedback sound from the shared sound pool before the scanned text is
                    // moved into the filter.
                    SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[2], 1, 1, 1, 0, 1);
                    SearchDoc();
                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show();
            }

        }

        /// <summary>
        /// Injects one fake read as if the reader reported it. tagid comes from Random.Next(1000,
        /// 1005), whose upper bound is exclusive, so there are at most five distinct test TIDs; for
        /// 1003 the TID is "1003" and the EPC is "1003A3A4A5A6A7A8A9101112".
        /// </summary>
        private async void RunRfidTestAddTags_TagId()
        {
            try
            {
                Random rand = new Random();
                int lower = 1000, upper = 1005;
                int tagid = rand.Next(lower, upper);
                string epc = $"{tagid}A3A4A5A6A7A8A9101112";
                RfidReader.TagItem[] tag = new RfidReader.TagItem[] { new RfidReader.TagItem($"{tagid}", epc, 65, -72) };
                // A null sender marks the call as local; TagReadEvent does not use the sender.
                TagReadEvent(null, tag);
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show();
            }
        }

        int epc_testNo;
        /// <summary>
        /// Injects the fixed test EPCs in turn, using the same string as TID and EPC; epc_testNo
        /// steps 0, 1, 2 and then wraps back to 0.
        /// </summary>
        private async void RunRfidTestAddTags_Epc()
        {
            try
            {
                string[] epctestValues = new string[] {
                    "3034DF63943F0DC0000003E9"
                    ,"3418C3500000000000000C1D"
                    ,"330DE2A4A54000978411B9B6"
                };
                RfidReader.TagItem[] tag = new RfidReader.TagItem[] { 
                new RfidReader.TagItem($"{epctestValues[epc_testNo]}", $"{epctestValues[epc_testNo]}", 65, -72) 
                };
                TagReadEvent(null, tag);
                if (epc_testNo < (epctestValues.Length-1))
                {
                    epc_testNo = epc_testNo + 1;
                } 
                else
                {
                    epc_testNo = 0;
                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Converts the hex EPC to binary and translates it as a 96-bit tag into the LEGACY
        /// representation. Any failure, including a null or malformed EPC, returns an empty string,
        /// which makes TagReadEvent fall back to the TID lookup.
        /// </summary>
        string GetInfoByTagEPC(string tagepc)
        {
            try
            {
                if (engineRFID_TDTEngine == null)
                {
                    engineRFID_TDTEngine = new TagDataTranslation.TDTEngine();
                }
                string tagBin;
                tagBin = engineRFID_TDTEngine.HexToBinary(tagepc ?? "");

                string Options;
                Options = "tagLength=96";
                string res;
                res = engineRFID_TDTEngine.Translate(tagBin, Options, "LEGACY");

                return res;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// An empty prefix setting accepts every tag. Otherwise the setting is split on ';' and the
        /// tag passes if its EPC starts with any prefix, e.g. "30;34" accepts an EPC starting with
        /// "34". An EPC shorter than a prefix or a null EPC throws inside the loop and the whole
        /// check returns false, and an empty entry such as from a trailing ';' matches every EPC.
        /// </summary>
        bool GetIsTagEpcInPrefixes(string tagEpc)
        {
            try
            {
                if (string.IsNullOrEmpty(local_Par513_RfidEPCPrefixes)) return true; //na tym etapie nie mozemy tego badać dalej
                bool result = false;
                string[] prefixes = local_Par513_RfidEPCPrefixes.Split(';');
                for (int i = 0; i < prefixes.Length; i++)
                {
                    if (prefixes[i] == tagEpc.Substring(0, prefixes[i].Length))
                    {
                        result = true;
                    }
                }
                return result;
            }
            catch
            {
                return false;
            }
        }

        (string, bool, string) GetProductNameByTagID(string tagId)
        {
            if (dbVals == null)
            {
                dbVals = new SQLiteHelper(this);
            }

            try
            {
                // Takes the first row of the lookup; an empty result throws on index 0 and ends in
                // the catch, giving (empty, false, empty).
                IList<Table_ReadCodeInfoSimple> readCodeInfoSimple = dbVals.GetReadCodeInfoSimple(tagId, 0, "");
                // Found means the name differs from the not-found placeholder; only then is the
                // stored barcode returned, otherwise an empty code.
                bool result = readCodeInfoSimple[0].Nazwa != txt_NoItemInBase ? true : false;
                string codeInBase = result == true ? readCodeInfoSimple[0].KodKreskowy : string.Empty;
                return new ValueTuple<string, bool, string>(readCodeInfoSimple[0].Nazwa, result, codeInBase);
            }
            catch
            {
                return (string.Empty, false, string.Empty);
            }
        }

        /// <summary>
        /// Reports whether the current document already has a position whose barcode equals the
        /// TID; a failed query counts as not on the document.
        /// </summary>
        bool GetIsTagOnDocPositionsByTagID(string tagId)
        {
            bool result = false;
            if (dbVals == null)
            {
                dbVals = new SQLiteHelper(this);
            }
            try
            {
                var c = dbVals.getTable2PosByDocIdAndKodKreskowy(Parametry.DocId, tagId);
                if (c.Count > 0)
                {
                    result = true;
                }
            }
            catch
            {
            }

             return result;
        }

        (string, bool, string) GetProductNameByTagEpcDecode(string epc_decodes)
        {
            // Only the first ';'-separated field of the translated EPC is used, and the id is
            // everything after its first '='; for a field "key=12345" the id is "12345". With no
            // '=' IndexOf returns -1 and the whole field is used.
            string[] epc_decodesvalues = epc_decodes.Split(";");
            string tagId;

            if (dbVals == null)
            {
                dbVals = new SQLiteHelper(this);
            }

            try
            {
                int equalsIndex = epc_decodesvalues[0].IndexOf("=");
                int lastIndex = epc_decodesvalues[0].Length - 1;

                tagId = epc_decodesvalues[0].Substring(equalsIndex + 1, epc_decodesvalues[0].Length - equalsIndex - 1);
                IList<Table_ReadCodeInfoSimple> readCodeInfoSimple = dbVals.GetReadCodeInfoSimple(tagId, 0, "");
                bool result = readCodeInfoSimple[0].Nazwa != txt_NoItemInBase ? true : false;
                // When the full id is unknown, the lookup is retried with its first character
                // dropped, e.g. "12345" becomes "2345".
                if (result == false)
                {
                    //usuwam 1 kod

                    string tagIdShortenByOne = tagId.Substring(1, tagId.Length-1 );
                    readCodeInfoSimple = dbVals.GetReadCodeInfoSimple(tagIdShortenByOne, 0, "");
                    result = readCodeInfoSimple[0].Nazwa != txt_NoItemInBase ? true : false;
                }
                // Unlike the TID lookup, a not-found tag here still reports the decoded id as its
                // code.
                string codeInBase = result == true ? readCodeInfoSimple[0].KodKreskowy : tagId;
                return new ValueTuple<string, bool, string>(readCodeInfoSimple[0].Nazwa, result, codeInBase);
            }
            catch (Exception)
            {
                return (string.Empty, false, string.Empty);
            }
        }


        /// <summary>
        /// TagReadEvent passes the raw EPC here, not the translated string, and it is matched
        /// against the extended positions of the current document; a failed query counts as not on
        /// the document.
        /// </summary>
        bool GetIsTagOnDocPositionsByTagEpcDecode(string epc_decodes)
        {
            bool result = false;
            if (dbVals == null)
            {
                dbVals = new SQLiteHelper(this);
            }
            try
            {
                var c = dbVals.getTable2ExtendPosByDocIdAndEpc(Parametry.DocId, epc_decodes);
                if (c.Count > 0)
                {
                    result = true;
                }
            }
            catch
            {
            }

            return result;
        }


        async void RfidGetQtyTags()
        {
            // Shows the number of distinct tags in the displayed list.
            qtyTags.Text = $"{listItemsAdapter.Count}";
        }

        /// <summary>
        /// The insert method follows the global identification mode, and the insert mode comes from
        /// the chooser's result. On success the screen closes with Ok; on an exception the message
        /// is shown and the screen stays open with its tags.
        /// </summary>
        async void RfidTagsInsertToDoc(IList<RfidSearchProductsTable> tags, Parametry.EnumRfidTagsToDoc enumRttd)
        {
            try
            {
                if (Parametry.Par513_RfidIdentyficationEPC == false)
                {
                    var res = dbVals.InsertDocPosFromTagsToLocal(tags, enumRttd, Parametry.DocId);
                }
                else
                {
                    var res = dbVals.InsertDocPosFromTagsByEpcToLocal(tags, enumRttd, Parametry.DocId);
                }

                Close(Android.App.Result.Ok);
            }
            catch (Exception ex)
            {
                localMessage.ShowMessage(ex.Message ?? "", true);
            }
        }

        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            InputMethodManager inputMethodManager = ApplicationContext.GetSystemService(InputMethodService) as InputMethodManager;
            // Both forced show and toggle are used because the search field may have no input
            // type, in which case focusing alone does not raise the keyboard.
            inputMethodManager.ShowSoftInput(pView, ShowFlags.Forced);
            inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        public void HideKeyboard(View pView)
        {
            InputMethodManager inputMethodManager = ApplicationContext.GetSystemService(InputMethodService) as InputMethodManager;
            inputMethodManager.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }


        private void ShowFilter()
        {
            txtFilter.Text = GetString(Resource.String.txt3) + " : " + filterDocOpis;
        }

        /// <summary>
        /// Moves the typed text into the filter label and empties the input for the next entry.
        /// </summary>
        private void SearchDoc()
        {

            HideKeyboard(txtSearch);
            filterDocOpis = txtSearch.Text;
            ShowFilter();
            txtSearch.Text = "";

        }

        void TxtSearch_KeyPress(object sender, Android.Views.View.KeyEventArgs e)
        {
            // Enter runs the search; every other key is handed back to the EditText so normal
            // typing still works.
            if (e.KeyCode == Android.Views.Keycode.Enter)
            {
                SearchDoc();
            }
            else
                e.Handled = false;
        }


        /// <summary>
        /// Opening a new document is refused when only one document is allowed and the list already
        /// has rows; otherwise it is allowed when demo mode is off or there are fewer than three
        /// rows. The new-document screen is started and this one finished, and an exception while
        /// starting is shown in an alert.
        /// </summary>
        private void ShowNewDoc()
        {
            string err_txt = "";
            
            if (Parametry.Par51_OgraniczenieDoJednegoDokumentu == true && lv.Count > 0)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle(GetString(Resource.String.TrescMenu20));
                builder.SetMessage(GetString(Resource.String.TrescBladMozliwyJedenDokument));
                builder.SetPositiveButton(GetString(Resource.String.OK), (senderAlert, args) =>
                {

                });

                Dialog dialog = builder.Create();
                dialog.Show();


                return;
            }

            if (Parametry.Par0_demo1_dokumenty == false || lv.Count < 3)
            {

                try
                {

                    // docelowo nowa aktywnosc
                    Parametry.Par06_last_docname = "";
                    Intent newDoc = new Intent(this, typeof(BranoNo.ActivityDokumentAdd));

                    this.StartActivity(newDoc);
                    this.Finish();
                }
                catch (Exception ex)
                {
                    err_txt = ex.Message;
                }

            }
            else
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle(GetString(Resource.String.TrescMenu20));
                builder.SetMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.Tresc151)));
                builder.SetPositiveButton(GetString(Resource.String.OK), (senderAlert, args) =>
                {

                });

                Dialog dialog = builder.Create();
                dialog.Show();
            }

            if (err_txt.Length > 0)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle(GetString(Resource.String.TrescMenu20));
                builder.SetMessage(err_txt);
                builder.SetPositiveButton(GetString(Resource.String.OK), (senderAlert, args) =>
                {

                });

                Dialog dialog = builder.Create();
                dialog.Show();
            }
        }


        /// <summary>
        /// Swaps the list to a document adapter over listDocs, resets the grouping, filter, search
        /// and sort parameters to their defaults, and scrolls to the position stored as the last
        /// document id.
        /// </summary>
        private void LoadDocsList()
        {
            // listview
            var db = new SQLiteHelper(this);
            try
            {

                this.lv.Adapter = new SQLiteBaseAdapter_ReadDocs(this, listDocs);

                Parametry.Par02_grupuj = false; //zapamiętaj

                Parametry.Par02_grupuj = false;
                Parametry.Par03_tylkoniezgodne = false;
                Parametry.Par04_trybszukania = false;

                Parametry.Par07_sortujpoodczycie = Parametry.Par07_sortujpoodczycie_default;

                Parametry.Par05_filtr_tryb_szukania = "";
                Parametry.Par06_last_kod = "";

                this.lv.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lv_ItemClick);
                this.lv.ItemLongClick += new EventHandler<AdapterView.ItemLongClickEventArgs>(lv_ItemLongClick);

                int visPos = Parametry.Par06_last_docid;

                lv.SetSelection(visPos);
            }
            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
                    Android.Widget.Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show();
                });

            }

        }

        private void lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            RfidSearchProductsTable item = listItemsAdapter[e.Position];

        }

        private void lv_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // The locate screen receives the chosen row through a static field, so it must be set
            // before the activity starts.
            ActivityRfidLocate.RfidInventoryTable = listItemsAdapter[e.Position];

            Intent newMenuKateg = new Intent(this, typeof(ActivityRfidLocate));

            this.StartActivity(newMenuKateg);
            // Detaching here stops this screen from consuming tag reads while the locate screen
            // runs; OnRestart attaches them again on return.
            UpdateOut();
        }

        public void TagsToDoc()
        {
            // With no collected tags a message is shown instead of the chooser; a null list skips
            // this check, because a lifted comparison with null is false.
            if (listItemsAdapter?.Count < 1)
            {
                localMessage.ShowMessage(GetString(Resource.String.Tresc10), true);
                return;
            }
            Intent newActiv = new Intent(this, typeof(ActivityTagsToDocChoose));
            // The chooser's answer arrives in OnActivityResult; the request code is not checked
            // there.
            StartActivityForResult(newActiv, 0);
        }

        public void ClearTags()
        {
            // The new adapter wraps the same list, so clearing that list below empties the view
            // too.
            lv.Adapter = new RfidSearchProductsListAdapter(this, (List<RfidSearchProductsTable>)listItemsAdapter);
            lv.DeferNotifyDataSetChanged();
            
            RunOnUiThread(() =>
            {
                // listItems is cleared together with the displayed list so both start empty for
                // the next read.
                listItems.Clear();
                listItemsAdapter.Clear();
                lv.DeferNotifyDataSetChanged();
                RfidGetQtyTags();
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            // Any result other than Canceled is cast straight to the insert mode enum, so the
            // chooser must return one of that enum's values as its result code.
            if (resultCode == Android.App.Result.Canceled) return;
            Parametry.EnumRfidTagsToDoc resultCode2 = (Parametry.EnumRfidTagsToDoc)resultCode;
            RfidTagsInsertToDoc(listItemsAdapter, resultCode2);
        }

        public void HHTriggerEvent(object sender, bool isPressed)
        {
            // Counted outside the lock; the number only labels error toasts so consecutive trigger
            // failures can be told apart.
            rfidTriggerEventQty++;
            lock (rfidTriggerEventLock)
            {
                try
                {
                    // Holding the trigger runs inventory and releasing it stops it, so reads
                    // arrive only while the trigger is pressed.
                    if (isPressed)
                    {
                        RfidProvider.StartInventory();
                    }
                    else
                    {
                        RfidProvider.StopInventory();
                    }
                }
                catch (Exception ex)
                {
                    RunOnUiThread(() =>
                    {
                        Android.Widget.Toast.MakeText(this.ApplicationContext, $"({rfidTriggerEventQty}) HHTriggerEvent {ex.Message}", ToastLength.Long).Show();
                    });
                }
            }
        }
        int rfidTriggerEventQty = 0;
        /// <summary>
        /// Works in two steps. Under the lock, tags are filtered on the calling thread: in TID mode
        /// a tag needs a TID and in EPC mode an EPC, and in both modes the EPC must pass the prefix
        /// check. The merge is then posted to the UI thread; Android runs it at once when the
        /// caller is already on the UI thread, as the test buttons are, and queues it when the
        /// caller is a reader thread.
        /// </summary>
        public void TagReadEvent(object sender, RfidReader.TagItem[] tags)
        {
            lock (tagReadLock)
            {
                try
                {
                    IList<RfidSearchProductsTable> listItems2 = new List<RfidSearchProductsTable>();
                    foreach (RfidReader.TagItem tag in tags)
                    {
                        if ((!String.IsNullOrEmpty(tag.Tid) && local_Par513_RfidIdentyficationEPC == false) || (!String.IsNullOrEmpty(tag.Epc) && local_Par513_RfidIdentyficationEPC==true))
                        {
                            //z hasem została tylko identyfikacja po epc - stąd wzięto na sztywno epc
                            if (GetIsTagEpcInPrefixes(tag.Epc)){
                                listItems2.Add(new RfidSearchProductsTable()
                                {
                                    Epc = tag.Epc,
                                    Tid = tag.Tid,
                                    RelativeDistance = tag.RelativeDistance,
                                    Rssi = tag.Rssi
                                });

                            }

                        }
                    }
                  
                    RunOnUiThread(() =>
                    {
                        
                                foreach (RfidSearchProductsTable row in listItems2)
                                {
                                    RfidSearchProductsTable findRow = null;
                                    // Rows are keyed by TID or by EPC according to the mode copied
                                    // at construction. A row is only added when no match exists,
                                    // so the list keeps one row per key and SingleOrDefault finds
                                    // at most one.
                                    if (local_Par513_RfidIdentyficationEPC == false) 
                                    {
                                        findRow = listItemsAdapter.SingleOrDefault(n => n.Tid == row.Tid);
                                    } else
                                    {
                                        findRow = listItemsAdapter.SingleOrDefault(n => n.Epc == row.Epc);
                                    }
                                    if (findRow == null)
                                    {
                                        //sniff EPC
                                        string epc_decodefromepc = GetInfoByTagEPC(row.Epc);
                                        (string, bool, string) bases;
                                        bool isOnDoc;
                                        if (String.IsNullOrEmpty(epc_decodefromepc))
                                        {
                                            bases = GetProductNameByTagID(row.Tid);
                                            isOnDoc = GetIsTagOnDocPositionsByTagID(row.Tid);
                                        } else
                                        {
                                            bases = GetProductNameByTagEpcDecode(epc_decodefromepc);
                                            isOnDoc = GetIsTagOnDocPositionsByTagEpcDecode(row.Epc);
                                        }

                                        // Database lookups happen only the first time a tag is
                                        // seen; they run on the UI thread.
                                        listItemsAdapter.Add(new RfidSearchProductsTable()
                                        {
                                            Epc = row.Epc,
                                            Tid = row.Tid,
                                            RelativeDistance = row.RelativeDistance,
                                            Rssi = row.Rssi,
                                            Name = bases.Item1,
                                            IsInBase = bases.Item2,
                                            EpcDecode = epc_decodefromepc,
                                            CodeInBase = bases.Item3,
                                            IsAlreadyRegistered = isOnDoc
                                        });
                                    }
                                    else
                                    {
                                        // A tag read again only updates its signal values, keeping
                                        // its name and document flags from the first read.
                                        findRow.RelativeDistance = row.RelativeDistance;
                                        findRow.Rssi = row.Rssi;
                                    }
                                }

                                // The adapter is rebuilt over the same list after each batch so
                                // the view shows new and updated rows.
                                lv.Adapter = new RfidSearchProductsListAdapter(this, (List<RfidSearchProductsTable>)listItemsAdapter);
                                lv.DeferNotifyDataSetChanged();
                            
                        
                    });
                }
                catch (Exception ex)
                {
                    RunOnUiThread(() =>
                    {
                        Android.Widget.Toast.MakeText(this.ApplicationContext, "TagReadEvent " + ex.Message, ToastLength.Long).Show();
                    });
                }
            }

            // Posted after the lock is released, so the count shows the list once the merge has
            // run.
            RunOnUiThread(() =>
            {
                RfidGetQtyTags();
            });
        }

        public void StatusEvent(object sender, RfidReader.StatusEventData statusEvent)
        {
        }

        public void ReaderConnectionEvent(object sender, bool connection)
        {
        }

        /// <summary>
        /// Reader messages can arrive on a non-UI thread, so the toast is posted to the UI thread.
        /// </summary>
        public void ReaderErrorMessage(object sender, string message)
        {
            RunOnUiThread(() =>
            {
                Android.Widget.Toast.MakeText(this.ApplicationContext, message, ToastLength.Long).Show();
            });
        }

        private void RfidInit()
        {
            try
            {
                // Any provider left from an earlier instance is disposed before a new one is
                // created and connected; a failure only shows a toast and leaves the field as set
                // up to that point.
                RfidProvider?.Dispose();
                RfidProvider = new RfidReader.ZebraRfidProvider();
                RfidProvider.Connect();
            }
            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
                    Android.Widget.Toast.MakeText(this.ApplicationContext, $"RfidInit {ex.Message}", ToastLength.Long).Show();
                });
            }
        }

        internal void UpdateIn()
        {
            if (AddedEvents == false) 
            {
                // These handlers keep the activity referenced by the static provider until
                // UpdateOut removes them.
                RfidProvider.TagRead += TagReadEvent;
                RfidProvider.TriggerEvent += HHTriggerEvent;
                RfidProvider.ReaderConnectionEvent += ReaderConnectionEvent;
                RfidProvider.ReaderErrorMessage += this.ReaderErrorMessage;
                AddedEvents = true;
            }
        }

        internal void UpdateOut()
        {
            //w przypadku ponownego wyjścia i wejścia w aktywność trzeba poprzednie wyłączyć i podpiąć na nowo
            if (AddedEvents == true) //wyłącz aktywne - wejdzie na nowo gdy wróci do tej aktywności
            {
                // Removes exactly the four handlers UpdateIn added, so a later UpdateIn attaches
                // them once without doubling the reads.
                RfidProvider.TagRead -= TagReadEvent;
                RfidProvider.TriggerEvent -= HHTriggerEvent;
                RfidProvider.ReaderConnectionEvent -= ReaderConnectionEvent;
                RfidProvider.ReaderErrorMessage -= this.ReaderErrorMessage;
                AddedEvents = false;
            }
        }

        /// <summary>
        /// Disposing the activity also disconnects and disposes the shared static provider. The
        /// next instance reconnects it in RfidInit. The finalizer leaves the provider alone, since
        /// by then it may belong to a newer instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Handlers are detached before the shared provider is disconnected and disposed,
                // so none of this instance's methods stay attached to it.
                UpdateOut();
                RfidProvider.Disconnect();
                RfidProvider.Dispose();
            }
        }
    }
}
