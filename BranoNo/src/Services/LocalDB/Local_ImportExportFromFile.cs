/*
 * Exports a document's positions as a semicolon-separated text file and hands it to the platform
 * share sheet. It also imports product or document lists from delimited text files into the local
 * SQLite database. Import runs in steps that share the importResult field. First a file is chosen,
 * by the picker or by path, which replaces importResult. ReadFromFile then parses it with a column
 * map built by reflection from a settings class, and InsertListToBase or InsertDocCCToBase writes
 * the parsed rows. The read and insert steps throw a localized exception when the step before left
 * nothing to work on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.Content;
using Android.App;

using static BranoNo.Configuration.Parametry;
using Xamarin.Essentials;
using JCsvParseFieldNo.Models;
using JCsvParseFieldNo.Services;
using System.Reflection;

using System.IO;
using BranoNo.Configuration;


namespace BranoNo.Services.LocalDB
{
    /// <summary>
    /// Row type for parsing; FieldsInFileDefine maps each public property, including those
    /// inherited from ProductInfo, to a file column.
    /// </summary>
    public class ProductOrDocPosition : ProductInfo
    {
        [Index(0)]
        public float? QtyPreset { get; set; }
    }


    public class ProductInfo
    {
        [Index(0)]
        public string Name { get; set; }

        [Index(0)]
        public string Index { get; set; }

        [Index(0)]
        public string Unit { get; set; }

        [Index(0)]
        public string PricePerUnit { get; set; }

        [Index(0)]
        public string Barcode { get; set; }

        [Index(0)]
        public float? QtyStock { get; set; }

        [Index(0)]
        public float? PricePurchase { get; set; }

        [Index(0)]
        public float? PriceSell { get; set; }
        
        [Index(0)]
        public float? Divisor { get; set; }
        
        [Index(0)]
        public string Grammage { get; set; }

        [Index(0)]
        public float? PriceMin { get; set; }

        [Index(0)]
        public string Par1 { get; set; }
        
        [Index(0)]
        public string Par2 { get; set; }
                
        [Index(0)]
        [IgnoreIfNotExist(true)]
        public float? Deposit { get; set; }
    }

    /// <summary>
    /// Carries the state of one import, from file selection through parsing to the insert result.
    /// </summary>
    public class ImportResult
    {
        public FileResult fileResult;
        public ListFromFile<ProductOrDocPosition> importService;
        public List<ProductOrDocPosition> positionsRead;
        /// <summary>
        /// Set from the return value of the SQLiteHelper copy methods.
        /// </summary>
        public Tuple<int, int, int, List<string>> positionsInsert;
        public string text;
    }

    public class Local_ImportExportFromFile
    {
        Context _Context;
        string _ActivityTitle;
        /// <summary>
        /// Null until a file has been chosen, so calling ReadFromFile or an insert method first
        /// throws.
        /// </summary>
        public ImportResult importResult;

        public Local_ImportExportFromFile(Context ctx, string activityTitle)
        {
            _Context = ctx;
            _ActivityTitle = activityTitle;
        }

        /// <summary>
        /// Writes one "barcode;counted quantity" line per position, joined by CRLF with no trailing
        /// line break, then opens the share sheet. Because it is async void, callers cannot await
        /// it, and any failure is shown only as a message.
        /// </summary>
        [Obsolete]
        public async void DokumentUdostepnij(int docId)
        {
            try
            {
                SQLiteHelper dbLocal = new SQLiteHelper(_Context);
                // First() throws when docId matches no document; the catch below reports it.
                var doc = dbLocal.GetDocById(docId).First();


                // Both exports build the same file name for a document, so each overwrites the
                // file of the other.
                var filename = ImpExp_docName_addOrRemowe + doc.DocName + ImpExp_docName_addOrRemoweExtension;
                var outputPath = System.IO.Path.Combine(Parametry.CreateOrGetDirectoryForFileExchange(), filename);

                var outputText = string.Empty;
                var docPos = dbLocal.GetAllDocPos(doc.DocId, "", SortingDocPosLastScanOnTopInExportApiOrFile);


                foreach (var pos in docPos)
                {
                    // The separator goes before every line except the first, so two positions give
                    // "111;2\r\n222;5".
                    var eol = !String.IsNullOrEmpty(outputText) ? "\r\n" : string.Empty;
                    outputText += $"{eol}{pos.KodKreskowy};{pos.IloscSpisana}";
                }
                File.WriteAllText(outputPath, outputText);

                await Share.RequestAsync(new ShareFileRequest()
                {
                    Title = _ActivityTitle,
                    File = new ShareFile(outputPath, "text/plain")
                });
            }
            catch(Exception e)
            {
                new BranoNo.Utilities.Message(_Context).ShowMessage(e.Message, true);
            }
        }

        /// <summary>
        /// Same as DokumentUdostepnij, with a third column holding the target quantity, for example
        /// "111;2;4".
        /// </summary>
        [Obsolete]
        public async void DokumentCCUdostepnij(int docId)
        {
            try
            {
                SQLiteHelper dbLocal = new SQLiteHelper(_Context);
                var doc = dbLocal.GetDocById(docId).First();


                var filename = ImpExp_docName_addOrRemowe + doc.DocName + ImpExp_docName_addOrRemoweExtension;
                var outputPath = System.IO.Path.Combine(Parametry.CreateOrGetDirectoryForFileExchange(), filename);

                var outputText = string.Empty;
                var docPos = dbLocal.GetAllDocPos(doc.DocId, "", SortingDocPosLastScanOnTopInExportApiOrFile);

                foreach (var pos in docPos)
                {
                    var eol = !String.IsNullOrEmpty(outputText) ? "\r\n" : string.Empty;
                    outputText += $"{eol}{pos.KodKreskowy};{pos.IloscSpisana};{pos.IloscZadana}";
                }
                File.WriteAllText(outputPath, outputText);

                await Share.RequestAsync(new ShareFileRequest()
                {
                    Title = _ActivityTitle,
                    File = new ShareFile(outputPath, "text/plain")
                });
            }
            catch (Exception e)
            {
                new BranoNo.Utilities.Message(_Context).ShowMessage(e.Message, true);
            }
        }

        private PickOptions SetPickOptions()
        {
            var customFileType =
                    new FilePickerFileType(
                        new Dictionary<DevicePlatform, IEnumerable<string>>
                        {
                            { DevicePlatform.iOS, new[] { "public.my.comic.extension"} }, // or general UTType values
                            { DevicePlatform.Android, new[] { "text/plain", "text/*", } },
                            { DevicePlatform.UWP, new[] { ".cbr", ".cbz" } },
                            { DevicePlatform.Tizen, new[] { "*/*" } },
                            { DevicePlatform.macOS, new[] { "cbr", "cbz" } },
                        });


            var options = new PickOptions
            {
                PickerTitle = "Please select a comic file",
                FileTypes = customFileType,
            };
            return options;
        }

        /// <summary>
        /// Stores a new ImportResult in the field before opening the picker; a cancelled pick (null
        /// result) throws the localized "no file" error.
        /// </summary>
        private async Task<ImportResult> PickAndShow(PickOptions options)
        {
        try
            {
                importResult = new ImportResult();
                var result = await FilePicker.PickAsync(options);
                if (result == null)
                {
                    throw new Exception(_Context.GetString(Resource.String.exception_err080));
                }
                importResult.fileResult = result;
                return importResult;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Takes a path instead of using the picker; an empty path or a missing file throws the
        /// same error as a cancelled pick. It contains no await, so it completes synchronously.
        /// </summary>
        public async Task<ImportResult> SetFileToImportProducts(string fileFullPath)
        {
            try
            {
                importResult = new ImportResult();
                if (!string.IsNullOrEmpty(fileFullPath) && File.Exists(fileFullPath))
                {
                    importResult.fileResult = new FileResult(fileFullPath);
                }
                else
                {
                    throw new Exception(_Context.GetString(Resource.String.exception_err080));
                };                
                return importResult;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Parses the chosen file into positionsRead, using the separator and header settings of
        /// the selected import type.
        /// </summary>
        public async Task<ImportResult> ReadFromFile(Parametry.EnumDynamicSettings enumDS)
        {
            try
            {
                if(importResult.fileResult != null)
                {
                    string separationChar = string.Empty;
                    bool isHeadLine = true;
                    if (enumDS == EnumDynamicSettings.ImpProdCsv)
                    {
                        // The setting "TAB" stands for a tab character; any other value is used as
                        // the separator text as it is.
                        separationChar = ImpProdCSV.SeparationChar == "TAB" ? "\t" : ImpProdCSV.SeparationChar;
                        isHeadLine = ImpProdCSV.IsHeadLine;
                    }
                    else if (enumDS == EnumDynamicSettings.ImpDocCCCsv)
                    {
                        separationChar = ImpDocCCCSV.SeparationChar == "TAB" ? "\t" : ImpDocCCCSV.SeparationChar;
                        isHeadLine = ImpDocCCCSV.IsHeadLine;
                    }
                    else if(enumDS == EnumDynamicSettings.ImpProdCsvByPridatro)
                    {
                        separationChar = ImpProdCSVByPridatro.SeparationChar == "TAB" ? "\t" : ImpProdCSVByPridatro.SeparationChar;
                        isHeadLine = ImpProdCSVByPridatro.IsHeadLine;
                    }
                    // Enum values other than the three above reach this point with an empty
                    // separator and a header line assumed.
                    importResult.importService = new ListFromFile<ProductOrDocPosition>(
                        FieldsInFileDefine(enumDS),
                        importResult.fileResult.FullPath,
                        separationChar
                    );
                    // The double-quote character is set as the trim character for field values.
                    importResult.importService.CharTrim = "\"";
                    importResult.importService.IsHeaderLine = isHeadLine;
                    // GetList runs on a thread-pool thread, so the awaiting caller is not blocked
                    // while the file is parsed.
                    importResult.positionsRead = await Task.Run(() => importResult.importService.GetList());
                }
                else
                {
                    throw new Exception(_Context.GetString(Resource.String.exception_err080));
                }
                return importResult;
            }
            catch(Exception e)
            {
                throw e;
            }
        }
               

        /// <summary>
        /// Copies positionsRead to the local product data on a background thread and reports
        /// progress through progressDialog. It requires a non-empty list from ReadFromFile.
        /// </summary>
        [Obsolete]
        public async Task<ImportResult> InsertListToBase(ProgressDialog progressDialog, string addHeadMessage)
        {
            try
            {
                if (importResult.positionsRead != null && importResult.positionsRead.Count > 0)
                {
                    SQLiteHelper dbLocal = new SQLiteHelper(_Context);
                    importResult.positionsInsert = await Task.Run(() => dbLocal.CopyProductListFromFileToLocal(importResult.positionsRead, progressDialog, addHeadMessage, true));
                }
                else {
                    throw new Exception(_Context.GetString(Resource.String.exception_err_parProducts079));
                }
                
                return importResult;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Works like InsertListToBase, but stores the rows as a document and also passes the name
        /// of the chosen file.
        /// </summary>
        [Obsolete]
        public async Task<ImportResult> InsertDocCCToBase(ProgressDialog progressDialog, string addHeadMessage)
        {
            try
            {
                if (importResult.positionsRead != null && importResult.positionsRead.Count > 0)
                {
                    SQLiteHelper dbLocal = new SQLiteHelper(_Context);
                    importResult.positionsInsert = await Task.Run(() => dbLocal.InsertDocCCFromFileToLocal(importResult.positionsRead, progressDialog, addHeadMessage, importResult.fileResult.FileName, true));
                }
                else
                {
                    throw new Exception(_Context.GetString(Resource.String.exception_err_parProducts079));
                }

                return importResult;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Zwraca info o wybranym pliku
        /// </summary>
        [Obsolete]
        public async Task<ImportResult> GetFileToImportProducts()
        {
            // This local variable shadows the field, but PickAndShow has already stored the same
            // object in importResult, so later steps see it.
            ImportResult importResult = await PickAndShow(SetPickOptions());
            return importResult;
        }

        /// <summary>
        /// Picks a file the same way as GetFileToImportProducts; the import type is chosen only
        /// later, by the enum passed to ReadFromFile.
        /// </summary>
        public async Task<ImportResult> ImportDocumentFromFile()
        {
            ImportResult importResult = await PickAndShow(SetPickOptions());
            return importResult;
        }

        public async Task<ImportResult> ImportDocumentCCFromFile()
        {
            ImportResult importResult = await PickAndShow(SetPickOptions());
            return importResult;
        }

        /// <summary>
        /// Builds the column map. For each ProductOrDocPosition property it reads the same-named
        /// property of the settings class as the column number. For float, double or decimal
        /// properties it also reads "divisor_" plus the name, so PriceSell reads PriceSell and
        /// divisor_PriceSell. A missing settings property makes GetProperty return null and the
        /// call throw.
        /// </summary>
        static List<FieldInFile> FieldsInFileDefine(Parametry.EnumDynamicSettings enumDS = Parametry.EnumDynamicSettings.ImpProdCsv)
        {
            System.Type configClass = Parametry.GetEnumDynamicSettingsType(enumDS);

            // GetValue ignores the target object only for static properties, so the settings
            // properties must be static ints.
            int getFieldNoInFile(string name) => (int)configClass.GetProperty(name).GetValue(new object());
            int getDivisor(string name) => (int)configClass.GetProperty("divisor_" + name).GetValue(new object());

            var list = new FieldsInFile();
            PropertyInfo[] props = typeof(ProductOrDocPosition).GetProperties();

            foreach (PropertyInfo p in props)
            {
                var f = new FieldInFile();

                f.Name = p.Name;
                f.FieldNoInFile = getFieldNoInFile(p.Name);
                // Nullable types such as float? are unwrapped, so QtyStock and Deposit count as
                // float and get a divisor.
                Type propertyType = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (propertyType == typeof(decimal) || propertyType == typeof(float) || propertyType == typeof(double))
                {
                    f.Divisor = getDivisor(p.Name);
                }

                list.Fields.Add(f);
            }
            return list.Fields;
        }


    }
}
