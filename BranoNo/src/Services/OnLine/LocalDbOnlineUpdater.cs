using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Util;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.Services.LocalDB;
using JRetailCommon.Models.API;
using JRetailCommon.Models.Enums;
using JRetailCommon.Models.StockItems;
using Newtonsoft.Json;

namespace BranoNo.Services.OnLine
{
    /// <summary>
    /// Static holder of the API paths, target database, device id and one shared progress object.
    /// Only one product update may run at a time, guarded by ProductUpdateIsRunning.
    /// </summary>
    public static class LocalDbOnlineUpdater
    {
        /// <summary>
        /// External function caller
        /// </summary>
        /// <param name="args"></param>
        public delegate void DownloadStatusChangedEventHandler(ItemsProcessedEventArgs args);

        public delegate void SettingsUpdateEventHandler(ItemsProcessedEventArgs args);

        /// <summary>
        /// Tag used for all debug timing entries written to the Android log.
        /// </summary>
        private const string UPDATER_TAG = "LocalDbUpdater";

        /// <summary>
        /// Given by another class
        ///  api_root_path/Api
        /// </summary>
        public static string ApiRootPath { get; private set; }

        /// <summary>
        /// api_root_path/stock_items
        /// </summary>
        public static string StockItemsPath { get; private set; }

        /// <summary>
        /// api_root_path/settings
        /// </summary>
        public static string SettingsPath { get; private set; }

        /// <summary>
        /// Identifier of device sent in request headers
        /// </summary>
        public static string DeviceId { get; set; } = string.Empty;

        /// <summary>
        /// Must be set through SelectDbToProcess before any update, clear or count call. Every such
        /// call dereferences it without a null check.
        /// </summary>
        private static SQLiteHelper _currentDbHelper;
        private static bool _productUpdateIsRunning;
        /// <summary>
        /// Cleared again inside the download loop once the request has been seen, and at the end
        /// of every run, so a request applies to one run only.
        /// </summary>
        private static bool _cancelProductDownload;

        /// <summary>
        /// Object send in events
        /// </summary>
        private static ItemsProcessedEventArgs eventMessageObject = new ItemsProcessedEventArgs
                                                                        {
                                                                            OperationStatus = StatusEnum.None,
                                                                            OperationType = ApiOperationEnum.GetItems,
                                                                            ItemType = ApiItemsEnum.StockItems,
                                                                            ProcessingStatus = StatusEnum.None
                                                                        };

        /// <summary>
        /// Flag of updating process
        /// </summary>
        public static bool ProductUpdateIsRunning
        {
            get
            {
                return _productUpdateIsRunning;
            }

            private set
            {
                _productUpdateIsRunning = value;
            }
        }

        /// <summary>
        /// Flag to send to download/import process
        /// </summary>
        /// <param name="value"></param>
        public static void SetRequestCancelProductDownload(bool value)
        {
            // Only takes effect while an update runs, so a cancel sent when idle is dropped and
            // cannot stop the next run early.
            if (ProductUpdateIsRunning)
            {
                _cancelProductDownload = value;
            }
        }

        /// <summary>
        /// Flag of canceling download/import process
        /// </summary>
        /// <returns></returns>
        public static bool GetRequestCancelProductDownload()
        {
            return _cancelProductDownload;
        }

        /// <summary>
        /// Event processing
        /// </summary>
        public static event DownloadStatusChangedEventHandler DownloadStatusChanged;

        /// <summary>
        /// Fired every 1000 items to update calling class
        /// Fired every request to update calling class
        /// This is done as there are one to two two thousend items to procesed
        /// and in seperated thread (on real device). This is important
        /// to update any status as parallel processing is done and accessing database
        /// from waiting process(thread) is tricky task in context synchronization
        /// </summary>
        /// <param name="args"></param>
        private static void OnDownloadStatusChanged(ItemsProcessedEventArgs args)
        {
            DownloadStatusChanged?.Invoke(args);
        }

        /// <summary>
        /// Event for setting update
        /// </summary>
        public static event SettingsUpdateEventHandler SettingsUpdateStatusChanged;

        /// <summary>
        /// Fired every 1000 items to update calling class
        /// Fired every request to update calling class
        /// This is done as there are one to two two thousend items to procesed
        /// and in seperated thread (on real device). This is important
        /// to update any status as parallel processing is done and accessing database
        /// from waiting process(thread) is tricky task in context synchronization
        /// </summary>
        /// <param name="args"></param>
        private static void OnSettingsUpdateStatusChanged(ItemsProcessedEventArgs args)
        {
            SettingsUpdateStatusChanged?.Invoke(args);
        }

        /// <summary>
        /// Get copy of actual object stae
        /// </summary>
        /// <returns></returns>
        public static ItemsProcessedEventArgs GetCurrentUpdaterState()
        {
            // Returns the shared live instance, not a copy. Updates made after this call are
            // visible to the holder, and the reset at the end of a run swaps in a new object.
            return eventMessageObject;
        }

        /// <summary>
        /// Define Root of API
        /// </summary>
        /// <param name="apiRootPath"></param>
        /// <returns></returns>
        public static StatusEnum SetApiRoot(string apiRootPath)
        {
            if (string.IsNullOrWhiteSpace(apiRootPath))
            {
                return StatusEnum.PATH_IS_EMPTY;
            }

            var regex = new Regex("^http[s]?://");

            if (!regex.IsMatch(apiRootPath))
            {
                return StatusEnum.PATH_INVALID;
            }

            ApiRootPath = apiRootPath;
            return StatusEnum.SUCCESS;
        }

        /// <summary>
        /// Setting items node in apriRoot
        /// </summary>
        /// <param name="stockItemsNode"></param>
        /// <returns></returns>
        public static StatusEnum SetStockItemsNode(string stockItemsNode)
        {
            if (string.IsNullOrWhiteSpace(stockItemsNode))
            {
                return StatusEnum.PATH_IS_EMPTY;
            }

            // Uses ApiRootPath as it is now, so SetApiRoot must be called first. If it is still
            // null the result is "/" followed by the node.
            StockItemsPath = ApiRootPath + "/" + stockItemsNode;
            return StatusEnum.SUCCESS;
        }

        /// <summary>
        /// Setting items node in apriRoot
        /// </summary>
        /// <param name="settingsNode"></param>
        /// <returns></returns>
        public static StatusEnum SetSettingsNode(string settingsNode)
        {
            if (string.IsNullOrWhiteSpace(settingsNode))
            {
                return StatusEnum.PATH_IS_EMPTY;
            }

            SettingsPath = ApiRootPath + "/" + settingsNode;
            return StatusEnum.SUCCESS;
        }

        /// <summary>
        ///  Defining the database to use
        /// </summary>
        /// <param name="dBInstanceHelper"><see cref="SQLiteHelper"/></param>
        /// <returns></returns>
        public static StatusEnum SelectDbToProcess(SQLiteHelper dBInstanceHelper)
        {
            // Rejects a null helper and a helper whose writable database cannot be opened, so
            // later inserts have a database to write to.
            if (dBInstanceHelper?.WritableDatabase == null)
            {
                return StatusEnum.DB_INVALID_INSTANCE;
            }

            _currentDbHelper = dBInstanceHelper;
            return StatusEnum.SUCCESS;
        }

        /// <summary>
        /// Set up device ID
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static StatusEnum SetDeviceId(string deviceId)
        {
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return StatusEnum.STRING_IS_EMPTY;
            }

            DeviceId = deviceId;

            return StatusEnum.SUCCESS;
        }

        /// <summary>
        /// Preparation of request with headers
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        private static HttpRequestMessage PrepareRequestWithHeaders(string url, HttpMethod method)
        {
            var request = new HttpRequestMessage(method, new Uri(url));

            request.Headers.Add("X-DeviceId", DeviceId);

            // Builds a language tag from the current language symbol. For "en" this gives "en-US",
            // and for "pl" it gives "pl-PL", with the symbol repeated in upper case.
            var languageTag = (Parametry.currentLanguageSymbol.ToLower() == "en") ? Parametry.currentLanguageSymbol.ToLower() + "-US" : Parametry.currentLanguageSymbol.ToLower() + "-" + Parametry.currentLanguageSymbol.ToUpper();

            request.Headers.Add("Accept-Language", languageTag);

            return request;
        }

        /// <summary>
        /// Main download procedure
        /// </summary>
        /// <returns></returns>
        public static async Task<StatusEnum> UpdateStockItemsAsync()
        {
            // Check and set are not atomic. Two callers on different threads could both pass
            // before the flag is set.
            if (ProductUpdateIsRunning)
            {
                return StatusEnum.UPDATE_ALREADY_RUNNING;
            }
            ProductUpdateIsRunning = true;

            eventMessageObject.OperationType = ApiOperationEnum.GetItems;
            eventMessageObject.ItemType = ApiItemsEnum.StockItems;
            eventMessageObject.OperationStatus = StatusEnum.STOCK_ITEMS_DOWNLOAD_START;
            OnDownloadStatusChanged(eventMessageObject);

            using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) })
            {
                try
                {
                    // These three counters are never read in this version. Only
                    // totalInsertedRecords and leftToDownload drive progress.
                    var (insertOk, insertFault, insertError) = new Tuple<int, int, int>(0, 0, 0);
                    var totalInsertedRecords = 0;
                    var leftToDownload = 0;
                    // Pages are 1-based. The first page is the one that reports the server's total
                    // Length.
                    var cycleCounter = 1;
                    do
                    {
                        if (GetRequestCancelProductDownload())
                        {
                            // Clears the request so it does not cancel the next run.
                            SetRequestCancelProductDownload(false);

                            eventMessageObject.OperationStatus = StatusEnum.STOCK_ITEMS_DOWNLOAD_CANCELLED;
                            eventMessageObject.LeftToProcessAmount = leftToDownload;
                            eventMessageObject.InsertedToDbAmount = totalInsertedRecords;
                            OnDownloadStatusChanged(eventMessageObject);

                            break;
                        }

                        var stoper = new Stopwatch();
                        stoper.Start();
                        // May throw SocketException on timeout, which ends the whole run in the
                        // catch below.
                        ApiJsonCollection<StockItem> resultNext = await TryGetItemsToProcessNext(client, Parametry.AmountOfStockToDownloadAtRequest, cycleCounter);
                        stoper.Stop();
                        Log.Debug(UPDATER_TAG, $"Products download request time in miliseconds: {stoper.ElapsedMilliseconds}");

                        stoper.Reset();
                        stoper.Start();
                        // The insert result arrives as (fault, ok, error) because of the order in
                        // TryProcessProductsInsertToLocalDataBase, so resultOk here holds the
                        // replaced count.
                        var (resultOk, resultFault, resultError) = await TryInsertProductsToLocalDataBase(resultNext.Items);
                        stoper.Stop();
                        Log.Debug(UPDATER_TAG, $" {Tuple.Create(resultOk, resultFault, resultError)} products insert time in miliseconds: {stoper.ElapsedMilliseconds}");

                        // On the first page the remaining count is the total minus this page.
                        // Later pages subtract their own count. For example, a total of 2500 with
                        // 1000 per page leaves 1500, then 500, then 0. An empty page leaves the
                        // count unchanged and ends the loop below, as the server has no more.
                        leftToDownload = (cycleCounter != 1) ? leftToDownload - resultNext.Items.Count : resultNext.Length - resultNext.Items.Count;
                        // Counts both new and replaced rows as inserted.
                        totalInsertedRecords += resultOk + resultFault;

                        eventMessageObject.OperationStatus = StatusEnum.DB_INSERT_PROCESSING;
                        eventMessageObject.LeftToProcessAmount = leftToDownload;
                        eventMessageObject.InsertedToDbAmount = totalInsertedRecords;
                        OnDownloadStatusChanged(eventMessageObject);

                        if (resultNext.Items.Count == 0)
                        {
                            break;
                        }
                        ++cycleCounter;
                    } while (leftToDownload > 0);

                    // A run that broke out on cancel keeps its cancelled status and is not
                    // reported as complete.
                    if (eventMessageObject.OperationStatus != StatusEnum.STOCK_ITEMS_DOWNLOAD_CANCELLED)
                    {
                        eventMessageObject.OperationStatus = StatusEnum.STOCK_ITEMS_DOWNLOAD_COMPLETE;
                    }

                    eventMessageObject.LeftToProcessAmount = leftToDownload;
                    eventMessageObject.InsertedToDbAmount = totalInsertedRecords;
                    eventMessageObject.AmountInDb = _currentDbHelper.GetTowaryCount();
                    OnDownloadStatusChanged(eventMessageObject);
                }
                catch (Exception exc)
                {
                    eventMessageObject.OperationStatus = StatusEnum.STOCK_ITEMS_DOWNLOAD_ERROR;
                    eventMessageObject.ProcessingMessage = exc.Message;
                    // SocketException includes the timeouts raised by the request helpers, so the
                    // UI can tell network trouble from other failures.
                    if (exc is SocketException)
                    {
                        eventMessageObject.ProcessingStatus = StatusEnum.SOCKET_ERROR;
                    }

                    OnDownloadStatusChanged(eventMessageObject);
                }
                finally
                {
                    // Always runs, so a failed or cancelled run still frees the guard and drops a
                    // cancel request that came too late. The shared object is replaced, so holders
                    // of the old one keep the final state.
                    SetRequestCancelProductDownload(false);
                    ProductUpdateIsRunning = false;
                    ResetEventMessageObject();
                }
            }
            // Returns SUCCESS even after an error or cancel. The real outcome is only reported
            // through the event.
            return StatusEnum.SUCCESS;
        }

        /// <summary>
        /// New procedure of downloadin to fix error after 30s on Xamarin.
        /// UpdateStockItemsAsyncV2 with progress percentage on view message
        /// </summary>
        /// <param name="viewStatus"></param>
        /// <param name="addHeadMessage"></param>
        /// <returns></returns>
        public static async Task<StatusEnum> UpdateStockItemsAsyncV2(TextView viewStatus, string addHeadMessage)
        {
            if (ProductUpdateIsRunning)
            {
                return StatusEnum.UPDATE_ALREADY_RUNNING;
            }
            ProductUpdateIsRunning = true;

            eventMessageObject.OperationType = ApiOperationEnum.GetItems;
            eventMessageObject.ItemType = ApiItemsEnum.StockItems;
            eventMessageObject.OperationStatus = StatusEnum.STOCK_ITEMS_DOWNLOAD_START;
            OnDownloadStatusChanged(eventMessageObject);

            try
            {
                var (insertOk, insertFault, insertError) = new Tuple<int, int, int>(0, 0, 0);
                var totalInsertedRecords = 0;
                var leftToDownload = 0;

                // Skips the download when the server's info_last_product value equals the locally
                // stored timestamp. This check also repoints SettingsPath.
                bool theSame = await TryCheckIsTimeStampProductUpdateServerAndLocalSame();
                if (theSame)
                {
                    eventMessageObject.OperationStatus = StatusEnum.STOCK_ITEMS_DB_ACTUAL;
                    OnDownloadStatusChanged(eventMessageObject);
                    // Returning here still runs the finally block, so the guard is released.
                    return StatusEnum.SUCCESS;
                }
                else
                {
                    // Downloads the database file to device storage and then copies its products
                    // into the local table. The bool result is not checked, because failures
                    // surface as exceptions.
                    bool isBaseDownloaded = await TryGetBaseFromServer();

                    (insertOk, insertFault, insertError) = await TryCopyProductFromDownloadedToLocal(viewStatus, addHeadMessage);
                    totalInsertedRecords += insertOk + insertFault;

                }


                if (eventMessageObject.OperationStatus != StatusEnum.STOCK_ITEMS_DOWNLOAD_CANCELLED)
                {
                    eventMessageObject.OperationStatus = StatusEnum.STOCK_ITEMS_DOWNLOAD_COMPLETE;
                }

                // Always 0 in this version, because the file is downloaded whole.
                eventMessageObject.LeftToProcessAmount = leftToDownload;
                eventMessageObject.InsertedToDbAmount = totalInsertedRecords;
                eventMessageObject.AmountInDb = _currentDbHelper.GetTowaryCount();
                OnDownloadStatusChanged(eventMessageObject);
            }
            catch (Exception exc)
            {
                eventMessageObject.OperationStatus = StatusEnum.STOCK_ITEMS_DOWNLOAD_ERROR;
                eventMessageObject.ProcessingMessage = exc.Message;
                if (exc is SocketException)
                {
                    eventMessageObject.ProcessingStatus = StatusEnum.SOCKET_ERROR;
                }

                OnDownloadStatusChanged(eventMessageObject);
            }
            finally
            {
                SetRequestCancelProductDownload(false);
                ProductUpdateIsRunning = false;
                ResetEventMessageObject();
            }

            return StatusEnum.SUCCESS;
        }

        /// <summary>
        /// Getting settings from webserver Api
        /// </summary>
        /// <returns></returns>
        public static async Task<StatusEnum> UpdateSettingsAsync()
        {
            // Set settings of sending active class
            var localStateForEvents = new ItemsProcessedEventArgs
            {
                OperationType = ApiOperationEnum.GetItems,
                ItemType = ApiItemsEnum.Settings,
                OperationStatus = StatusEnum.ALL_SETTINGS_DOWNLOAD_START
            };
            // Uses its own event object, so settings progress does not touch the shared product
            // state.
            using (var client = new HttpClient())
            {
                // Get settings collection from API
                var downloaded = new ApiSettingCollection();
                try
                {
                    downloaded = await TryGetSettings(client);
                }
                catch (SocketException)
                {
                    localStateForEvents.OperationStatus = StatusEnum.ALL_SETTINGS_DOWNLOAD_ERROR;
                    localStateForEvents.ProcessingStatus = StatusEnum.SOCKET_ERROR;
                    OnSettingsUpdateStatusChanged(localStateForEvents);
                    return StatusEnum.SOCKET_ERROR;
                }
                catch (Exception)
                {
                    localStateForEvents.OperationStatus = StatusEnum.ALL_SETTINGS_DOWNLOAD_ERROR;
                    localStateForEvents.ProcessingStatus = StatusEnum.DAMAGED_JSON;
                    OnSettingsUpdateStatusChanged(localStateForEvents);
                    return StatusEnum.DAMAGED_JSON;
                }

                // Inform about the end of download
                if (downloaded.Length <= 0)
                {
                    localStateForEvents.OperationStatus = StatusEnum.ALL_SETTINGS_DOWNLOAD_COMPLETE;
                    localStateForEvents.ProcessingStatus = StatusEnum.INSERTED_NOTHING;
                    OnSettingsUpdateStatusChanged(localStateForEvents);
                    return StatusEnum.INSERTED_NOTHING;
                }

                // Insert or update settings
                var op_result = _currentDbHelper.ReplaceOrInsertSettings(downloaded.Settings, false);

                // Inform about the end of download
                localStateForEvents.OperationStatus = StatusEnum.ALL_SETTINGS_DOWNLOAD_COMPLETE;
                localStateForEvents.ProcessingStatus = op_result;
                OnSettingsUpdateStatusChanged(localStateForEvents);

                var allSettings = _currentDbHelper.ReadSettings();

                // Exit from function
                return op_result;
            }
        }

        /// <summary>
        /// Downloading setting from server
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private static async Task<ApiSettingCollection> TryGetSettings(HttpClient client)
        {
            var request = PrepareRequestWithHeaders(SettingsPath, HttpMethod.Get);

            var result = await Task.Run<HttpResponseMessage>(() =>
            {
                var tokenSource = new CancellationTokenSource();
                var task = client.SendAsync(request, tokenSource.Token);

                // WaitAny returns -1 on timeout. The request is then cancelled and reported as a
                // socket error.
                if (Task.WaitAny(new Task[] { task }, 5000) < 0)
                {
                    // if not return before - timeout
                    tokenSource.Cancel();
                    throw new SocketException((int)StatusEnum.SOCKET_ERROR);
                }
                return task.GetAwaiter().GetResult();
            }).ConfigureAwait(false);

            var resultStr = await result.Content.ReadAsStringAsync();
            var data = JsonConvert.DeserializeObject<ApiSettingCollection>(resultStr);

            // Never returns null, so callers can read Length without a check.
            return data ?? new ApiSettingCollection();
        }

        /// <summary>
        /// Reset of eventMessageObject
        /// </summary>
        private static void ResetEventMessageObject()
        {
            eventMessageObject = new ItemsProcessedEventArgs();
        }

        /// <summary>
        /// Clear table of product in DB
        /// </summary>
        public static void ClearProductTable()
        {
            _currentDbHelper.ClearProductTable();
            // Clears the stored timestamp too, so the next V2 update cannot treat the empty table
            // as current.
            _currentDbHelper.SetProductUpdateTimeStamp("");
        }

        /// <summary>
        /// Get current amout of product in local databse
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentAmountOfProductsInDB()
        {
            var value = 0;
            // Leaves 0 when the count string cannot be parsed.
            Int32.TryParse(_currentDbHelper.GetTowaryCount(), out value);
            return value;
        }

        /// <summary>
        /// Geting records from API server
        /// </summary>
        /// <param name="client"></param>
        /// <param name="size"></param>
        /// <param name="page"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private static async Task<ApiJsonCollection<StockItem>> TryGetItemsToProcessNext(HttpClient client, int size = 1000, int page = 1, int timeout = 20000)
        {
            // For example, size 1000 and page 2 give StockItemsPath?size-name=1000&page-name=2,
            // with the names taken from Parametry.
            var url = $"{StockItemsPath}?{Parametry.SizeFilterNameString}={size}&{Parametry.PageFilterNameString}={page}";
            var request = PrepareRequestWithHeaders(url, HttpMethod.Get);

            var result = await Task.Run<HttpResponseMessage>(() =>
            {
                var tokenSource = new CancellationTokenSource();
                var task = client.SendAsync(request, tokenSource.Token);
                // The timeout defaults to 20 seconds, shorter than the 30-second client timeout,
                // so this check normally fires first.
                if (Task.WaitAny(new Task[] { task }, timeout) < 0)
                {
                    // if not return before - timeout
                    tokenSource.Cancel();
                    throw new SocketException((int)StatusEnum.SOCKET_ERROR);
                }
                return task.GetAwaiter().GetResult();
            })
            .ConfigureAwait(false);

            var resultStr = await result.Content.ReadAsStringAsync();
            var data = JsonConvert.DeserializeObject<ApiJsonCollection<StockItem>>(resultStr);
            return data ?? new ApiJsonCollection<StockItem>();
        }

        /// <summary>
        /// Inserting data in separate thread
        /// </summary>
        /// <param name="products"></param>
        /// <returns></returns>
        private static async Task<Tuple<int, int, int>> TryInsertProductsToLocalDataBase(IEnumerable<StockItem> products)
        {
            var result = await Task.Run(() => TryProcessProductsInsertToLocalDataBase(products));
            return result;
        }

        /// <summary>
        /// Insert to local table products
        /// </summary>
        /// <param name="products"></param>
        /// <returns>Pair of values<br></br>
        /// ok - amount of recoords inserted<br></br>
        /// fault - amount of records not inserted (probably there was records in db with same code)<br></br>
        /// error - error amount returned by sqlite engine</returns>
        private static Tuple<int, int, int> TryProcessProductsInsertToLocalDataBase(IEnumerable<StockItem> products)
        {
            var operationResult = 0;
            var ok = 0;
            var fault = 0;
            var error = 0;
            foreach (StockItem item in products)
            {
                // A return of 0 means a new row, above 0 means a replaced row, and -1 means an
                // error. Any other negative value is not counted.
                operationResult = _currentDbHelper.ReplaceOrInsertStockItem(item);

                // new record insert result == 0
                if (operationResult == 0)
                {
                    ok++;
                }
                // replace returns value > 0
                if (operationResult > 0)
                {
                    fault++;
                }
                //insert return -1 - when exception for other reasons
                if (operationResult == -1)
                {
                    error++;
                }
            }
            // The order is (fault, ok, error), not (ok, fault, error) as the names and the doc
            // suggest. Callers unpack positionally.
            return new Tuple<int, int, int>(fault, ok, error);
        }

        /// <summary>
        /// For move product detail from temporery table to originalcc
        /// </summary>
        /// <param name="view"></param>
        /// <param name="addHeadMessage"></param>
        /// <returns></returns>
        private static Tuple<int, int, int> TryProcessCopyProductFromDownloadedToLocal(TextView view, string addHeadMessage)
        {
            return _currentDbHelper.CopyProductFromDownloadedToLocal(view, addHeadMessage);
        }

        /// <summary>
        /// Moving product detail to original table in separate thread
        /// </summary>
        /// <param name="view"></param>
        /// <param name="addHeadMessage"></param>
        /// <returns></returns>
        private static async Task<Tuple<int, int, int>> TryCopyProductFromDownloadedToLocal(TextView view, string addHeadMessage)
        {
            return await Task.Run(() =>
            {
                return TryProcessCopyProductFromDownloadedToLocal(view, addHeadMessage);
            });
        }

        /// <summary>
        /// Compare time stamp of product update on server with the local one
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> TryCheckIsTimeStampProductUpdateServerAndLocalSame()
        {
            var result = false;
            // Sets SettingsPath from configuration as a side effect, replacing any node set
            // earlier.
            SetSettingsNode(Parametry.ApiControllerSettings);

            using (var client = new HttpClient())
            {
                // Get settings collection from API
                var downloaded = new ApiSettingCollection();
                try
                {
                    downloaded = await TryGetSettings(client);
                    if (downloaded.Length > 0)
                    {
                        string timeStamp = string.Empty;
                        if (downloaded.Settings.TryGetValue("info_last_product", out timeStamp))
                        {
                            // The key must be present and match exactly. A missing key means not
                            // the same, so a download follows.
                            if (timeStamp == _currentDbHelper.GetLastProductsUpdateTimeStamp())
                            { result = true; }
                            
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }

                return result;
            }
        }

        /// <summary>
        /// ckech databese in Api-server and download it if it is updated
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> TryGetBaseFromServer()
        {
            var result = false;

            // A fixed public download path. Any existing file there is deleted first.
            var fileInDevice = "/storage/emulated/0/Download/JretailDownloadDatabase.db";

            var url = $"{Parametry.ApiRootFullPath}/{Parametry.ApiControllerDownload}/{Parametry.ApiControllerDownloadGetBase}";

            try
            {
                if (System.IO.File.Exists(fileInDevice))
                {
                    System.IO.File.Delete(fileInDevice);
                }

                var client = new WebClient();
                client.Headers.Add("X-DeviceId", $"{DeviceId}");

                var languageTag = (Parametry.currentLanguageSymbol.ToLower() == "en") ? Parametry.currentLanguageSymbol.ToLower() + "-US" : Parametry.currentLanguageSymbol.ToLower() + "-" + Parametry.currentLanguageSymbol.ToUpper();
                client.Headers.Add("Accept-Language", languageTag);

                await client.DownloadFileTaskAsync(url, fileInDevice);
                
                /// cześć obsługująca ewentualne wyjątki w postach
                if(System.IO.File.Exists(fileInDevice))
                {
                    FileInfo fi = new FileInfo(fileInDevice);
                    // An empty file is removed, yet the method still returns true.
                    if(fi.Length == 0)
                    {
                        //delet empty file
                        System.IO.File.Delete(fileInDevice);
                    }

                    // A short file is treated as a JSON list of server messages, not a database.
                    // Its items are thrown as one exception. If it parses to null it is deleted
                    // silently and the method returns true.
                    if (fi.Length > 0 && fi.Length < 2000)
                    {
                        string message = System.IO.File.ReadAllText(fileInDevice);

                        ApiMessagesList messages = JsonConvert.DeserializeObject<ApiMessagesList>(message);
                        System.IO.File.Delete(fileInDevice);

                        if (messages != null)
                        {
                            throw new Exception(String.Join(System.Environment.NewLine, messages.Items));
                        }
                    }

                }
                //jeżeli wszystko poszło jak trzeba
                result = true;
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        /// <summary>
        /// Asks the server to import products from its outside source. Any failure, including a
        /// 20-second timeout, gives false, and the response body is read but not used.
        /// </summary>
        public static async Task<bool> TryImportProductsOnServerFromExternalSource()
        {
            var result = false;
            try
            {
                var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };
                var url = $"{Parametry.ApiRootFullPath}/{Parametry.ApiControllerImport}";
                var request = PrepareRequestWithHeaders(url, HttpMethod.Post);

                var response = await Task.Run<HttpResponseMessage>(() =>
                {
                    var tokenSource = new CancellationTokenSource();
                    var task = client.SendAsync(request, tokenSource.Token);
                    if (Task.WaitAny(new Task[] { task }, 20000) < 0)
                    {
                        // if not return before - timeout
                        tokenSource.Cancel();
                        throw new SocketException((int)StatusEnum.SOCKET_ERROR);
                    }
                    return task.GetAwaiter().GetResult();
                })
                .ConfigureAwait(false);

                var resultStr = await response.Content.ReadAsStringAsync();

                result = true;
            }
            catch(Exception)
            {

            }
            return result;

        }
    }
}
