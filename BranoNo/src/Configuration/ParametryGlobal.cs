/*
 * Holds fixed application names used for the download folder and for USB and API synchronization.
 * It also holds static fields for package, version check, update provider, distribution and
 * information settings, which, unlike the constants, can be reassigned at run time.
 */
namespace BranoNo.Configuration
{
    public static class ParametryGlobal
    {
        public const string AppName = "Jretail";
        public const string AppNameDownloadFolder = "Jretail";
        public const string AppNameForUsbSynch = "JMI-Serwer";
        public const string AppNameForApiSynch = "JretailAPI";
        // Parametry specyficzne dla poszczególnych producentów

        public static string PackageName = "com.fentevo.branono";
        public static string WebSiteToCheckVersion = "https://jretail.fentevo.example/Jretail.update/wersja.txt";
        public static string UpdateProvider = "com.fentevo.jsoftware.jmi.android.fileprovider";
        public static Parametry.Par512_DistributionBy_Enum DistributionBy = Parametry.Par512_DistributionBy_Enum.ByFentevo;
        public static string MoreInformation = "fentevo.example";
    }
}
