/*
 * Drives online synchronisation with the configured API: downloading stock items and settings,
 * uploading and downloading inventory documents, cancelling a product download and clearing the
 * local product table. Each button handler loads paths from Parametry into the static
 * LocalDbOnlineUpdater or DocumentToApiTransmitter just before calling it. Progress and results
 * arrive through static status events, and three handlers turn them into text in
 * StatusDisplayText. OnCreate must find the views before handlers are attached, because
 * SetUpActivityElements already writes the updater's current state through the stock handler. A
 * service binding made in OnStart carries the plain product download.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Environment = System.Environment;
using Android.Util;
using Android.Views;
using Android.Widget;
using BranoNo;
using BranoNo.Configuration;
using BranoNo.Services.OnLine;
using JRetailCommon.Models.Enums;

namespace BranoNo
{
    /// <summary>
    /// Not a launcher activity. SingleInstance keeps at most one instance, in its own task, which
    /// matters because its handlers are hooked onto static events.
    /// </summary>
    [Activity(Label = "JRetail", MainLauncher = false, Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    public class ActivityOnlineSync : Activity
    {
        private const string ACTIVITY_SYNC_TAG = "ONLINE_SYNCHRONISATION_TAG";
        ImageButton btnDocNewBack;
        Button btnStockItems;
        Button btnUploadInvDoc;
        Button btnDownloadInvDoc;
        Button btnCancelRequest;
        Button btnClearLocalDB;
        Button btnDownloadSettings;
        /// <summary>
        /// The single status area that every button and event handler writes into; some branches
        /// replace its text and others append to what is already there.
        /// </summary>
        public TextView StatusDisplayText;
        /// <summary>
        /// Header of the document section; it is hidden together with its separator view only when
        /// configuration hides both document buttons.
        /// </summary>
        public TextView lbl_document_sync_textView;
        public View lbl_document_sync_View;

        ProgressBar statusDisplayProgressBar;
        
        /// <summary>
        /// Dialog helper bound to this activity, used both for plain notices and for the
        /// confirm-then-act prompts.
        /// </summary>
        private Utilities.Message localMessage;
        /// <summary>
        /// Null until the first OnStart; the stock download button awaits StartProductDownload on
        /// it.
        /// </summary>
        private SyncServiceConnection serviceConnection;

        /// <summary>
        /// Loads the layout, then finds the views and shows the current updater state, then
        /// subscribes to events and clicks; AttachEventHandlers dereferences the fields
        /// SetUpActivityElements sets, so the order cannot be swapped.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_online_sync);

            localMessage = new Utilities.Message(this);

            SetUpActivityElements();
            AttachEventHandlers();
        }

        /// <summary>
        /// The connection is created and bound once and kept across restarts; the plain product
        /// download runs in the bound service.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (serviceConnection == null)
            {
                serviceConnection = new SyncServiceConnection(this);
                // Bind.AutoCreate creates the service if it is not already running and keeps it
                // alive for as long as the binding exists.
                BindService(new Intent(this, typeof(SynchronisationService)), serviceConnection, Bind.AutoCreate);
            }
        }

        /// <summary>
        /// The updaters' events are static, so the handlers attached in OnCreate are removed here.
        /// </summary>
        protected override void OnDestroy()
        {
            LocalDbOnlineUpdater.DownloadStatusChanged -= StockDownloadedEventHandler;
            LocalDbOnlineUpdater.SettingsUpdateStatusChanged -= SettingsDownloadEventHandler;
            DocumentToApiTransmitter.DocumentUpdaterStatusChanged -= DocumentsOperationIndicator;
            base.OnDestroy();
        }

        /// <summary>
        /// Back is ignored while the back button is disabled, which BtnsSetEnabled(false) does
        /// during the server import and the accelerated stock download, so the screen cannot be
        /// left mid-operation.
        /// </summary>
        public override void OnBackPressed()
        {
            if (btnDocNewBack.Enabled)
            {
                base.OnBackPressed();
            }
        }

        void SetUpActivityElements()
        {
            btnDocNewBack = FindViewById<ImageButton>(Resource.Id.btnDocNewBack);
            btnStockItems = FindViewById<Button>(Resource.Id.btnStockUpdate);
            btnUploadInvDoc = FindViewById<Button>(Resource.Id.btn_documentExport);
            btnCancelRequest = FindViewById<Button>(Resource.Id.btn_CancelRequest);
            StatusDisplayText = FindViewById<TextView>(Resource.Id.txtStatus);
            btnClearLocalDB = FindViewById<Button>(Resource.Id.btn_CancelUpdate);
            btnDownloadSettings = FindViewById<Button>(Resource.Id.btn_Settings);
            btnDownloadInvDoc = FindViewById<Button>(Resource.Id.btn_documentImport);
            
            lbl_document_sync_textView = FindViewById<TextView>(Resource.Id.lbl_document_sync_textView);
            lbl_document_sync_View = FindViewById<View>(Resource.Id.lbl_document_sync_View);
            // The Par510 flags hide the document download and upload buttons independently; Gone
            // also removes them from the layout instead of leaving an empty space.
            btnDownloadInvDoc.Visibility = BranoNo.Configuration.Parametry.Par510_HideAPIDocsGet ? ViewStates.Gone : ViewStates.Visible;
            btnUploadInvDoc.Visibility = BranoNo.Configuration.Parametry.Par510_HideAPIDocsSend ? ViewStates.Gone : ViewStates.Visible;

            // With only one document button hidden, the header and separator stay visible.
            if (BranoNo.Configuration.Parametry.Par510_HideAPIDocsGet && BranoNo.Configuration.Parametry.Par510_HideAPIDocsSend)
            {
                lbl_document_sync_textView.Visibility = ViewStates.Gone;
                lbl_document_sync_View.Visibility = ViewStates.Gone;
            }
            

            btnStockItems.Text = GetString(Resource.String.lblSklep);
            btnUploadInvDoc.Text = GetString(Resource.String.lbl_inventoryDocumentExport);
            btnDownloadInvDoc.Text = GetString(Resource.String.lbl_inventoryDocumentImport);
            btnCancelRequest.Text = GetString(Resource.String.lbl_CancelRequest);
            btnClearLocalDB.Text = GetString(Resource.String.lbl_CleanLocalDb);
            btnDownloadSettings.Text = GetString(Resource.String.lbl_SettingsDownload);
            

            // The updater's state is static, so it outlives this activity; passing it through the
            // stock handler shows a download that is already running or finished. The handler
            // ignores it unless its item type is StockItems.
            var currentItemStats = LocalDbOnlineUpdater.GetCurrentUpdaterState();
            Log.Debug(ACTIVITY_SYNC_TAG, $"Internal updater status: item - {currentItemStats.ItemType}, operation = {currentItemStats.OperationType}, state = {currentItemStats.OperationStatus}");


            StockDownloadedEventHandler(currentItemStats);
        }

        void AttachEventHandlers()
        {
            // These are static events on the updaters, so handlers keep this activity referenced
            // until OnDestroy unsubscribes them.
            LocalDbOnlineUpdater.DownloadStatusChanged += StockDownloadedEventHandler;
            LocalDbOnlineUpdater.SettingsUpdateStatusChanged += SettingsDownloadEventHandler;
            DocumentToApiTransmitter.DocumentUpdaterStatusChanged += DocumentsOperationIndicator;

            // Routes through OnBackPressed, so the on-screen button and the hardware back key
            // share one exit path and one enabled check.
            btnDocNewBack.Click += (sender, e) =>
            {
                OnBackPressed();
            };

            // The API root is checked first; on ConfigurationError only the wrong-URL message is
            // shown and nothing is downloaded.
            btnStockItems.Click += async (sender, e) =>
            {
                var result = LocalDbOnlineUpdater.SetApiRoot(Parametry.ApiRootFullPath);
                if (result == StatusEnum.ConfigurationError)
                {
                    this.StatusDisplayText.Text = GetString(Resource.String.lblWrongParamereAPI_Url);
                    return;
                }
                    // The product controller node is set on every press, so a changed Parametry
                    // value is used on the next run.
                    LocalDbOnlineUpdater.SetStockItemsNode(Parametry.ApiControllerProduct);

                    // A press while a product update is already running does nothing; otherwise
                    // the optional server-side import runs first, then one of the two download
                    // paths.
                    if (LocalDbOnlineUpdater.ProductUpdateIsRunning == false)
                {
                        // Buttons, back included, are disabled around the server import so no
                        // other operation can start while it runs.
                        if (Parametry.UseImportProductsOnServerBeforeDownloadStockItems)
                        {
                            this.StatusDisplayText.Text = GetString(Resource.String.lblImportStockItems);
                    BtnsSetEnabled(false);
                            await LocalDbOnlineUpdater.TryImportProductsOnServerFromExternalSource();
                    BtnsSetEnabled(true);
                }
                        // The plain path runs in the bound service and its progress comes back
                        // through DownloadStatusChanged. The accelerated path runs here, writes to
                        // the passed status TextView with the given label, and keeps all buttons
                        // disabled until it finishes.
                        if (!Parametry.UseAcceleratedDownloadStockItems)
                {
                            await serviceConnection.StartProductDownload();
                }
                else
                {
                            BtnsSetEnabled(false);
                            await LocalDbOnlineUpdater.UpdateStockItemsAsyncV2(StatusDisplayText, GetString(Resource.String.lblImportStockItems));
                    BtnsSetEnabled(true);
                }
                    }
            };


            // The cancel flag is set on every press, even when nothing is running; the waiting
            // text appears only while a product update is in progress.
            btnCancelRequest.Click += (sender, args) =>
            {
                    LocalDbOnlineUpdater.SetRequestCancelProductDownload(true);
                if (LocalDbOnlineUpdater.ProductUpdateIsRunning)
                {
                    StatusDisplayText.Text = $"{GetString(Resource.String.lbl_RequestMade)}.\n{GetString(Resource.String.lbl_WaitingForResult)}";
                }
            };
            btnUploadInvDoc.Click += async (sender, e) => 
            {
                // Starts as Configuration, so when the transmitter's status is not Success no
                // upload is attempted and the forced export below is skipped too.
                var uploadStatus = StatusEnum.Configuration;
                // Documents are sent only while the transmitter's current status is Success; the
                // endpoints are refreshed from Parametry just before sending.
                if (DocumentToApiTransmitter.CurrentStatus == StatusEnum.Success)
                {
                    SetDefaultsForDocumentTransmitter();
                    uploadStatus = await DocumentToApiTransmitter.TrySendDocumentsToApiAsync();
                }

                //Force document sent
                if (uploadStatus == StatusEnum.NothingToDo && Parametry.ForceInventoryDocumentExport)
                {
                    // Runs only when the normal send reported NothingToDo and
                    // ForceInventoryDocumentExport is on.
                    await DocumentToApiTransmitter.TryToForceDocumentExport();
                }
            };

            btnDownloadInvDoc.Click += async (sender, args) => 
            {
                // Same gate as the upload: the request is made only while the transmitter's
                // current status is Success.
                if (DocumentToApiTransmitter.CurrentStatus == StatusEnum.Success)
                {
                    SetDefaultsForDocumentTransmitter();

                    var downloadStatus = await DocumentToApiTransmitter.GetDocumentsFromApiAsync();
                }
            };


            btnClearLocalDB.Click += (sender, args) =>
            {
                // The count is read before the dialog so the confirmation can show how many
                // products would be removed.
                var currentProductAmount = LocalDbOnlineUpdater.GetCurrentAmountOfProductsInDB();

                var currentItemStats = LocalDbOnlineUpdater.GetCurrentUpdaterState();
                // Clearing is refused with a retry notice whenever the updater's state is anything
                // other than Success.
                if (currentItemStats.OperationStatus != StatusEnum.Success)
                {
                    this.localMessage.ShowMessage($"{GetString(Resource.String.lbl_TryAgain)}", true);

                    return;
                }

                // ClearProductTable runs only from the dialog's action, so the table is untouched
                // unless the user confirms.
                localMessage.ShowMessageWithAction($"{GetString(Resource.String.lbl_AmountOfProducts)}: {currentProductAmount} {Environment.NewLine}" +
                                                   $"{GetString(Resource.String.lbl_ClearDbInfo)}", (object s, DialogClickEventArgs eargs) => {
                                                       LocalDbOnlineUpdater.ClearProductTable();
                                                   }, true);

                // Uses the count taken before the dialog: with 0 products the cleared message
                // shows at once, while with, say, 120 products the text is not changed here even
                // after a confirmed clear.
                if (currentProductAmount == 0)
                {
                    StatusDisplayText.Text = GetString(Resource.String.lbl_LocalDbClear);
                }
            };

            // Same API root check as the stock download, then the settings node is set; the
            // download itself starts only from the confirmation dialog.
            btnDownloadSettings.Click += async (sender, args) =>
            {
                var result = LocalDbOnlineUpdater.SetApiRoot(Parametry.ApiRootFullPath);
                if (result == StatusEnum.ConfigurationError)
                {
                    this.StatusDisplayText.Text = GetString(Resource.String.lblWrongParamereAPI_Url);
                    return;
                }

                LocalDbOnlineUpdater.SetSettingsNode(Parametry.ApiControllerSettings);

                var settingsUpdateStatus = StatusEnum.SettingsUpdatedUnspecified;
                // The ?? passes an empty message when the resource lookup returns null;
                // UpdateSettingsAsync runs inside the dialog's action, so it starts only on
                // confirmation.
                localMessage.ShowMessageWithAction(GetString(Resource.String.lbl_SettingsDownloadInfo) ?? "", async (s, e) =>
                {
                    settingsUpdateStatus = await LocalDbOnlineUpdater.UpdateSettingsAsync();

                }, true);
            };
        }

        /// <summary>
        /// Switches every action button together, back included, which also makes OnBackPressed
        /// ignore the hardware back key.
        /// </summary>
        private void BtnsSetEnabled(bool value)
        {
            btnDocNewBack.Enabled = value;
            btnStockItems.Enabled = value;
            btnCancelRequest.Enabled = value;
            btnClearLocalDB.Enabled = value;
            btnDownloadInvDoc.Enabled = value;
            btnUploadInvDoc.Enabled = value;
            btnDownloadSettings.Enabled = value;
        }

        /// <summary>
        /// Touches only static transmitter state: the API root, the documents node and the export
        /// node are re-read from Parametry before each document request.
        /// </summary>
        private static void SetDefaultsForDocumentTransmitter()
        {
            DocumentToApiTransmitter.SetApiRoot(Parametry.ApiRootFullPath);
            DocumentToApiTransmitter.SetInventoryDocumentsNode(Parametry.ApiControllerDocuments);
            DocumentToApiTransmitter.SetInventoryDocumentsExportNode(Parametry.ApiControllerExport);
        }

        

        /// <summary>
        /// Starts the service explicitly with the stock items path as its data URI, binds it with
        /// the existing connection, then calls StartProductDownload without awaiting it.
        /// </summary>
        private void TestingServiceUsage()
        {
               Intent startServiceIntent = new Intent(this, typeof(SynchronisationService));
               startServiceIntent.SetData(Android.Net.Uri.Parse(LocalDbOnlineUpdater.StockItemsPath) );
                StartService(startServiceIntent);
                BindService(startServiceIntent, serviceConnection, Bind.AutoCreate);
                serviceConnection.StartProductDownload();
        }

        /// <summary>
        /// Reacts only to Settings events and ignores every other item type.
        /// </summary>
        private void SettingsDownloadEventHandler(ItemsProcessedEventArgs args)
        {
            switch (args.ItemType)
            {
                case ApiItemsEnum.Settings:
                    break;
                default:
                    return;
            }

            switch (args.OperationStatus)
            {
                // NothingToDo and ProductUpdateCancelled are both shown as a successful settings
                // update, ServiceUnavailable adds the no-internet line, and every other status
                // shows the generic error.
                case StatusEnum.NothingToDo:
                case StatusEnum.ProductUpdateCancelled:
                    StatusDisplayText.Text = GetString(Resource.String.lbl_SettingsUpdateSuccessfully) ?? "";
                    break;
                case StatusEnum.ServiceUnavailable:
                    StatusDisplayText.Text = GetString(Resource.String.lbl_SettingsUpdateError) + " \n " 
                                                                                               + GetString(Resource.String.lblNoInternet1);
                    break;
                default:
                    StatusDisplayText.Text = GetString(Resource.String.lbl_SettingsUpdateError) ?? "";
                    break;
            }
        }

        /// <summary>
        /// Handles only InventoryDocuments events and picks the message first by operation type,
        /// then by status. Branches that append keep whatever text the previous message left.
        /// </summary>
        private void DocumentsOperationIndicator(ItemsProcessedEventArgs args)
        {
            if (args.ItemType != ApiItemsEnum.InventoryDocuments)
            {
                return;
            }

            switch (args.OperationType)
            {
                case ApiOperationEnum.DocumentActions:

                    switch (args.OperationStatus)
                    {
                        // All six statuses here share the configuration-error text followed by the
                        // processing message.
                        case StatusEnum.NothingToDo:
                        case StatusEnum.ConfigurationError:
                        case StatusEnum.DocumentNoToClose:
                        case StatusEnum.Exception:
                        case StatusEnum.WriteToDocumentNotAllowed:
                        case StatusEnum.Configuration:
                            StatusDisplayText.Text = $"{GetString(Resource.String.lblConfigurationError)}:\n {args?.ProcessingMessage}";
                            break;
                        case StatusEnum.NoInternetConnection:
                            StatusDisplayText.Text = $"{GetString(Resource.String.lblNoInternet)}:\n {GetString(Resource.String.lblNoInternet1)} \n";
                            break;
                        case StatusEnum.Cancelled:
                        case StatusEnum.DocumentExportError:
                        case StatusEnum.Corrupted:
                            // These three statuses append rather than replace: Corrupted first
                            // adds the local storage error and its message, then all three add the
                            // generic error text.
                            if (args.OperationStatus == StatusEnum.Corrupted)
                            {
                                StatusDisplayText.Text += $"{GetString(Resource.String.lblDocumentErrorInLocalStorage)} \n  {args?.ProcessingMessage} \n";
                            }
                            StatusDisplayText.Text += GetString(Resource.String.lbl_ErrorHasOccurred);
                            break;
                        default:
                            StatusDisplayText.Text = $"{GetString(Resource.String.lblFromAPI)} - {GetString(Resource.String.lblDocument)}: \n{args?.ProcessingMessage}";
                            break;
                    }

                    break;
                case ApiOperationEnum.SendingFilesOneByOne:
                    switch (args.OperationStatus)
                    {
                        case StatusEnum.Cancelled:
                        case StatusEnum.Exception:
                        case StatusEnum.NoInternetConnection:
                            StatusDisplayText.Text = $"{GetString(Resource.String.lbl_localDocumentTransmitError)}: \n {args.ProcessingMessage}";
                            break;
                        case StatusEnum.ConfigurationError:
                            // Appends: a ServiceUnavailable processing status adds the no-internet
                            // hint, anything else adds the API error with the processing message.
                            StatusDisplayText.Text += args.ProcessingStatus == StatusEnum.ServiceUnavailable ? 
                                $"{GetString(Resource.String.lblConfigurationError)}:\n {GetString(Resource.String.lblNoInternet1)}" : 
                                $"{GetString(Resource.String.lbl_apiRequestError)}: \n{args.ProcessingMessage}";
                            break;
                        case StatusEnum.Success:
                        case StatusEnum.ErrorOccurred:
                            StatusDisplayText.Text = $"{GetString(Resource.String.lblFromAPI)} - {GetString(Resource.String.lblDocument)}: \n{args?.ProcessingMessage}";
                            break;
                        default:
                            StatusDisplayText.Text = $"{GetString(Resource.String.lbl_ArchiveDocumentError)} - {GetString(Resource.String.lblFromAPI)}";
                            break;
                    }
                    break;
                case ApiOperationEnum.SendingBundledFiles:
                    switch (args.OperationStatus)
                    {
                        case StatusEnum.ConfigurationError:
                        case StatusEnum.Success:
                        case StatusEnum.ErrorOccurred:
                        case StatusEnum.NoInternetConnection:
                            // Success first replaces the text with the document message, then all
                            // four statuses append a line. For example, Success with a processing
                            // status other than ServiceUnavailable shows the message twice, once
                            // after the document header and once after the API label.
                            if (args.OperationStatus == StatusEnum.Success)
                            {
                                StatusDisplayText.Text = $"{GetString(Resource.String.lblFromAPI)} - {GetString(Resource.String.lblDocument)}: \n{args?.ProcessingMessage}";
                            }

                            StatusDisplayText.Text += args.ProcessingStatus == StatusEnum.ServiceUnavailable ? 
                                $"{GetString(Resource.String.lbl_localDocumentTransmitError)}:\n {GetString(Resource.String.lblNoInternet1)}" : 
                                $"{GetString(Resource.String.lblFromAPI)}: \n{args.ProcessingMessage}";
                            break;
                        default:
                            StatusDisplayText.Text = $"{GetString(Resource.String.lbl_DocumentTransmitError)} - {GetString(Resource.String.lblFromAPI)}: \n{args?.ProcessingMessage}";
                            break;
                    }
                    break;
                case ApiOperationEnum.ReceivingDocumentsFromApi:
                    {

                        // Each API response message is appended on its own line, so
                        // ApiResponseMessages must not be null.
                        foreach (var message in args.ApiResponseMessages)
                        {
                            StatusDisplayText.Text += message + Environment.NewLine;
                        }

                        if (args.OperationStatus == StatusEnum.Exception)
                        {
                            StatusDisplayText.Text += "Exception occured";
                        }

                        // The accumulated status text is also written to the debug log under the
                        // activity's tag.
                        Log.Debug(ACTIVITY_SYNC_TAG, StatusDisplayText.Text);
                    }

                    break;
                default:
                    StatusDisplayText.Text = "Unknown operation type";
                    break;
            }
        }

        /// <summary>
        /// Reacts only to StockItems events and is also called directly with the updater's current
        /// state; statuses not listed leave the text unchanged.
        /// </summary>
        private void StockDownloadedEventHandler(ItemsProcessedEventArgs args)
        {
            if (args.ItemType != ApiItemsEnum.StockItems)
            {
                return;
            }

            switch (args.OperationStatus)
            {
                case StatusEnum.Cancelled:
                    // A ServiceUnavailable processing status shows the no-internet hint, otherwise
                    // the processing message; the "" + turns a null message into an empty string.
                    StatusDisplayText.Text = $"{GetString(Resource.String.lbl_ErrorHasOccurred)}:\n {(args.ProcessingStatus == StatusEnum.ServiceUnavailable ? GetString(Resource.String.lblNoInternet1) : "" + args.ProcessingMessage)}";
                    break;
                case StatusEnum.NoInternetConnection:
                    StatusDisplayText.Text = $"{GetString(Resource.String.lbl_NoInternet)}";
                    break;
                case StatusEnum.Success:
                    StatusDisplayText.Text = GetString(Resource.String.lbl_NotUpdating);
                    break;
                case StatusEnum.ProductDownloadComplete:
                    // The product count is read from the local database when the event is handled,
                    // not taken from the event.
                    StatusDisplayText.Text = $"{GetString(Resource.String.lbl_ArticleUpdateFinished)}\n{GetString(Resource.String.lbl_ProductCount)}: {LocalDbOnlineUpdater.GetCurrentAmountOfProductsInDB()}";
                    break;
                case StatusEnum.ProductsUpdateWait:
                    // Shows the remaining count and InsertedToDbAmount, both taken from the event.
                    StatusDisplayText.Text = $"{GetString(Resource.String.lbl_ArticleProcessing)} \n{string.Format($"{GetString(Resource.String.lbl_ItemsLeftToProcess)}: {args.LeftToProcessAmount} \n")}" + 
                                             $"{string.Format($"{GetString(Resource.String.lbl_NotUpdateList)}: {args.InsertedToDbAmount}")}";
                    break;
                case StatusEnum.ProductUpdateCancelled:
                    StatusDisplayText.Text = $"{GetString(Resource.String.lbl_ArticleCancelDownload)} \n" + 
                                             $"{string.Format($"{GetString(Resource.String.lbl_ItemsLeftToProcess)}: {args.LeftToProcessAmount} \n")}" +
                                             $"{string.Format($"{GetString(Resource.String.lbl_ProductCount)}: {LocalDbOnlineUpdater.GetCurrentAmountOfProductsInDB()}")}";
                    break;
                // Combines the remaining count from the event with the current database count.
                case StatusEnum.UpdateInProgress:
                    StatusDisplayText.Text = $"{GetString(Resource.String.lbl_RequestMade)} \n" + 
                                             $"{string.Format($"{GetString(Resource.String.lbl_ItemsLeftToProcess)}: {args.LeftToProcessAmount} \n")}" +
                                             $"{string.Format($"{GetString(Resource.String.lbl_AmountOfProducts)}: {LocalDbOnlineUpdater.GetCurrentAmountOfProductsInDB()}")}";
                    break;
                default:
                    return;
            }
        }
    }
}
