// Status, operation and item vocabularies of the API updaters; older and newer names of one meaning share one value.
namespace JRetailCommon.Models.Enums
{
    public enum StatusEnum
    {
        Success, Busy, Processing, ReadyForNewCommand, NoDocumentsToPost, NoDocumentsToGet, Failed, UnknownError,
        Downloading, PreProcessing, ProcessingCompleted, Inserting, DocumentDuplicated, ApiAddressWrong, ConfigurationError,
        Configuration, Cancelled, Corrupted, DocumentExportError, DocumentNoToClose, WriteToDocumentNotAllowed, NoInternetConnection,
        UpdateInProgress, ProductsUpdateWait, ProductDownloadComplete, ProductUpdateCancelled, SettingsUpdatedUnspecified,
        ObjectMismatch, Pending, DocumentInsertFailed, DocumentPositionInsertFailed, SettingsInsertFailed, DB_INVALID_INSTANCE,
        STRING_IS_EMPTY, ALL_SETTINGS_DOWNLOAD_START, ALL_SETTINGS_DOWNLOAD_ERROR, DAMAGED_JSON,
        INSERTED_NOTHING, NOT_CONNECTED,
        // the HTTP code the transmitter also gives its timeout SocketException
        ServiceUnavailable = 503,

        // idle / done: the state a fresh status object has, and every success result
        None = Success, SUCCESS = Success, Idle = Success, FreeToWork = Success, InProcess = Success, OK = Success, Done = Success,
        NothingToDo = Success, ALL_SETTINGS_DOWNLOAD_COMPLETE = Success,
        Fail = Failed, Error = Failed, ErrorOccurred = Failed,
        Exception = UnknownError, OperationError = UnknownError,
        UPDATE_ALREADY_RUNNING = Busy,
        PATH_IS_EMPTY = ConfigurationError, PATH_INVALID = ConfigurationError, ArgumentsBad = ConfigurationError, ApiMissing = ConfigurationError,
        SOCKET_ERROR = ServiceUnavailable, SocketOperationError = ServiceUnavailable,
        // product download events as the screens name them
        STOCK_ITEMS_DOWNLOAD_START = UpdateInProgress, starts = UpdateInProgress,
        DB_INSERT_PROCESSING = ProductsUpdateWait, ongoing = ProductsUpdateWait,
        STOCK_ITEMS_DOWNLOAD_COMPLETE = ProductDownloadComplete, ends = ProductDownloadComplete, STOCK_ITEMS_DB_ACTUAL = ProductDownloadComplete,
        STOCK_ITEMS_DOWNLOAD_CANCELLED = ProductUpdateCancelled,
        STOCK_ITEMS_DOWNLOAD_ERROR = Cancelled, criticalError = Cancelled,
    }

    public enum ApiOperationEnum
    {
        Undefined, GetItems, GetDocumentsFromApi, SendDocumentsToApi, ForceDocumentExport, SendingFilesOneByOne,
        ReceivingDocumentsFromApi = GetDocumentsFromApi, SendingBundledFiles = SendDocumentsToApi, DocumentActions = ForceDocumentExport,
    }

    public enum ApiItemsEnum
    {
        Undefined, StockItems, Settings, Documents,
        InventoryDocuments = Documents,
    }
}
