/*
 * Keeps the app's settings as static members of one class, and moves them between memory and
 * storage. The general settings go to a text file in the app's private data folder with one value
 * per line, where a value's position decides which setting it is. The CSV import layouts for
 * products and document positions are read through reflection into name/value pairs, and those
 * pairs are stored as XML. LoadParameters reads the text file and then applies defaults that
 * depend on the distribution. SetParametersForDocType copies per-document-type rules into the
 * shared p5/p9/p10/p11 fields. Helper methods create an exchange folder under Downloads and copy
 * bundled asset files into it.
 */
namespace BranoNo.Configuration
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Util;
    using static BranoNo.Configuration.Parametry;
    using JWeightBarcode;
    using System.Collections.Generic;
    using BranoNo.Services.LocalDB;

    /// <summary>
    /// Every member is static, so each value is shared by the whole process: a setting changed in
    /// one place is seen everywhere. Nothing reaches storage until SaveParameters or
    /// SaveParameters_ForFileSynch writes it.
    /// </summary>
    public static class Parametry
    {
        #region --- Parametry dynamicznie definiowalne, czytanie i zapisywanie

        /// <summary>
        /// LoadParameters and SaveParameters keep these flags in app_cfg at positions 31, 32, 15,
        /// 16 and 27. The code reads only the exact text "1" as true.
        /// </summary>
        public static bool UsbSyncAllowed { get; set; } = false;
        public static bool FileSyncAllowed { get; set; } = false;
        public static bool ApiSyncAllowed { get; set; } = false;
        public static bool UseApiForStockItems { get; set; } = false;
        public static bool UseAcceleratedDownloadStockItems { get; set; } = false;

        public static bool NotificationsAllowed { get; set; } = false;
        /// <summary>
        /// Stays 0 until LoadParameters reads position 18. That step turns 0 or unparsable text
        /// into the fallback, so after a load this value is never 0.
        /// </summary>
        public static int AmountOfStockToDownloadAtRequest { get; set; } = 0;
        public const int AmountOfStockToDownloadFallback = 5000;

        public static bool ForceInventoryDocumentExport { get; set; } = false;
        public static bool SortingDocPosLastScanOnTopInExportApiOrFile { get; set; } = false;
        public static bool UseImportProductsOnServerBeforeDownloadStockItems { get; set; } = false;

        public const string NotificationChannelId = "JRetail50";
        public const string NotificationChannelDescription = "JRetail channel";
        public const string NotificationChannelName = "Jretail";

        /// <summary>
        /// Log tag used by the Log.Debug call in LoadParameters.
        /// </summary>
        const string tag_PARAMETRY = "PARAMETRY JRETAIL";

        /// <summary>
        /// Reads every public static property of the chosen layout class through reflection and
        /// records its name and current value, in the order GetProperties returns them.
        /// SaveParameters_ForFileSynch serializes the result. Only the ImpProdCsv and ImpDocCCCsv
        /// layouts are mapped here. New properties added to those classes are picked up with no
        /// other change.
        /// </summary>
        public static Dynamic_Parameters SetDynamicConfig(EnumDynamicSettings enumDS)
        {
            Dynamic_Parameters dynamicParametersDetailsObject = new Dynamic_Parameters();
            dynamicParametersDetailsObject.List = new List<Dynamic_Parameter>();

            System.Reflection.PropertyInfo[] properties = null;

            switch (enumDS)
            {
                case EnumDynamicSettings.ImpProdCsv:
                    properties = typeof(Parametry.ImpProdCSV).GetProperties();
                    break;
                case EnumDynamicSettings.ImpDocCCCsv:
                    properties = typeof(Parametry.ImpDocCCCSV).GetProperties();
                    break;
            }

            foreach (System.Reflection.PropertyInfo propertyInfo in properties)
            {
                // The properties are static, so GetValue ignores its target argument; new object()
                // only fills that slot. Value holds the boxed string, bool or int.
                Dynamic_Parameter item = new Dynamic_Parameter()
                {
                    Name = propertyInfo.Name,
                    Value = propertyInfo.GetValue(new object()),
                };
                dynamicParametersDetailsObject.List.Add(item);
            }

            return dynamicParametersDetailsObject;
        }

        /// <summary>
        /// Reverses SetDynamicConfig: for each stored pair it finds the property with the same name
        /// and assigns the stored value. Pairs whose name no longer exists are skipped without
        /// error, and properties with no stored pair keep their current values. Renaming a property
        /// therefore drops its saved value on the next load.
        /// </summary>
        public static void LoadFromDynamicConfig(Dynamic_Parameters value, EnumDynamicSettings enumDS)
        {
            System.Reflection.PropertyInfo[] properties = null;

            switch (enumDS)
            {
                case EnumDynamicSettings.ImpProdCsv:
                    properties = typeof(Parametry.ImpProdCSV).GetProperties();
                    break;
                case EnumDynamicSettings.ImpDocCCCsv:
                    properties = typeof(Parametry.ImpDocCCCSV).GetProperties();
                    break;
            }

            foreach (var item in value.List)
            {

                foreach (System.Reflection.PropertyInfo propertyInfo in properties)
                {
                    // Names are compared exactly and case-sensitively, so a saved "barcode" would
                    // not match the Barcode property.
                    if (propertyInfo.Name == item.Name)
                    {
                        object outValue = item.Value;
                        // The properties are static, so the target argument is ignored. The stored
                        // value must already have the property's type, or SetValue throws
                        // ArgumentException.
                        propertyInfo.SetValue(properties, outValue);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other switches, this one also maps the ImpProdCsvByPridatro layout. Any other
        /// value returns null.
        /// </summary>
        public static Type GetEnumDynamicSettingsType(EnumDynamicSettings enumDS)
        {
            Type type = null;

            switch (enumDS)
            {
                case EnumDynamicSettings.ImpProdCsv:
                    type = typeof(Parametry.ImpProdCSV);
                    break;
                case EnumDynamicSettings.ImpDocCCCsv:
                    type = typeof(Parametry.ImpDocCCCSV);
                    break;
                case EnumDynamicSettings.ImpProdCsvByPridatro:
                    type = typeof(Parametry.ImpProdCSVByPridatro);
                    break;
            }

            return type;
        }

        /// <summary>
        /// There is no file for the ImpProdCsvByPridatro layout, so it returns an empty string.
        /// LoadParameters_ForFileSynch then finds no file and does nothing, while
        /// SaveParameters_ForFileSynch will fail to open it.
        /// </summary>
        public static string GetConfigFileNameForFileSynch(EnumDynamicSettings enumDS)
        {
            string resultValue = string.Empty;

            switch (enumDS)
            {
                case EnumDynamicSettings.ImpProdCsv:
                    resultValue = ImpProdCSV_fileSettings;
                    break;
                case EnumDynamicSettings.ImpDocCCCsv:
                    resultValue = ImpDocCCCSV_fileSettings;
                    break;
            }

            return resultValue;
        }

        /// <summary>
        /// Builds the path &lt;external storage root&gt;/Download/&lt;ImpExpFolderInDownload&gt;
        /// and creates that folder when it is missing. Because it checks the disk on each call,
        /// callers can call it repeatedly and get the same path, as CopyDefaultForAdi does three
        /// times.
        /// </summary>
        public static string CreateOrGetDirectoryForFileExchange()
        {
            // DirectoryDownloads is the standard name of the Download folder, joined here to the
            // external storage root.
            string downloadDirectory = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads);
            string impExpPath = System.IO.Path.Combine(downloadDirectory, Parametry.ImpExpFolderInDownload);
            if (!Directory.Exists(impExpPath))
            {
                Directory.CreateDirectory(impExpPath);
            }

            return impExpPath;
        }

        /// <summary>
        /// Always replaces the sample products CSV in the exchange folder: an existing copy is
        /// deleted first, so any edits made to it there are lost on every call. The asset name and
        /// the target file name are the same.
        /// </summary>
        public static void CopyDefaultProductsToImport(Android.Content.Res.AssetManager assetManager)
        {
            string defaultTestProductsFilenameResource = "Jretail-produkty-test.csv";
            string defaultTestProductsFilename = "Jretail-produkty-test.csv";

            Android.Content.Res.AssetManager assets = assetManager;
            string resultFilename = System.IO.Path.Combine(CreateOrGetDirectoryForFileExchange(), defaultTestProductsFilename);

            if (File.Exists(resultFilename))
            {
                File.Delete(resultFilename);
            }

            // The asset is read from the application package as text, whole, and written out with
            // File.WriteAllText.
            using (StreamReader reader = new StreamReader(assets.Open(defaultTestProductsFilenameResource)))
            {
                string content = reader.ReadToEnd();
                File.WriteAllText(resultFilename, content);
            }
        }

        /// <summary>
        /// Does work only for the ByPridatro distribution; for any other distribution it returns
        /// without touching the disk. The two label templates are copied only when absent, so
        /// templates a user edited in the exchange folder survive. The weight formats file is
        /// replaced from the asset every time.
        /// </summary>
        public static void CopyDefaultForAdi(Android.Content.Res.AssetManager assetManager)
        {
            if (ParametryGlobal.DistributionBy == Par512_DistributionBy_Enum.ByPridatro)
            {
                string defaultLabelsFilenameResource = "info_label1_sale.prn";
                string defaultWeightFilenameResource = "info_weight_formats.txt";
                string defaultLabelsLearnFilenameResource = "info_label1.prn";
                // Declared but not copied here; the product sample is handled by
                // CopyDefaultProductsToImport.
                string defaultTestProductsFilenameResource = "Jretail-produkty-test.csv";

                Android.Content.Res.AssetManager assets = assetManager;
                string resultLabelsFilename = System.IO.Path.Combine(CreateOrGetDirectoryForFileExchange(), defaultLabelsFilenameResource);
                string resultWeightFilename = System.IO.Path.Combine(CreateOrGetDirectoryForFileExchange(), defaultWeightFilenameResource);
                string resultLabelsLearnFilename = System.IO.Path.Combine(CreateOrGetDirectoryForFileExchange(), defaultLabelsLearnFilenameResource);

                if (!File.Exists(resultLabelsFilename))
                {
                    using (StreamReader reader = new StreamReader(assets.Open(defaultLabelsFilenameResource)))
                    {
                        string content = reader.ReadToEnd();
                        File.WriteAllText(resultLabelsFilename, content);
                    }
                }

                // Deleted first so that the weight formats file always matches the bundled asset,
                // unlike the label templates above.
                if (File.Exists(resultWeightFilename))
                {
                    File.Delete(resultWeightFilename);
                }

                using (StreamReader reader = new StreamReader(assets.Open(defaultWeightFilenameResource)))
                {
                    string content = reader.ReadToEnd();
                    File.WriteAllText(resultWeightFilename, content);
                }

                if (!File.Exists(resultLabelsLearnFilename))
                {
                    using (StreamReader reader = new StreamReader(assets.Open(defaultLabelsLearnFilenameResource)))
                    {
                        string content = reader.ReadToEnd();
                        File.WriteAllText(resultLabelsLearnFilename, content);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the XML written by SaveParameters_ForFileSynch and applies it through
        /// LoadFromDynamicConfig. When the file does not exist, the layout keeps its compiled
        /// defaults. Read and deserialize errors are not caught here and reach the caller.
        /// </summary>
        public static void LoadParameters_ForFileSynch(EnumDynamicSettings enumDS = EnumDynamicSettings.ImpProdCsv)
        {
            string fileName = GetConfigFileNameForFileSynch(enumDS);

            if (File.Exists(fileName))
            {
                Dynamic_Parameters dynamicParametersDetailsObject;

                using (StreamReader reader = new StreamReader(fileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Dynamic_Parameters));
                    dynamicParametersDetailsObject = (Dynamic_Parameters)serializer.Deserialize(reader);
                }

                // Applies values only after the reader is disposed, so the file is closed even if
                // applying throws.
                LoadFromDynamicConfig(dynamicParametersDetailsObject, enumDS);
            }
        }

        /// <summary>
        /// Snapshots the current layout values and overwrites the whole file (append is false), so
        /// the file always holds exactly the properties that exist now. Errors reach the caller.
        /// </summary>
        public static void SaveParameters_ForFileSynch(EnumDynamicSettings enumDS = EnumDynamicSettings.ImpProdCsv)
        {
            string fileName = GetConfigFileNameForFileSynch(enumDS);
            Dynamic_Parameters dynamicParametersDetailsObject = SetDynamicConfig(enumDS);

            using (StreamWriter writer = new StreamWriter(fileName, false))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Dynamic_Parameters));
                serializer.Serialize(writer, dynamicParametersDetailsObject);
            }
        }

        #region podczas API trzeba dostosowac do standardowych ustawien (wcześniej nie było tego podziału)
        /// <summary>
        /// Looks up the document type by exact, case-sensitive name in Par49_doc_type_list; the
        /// first match wins and its four rules are copied into the shared p5/p9/p10/p11 fields.
        /// When nothing matches, a built-in table keyed by "V-" names is used. Par49_doc_type_list
        /// must be assigned before the call, because iterating a null list throws
        /// NullReferenceException.
        /// </summary>
        public static void SetParametersForDocType(string doc_type)
        {
            bool found = false;

            foreach (DataStructures.DocType doc_Type in Par49_doc_type_list)
            {
                if (doc_Type.DocType_Nazwa == doc_type)
                {
                    found = true;
                    p5_potwierdzac_rejestracje = doc_Type.DocType_PotwierdzacIlosc;
                    p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie = doc_Type.DocType_PozwalacDodawac;
                    p10_pozwalac_na_przekroczenie_zadanej_ilosci = doc_Type.DocType_PozwalacPrzekraczac;
                    // The rule is inverted here: the list stores whether to show the requested
                    // quantity, while the field stores whether to hide it for a non-manager.
                    // DocType_PokazywacIloscZadana = true gives p11 = false.
                    p11_ukrywac_zadane_ilosci_dla_niekierownika = !doc_Type.DocType_PokazywacIloscZadana;
                    break;
                }
            }

            // A match in the list skips the table entirely, so a list entry named "V-INW"
            // overrides the built-in V-INW values.
            if (found) return;

            // Fallback table. For "V-DOS": p5 = false, p9 = 2, p10 = 2, p11 = false. Any name not
            // listed, including an empty one, takes the default branch.
            switch (doc_type)
            {
                case "V-WER":
                    p5_potwierdzac_rejestracje = true;
                    p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie = 1;
                    p10_pozwalac_na_przekroczenie_zadanej_ilosci = 2;
                    p11_ukrywac_zadane_ilosci_dla_niekierownika = false;
                    break;

                case "V-INW":
                    p5_potwierdzac_rejestracje = false;
                    p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie = 2;
                    p10_pozwalac_na_przekroczenie_zadanej_ilosci = 0;
                    p11_ukrywac_zadane_ilosci_dla_niekierownika = true;
                    break;

                case "V-DOS":
                    p5_potwierdzac_rejestracje = false;
                    p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie = 2;
                    p10_pozwalac_na_przekroczenie_zadanej_ilosci = 2;
                    p11_ukrywac_zadane_ilosci_dla_niekierownika = false;
                    break;

                case "V-STD":
                    p5_potwierdzac_rejestracje = true;
                    p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie = 0;
                    p10_pozwalac_na_przekroczenie_zadanej_ilosci = 0;
                    p11_ukrywac_zadane_ilosci_dla_niekierownika = false;
                    break;

                case "V-WYS":
                    p5_potwierdzac_rejestracje = true;
                    p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie = 1;
                    p10_pozwalac_na_przekroczenie_zadanej_ilosci = 1;
                    p11_ukrywac_zadane_ilosci_dla_niekierownika = false;
                    break;

                // Same four values as "V-STD".
                default:
                    p5_potwierdzac_rejestracje = true;
                    p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie = 0;
                    p10_pozwalac_na_przekroczenie_zadanej_ilosci = 0;
                    p11_ukrywac_zadane_ilosci_dla_niekierownika = false;
                    break;
            }

        }

        #region PARAMETRY OGOLNE 0-
        /// <summary>
        /// Of this group, SaveParameters writes only the imager flag, serial, key, extended-info
        /// flag, small-keypad flag and manager password. The demo flags and counters,
        /// Par0_kierownik, Par0_tryb_drukowanie_weryfikacja and the *_key_true strings return to
        /// these initializers at each process start.
        /// </summary>
        public static bool Par0_pokazywac_scan_from_imager = false;
        public static int Par0_tryb_drukowanie_weryfikacja = 0;
        public static bool Par0_widok_rozszerzonych_informacji_o_kodzie = true;
        public static bool Par0_demo1_dokumenty = true;
        public static bool Par0_demo1_weryfikacja = true;
        public static int Par0_demo1_weryfikacja_ilosc_odczytow = 0;
        public static int Par0_demo1_drukowanie_ilosc_odczytow = 0;
        public static bool Par0_demo1_drukowanie = true;
        public static bool Par0_demo1_drukowanie_wyprzedazy = true;
        public static bool Par0_demo1_zdjecia = true;
        public static int Par0_demo1_zdjecia_ilosc_odczytow = 0;
        public static bool Par0_kierownik = false;
        /// <summary>
        /// Kept at position 48 of app_cfg as plain text. A file with fewer entries leaves this
        /// initializer in place.
        /// </summary>
        public static string Par0_haslo_kierownika = "3214";
        /// <summary>
        /// SaveParameters writes this at position 30, but LoadParameters reads position 30 into
        /// Par56_FileConfigVersion, not back into this field.
        /// </summary>
        public static string Par0_JMI_wersja_programu = "";
        public static string Par0_serial = "";
        public static string Par0_key = "";
        public static string Par0_key_true = "";
        public static string Par010_key_true = "";
        public static string Par011_key_true = "";
        public static string Par001_key_true = "";
        public static string Par000_key_true = "";
        public static string Par110_key_true = "";
        public static string Par111_key_true = "";
        public static string Par101_key_true = "";
        public static string Par100_key_true = "";
        public static bool Par0_mala_klawiatura_numeryczna = false;
        #endregion

        #region PARAMETRY UZYTKOWNIKA 1-

        public static Par01_lista_pozycji_ze_skanowania_Enum Par01_lista_pozycji_ze_skanowania = Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
        public static Par01_lista_pozycji_ze_skanowania_Enum2 Par01_lista_pozycji_ze_skanowania2 = Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsList;
        public static Par511_FromDocListTo_Enum Par511_FromDocListTo = Parametry.Par511_FromDocListTo_Enum.ScanPage;
        public static bool Par02_grupuj = false;
        public static bool Par03_tylkoniezgodne = false;
        public static bool Par04_trybszukania = false;
        public static bool Par07_sortujpoodczycie = false;
        public static bool Par07_sortujpoodczycie_default = true;
        public static string Par05_filtr_tryb_szukania = "";
        public static string Par06_last_kod = "";
        public static string Par06_last_docname = "";
        public static int Par06_last_docid = 0;
        public static int Par06_last_docposition = 0;
        public static bool Par45_pokazywac_ekport = true;
        public static bool Par461_printer_bluetooth = false;
        public static string Par461_printer_bluetooth_name = "";
        public static bool Par461_printer_tcpip = false;
        public static string Par461_printer_tcpip_name = "";
        public static string Par461_printer_tcpip_port = "";
        public static string Par461_base_par_last_update = "info_last_product";
        public static string Par461_base_par_label1 = "info_label1";
        public static string Par55_base_par_label1_weight = "info_label1_weight";
        public static string Par491_base_par_info_doctype_xml = "info_doctype_xml";
        public static string Par491_base_par_info_doctype_xml_value = "";
        public static int DocId = 0;
        /// <summary>
        /// These four are filled by SetParametersForDocType and are not saved to app_cfg. Each call
        /// overwrites all four, so the last document type chosen wins.
        /// </summary>
        public static bool p5_potwierdzac_rejestracje = false;
        public static int p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie = 0;
        public static int p10_pozwalac_na_przekroczenie_zadanej_ilosci = 0;
        public static bool p11_ukrywac_zadane_ilosci_dla_niekierownika = false;
        /// <summary>
        /// Stays null until it is assigned outside this class; SetParametersForDocType needs it to
        /// be non-null.
        /// </summary>
        public static System.Collections.Generic.IList<BranoNo.DataStructures.DocType> Par49_doc_type_list = null;
        #endregion

        #region PARAMETRY TABLETA 5-
        /// <summary>
        /// Kept at position 11 of app_cfg as raw text; nothing here checks it against known
        /// languages.
        /// </summary>
        public static string currentLanguageSymbol = "pl";
        #endregion

        #region PARAMETRY KATEGORII DRUKOWANIA 50
        public static bool Par501_potwierdzac_ilosc_etykiet = true;
        #endregion

        #region PARAMETRY EWIDENCJI ST 51
        public static bool Par51_Obsluga_EWID_ST = true;
        public static string Par51_TypDokumenty_EWID_ST = "INW-ST";
        public static bool Par51_OgraniczenieDoJednegoDokumentu = false;

        #endregion

        public static bool Par52_focus_OnBarcodeInput = false;

        #region PARAMETRY KATEGORII DOKUMENTÓW  53
        public static bool Par54_hide_virtual_keyboard = false;
        public static int Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie = 0; // jak w ustawieniach: 0 - pozwalac dodawac, 1 - nie pozwalac dodawac, 2 - pytac
        public static bool Par54_show_enable_qty_first = false;
        public static bool Par54_niepokazuj_zbednych = false;
        public static int Par55_LabelInUse = 0; // 1 - etykiety wagowe, 2 - etykiety promocyjne
        public static bool Par56_ShowSecondLineDocHead = false; // Pokazywanie 2 lini znakow na liscie dokumentów

        /// <summary>
        /// Empty means app_cfg had no position 30: the file is missing, too short, or the entry is
        /// blank. The three SetDefault methods act only while it is empty.
        /// </summary>
        public static string Par56_FileConfigVersion = "";
        public static bool Par57_RFID_Enable = false;
        public static bool Par57_RFID_ShowAddTagTestButton = false;
        /// <summary>
        /// Values start at 1 and there is no member with value 0, so default(EnumRfidTagsToDoc) is
        /// an unnamed value.
        /// </summary>
        public enum EnumRfidTagsToDoc
        {
            All = 1,
            OnlyKnown = 2,
            OnlyExistInDoc = 3
        }

        public static bool Par59_NoMergeDocPositionWithSameBarcode = false;
        public static bool Par511_NoMergeDocCCPositionWithSameBarcode = false;
        public static bool Par510_HideAPIDocsSend = true;
        public static bool Par510_HideAPIDocsGet = true;
        public static DocsOnListEnum Par510_DocsFromAPI = DocsOnListEnum.All;
        public static SQLiteHelper.DocsOnListBySendStatusEnum Par510_DocsOnListBySendStatusDefault = SQLiteHelper.DocsOnListBySendStatusEnum.Only_NoSended;
        public static SQLiteHelper.DocsOnListBySendStatusEnum Par510_DocsCcOnListBySendStatusDefault = SQLiteHelper.DocsOnListBySendStatusEnum.Only_NoSended;
        public static bool Par512_SufixInNewDocName = false;
        public static string Par512_SufixValueInNewDocName = "";
        public static string Par512_SufixValueDefaultInNewDocName = "_yyMMdd_HHmmss";
        public static int Par512_MaxProductsQtyDemo = 15;
        public static int Par512_MaxDocPosQtyDemo = 10;
        public static bool Par513_RfidIdentyficationEPC = false;
        public static string Par513_RfidEPCPrefixes = "";
        public static string Par513_RfidTransmitPower = "";
        public static bool Par513_DisableDeletePositionInMenu = false;
        public static string Par513_SearchProductText = "";
        public static bool Par513_ShowChainAfterQty = false;
        public static string Par5139_base_par_label1_sale = "info_label1_sale";
        /// <summary>
        /// Has no initializer, so it starts at 0. It is kept at position 45.
        /// </summary>
        public static int Par513_LabelSaleInUse;
        /// <summary>
        /// EnumLabels has six Standard values and six Sale values, matching this count.
        /// </summary>
        public static int Par51332_LabelAndSaleLabelsCount = 6;

        public static bool Par514_Analyze_GS128_In_Veryfication = true;
        /// <summary>
        /// A missing position 47 keeps this 5, but an empty one sets 0 in LoadParameters, so the
        /// two cases give different results.
        /// </summary>
        public static int Par514_ExpiryDayAlert_GS128 = 5;
        
        /// <summary>
        /// The license monitor fields are not written to app_cfg by this class.
        /// </summary>
        public static bool LicenseMonitorMustRefreshLicense = false;
        public static int LicenseMonitorDaysEarlierCheckLicense = 2;
        public static DateTime? LicenseMonitorExpiredLicense = null;
        #endregion

        /// <summary>
        /// Built from ParametryGlobal.PackageName once, when the class is first initialized; a
        /// later change to PackageName is not reflected. None of the FTP settings are written by
        /// SaveParameters.
        /// </summary>
        public static string FtpSettingsEncryptedFileName { get; set; } = $"/data/data/{ParametryGlobal.PackageName}/ftp_sftp_Encrypted_cfg";

        public static string FtpUrl { get; set; } = "";

        public static string FtpUserName { get; set; } = "";

        public static string FtpUserPassword { get; set; } = "";

        public static string FtpSynchDateTimeFormat { get; set; } = "yyyy-MM-dd HH:mm:ss";

        public static int FtpSynchTimerInMs { get; set; } = 5000;

        public static int FtpSynchTimerCheckAfterMinutes { get; set; } = -15;

        public static string FtpSynchLastCheck { get; set; } = "";

        public static string FtpSynchLabelsLastCheck { get; set; } = "";

        public static string FtpProductsFileName { get; set; } = "";

        public static string FtpDirectory { get; set; } = "";

        public static bool FtpSynchIsWorkNow { get; set; } = false;

        public static int FtpSynchTimeout { get; set; } = 5000;

        public static int FtpUseModeEnum { get; set; } = 0;

        public static bool FtpUseAutomaticSync { get; set; } = false;
        #endregion
        #region --- Czytanie i zapisywanie parametrów do pliku ---
        /// <summary>
        /// These two paths, like ImpExpFolderInDownload, are fixed when the class is initialized.
        /// GetConfigFileNameForFileSynch returns them for the two persisted layouts.
        /// </summary>
        public static string ImpProdCSV_fileSettings = $"/data/data/{ParametryGlobal.PackageName}/app_impprodcsv_cfg";

        public static string ImpDocCCCSV_fileSettings = $"/data/data/{ParametryGlobal.PackageName}/app_impdoccccsv_cfg";

        public static string ImpExp_docName_addOrRemowe = "Jretail-doc-";

        public static string ImpExp_docName_addOrRemoweExtension = ".csv";

        public static string ImpExpFolderInDownload = ParametryGlobal.AppNameDownloadFolder;

        /// <summary>
        /// Overwritten from position 14 of app_cfg when that position exists.
        /// </summary>
        public static string ApiRootFullPath { get; set; } = "http://192.168.110.241:5000";

        public static string ApiControllerProduct { get; set; } = "product";

        public static string ApiControllerDocuments { get; set; } = "inventorydoc";

        /// <summary>
        /// Get-only, so this value cannot change at run time.
        /// </summary>
        public static string ApiControllerExport { get; } = "export";

        public static string ApiControllerSettings { get; set; } = "setting";

        public static string SizeFilterNameString { get; set; } = "size";

        public static string PageFilterNameString { get; set; } = "page";

        public static string InfoDeviceName { get; set; } = string.Empty;

        public static string ApiControllerDownload { get; set; } = "download";

        public static string ApiControllerImport { get; set; } = "import";

        public static string ApiControllerDownloadGetBase { get; set; } = "getbase";

        /// <summary>
        /// Neither bound is applied by LoadParameters, which only replaces 0 with
        /// AmountOfStockToDownloadFallback.
        /// </summary>
        public static int AmountOfStockToDownloadMinimum = 1000;

        public static int AmountOfStockToDownloadMaximum = 10000;

        /// <summary>
        /// Reads app_cfg line by line, and each line's position picks the setting it fills, so the
        /// format is purely positional and must match SaveParameters exactly. A new setting has to
        /// be added at the same new position in both methods. A missing file throws inside the try
        /// and is reported only through the returned message, so all settings keep their current
        /// values.
        /// </summary>
        public static string LoadParameters()
        {
            string resultComunicat = "";
            int iLine = 0;
            string str;

            try
            {
                // Runs before reading, so a file with fewer than 4 entries still gets the sort
                // flag from the default. Position 4 sets it again, and position 40, when present,
                // sets it last.
                Parametry.SortingDocPosLastScanOnTopInExportApiOrFile = Parametry.Par07_sortujpoodczycie_default;

                using (StreamReader reader = new StreamReader($"/data/data/{ParametryGlobal.PackageName}/app_cfg"))
                {
                    while ((str = reader.ReadLine()) != null)
                    {
                        // 1-based, so the first line of the file is case 1.
                        iLine++;

                        switch (iLine)
                        {
                            // Only "0" or "1" change these flags (positions 1, 5, 6, 8, 12 and
                            // 13); any other text keeps the current value.
                            case 1:
                                if (str == "0")
                                {
                                    Par0_pokazywac_scan_from_imager = false;
                                }
                                else if (str == "1")
                                {
                                    Par0_pokazywac_scan_from_imager = true;
                                }

                                break;
                            case 2:
                                Par0_serial = str;
                                break;
                            case 3:
                                Par0_key = str;
                                break;
                            case 4:
                                // "0" clears the default and "1" sets it. A value other than "0" or
                                // "1" leaves the default unchanged. The sort flag is then copied
                                // from the default.
                                if (str == "0")
                                {
                                    Par07_sortujpoodczycie_default = false;
                                }
                                else
                                {
                                    if (str == "1")
                                        Par07_sortujpoodczycie_default = true;
                                }

                                Parametry.SortingDocPosLastScanOnTopInExportApiOrFile = Par07_sortujpoodczycie_default;
                                break;
                            case 5:
                                if (str == "0")
                                {
                                    Par0_widok_rozszerzonych_informacji_o_kodzie = false;
                                }
                                else if (str == "1")
                                {
                                    Par0_widok_rozszerzonych_informacji_o_kodzie = true;
                                }
                                break;
                            case 6:
                                if (str == "0")
                                {
                                    Par461_printer_bluetooth = false;
                                }
                                else if (str == "1")
                                {
                                    Par461_printer_bluetooth = true;
                                }
                                break;
                            case 7:
                                Par461_printer_bluetooth_name = str;
                                break;
                            case 8:
                                if (str == "0")
                                {
                                    Par461_printer_tcpip = false;
                                }
                                else if (str == "1")
                                {
                                    Par461_printer_tcpip = true;
                                }
                                break;
                            case 9:
                                Par461_printer_tcpip_name = str;
                                break;
                            case 10:
                                Par461_printer_tcpip_port = str;
                                break;
                            case 11:
                                currentLanguageSymbol = str;
                                break;
                            case 12:
                                if (str == "0")
                                {
                                    Par0_mala_klawiatura_numeryczna = false;
                                }
                                else if (str == "1")
                                {
                                    Par0_mala_klawiatura_numeryczna = true;
                                }
                                break;
                            case 13:
                                if (str == "0")
                                {
                                    Par501_potwierdzac_ilosc_etykiet = false;
                                }
                                else if (str == "1")
                                {
                                    Par501_potwierdzac_ilosc_etykiet = true;
                                }
                                break;
                            case 14:
                                ApiRootFullPath = str;
                                break;
                            case 15:
                                // From here on, boolean positions are true only for "1". "0", an
                                // empty line or "true" all give false.
                                ApiSyncAllowed = str == "1" ? true : false;
                                break;
                            case 16:
                                UseApiForStockItems = str == "1" ? true : false;
                                break;
                            case 17:
                                NotificationsAllowed = str == "1" ? true : false;
                                break;
                            case 18:
                                // TryParse leaves 0 when the text does not parse. "abc" gives 0
                                // and then 5000; "0" gives 5000; "2500" stays 2500; "-1" is not 0,
                                // so it is kept as -1.
                                int itemQtyInPacket;
                                int.TryParse(str, out itemQtyInPacket);

                                Log.Debug(tag_PARAMETRY, $"Parametry-->LoadParameters() --> ilość produktów do pobrania w paczce z API: {itemQtyInPacket}");

                                AmountOfStockToDownloadAtRequest = itemQtyInPacket == 0 ? AmountOfStockToDownloadFallback : itemQtyInPacket;

                                break;
                            case 19:
                                ForceInventoryDocumentExport = str == "1" ? true : false;

                                break;
                            case 20:
                                Parametry.InfoDeviceName = str;
                                break;
                            case 21:
                                Parametry.Par51_OgraniczenieDoJednegoDokumentu = str == "1" ? true : false;
                                break;
                            case 22:
                                Parametry.Par52_focus_OnBarcodeInput = str == "1" ? true : false;
                                break;
                            case 23:
                                Parametry.Par54_hide_virtual_keyboard = str == "1" ? true : false;
                                break;
                            case 24:
                                // Only the three exact strings reach Convert.ToInt32, so this
                                // entry cannot throw; anything else gives 0.
                                Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie = ((str == "0") || (str == "1") || (str == "2")) ? Convert.ToInt32(str) : 0;
                                break;
                            case 25:
                                Parametry.Par54_show_enable_qty_first = str == "1" ? true : false;
                                break;
                            case 26:
                                Parametry.Par54_niepokazuj_zbednych = str == "1" ? true : false;
                                break;
                            case 27:
                                Parametry.UseAcceleratedDownloadStockItems = str == "1" ? true : false;
                                break;
                            case 28:
                                // An empty line gives 0. Non-numeric text makes Convert.ToInt32
                                // throw FormatException, which is caught below: reading stops
                                // there, later positions keep their prior values, and the message
                                // reports the error. The same holds at positions 45 and 47.
                                Parametry.Par55_LabelInUse = string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str);
                                break;
                            case 29:
                                Parametry.Par56_ShowSecondLineDocHead = str == "1" ? true : false;
                                break;
                            case 30:
                                // This position holds the value SaveParameters wrote from
                                // Par0_JMI_wersja_programu.
                                Parametry.Par56_FileConfigVersion = str;
                                break;
                            case 31:
                                Parametry.UsbSyncAllowed = str == "1" ? true : false;
                                break;
                            case 32:
                                Parametry.FileSyncAllowed = str == "1" ? true : false;
                                break;
                            case 33:
                                Parametry.Par57_RFID_Enable = str == "1" ? true : false;
                                break;
                            case 34:
                                Parametry.Par57_RFID_ShowAddTagTestButton = str == "1" ? true : false;
                                break;
                            case 35:
                                Parametry.Par59_NoMergeDocPositionWithSameBarcode = str == "1" ? true : false;
                                break;
                            case 36:
                                Parametry.UseImportProductsOnServerBeforeDownloadStockItems = str == "1" ? true : false;
                                break;
                            case 37:
                                Parametry.Par511_NoMergeDocCCPositionWithSameBarcode = str == "1" ? true : false;
                                break;
                            case 38:
                                Parametry.Par512_SufixInNewDocName = str == "1" ? true : false;
                                break;
                            case 39:
                                Parametry.Par512_SufixValueInNewDocName = str;
                                break;
                            case 40:
                                // Overrides the copy taken from the default at position 4.
                                Parametry.SortingDocPosLastScanOnTopInExportApiOrFile = str == "1" ? true : false;
                                break;
                            case 41:
                                Parametry.Par513_RfidIdentyficationEPC = str == "1" ? true : false;
                                break;
                            case 42:
                                Parametry.Par513_RfidEPCPrefixes = str;
                                break;
                            case 43:
                                Parametry.Par513_RfidTransmitPower = str;
                                break;
                            case 44:
                                Parametry.Par513_ShowChainAfterQty = str == "1" ? true : false;
                                break;
                            case 45:
                                Parametry.Par513_LabelSaleInUse = string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str);
                                break;
                            case 46:
                                Parametry.Par514_Analyze_GS128_In_Veryfication = str == "1" ? true : false;
                                break;
                            case 47:
                                Parametry.Par514_ExpiryDayAlert_GS128 = string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str);
                                break;
                            case 48:
                                Parametry.Par0_haslo_kierownika = str;
                                break;

                        }
                    }

                    // iLine counts every line read, including lines past 48 that match no case, so
                    // the message can report more lines than there are settings.
                    resultComunicat = $"Odczytano ( {iLine} ) parametrów";
                }
            }
            catch (System.Exception E)
            {
                // Positions read before the failure stay applied; only the remaining ones are
                // skipped.
                resultComunicat = "Nie odczytano parametrów - błąd: " + E.Message;
            }

            // These run even when reading failed, so a device with no settings file still gets the
            // distribution defaults. The order matters: SetDefaultByPridatro runs last and turns
            // off the USB sync that SetDefaultSynchronizationMode may have just turned on.
            SetDefaultSynchronizationMode();
            SetDefaultByPlay();

            SetDefaultByPridatro();

            return resultComunicat;
        }

        /// <summary>
        /// Acts only for an unversioned settings file on a distribution other than Google Play with
        /// API sync off. For ByFentevo with ApiSyncAllowed false, USB sync is turned on; with
        /// ApiSyncAllowed true, nothing changes.
        /// </summary>
        public static void SetDefaultSynchronizationMode()
        {
            if (Parametry.Par56_FileConfigVersion == "" && ParametryGlobal.DistributionBy != Par512_DistributionBy_Enum.ByGooglePlay && !ApiSyncAllowed)
            {
                Parametry.UsbSyncAllowed = true;
            }
        }

        /// <summary>
        /// For an unversioned file on the Google Play distribution, it turns on file sync and the
        /// scan-from-imager view. It does not touch USB sync.
        /// </summary>
        public static void SetDefaultByPlay()
        {
            if (Parametry.Par56_FileConfigVersion == "" && ParametryGlobal.DistributionBy == Par512_DistributionBy_Enum.ByGooglePlay)
            {
                Parametry.FileSyncAllowed = true;
                Par0_pokazywac_scan_from_imager = true;
            }
        }

        /// <summary>
        /// For an unversioned file on the ByPridatro distribution, it turns USB sync off and file
        /// sync and the scan-from-imager view on.
        /// </summary>
        public static void SetDefaultByPridatro()
        {
            if (Parametry.Par56_FileConfigVersion == "" && ParametryGlobal.DistributionBy == Par512_DistributionBy_Enum.ByPridatro)
            {
                Parametry.UsbSyncAllowed = false;
                Parametry.FileSyncAllowed = true;
                Par0_pokazywac_scan_from_imager = true;
            }
        }

        /// <summary>
        /// Changes text only for the Google Play distribution. "DEMO" becomes an empty string, and
        /// "Wersja demo" becomes "Wersja Lite". Replace is case-sensitive, so "Demo" stays as it
        /// is. For every other distribution, the input comes back unchanged.
        /// </summary>
        public static string DistributionChangeDEMO(string value)
        {
            if (ParametryGlobal.DistributionBy == Par512_DistributionBy_Enum.ByGooglePlay)
            {
                if (value == "DEMO")
                {
                    // jak jest demo to zwraca pusty ciąg
                    return string.Empty;
                }
                else
                {
                    // w przeciwnym wypadku zamienia wewnątrz napis demo na Lite
                    return value.Replace("demo", "Lite");
                }
            }

            return value;
        }

        /// <summary>
        /// Writes 48 entries in exactly the order LoadParameters reads them, and overwrites the
        /// file because append is false. Errors are returned as message text, not thrown.
        /// </summary>
        public static string SaveParameters()
        {
            string resultComunicat = "";
            string str = "";

            try
            {
                using (StreamWriter writer = new StreamWriter($"/data/data/{ParametryGlobal.PackageName}/app_cfg", false))
                {
                    // Booleans are written as "1" or "0", the only forms LoadParameters reads back
                    // as values.
                    if (Par0_pokazywac_scan_from_imager)
                    {
                        str = "1";
                    }
                    else
                    {
                        str = "0";
                    }

                    writer.WriteLine(str);

                    writer.WriteLine(Par0_serial);
                    writer.WriteLine(Par0_key);

                    if (Par07_sortujpoodczycie_default)
                    {
                        str = "1";
                    }
                    else
                    {
                        str = "0";
                    }

                    writer.WriteLine(str);

                    if (Par0_widok_rozszerzonych_informacji_o_kodzie)
                    {
                        str = "1";
                    }
                    else
                    {
                        str = "0";
                    }

                    writer.WriteLine(str);

                    if (Par461_printer_bluetooth)
                    {
                        str = "1";
                    }
                    else
                    {
                        str = "0";
                    }

                    writer.WriteLine(str);
                    writer.WriteLine(Par461_printer_bluetooth_name);

                    if (Par461_printer_tcpip)
                    {
                        str = "1";
                    }
                    else
                    {
                        str = "0";
                    }

                    writer.WriteLine(str);
                    writer.WriteLine(Par461_printer_tcpip_name);
                    writer.WriteLine(Par461_printer_tcpip_port);
                    writer.WriteLine(currentLanguageSymbol);
                    str = Par0_mala_klawiatura_numeryczna ? "1" : "0";
                    writer.WriteLine(str);
                    str = Par501_potwierdzac_ilosc_etykiet ? "1" : "0";
                    writer.WriteLine(str);
                    writer.WriteLine(ApiRootFullPath);
                    writer.WriteLine(ApiSyncAllowed ? "1" : "0");
                    writer.WriteLine(UseApiForStockItems ? "1" : "0");
                    writer.WriteLine(NotificationsAllowed ? "1" : "0");
                    // If this runs before any load, it writes 0, which LoadParameters later turns
                    // into 5000.
                    writer.WriteLine(AmountOfStockToDownloadAtRequest);
                    writer.WriteLine(ForceInventoryDocumentExport ? "1" : "0");
                    writer.WriteLine(Parametry.InfoDeviceName);
                    writer.WriteLine(Parametry.Par51_OgraniczenieDoJednegoDokumentu ? "1" : "0");
                    writer.WriteLine(Parametry.Par52_focus_OnBarcodeInput ? "1" : "0");
                    writer.WriteLine(Parametry.Par54_hide_virtual_keyboard ? "1" : "0");
                    // Written as a plain number, so it passes the "0"/"1"/"2" check on read.
                    writer.WriteLine(Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie.ToString());
                    writer.WriteLine(Parametry.Par54_show_enable_qty_first ? "1" : "0");
                    writer.WriteLine(Parametry.Par54_niepokazuj_zbednych ? "1" : "0");
                    writer.WriteLine(Parametry.UseAcceleratedDownloadStockItems ? "1" : "0");
                    writer.WriteLine($"{Parametry.Par55_LabelInUse}");
                    writer.WriteLine(Parametry.Par56_ShowSecondLineDocHead ? "1" : "0");
                    writer.WriteLine(Parametry.Par0_JMI_wersja_programu);
                    writer.WriteLine(Parametry.UsbSyncAllowed ? "1" : "0");
                    writer.WriteLine(Parametry.FileSyncAllowed ? "1" : "0");
                    writer.WriteLine(Parametry.Par57_RFID_Enable ? "1" : "0");
                    writer.WriteLine(Parametry.Par57_RFID_ShowAddTagTestButton ? "1" : "0");
                    writer.WriteLine(Parametry.Par59_NoMergeDocPositionWithSameBarcode ? "1" : "0");
                    writer.WriteLine(Parametry.UseImportProductsOnServerBeforeDownloadStockItems ? "1" : "0");
                    writer.WriteLine(Parametry.Par511_NoMergeDocCCPositionWithSameBarcode ? "1" : "0");
                    writer.WriteLine(Parametry.Par512_SufixInNewDocName ? "1" : "0");
                    writer.WriteLine(Parametry.Par512_SufixValueInNewDocName);
                    // Position 4 holds the sort default and position 40 holds the current sort
                    // flag, so the two are kept separately.
                    writer.WriteLine(Parametry.SortingDocPosLastScanOnTopInExportApiOrFile ? "1" : "0");
                    writer.WriteLine(Parametry.Par513_RfidIdentyficationEPC ? "1" : "0");
                    writer.WriteLine(Parametry.Par513_RfidEPCPrefixes);
                    writer.WriteLine(Parametry.Par513_RfidTransmitPower);
                    writer.WriteLine(Parametry.Par513_ShowChainAfterQty ? "1" : "0");
                    writer.WriteLine($"{Parametry.Par513_LabelSaleInUse}");
                    writer.WriteLine(Parametry.Par514_Analyze_GS128_In_Veryfication ? "1" : "0");
                    writer.WriteLine($"{Parametry.Par514_ExpiryDayAlert_GS128}");
                    writer.WriteLine(Parametry.Par0_haslo_kierownika);
                }

                resultComunicat = "Zapisano parametry";
            }
            catch (System.Exception E)
            {
                resultComunicat = "Nie zapisano parametrów " + E.Message;
            }

            return resultComunicat;
        }

        /// <summary>
        /// Sets the five demo feature flags to true; the demo counters are left as they are, and
        /// none of these flags is saved to app_cfg.
        /// </summary>
        public static void SetFullDemoMode()
        {
            Parametry.Par0_demo1_zdjecia = true;
            Parametry.Par0_demo1_dokumenty = true;
            Parametry.Par0_demo1_weryfikacja = true;
            Parametry.Par0_demo1_drukowanie = true;
            Parametry.Par0_demo1_drukowanie_wyprzedazy = true;
        }
        #endregion

        /// <summary>
        /// Product CSV import layout: a separator, a header-line flag, and one integer setting per
        /// field, plus divisor_ settings that all default to 1. The property names are the keys
        /// stored in app_impprodcsv_cfg, so any rename breaks matching for files that are already
        /// saved.
        /// </summary>
        public static class ImpProdCSV
        {
            public static string SeparationChar { get; set; } = ";";
            public static bool IsHeadLine { get; set; } = true;
            public static int Barcode { get; set; } = 1;
            public static int Name { get; set; } = 2;
            public static int PricePurchase { get; set; } = 3;
            public static int PriceSell { get; set; } = 4;
            public static int QtyStock { get; set; } = 5;
            public static int Index { get; set; } = 6;
            public static int Unit { get; set; } = 7;
            public static int PricePerUnit { get; set; } = 0;
            public static int Divisor { get; set; } = 8;
            public static int Grammage { get; set; } = 9;
            public static int QtyPreset { get; set; } = 0;
            public static int PriceMin { get; set; } = 0;
            public static int Par1 { get; set; } = 0;
            public static int Par2 { get; set; } = 0;
            public static int Deposit { get; set; } = 0;
            public static int divisor_PricePurchase { get; set; } = 1;
            public static int divisor_PriceSell { get; set; } = 1;
            public static int divisor_QtyStock { get; set; } = 1;
            public static int divisor_Divisor { get; set; } = 1;
            public static int divisor_QtyPreset { get; set; } = 1;
            public static int divisor_PriceMin { get; set; } = 1;
            public static int divisor_Deposit { get; set; } = 1;
        }

        /// <summary>
        /// Has the same property names as ImpProdCSV with different values. Only
        /// GetEnumDynamicSettingsType maps this class, so the file sync methods never save or load
        /// it, and its values are these initializers unless other code sets them.
        /// </summary>
        public static class ImpProdCSVByPridatro
        {
            public static string SeparationChar { get; set; } = ";";
            public static bool IsHeadLine { get; set; } = true;
            public static int Barcode { get; set; } = 3;
            public static int Name { get; set; } = 2;
            public static int PricePurchase { get; set; } = 7;
            public static int PriceSell { get; set; } = 6;
            public static int QtyStock { get; set; } = 0;
            public static int Index { get; set; } = 1;
            public static int Unit { get; set; } = 9;
            public static int PricePerUnit { get; set; } = 0;
            public static int Divisor { get; set; } = 10;
            public static int Grammage { get; set; } = 0;
            public static int QtyPreset { get; set; } = 0;
            public static int PriceMin { get; set; } = 11;
            public static int Par1 { get; set; } = 4;
            public static int Par2 { get; set; } = 5;
            public static int Deposit { get; set; } = 13;
            public static int divisor_PricePurchase { get; set; } = 1;
            public static int divisor_PriceSell { get; set; } = 1;
            public static int divisor_QtyStock { get; set; } = 1;
            public static int divisor_Divisor { get; set; } = 1;
            public static int divisor_QtyPreset { get; set; } = 1;
            public static int divisor_PriceMin { get; set; } = 1;
            public static int divisor_Deposit { get; set; } = 1;
        }

        /// <summary>
        /// Document-position CSV layout. Unlike the product layout it adds a DocType string and has
        /// no header line by default. It is stored in app_impdoccccsv_cfg.
        /// </summary>
        public static class ImpDocCCCSV
        {
            public static string SeparationChar { get; set; } = ";";
            public static bool IsHeadLine { get; set; } = false;
            public static string DocType { get; set; } = "STD";
            public static int Barcode { get; set; } = 1;
            public static int Name { get; set; } = 0;
            public static int PricePurchase { get; set; } = 0;
            public static int PriceSell { get; set; } = 0;
            public static int QtyStock { get; set; } = 0;
            public static int Index { get; set; } = 0;
            public static int Unit { get; set; } = 0;
            public static int PricePerUnit { get; set; } = 0;
            public static int Divisor { get; set; } = 0;
            public static int Grammage { get; set; } = 0;
            public static int QtyPreset { get; set; } = 2;
            public static int PriceMin { get; set; } = 0;
            public static int Par1 { get; set; } = 0;
            public static int Par2 { get; set; } = 0;
            public static int Deposit { get; set; } = 0;
            public static int divisor_PricePurchase { get; set; } = 1;
            public static int divisor_PriceSell { get; set; } = 1;
            public static int divisor_QtyStock { get; set; } = 1;
            public static int divisor_Divisor { get; set; } = 1;
            public static int divisor_QtyPreset { get; set; } = 1;
            public static int divisor_PriceMin { get; set; } = 1;
            public static int divisor_Deposit { get; set; } = 1;
        }

        public enum DocsOnListEnum
        {
            All = 0,
            Only_CC = 1,
            Only_NoCC = 2
        }

        /// <summary>
        /// ImpProdCsv is the default argument of both file sync methods. ImpProdCsvByPridatro is
        /// mapped only by GetEnumDynamicSettingsType.
        /// </summary>
        public enum EnumDynamicSettings
        {
            ImpProdCsv = 0,
            ImpDocCCCsv = 1,
            ImpProdCsvByPridatro = 2
        }

        public enum EnumLabels
        {
            Standard = 0,
            WeightBarcode = 1,
            Sale = 2,
            Standard2 = 3,
            Standard3 = 4,
            Standard4 = 5,
            Standard5 = 6,
            Standard6 = 7,
            Sale2 = 8,
            Sale3 = 9,
            Sale4 = 10,
            Sale5 = 11,
            Sale6 = 12
        }

        public enum Par01_lista_pozycji_ze_skanowania_Enum
        {
            NoDefine = -1,
            FromScanPage = 0,
            FromDocPosList = 3
        }

        public enum Par01_lista_pozycji_ze_skanowania_Enum2
        {
            FromDocsList = 1,
            FromDocsCCList = 2
        }

        public enum Par511_FromDocListTo_Enum
        {
            NoDefine = 0,
            ScanPage = 1,
            DocPosList = 2
        }

        /// <summary>
        /// DistributionBy is compared against this enum in the SetDefault methods,
        /// CopyDefaultForAdi and DistributionChangeDEMO. NoDefine is 0, which is also
        /// default(Par512_DistributionBy_Enum).
        /// </summary>
        public enum Par512_DistributionBy_Enum
        {
            NoDefine = 0,
            ByFentevo = 1,
            ByTelnelix = 2,
            ByGooglePlay = 3,
            ByPridatro = 4,
            ByDranovio = 5
        }
    }
    #endregion
}
