/*
 * Lets the user create a new document of a chosen type and then opens the scan screen for adding
 * positions to it. Choosing a type in the spinner fills the type field, and that field's text
 * change switches the screen between two modes. The plain mode stores one document with an
 * optional time suffix on its name. The EwidST mode first looks up matching products for location,
 * department and person, and creates a document only if some match. It then writes one position
 * per match on a background task and opens the scan screen. The target document id and mode are
 * held in the fields `newDokId` and `IsEwidST`, which the save, key and text-change handlers all
 * read.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using BranoNo.Services.LocalDB;
using BranoNo.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BranoNo
{
    /// <summary>
    /// SingleTop means a new intent for this activity reuses the instance already on top of the
    /// stack instead of creating another one.
    /// </summary>
    [Activity(Label = "Nowy dokument", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen")]
    public class ActivityDokumentAdd : Activity
    {
        //***** Deklaracja zmiennych *****
        Button btnSearch, btnTypDoc;
        ImageButton btnSave, btnBack, btnHome;
        TextView lblHeader, lblSelect;

        //Zmienne globalne klasy
        private IList<DocTable1> listItems;
        private ListView lv;
        /// <summary>
        /// Id of the document created in EwidST mode; -1 means no document was created. The
        /// background position writer and the open-document step read it after `EwidST_SaveNewDoc`
        /// sets it.
        /// </summary>
        int newDokId = -1;
        /// <summary>
        /// Toggle used by `TxtEditText_KeyPress` so that only every second Enter key event takes an
        /// action.
        /// </summary>
        bool IsFirstEnter = true;

        EditText txtNewDocName, txtNewDocWydzial, txtNewDocOsoba;
        TextView txtNewDocType;

        Spinner docTypeSpinner;

        //EWIDST - variable
        IList<Table_ReadCodeInfoSimple> listaZgodnychProduktow;

        /// <summary>
        /// True while the selected type equals `Par51_TypDokumenty_EWID_ST`. It decides what Save
        /// and Enter do, and it is set only in `TxtNewDocType_TextChanged`.
        /// </summary>
        bool IsEwidST = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //Ustawienie elementów głównyc widoku
            SetContentView(Resource.Layout.ActivityDokumentAdd);

            //Ustawienie elementow widoku
            SetUpActivityElements();

            //Wypełnienie listy zawierającej typy dokumentów dodawanego do odczytu
            FillDocTypeSpinnerContent();

            //Wyłączenie klawiatury systemowej dla pól do uzupełnienia
            if (Parametry.Par52_focus_OnBarcodeInput == false) txtNewDocName.SetRawInputType(InputTypes.Null);
            if (Parametry.Par52_focus_OnBarcodeInput == false) txtNewDocWydzial.SetRawInputType(InputTypes.Null);
            if (Parametry.Par52_focus_OnBarcodeInput == false) txtNewDocOsoba.SetRawInputType(InputTypes.Null);
            // When `Par52_focus_OnBarcodeInput` is false, the three fields get a null raw input
            // type, so focusing them does not bring up the soft keyboard on its own. The click
            // handlers below show it explicitly through `ShowKeyboard`.
            txtNewDocName.RequestFocus();

            #region Kliknięcie klawisza wstecz

            // Goes back by finishing this screen and starting the document list as a new activity,
            // rather than relying on the back stack.
            btnBack.Click += (sender, e) =>
            {
                Finish();
                HideKeyboard(txtNewDocName);
                Intent newActivity = new Intent(this, typeof(ActivityDokumentyLista));
                StartActivity(newActivity);
            };

            #endregion 
            
            #region Kliknięcie klawisza HOME

            btnHome.Click += (sender, e) =>
            {
                // Home uses the activity's default back behaviour, unlike the back button, which
                // explicitly restarts the document list.
                OnBackPressed();
            };
            #endregion 

            #region Kliknięcie klawisza zapisz

            btnSave.Click += (sender, e) =>
            {
                // The mode picks the path: a plain save validates and stores a single document,
                // while EwidST first collects matching products and adds them as positions.
                if (!IsEwidST)
                    SaveNewDoc();
                else
                    WstawianieZgodnychPozycjiNaDokument(newDokId);
            };

            #endregion 

            #region Kliknięcie klawisza Podświetlenie pola do uzupulnienia

            txtNewDocName.Click += (e, i) =>
            {
                ShowKeyboard(txtNewDocName);
            };

            txtNewDocWydzial.Click += (e, i) =>
            {
                ShowKeyboard(txtNewDocWydzial);
            };

            txtNewDocOsoba.Click += (e, i) =>
            {
                ShowKeyboard(txtNewDocOsoba);
            };

            #endregion 
            
            #region Obsługa Enter'a

            txtNewDocName.KeyPress += TxtEditText_KeyPress;
            txtNewDocWydzial.KeyPress += TxtEditText_KeyPress;
            txtNewDocOsoba.KeyPress += TxtEditText_KeyPress;
            // The spinner writes the chosen name into `txtNewDocType`, and the resulting
            // TextChanged event is what switches the EwidST mode on or off.
            docTypeSpinner.ItemSelected += spinner_ItemSelected;
            txtNewDocType.TextChanged += TxtNewDocType_TextChanged;
            
            #endregion     
        }

        private void TxtNewDocType_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Exact string comparison with the configured EwidST type name. Any other type,
            // including an empty text, hides the department and person fields and restores the
            // plain name hint.
            if (txtNewDocType.Text == Parametry.Par51_TypDokumenty_EWID_ST)
            {
                txtNewDocWydzial.Visibility = ViewStates.Visible;
                txtNewDocOsoba.Visibility = ViewStates.Visible;
                txtNewDocName.Hint = GetString(Resource.String.label_doc_name_iv);
                txtNewDocWydzial.Hint = GetString(Resource.String.label_doc_branch);
                txtNewDocOsoba.Hint = GetString(Resource.String.label_doc_person);
                IsEwidST = true;
            }
            else
            {
                txtNewDocWydzial.Visibility = ViewStates.Gone;
                txtNewDocOsoba.Visibility = ViewStates.Gone;
                txtNewDocName.Hint = GetString(Resource.String.label_doc_name);
                IsEwidST = false;
            }
        }

        private void SetUpActivityElements()
        {
            btnSave = FindViewById<ImageButton>(Resource.Id.btnSave);
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnHome = FindViewById<ImageButton>(Resource.Id.btnHome);

            lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            lblSelect = FindViewById<TextView>(Resource.Id.lblSelect);

            txtNewDocType = FindViewById<TextView>(Resource.Id.txtNewDocType);
            txtNewDocName = FindViewById<EditText>(Resource.Id.txtNewDocName);
            txtNewDocWydzial = FindViewById<EditText>(Resource.Id.txtNewDocWydzial);
            txtNewDocOsoba = FindViewById<EditText>(Resource.Id.txtNewDocOsoba);

            docTypeSpinner = FindViewById<Spinner>(Resource.Id.spinner1);

            txtNewDocName.Hint = GetString(Resource.String.label_doc_name);

            // Header text is built from two resources joined by " - ".
            lblHeader.Text = GetString(Resource.String.LabelTitleAddDocument) + " - " + GetString(Resource.String.label_docs_list);
            lblSelect.Text = GetString(Resource.String.label_doc_type);
        }

        /// <summary>
        /// Handles Enter for all three input fields. The handler does not check the key action, so
        /// the flag lets only every second Enter event act: the first sets `IsFirstEnter` false and
        /// acts, the next just resets it. In plain mode the action triggers Save. In EwidST mode it
        /// moves focus name → department → person → save button, so the save runs only when the
        /// button is pressed.
        /// </summary>
        private void TxtEditText_KeyPress(object sender, View.KeyEventArgs e)
        {
            EditText eText = sender as EditText;

            if (e.KeyCode == Keycode.Enter)
            {
                if (IsFirstEnter == true)
                {
                    IsFirstEnter = false;

                    if (IsEwidST == false)
                        btnSave.CallOnClick();
                    else
                    {
                        if (eText == txtNewDocName)
                        {
                            txtNewDocWydzial.RequestFocus();
                        }
                        else if (eText == txtNewDocWydzial)
                        {
                            txtNewDocOsoba.RequestFocus();
                        }
                        else if (eText == txtNewDocOsoba)
                        {
                            btnSave.RequestFocus();
                        }
                    }
                }
                else
                    IsFirstEnter = true;

                // Enter returns without touching `Handled`. Every other key is marked unhandled so
                // the EditText still receives and types it.
                return;
            }
            else e.Handled = false;
        }

        private void TxtNewDocName_KeyPress(object sender, Android.Views.View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter)
            { btnSave.CallOnClick(); return; }
        }

        /// <summary>
        /// Focuses the view and then forces the soft keyboard to show. This is needed because the
        /// fields may have a null raw input type and would not open it themselves.
        /// </summary>
        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            InputMethodManager imm = Application.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.ShowSoftInput(pView, ShowFlags.Forced);
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        public void HideKeyboard(View pView)
        {
            InputMethodManager imm = Application.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Builds the stored name. Without the suffix option it is the field text as is. With the
        /// option on, the current time, formatted with the configured pattern, is appended; the
        /// default pattern is used when the configured one is null or empty.
        /// </summary>
        private string SetDocName()
        {
            string tmpDocName = "";
            if (!Parametry.Par512_SufixInNewDocName)
                tmpDocName = txtNewDocName.Text;
            else if (String.IsNullOrEmpty(Parametry.Par512_SufixValueInNewDocName))
                tmpDocName = txtNewDocName.Text + DateTime.Now.ToString(Parametry.Par512_SufixValueDefaultInNewDocName);
            else
                tmpDocName = txtNewDocName.Text + DateTime.Now.ToString(Parametry.Par512_SufixValueInNewDocName);

            return tmpDocName;
        }

        /// <summary>
        /// Plain-mode save. A name and a type, each non-blank after trimming, are required. A
        /// returned id above -1 counts as success: a toast is shown, this screen finishes and the
        /// new document is opened for scanning. If opening fails, the error is shown and the
        /// document list is started instead.
        /// </summary>
        private void SaveNewDoc()
        {
            int DokId = 0;
            SQLiteHelper db = new SQLiteHelper(this);

            if (txtNewDocName.Text.Trim().Length < 1)
            {
                Toast.MakeText(this, MessageCreator.FieldIsRequired(GetString(Resource.String.label_doc_name), this), ToastLength.Short).Show();
                return;
            }

            if (txtNewDocType.Text.Trim().Length < 1)
            {
                Toast.MakeText(this, MessageCreator.FieldIsRequired(GetString(Resource.String.label_doc_type), this), ToastLength.Short).Show();
                return;
            }

            DocTable1 newDoc = new DocTable1();
            newDoc.DocType = txtNewDocType.Text;

            try
            {
                newDoc.DocName = SetDocName();
                DokId = db.AddNewDoc(newDoc);

                if (DokId > -1)
                {
                    Toast.MakeText(this, MessageCreator.ObjectIsCreated(GetString(Resource.String.document), this, true), ToastLength.Short).Show();
                    Finish();
                    HideKeyboard(txtNewDocName);

                    try
                    {
                        // The raw field text is passed as the name here, not the suffixed name
                        // that was stored.
                        OpenNewDocumentToAddPositions(DokId, txtNewDocName.Text, txtNewDocType.Text);
                    }
                    catch (Exception error)
                    {
                        Toast.MakeText(this, error.Message.ToString(), ToastLength.Long).Show();

                        Intent newActivity = new Intent(this, typeof(ActivityDokumentyLista));
                        StartActivity(newActivity);
                    }
                }
                else
                {
                    // Failure from `AddNewDoc` (id of -1 or below) is reported through a message
                    // instead of a toast, and the form stays open.
                    Message mes = new Message(this);
                    mes.ShowMessage(MessageCreator.ObjectIsCreated(GetString(Resource.String.document), this, false), true);
                }
            }
            catch (Exception ex)
            {
                // The message is shown and the form stays open.
                Toast.MakeText(this, ex.Message.ToString(), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// This runs on the background task started by WritePositionsTask; the scan screen is opened
        /// on the UI thread. It returns the number of positions written, one per matching asset,
        /// e.g. 12 matches returns 12.
        /// </summary>
        private int WritePositionsAndOpenDoc()
        {
            // The counter rises once per item, so for 12 matching products it returns 12, each
            // written with `newDokId` as its document.
            int positionCount = 0;
            SQLiteHelper db = new SQLiteHelper(this);

            foreach (Table_ReadCodeInfoSimple pos in listaZgodnychProduktow)
            {
                db.AddNewDocPosEwidST(pos, newDokId);
                positionCount += 1;
            }

            // The scan screen must be started from the UI thread, so it is posted there. It is
            // posted before this method returns, so it can be queued before the progress dialog is
            // dismissed.
            RunOnUiThread(() => OpenNewDocumentToAddPositions(newDokId, txtNewDocName.Text, txtNewDocType.Text));

            return positionCount;
        }

        [Obsolete]
        public async Task<int> ProcessWrite()
        {
            // The dialog title shows the number of matched products. The null-conditional means a
            // null list prints nothing after the text.
            ProgressDialog progressDialog = ProgressDialog.Show(this, $"{GetString(Resource.String.wait_while_adding_position_to_document)} {listaZgodnychProduktow?.Count}", GetString(Resource.String.wait_please_a_moment), true);

            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

            int result = 0;
            try
            {
                // Awaiting the background task rethrows any exception from writing positions here,
                // where it is shown as a toast. The dialog is dismissed after that in both cases.
                result = await WritePositionsTask();
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message.ToString(), ToastLength.Long).Show();
            }

            progressDialog.Dismiss();

            return result;
        }

        public async Task<int> WritePositionsTask()
        {
            // `Task.Factory.StartNew` runs the writing loop on a thread-pool thread, so the
            // database inserts do not block the UI thread while the spinner dialog is shown.
            return await Task.Factory.StartNew(() =>
            {
                return WritePositionsAndOpenDoc();
            });
        }

        /// <summary>
        /// EwidST save. The steps run in this order: validate, find matches, create the document
        /// only when matches exist, then write positions in the background. This way no empty
        /// document is created. Any exception in the synchronous part is shown in an alert dialog.
        /// The `dokId` argument is not read; the field `newDokId` is used instead.
        /// </summary>
        public void WstawianieZgodnychPozycjiNaDokument(int dokId)
        {
            try
            {
                // The input is rejected only when all three fields are blank after trimming; a
                // single filled field is enough to continue.
                if (txtNewDocName.Text.Trim().Length < 1 && txtNewDocOsoba.Text.Trim().Length < 1 && txtNewDocWydzial.Text.Trim().Length < 1)
                {
                    Toast.MakeText(this, MessageCreator.FieldIsRequired(GetString(Resource.String.label_doc_name_iv), this), ToastLength.Short).Show();
                    return;
                }

                EwidST_GetMatchingPosition();

                // A null or empty result stops here with a "not created" message, before any
                // document row is added.
                if (listaZgodnychProduktow == null || listaZgodnychProduktow?.Count < 1)
                {
                    Message mes = new Message(this);
                    mes.ShowMessage(MessageCreator.ObjectIsCreated(GetString(Resource.String.label_doc_last_position_save_to_document) + " " + GetString(Resource.String.document), this, false), true);
                    return;
                }

                EwidST_SaveNewDoc();

                // `EwidST_SaveNewDoc` leaves `newDokId` at -1 when no id was assigned, so this
                // check stops the run before any positions are written.
                if (newDokId < 0)
                {
                    Message mes = new Message(this);
                    mes.ShowMessage(MessageCreator.ObjectIsCreated(GetString(Resource.String.document), this, false), true);
                    return;
                }

                // `ProcessWrite` is started without waiting for it, so this method returns while
                // the positions are still being written.
                RunOnUiThread(async () => await ProcessWrite());
            }
            catch (Exception ex)
            {
                AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                alertbox.SetTitle(Resource.String.titleAppMessage);
                alertbox.SetMessage(GetString(Resource.String.an_error_occurred) + "\n" + ex.Message);
                alertbox.SetPositiveButton(Resource.String.ok, (sender, args) => { });

                Dialog dialog = alertbox.Create();
                dialog.Show();
            }
        }

        private void EwidST_GetMatchingPosition()
        {
            SQLiteHelper db = new SQLiteHelper(this);

            // The three field texts become the search criteria: the name field is used as the
            // location, along with the department and person fields.
            DocTable1ForEwidST doc = new DocTable1ForEwidST()
            {
                DocLocation = txtNewDocName.Text,
                DocDepartment = txtNewDocWydzial.Text,
                DocPerson = txtNewDocOsoba.Text
            };

            listaZgodnychProduktow = db.GetProductsEwidST(doc);
        }

        private void EwidST_SaveNewDoc()
        {
            // Reset first, so that if `AddNewDoc` throws, `newDokId` stays -1 instead of keeping
            // an id from an earlier run.
            newDokId = -1;
            SQLiteHelper db = new SQLiteHelper(this);

            DocTable1 newDoc = new DocTable1();
            // The stored name joins the three fields with '#', e.g. "Room1", "IT" and "Smith" give
            // "Room1#IT#Smith".
            newDoc.DocName = txtNewDocName.Text + "#" + txtNewDocWydzial.Text + "#" + txtNewDocOsoba.Text;
            newDoc.DocType = txtNewDocType.Text;

            newDokId = db.AddNewDoc(newDoc);
        }
        

        #region Lista rozwijalna zawierejąca typy dokumentów przyporządkowywanych do odczytu

        /// <summary>
        /// Only document types with `DocType_PokazNaLiscie` set are offered, in the order of
        /// `Par49_doc_type_list`. The spinner items are their names, and those names later go into
        /// `txtNewDocType`.
        /// </summary>
        private void FillDocTypeSpinnerContent()
        {

            List<String> docTypeSpinner_list = new List<String>();
            foreach (DocType DocType_loop in Parametry.Par49_doc_type_list)
            {
                if (DocType_loop.DocType_PokazNaLiscie == true)
                {
                    docTypeSpinner_list.Add(DocType_loop.DocType_Nazwa);
                }
            }

            ArrayAdapter<string> spinnerDocTypeAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, docTypeSpinner_list);

            docTypeSpinner.Adapter = spinnerDocTypeAdapter;
        }

        void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            // The selected item's string is copied into the type field. That text is what gets
            // saved as `DocType` and compared against the EwidST type name.
            txtNewDocType.Text = spinner.GetItemAtPosition(e.Position).ToString();
        }

        #endregion

        #region Metoda otwierająca widok edycji dodawania pozycji oraz ładująca wszystkie wymagane stałe

        /// <summary>
        /// Stores the document id, name and type-specific settings in the static `Parametry` state,
        /// marks the navigation as going to the scan page and returning to the document list, then
        /// starts the scan activity and finishes this one.
        /// </summary>
        private void OpenNewDocumentToAddPositions(int docId, string docName, string docType)
        {
            //Stałe do odwołania się do wybranego dokumentu w szczegółach i do wyświetlenia pod ViewAll
            Parametry.DocId = docId;
            Parametry.Par06_last_docname = docName;

            // The type-dependent settings are applied before the scan activity is started, so they
            // are already in place when it opens.
            Parametry.SetParametersForDocType(docType);

            Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage; //przejście do widoku ze skanowaniem
            Parametry.Par01_lista_pozycji_ze_skanowania2 = Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsList; //po wyjściu wracamy do listy dokumentów
            Parametry.Par511_FromDocListTo = Parametry.Par511_FromDocListTo_Enum.ScanPage;

            //Wywołanie kolejnego dokumentu
            Intent newActivity = new Intent(this, typeof(ActivityDokumentScanAddUniversal));

            StartActivity(newActivity);

            Finish();
        }

        #endregion
    }
}
