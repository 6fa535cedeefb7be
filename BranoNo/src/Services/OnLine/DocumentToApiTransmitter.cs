/*
 * Moves inventory documents between the local SQLite store and an HTTP API, and turns each step's
 * progress into display text. Sending reads the documents flagged for export through the selected
 * SQLiteHelper, maps them to InventoryDocument objects and posts them as one JSON container.
 * Receiving fetches documents with a GET and inserts them through the same helper, and a separate
 * POST asks the API to export. Every operation writes into the shared OperationStatusObject,
 * raises DocumentUpdaterStatusChanged and then replaces that object; the send, receive and set
 * operations refuse to start unless it reports Idle. The API root must be set before the node
 * paths, and the database helper and device data must be set before sending or receiving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using BranoNo.Services.LocalDB;
using BranoNo.Tools;
using JRetailCommon.Models;
using JRetailCommon.Models.API;
using JRetailCommon.Models.Documents;
using JRetailCommon.Models.Enums;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BranoNo.Services.OnLine
{
    public static class DocumentToApiTransmitter
    {
        /// <summary>
        /// Tag passed to every Android Log call made by the export request.
        /// </summary>
        private const string DOCUMENT_UPDATER_TAG = "DOCUMENT_UPDATER_TAG";
        /// <summary>
        /// Set through SelectDbToProcess; it must be set before any send or insert, because
        /// ReadDocumentsFromDb and the insert paths read and write documents through it.
        /// </summary>
        public static SQLiteHelper _currentDbHelper;
        /// <summary>
        /// Android context used only by DocumentsOperationIndicator to look up localized string
        /// resources; it must be set before that method runs.
        /// </summary>
        public static Context context;
        /// <summary>
        /// List of all documents to be sent out to API
        /// </summary>
        public static List<InventoryDocument> DocumentsList { get; set; } = new List<InventoryDocument>();

        /// <summary>
        /// An unique identifier of a current process task of sending documents to API
        /// </summary>
        private static string UniqueTransmissionIdentifier { get; set; }

        /// <summary>
        /// Data of a device
        /// </summary>
        public static DeviceData DeviceData { get; set; } = new DeviceData();
        /// <summary>
        /// Root path of the API
        /// </summary>
        public static string ApiRootPath { get; private set; }
        /// <summary>
        /// API address of node serving data on inventory documents
        /// </summary>
        public static string InventoryDocumentsPath { get; private set; }
        /// <summary>
        /// API address of node serving documents export
        /// </summary>
        public static string InventoryDocumentExportPath { get; private set; } = "export";
        /// <summary>
        /// Holds the messages from the latest successful document send; only
        /// TrySendDocumentsToApiAsync sets it.
        /// </summary>
        public static List<string> LastApiCallMessagesList { get; set; }
        /// <summary>
        /// Built by DocumentsOperationIndicator. Several branches append with += rather than
        /// assign, so text can pile up across successive events until a branch replaces it.
        /// </summary>
        public static string StatusDisplayText { get; set; }

        /// <summary>
        /// Acts as the busy gate: TrySendDocumentsToApiAsync, TryToForceDocumentExport,
        /// GetDocumentsFromApiAsync and SetDocumentsFromApiAsync return Busy unless this reads
        /// Idle.
        /// </summary>
        public static StatusEnum CurrentStatus
        {
            get { return OperationStatusObject.OperationStatus; }
        }

        /// <summary>
        /// Subscribers receive the live OperationStatusObject instance. Because
        /// ResetOperationStatusObject swaps in a new object instead of clearing the old one, a
        /// subscriber that keeps its args keeps the final values of that step.
        /// </summary>
        public delegate void DocumentsUpdaterStatusChanged(ItemsProcessedEventArgs args);
        public static event DocumentsUpdaterStatusChanged DocumentUpdaterStatusChanged;
        private static void OnUpdaterStatusChanged(ItemsProcessedEventArgs args)
        {
            DocumentUpdaterStatusChanged?.Invoke(args);
        }
        /// <summary>
        /// Shared mutable status for whichever operation is running; each operation fills it in,
        /// raises the event and then replaces it.
        /// </summary>
        public static ItemsProcessedEventArgs OperationStatusObject { get; set; } = new ItemsProcessedEventArgs
        {
            ItemType = ApiItemsEnum.Documents
        }; // Prepare new instance of operation status object

        
        /// <summary>
        /// Sets the default API paths used by the document transmitter
        /// </summary>
        public static void SetDefaultsForDocumentTransmitter()
        {
            // The root must be set first, because both node setters read ApiRootPath when they
            // build their paths. The setters' status codes are ignored here, so a rejected root
            // leaves the previous ApiRootPath in place and the nodes are built from that.
            SetApiRoot(Parametry.ApiRootFullPath);
            SetInventoryDocumentsNode(Parametry.ApiControllerDocuments);
            SetInventoryDocumentsExportNode(Parametry.ApiControllerExport);
        }

        /// <summary>
        /// Sets the root path of an inventory API
        /// </summary>
        /// <param name="apiRootPath">Address of the inventory API</param>
        public static StatusEnum SetApiRoot(string apiRootPath)
        {
            if (string.IsNullOrWhiteSpace(apiRootPath))
            {
                return StatusEnum.ArgumentsBad;
            }
            Regex apiPathPattern = new Regex("^http[s]?://");
            if (!apiPathPattern.IsMatch(apiRootPath))
            {
                return StatusEnum.ApiMissing;
            }
            ApiRootPath = apiRootPath;
            return StatusEnum.OK;
        }

        /// <summary>
        /// Sets the path to the section of inventory API  
        /// </summary>
        /// <param name="invDocNode"></param>
        public static StatusEnum SetInventoryDocumentsNode(string invDocNode)
        {
            if (string.IsNullOrWhiteSpace(invDocNode))
            {
                return StatusEnum.ArgumentsBad;
            }
            InventoryDocumentsPath = (ApiRootPath + "/" + invDocNode);
            return StatusEnum.OK;
        }

        /// <summary>
        /// Sets the export path to the section of inventory API  
        /// </summary>
        /// <param name="invDocExportNode"></param>
        public static StatusEnum SetInventoryDocumentsExportNode(string invDocExportNode)
        {
            if (string.IsNullOrWhiteSpace(invDocExportNode))
            {
                return StatusEnum.ArgumentsBad;
            }
            // Until this runs, the property holds the relative default "export".
            // PrepareRequestWithHeaders passes the path to new Uri, which rejects relative
            // strings, so the export request needs this setter first.
            InventoryDocumentExportPath = (ApiRootPath + "/" + invDocExportNode);
            return StatusEnum.OK;
        }
        public static void SelectDbToProcess(SQLiteHelper dBInstanceHelper)
        {
            _currentDbHelper = dBInstanceHelper;
        }

        /// <summary>
        /// Sets the data of a device used in API communication via an object of type DeviceData
        /// </summary>
        public static void SetDeviceData(DeviceData data)
        {
            if (data == null)
            {
                // A null argument throws rather than returning a status, so the existing
                // DeviceData is kept.
                throw new Exception("Należy podać obiekt dostarczający dane urządzenia");
            }
            DeviceData = data;
        }


        /// <summary>
        /// Gets all documents which have not been exported yet from database, prepares a json payload and tries to
        /// send the packet to the API
        /// </summary>
        /// <returns>StatusEnum indicates success or failure</returns>
        public static async Task<StatusEnum> TrySendDocumentsToApiAsync()
        {
            // The same gate is used in TryToForceDocumentExport, GetDocumentsFromApiAsync and
            // SetDocumentsFromApiAsync. Every exit path below ends with
            // ResetOperationStatusObject, which hands the next call a fresh status object.
            if (CurrentStatus != StatusEnum.Idle)
            {
                return StatusEnum.Busy;
            }

            // Identifier built from the local time text and a new GUID.
            UniqueTransmissionIdentifier = $"{DateTime.Now}--{Guid.NewGuid()}";

            OperationStatusObject.OperationType = ApiOperationEnum.SendDocumentsToApi;
            OperationStatusObject.OperationStatus = StatusEnum.Processing;
            OperationStatusObject.ProcessingStatus = StatusEnum.Processing;
            try
            {
                // Reads on a thread-pool thread. A missing device identifier or SQLite helper
                // throws inside ReadDocumentsFromDb and lands in the catch below.
                var inventoryDocumentList = await ReadDocumentsFromDbAsync();

                /// If no unexported document has been found in the database - return
                if (inventoryDocumentList.Count == 0)
                {
                    // An empty export set is reported to listeners as NoDocumentsToPost with
                    // ReadyForNewCommand, yet the method itself returns Failed.
                    OperationStatusObject.OperationStatus = StatusEnum.ReadyForNewCommand;
                    OperationStatusObject.ProcessingStatus = StatusEnum.NoDocumentsToPost;
                    OnUpdaterStatusChanged(OperationStatusObject);
                    ResetOperationStatusObject();
                    return StatusEnum.Failed; // Document send failed - no documents to export
                }

                // Announces the Processing state only after documents are known to exist, so
                // listeners see "sending" just for a real upload.
                OnUpdaterStatusChanged(OperationStatusObject);
                using HttpClient httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(InventoryDocumentsPath);
                // HttpClient.Timeout cancels the request after 5 seconds. That comes before the
                // 20-second wait in TrySendRequestAsync, so a slow server usually ends in a
                // cancellation exception rather than the SocketException that the wait throws.
                httpClient.Timeout = TimeSpan.FromSeconds(5);
                var container = new ApiJsonContainer<InventoryDocument>() /// Put all data (device data and documents) into payload container
                {
                    DeviceData = DeviceData,
                    Items = inventoryDocumentList,
                    Timestamp = DateTime.Now
                };
                // The JSON holds the device data, every flagged document with its positions, and
                // the send time.
                string json = JsonConvert.SerializeObject(container);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpRequestMessage requestForDocuments = PrepareRequestWithHeaders(InventoryDocumentsPath, HttpMethod.Post);
                requestForDocuments.Content = content;
                var httpResponse = await TrySendRequestAsync(httpClient, requestForDocuments);

                // The reply body is read whatever the HTTP status code is. A body that is not an
                // ApiMessagesList makes deserialization or the Items access throw, which sends
                // control to the catch.
                var rawResponse = await httpResponse.Content.ReadAsStringAsync();

                /// Get API response on sent documents
                var logMessages = JsonConvert.DeserializeObject<ApiMessagesList>(rawResponse);
                LastApiCallMessagesList = logMessages.Items;

                OperationStatusObject.OperationStatus = StatusEnum.ReadyForNewCommand;
                OperationStatusObject.ProcessingStatus = StatusEnum.ReadyForNewCommand;
                OperationStatusObject.ApiResponseMessages = LastApiCallMessagesList;
                OnUpdaterStatusChanged(OperationStatusObject);
                ResetOperationStatusObject();
                return StatusEnum.OK; /// Document send completed successfully  
            }
            catch (Exception e)
            {
                // Any failure becomes UnknownError. ProcessingStatus is narrowed to
                // SocketOperationError only for a SocketException, such as the one
                // TrySendRequestAsync throws on its own timeout, and DocumentsOperationIndicator
                // shows that case as "API not available".
                OperationStatusObject.OperationStatus = StatusEnum.UnknownError;
                OperationStatusObject.ProcessingStatus = StatusEnum.Failed;
                OperationStatusObject.ProcessingMessage = e.Message;
                if (e is SocketException)
                {
                    OperationStatusObject.ProcessingStatus = StatusEnum.SocketOperationError;
                }
                OnUpdaterStatusChanged(OperationStatusObject);
                ResetOperationStatusObject();
            }
            return StatusEnum.Failed;  /// Document send failed  
        }

        /// <summary>
        /// Posts an export request to InventoryDocumentExportPath and reports the API's messages
        /// through the status event. It returns OK whether or not the request worked, so callers
        /// learn the outcome only from the event.
        /// </summary>
        public async static Task<StatusEnum> TryToForceDocumentExport()
        {
            if (CurrentStatus != StatusEnum.Idle)
            {
                return StatusEnum.Busy;
            }
            Log.Debug(DOCUMENT_UPDATER_TAG, "Trying to force doc export in API...");
            Log.Debug(DOCUMENT_UPDATER_TAG, $"Force to export value: {Parametry.ForceInventoryDocumentExport}");
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                        // This call uses httpClient.SendAsync directly, not TrySendRequestAsync,
                        // so only the client's default timeout limits how long it waits.
                        HttpRequestMessage requestForResponseCode = PrepareRequestWithHeaders(InventoryDocumentExportPath, HttpMethod.Post);
                        // The request body is the literal word "export".
                        requestForResponseCode.Content = new StringContent("export", Encoding.UTF8, "application/json");

                        Log.Debug(DOCUMENT_UPDATER_TAG, "Sending export request...");
                        var httpResponse = await httpClient.SendAsync(requestForResponseCode);

                        var rawResponse = await httpResponse.Content.ReadAsStringAsync();

                        Log.Debug(DOCUMENT_UPDATER_TAG, $"Answer from API: {rawResponse}");

                        var logMessages = JsonConvert.DeserializeObject<ApiMessagesList>(rawResponse);

                        OperationStatusObject.OperationType = ApiOperationEnum.ForceDocumentExport;
                        OperationStatusObject.OperationStatus = StatusEnum.ReadyForNewCommand;

                        // Messages are added only when ApiResponseMessages already holds a list;
                        // when it is null, the null-conditional call drops them and they appear
                        // only in the debug log.
                        foreach (var msg in logMessages.Items)
                        {
                            Log.Debug(DOCUMENT_UPDATER_TAG, $"Export answer: {msg}");
                            OperationStatusObject.ApiResponseMessages?.Add(msg);
                        }
                }
                catch (Exception e)
                {
                    // On failure the event is raised with OperationError and the object is reset;
                    // the finally block then runs as well, raising a second event on the new
                    // object.
                    Log.Error(DOCUMENT_UPDATER_TAG, e.Message);
                    OperationStatusObject.OperationType = ApiOperationEnum.ForceDocumentExport;
                    OperationStatusObject.OperationStatus = StatusEnum.OperationError;
                    OnUpdaterStatusChanged(OperationStatusObject);
                    ResetOperationStatusObject();
                }
                finally
                {
                    // Runs on both the success and failure paths, so every export attempt ends
                    // with an event and a reset.
                    OperationStatusObject.ProcessingStatus = StatusEnum.OK;
                    OnUpdaterStatusChanged(OperationStatusObject);
                    ResetOperationStatusObject();
                }
            }
            return StatusEnum.OK;
        }

        private async static Task<List<InventoryDocument>> ReadDocumentsFromDbAsync()
        {
            // Runs the synchronous SQLite read off the calling thread. Exceptions thrown inside
            // come back out at the await unchanged.
            var documents = await Task.Run(() =>
            {
                var docsList = ReadDocumentsFromDb();
                return docsList;
            });
            return documents;
        }

        /// <summary>
        /// Throws when the device identifier or the SQLite helper is missing. TrySendDocumentsToApiAsync
        /// reports the exception as a failed send and resets the status object.
        /// </summary>
        private static List<InventoryDocument> ReadDocumentsFromDb()
        {
            // Both checks run before any database access, so a missing prerequisite costs no
            // query. Documents with an empty identifier could not be attributed to a device.
            if (string.IsNullOrEmpty(DeviceData.UniqueIdentifier))
            {
                throw new Exception("Ustaw identyfikator urządzenia");
            }

            if (_currentDbHelper == null)
            {
                throw new Exception("Ustaw SQL helper do obsługi bazy SQLite");
            }

            List<InventoryDocument> resultList = new List<InventoryDocument>();
            // Loads every document with no list or send-status filtering; the export selection
            // happens in memory through the DocDoEksportu flag.
            var allDocs = _currentDbHelper.GetDocsAll(null, SQLiteHelper.DocsOnListEnum.All, SQLiteHelper.DocsOnListBySendStatusEnum.All);
            foreach (var document in allDocs)
            {
                if (document.DocDoEksportu)
                {

                    InventoryDocument invDoc = new InventoryDocument();
                    invDoc.Id = document.DocId.ToString();
                    invDoc.Name = document.DocName;
                    invDoc.DocumentType = document.DocType;
                    invDoc.CreatedOnDevice = DeviceData.UniqueIdentifier;
                    // CreatedAt is the moment of this read, not when the document was made on the
                    // device.
                    invDoc.CreatedAt = DateTime.Now;
                    invDoc.DocIsCC = document.DocIsCC;
                    // Positions are fetched per document with an empty second argument, and the
                    // sort setting decides whether the last scanned position comes first in the
                    // export.
                    var docPositions = _currentDbHelper.GetAllDocPos(document.DocId, "", Parametry.SortingDocPosLastScanOnTopInExportApiOrFile);
                    foreach (var docPosition in docPositions)
                    {
                        invDoc.Positions.Add(
                             new InventoryPositionOnDocument
                             {
                                 BarCode = docPosition.KodKreskowy,
                                 Amount = (decimal?)docPosition.IloscSpisana,
                                 AmountExpected = (decimal?)docPosition.IloscZadana,
                                 Name = docPosition.Nazwa
                             });
                    }
                    resultList.Add(invDoc);
                }
            }
            // Overwrites DocumentsList with this read, so it always mirrors the latest set
            // prepared for sending.
            DocumentsList = resultList;
            return resultList;
        }


        private static HttpRequestMessage PrepareRequestWithHeaders(string url, HttpMethod method)
        {
            // Every request carries the device identifier and an Accept-Language header. new
            // Uri(url) throws for a relative or malformed path, before anything is sent.
            HttpRequestMessage request = new HttpRequestMessage(method, new Uri(url));

            request.Headers.Add("X-DeviceId", DeviceData.UniqueIdentifier);

            // Builds a culture tag from the two-letter language symbol: "en" becomes "en-US", and
            // any other value is repeated in upper case, for example "pl" gives "pl-PL" and "de"
            // gives "de-DE".
            var langStr = (Parametry.currentLanguageSymbol.ToLower() == "en") ? Parametry.currentLanguageSymbol.ToLower() + "-US" : Parametry.currentLanguageSymbol.ToLower() + "-" + Parametry.currentLanguageSymbol.ToUpper();
            request.Headers.Add("Accept-Language", langStr);

            return request;
        }

        /// <summary>
        /// Waits for the response on a thread-pool thread for at most timeout milliseconds, 20000
        /// by default.
        /// </summary>
        private async static Task<HttpResponseMessage> TrySendRequestAsync(HttpClient client, HttpRequestMessage request, int timeout = 20000)
        {
            var httpResponse = await Task.Run(() =>
            {
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                var responseTask = client.SendAsync(request, cancellationTokenSource.Token);
                // WaitAny returns -1 when the time runs out. The request is then cancelled through
                // its token and reported as a SocketException carrying the numeric value of
                // HttpStatusCode.ServiceUnavailable, which callers treat as a socket failure.
                if (Task.WaitAny(new[] { responseTask }, timeout) < 0)
                {
                    cancellationTokenSource.Cancel();
                    throw new SocketException((int)HttpStatusCode.ServiceUnavailable);
                }

                // When the task finished in time, GetResult returns the response or rethrows the
                // send's own exception without an AggregateException wrapper.
                return responseTask.GetAwaiter().GetResult();
            }).ConfigureAwait(false);
            return httpResponse;
        }

        /// <summary>
        /// <para>Tries to get new documents to inventario based on API response.</para>
        /// </summary>
        /// <returns></returns>
        public static async Task<StatusEnum> GetDocumentsFromApiAsync()
        {
            if (CurrentStatus != StatusEnum.Idle)
            {
                return StatusEnum.Busy;
            }

            // The object is reset before the fields are filled, so nothing from an earlier
            // operation leaks into this download's events.
            ResetOperationStatusObject();
            OperationStatusObject.OperationType = ApiOperationEnum.GetDocumentsFromApi;
            OperationStatusObject.OperationStatus = StatusEnum.Downloading;
            OperationStatusObject.ProcessingStatus = StatusEnum.PreProcessing;
            OnUpdaterStatusChanged(OperationStatusObject);
            
            // TryGetDocumentsAsync marks ProcessingCompleted on success, and on failure sets error
            // statuses, raises its own event and returns an empty list.
            List <InventoryDocument> invDocs = await TryGetDocumentsAsync();
            
            // Only a successful download with zero documents takes this branch. A failed download
            // also yields an empty list but keeps an error ProcessingStatus, so it goes on to the
            // insert step below.
            if (invDocs.Count == 0 && OperationStatusObject.ProcessingStatus == StatusEnum.ProcessingCompleted)
            {
                OperationStatusObject.OperationType = ApiOperationEnum.GetDocumentsFromApi;
                OperationStatusObject.OperationStatus = StatusEnum.ReadyForNewCommand;
                OperationStatusObject.ProcessingStatus = StatusEnum.NoDocumentsToGet;
                OnUpdaterStatusChanged(OperationStatusObject);
                ResetOperationStatusObject();
                return StatusEnum.ReadyForNewCommand;
            }
            var docsString = string.Empty;
            foreach(var invDoc in invDocs)
            {
                // Produces a space-separated list of names with a trailing space, for example "A B
                // ", shown while inserting.
                docsString += $"{invDoc.Name} ";
            }
            OperationStatusObject.OperationStatus = StatusEnum.ProcessingCompleted;
            OperationStatusObject.ProcessingMessage = docsString;
            OperationStatusObject.ProcessingStatus = StatusEnum.Inserting;
            OnUpdaterStatusChanged(OperationStatusObject);
            // The helper reports a status per document name, and the tuple turns that into one
            // overall status plus the names that were not inserted with OK.
            var insertStatusDict = _currentDbHelper.InsertDocumentsList(invDocs);
            var result = ProcessDocumentInsertResultDictionary(insertStatusDict);
            
            OperationStatusObject.DownloadedItemsCount = invDocs.Count;
            OperationStatusObject.OperationStatus = result.Item1;
            // Lists the names of rejected documents, for example "B C" when those two were not
            // inserted with OK.
            OperationStatusObject.ProcessingMessage = string.Join(' ', result.Item2);
            OperationStatusObject.ProcessingStatus = StatusEnum.ReadyForNewCommand;
            OnUpdaterStatusChanged(OperationStatusObject);
            ResetOperationStatusObject();
            return result.Item1;
        }

        /// <summary>
        /// Downloads documents without inserting them and without the busy check, so a caller can
        /// inspect the list and then pass it to SetDocumentsFromApiAsync. The status object is
        /// reset before returning in every case.
        /// </summary>
        public async static Task<List<InventoryDocument>> GetOnlyDocumentsFromApiAsync()
        {
            ResetOperationStatusObject();
            OperationStatusObject.OperationType = ApiOperationEnum.GetDocumentsFromApi;
            OperationStatusObject.OperationStatus = StatusEnum.Downloading;
            OperationStatusObject.ProcessingStatus = StatusEnum.PreProcessing;
            OnUpdaterStatusChanged(OperationStatusObject);

            List<InventoryDocument> invDocs = await TryGetDocumentsAsync();

            if (invDocs.Count == 0 && OperationStatusObject.ProcessingStatus == StatusEnum.ProcessingCompleted)
            {
                OperationStatusObject.OperationType = ApiOperationEnum.GetDocumentsFromApi;
                OperationStatusObject.OperationStatus = StatusEnum.ReadyForNewCommand;
                OperationStatusObject.ProcessingStatus = StatusEnum.NoDocumentsToGet;
                OnUpdaterStatusChanged(OperationStatusObject);
                ResetOperationStatusObject();
            }
            ResetOperationStatusObject();
            return invDocs;
        }

        /// <summary>
        /// Runs the insert half of GetDocumentsFromApiAsync on a list the caller already holds,
        /// under the same busy gate and with the same status events.
        /// </summary>
        public async static Task<StatusEnum> SetDocumentsFromApiAsync(List<InventoryDocument> list)
        {
            if (CurrentStatus != StatusEnum.Idle)
            {
                return StatusEnum.Busy;
            }

            ResetOperationStatusObject();
            OperationStatusObject.OperationType = ApiOperationEnum.GetDocumentsFromApi;
            OperationStatusObject.OperationStatus = StatusEnum.Downloading;
            OperationStatusObject.ProcessingStatus = StatusEnum.PreProcessing;
            OnUpdaterStatusChanged(OperationStatusObject);

            if (list.Count == 0 && OperationStatusObject.ProcessingStatus == StatusEnum.ProcessingCompleted)
            {
                OperationStatusObject.OperationType = ApiOperationEnum.GetDocumentsFromApi;
                OperationStatusObject.OperationStatus = StatusEnum.ReadyForNewCommand;
                OperationStatusObject.ProcessingStatus = StatusEnum.NoDocumentsToGet;
                OnUpdaterStatusChanged(OperationStatusObject);
                ResetOperationStatusObject();
                return StatusEnum.ReadyForNewCommand;
            }
            var docsString = string.Empty;
            foreach (var invDoc in list)
            {
                docsString += $"{invDoc.Name} ";
            }


            // Inserts through _currentDbHelper, so SelectDbToProcess must have run first.
            var insertStatusDict = _currentDbHelper.InsertDocumentsList(list);
            var result = ProcessDocumentInsertResultDictionary(insertStatusDict);

            OperationStatusObject.DownloadedItemsCount = list.Count;
            OperationStatusObject.OperationStatus = result.Item1;
            OperationStatusObject.ProcessingMessage = string.Join(' ', result.Item2);
            OperationStatusObject.ProcessingStatus = StatusEnum.ReadyForNewCommand;
            OnUpdaterStatusChanged(OperationStatusObject);
            ResetOperationStatusObject();
            return result.Item1;
        }

        /// <summary>
        /// Reduces per-document insert statuses to one result. An empty dictionary gives (Failed,
        /// []), all OK gives (OK, []), and {"A": OK, "B": anything else} gives (DocumentDuplicated,
        /// ["B"]). Any status other than OK counts as a duplicate.
        /// </summary>
        public static Tuple<StatusEnum, List<string>> ProcessDocumentInsertResultDictionary(Dictionary<string, StatusEnum> statusDb)
        {
            StatusEnum result = (statusDb.Count == 0) ? StatusEnum.Failed : StatusEnum.OK;
            List<string> docNames = new List<string>();
            foreach(var docName in statusDb.Keys)
            {
                var st = statusDb[docName];
                if (st != StatusEnum.OK)
                {
                    result = StatusEnum.DocumentDuplicated;
                    docNames.Add(docName);
                }
            }
            return new Tuple<StatusEnum, List<string>>(result, docNames);
        }

        /// <summary>
        /// Fetches documents with a GET on InventoryDocumentsPath. It is public and has no busy
        /// gate, and it writes into the shared status object without resetting it, leaving the
        /// reset to its caller.
        /// </summary>
        public async static Task<List<InventoryDocument>> TryGetDocumentsAsync()
        {
            using HttpClient httpClient = new HttpClient();
            try
            {
                httpClient.BaseAddress = new Uri(InventoryDocumentsPath);

                HttpRequestMessage requestForResponseCode = PrepareRequestWithHeaders(InventoryDocumentsPath, HttpMethod.Get);

                var httpResponse = await TrySendRequestAsync(httpClient, requestForResponseCode);

                var rawJsonResponse = await httpResponse.Content.ReadAsStringAsync();

                // The reply must be an ApiJsonCollection; any parse failure, or a null result
                // reaching documents.Items, goes to the catch.
                var documents = JsonConvert.DeserializeObject<ApiJsonCollection<InventoryDocument>>(rawJsonResponse);

                OperationStatusObject.ProcessingStatus = StatusEnum.ProcessingCompleted;
                return documents.Items;
            }
            catch (Exception e)
            {
                // Failures are flagged and announced here, but the method still returns an empty
                // list rather than throwing. Callers tell the cases apart only by
                // ProcessingStatus.
                OperationStatusObject.OperationStatus = StatusEnum.UnknownError;
                OperationStatusObject.ProcessingStatus = StatusEnum.OperationError;
                OperationStatusObject.ProcessingMessage = e.Message;
                if (e is SocketException)
                {
                    OperationStatusObject.ProcessingStatus = StatusEnum.SocketOperationError;
                }
                OnUpdaterStatusChanged(OperationStatusObject);
            }
            // Reached only after an exception.
            return new List<InventoryDocument> { };
        }

        private static void ResetOperationStatusObject()
        {
            // Replaces the object instead of clearing its fields, so args already handed to
            // subscribers keep their values.
            OperationStatusObject = new ItemsProcessedEventArgs
            {
                ItemType = ApiItemsEnum.Documents
            };
        }

        /// <summary>
        /// Turns a status event into StatusDisplayText using the Android context's string
        /// resources. Events for other item types are ignored, and the text depends on the
        /// operation type and then on OperationStatus.
        /// </summary>
        public static void DocumentsOperationIndicator(ItemsProcessedEventArgs args)
        {
            if (args.ItemType != ApiItemsEnum.Documents)
            {
                return;
            }
            if (args.OperationType == ApiOperationEnum.GetDocumentsFromApi)
            {
                switch (args.OperationStatus)
                {
                    case StatusEnum.OK:
                    case StatusEnum.Processing:
                    case StatusEnum.ReadyForNewCommand:
                    case StatusEnum.DocumentDuplicated:
                        // A duplicate result adds the rejected names after the progress text; the
                        // other listed statuses show the progress text with the processing
                        // message, then "completed".
                        StatusDisplayText = context.GetString(Resource.String.updateProgress) + args.SpacePlusProcessingMessageTrimmed();
                        if (args.OperationStatus == StatusEnum.DocumentDuplicated)
                        {
                            StatusDisplayText += context.GetString(Resource.String.doc_duplicated) + args.ProcessingMessageTrimmed();
                        }
                        StatusDisplayText += context.GetString(Resource.String.copleted);
                        break;
                    case StatusEnum.Downloading:
                        StatusDisplayText = context.GetString(Resource.String.downloading);
                        // When no documents were available, the enum name NoDocumentsToGet is
                        // shown instead of the processing message.
                        if (args.ProcessingStatus == StatusEnum.NoDocumentsToGet)
                        {
                            StatusDisplayText += String.Concat("\n", args.ProcessingStatus.ToString());
                        }
                        else
                        {
                            StatusDisplayText += String.Concat("\n", args.ProcessingMessage);
                        }
                        break;
                    case StatusEnum.ApiAddressWrong:
                    case StatusEnum.OperationError:
                        StatusDisplayText = context.GetString(Resource.String.operationFailed) + " - " + context.GetString(Resource.String.apiNOTavaialable);
                        break;
                    default:
                        break;
                }
            }
            else if (args.OperationType == ApiOperationEnum.SendDocumentsToApi)
            {
                switch (args.OperationStatus)
                {
                    case StatusEnum.Processing:
                        // Starts a fresh text for a send. The success and error branches below
                        // append to it, so the final text reads as the progress line followed by
                        // the outcome.
                        StatusDisplayText = context.GetString(Resource.String.sendingProgress) + " \n";
                        break;
                    case StatusEnum.OK:
                    case StatusEnum.ReadyForNewCommand:
                        StatusDisplayText += context.GetString(Resource.String.sendDocsOK) + ". \n";
                        if (args.ProcessingStatus == StatusEnum.NoDocumentsToPost)
                        {
                            // An empty export set replaces the accumulated text with the
                            // quick-send message; any API messages are still appended after it.
                            StatusDisplayText = context.GetString(Resource.String.quicksendok);
                        }

                        if (args.ApiResponseMessages?.Count != 0)
                        {
                            foreach (var item in args.ApiResponseMessages)
                            {
                                StatusDisplayText += item + Environment.NewLine;
                            }
                        }
                        break;
                    case StatusEnum.UnknownError:
                        // SocketOperationError, which includes the TrySendRequestAsync timeout,
                        // shows "API not available"; any other failure shows the exception
                        // message.
                        if (args.ProcessingStatus == StatusEnum.SocketOperationError)
                        {
                            StatusDisplayText += $"{context.GetString(Resource.String.operationFailed) + ":\n " + context.GetString(Resource.String.apiNOTavaialable)}";
                        }
                        else
                        {
                            StatusDisplayText += context.GetString(Resource.String.outOk) + ": \n" + args.ProcessingMessage;
                        }
                        break;
                    default:
                        // Any other send status replaces the text with a generic "send failed, API
                        // not available" message.
                        StatusDisplayText = context.GetString(Resource.String.sendDocs) + " - " + context.GetString(Resource.String.apiNOTavaialable);
                        break;
                }
            }
            else if (args.OperationType == ApiOperationEnum.ForceDocumentExport)
            {
                // Export replies are appended one per line, and an OperationError status adds a
                // fixed English note after them.
                foreach (var item in args.ApiResponseMessages)
                {
                    StatusDisplayText += item + Environment.NewLine;
                }
                if (args.OperationStatus == StatusEnum.OperationError)
                {
                    StatusDisplayText += "Exception occured";
                }
            }
            else
            {
                // Any other operation type, including the default on a freshly reset status
                // object, ends here.
                StatusDisplayText = "Unknown operation type";
            }
        }
    }
}
