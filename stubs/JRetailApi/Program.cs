// Stand-in of the JRetail API server: the routes the app calls, over the products, settings and documents of a data folder.
using System.Globalization;
using JRetailCommon.Models.API;
using JRetailCommon.Models.Documents;
using JRetailCommon.Models.StockItems;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

JRetailApi.Server.Create(args).Run();

namespace JRetailApi
{
    public static class Server
    {
        // args: ASP.NET Core's own (--urls URL, ...) and the data folder: products.csv, settings/<key>, documents.json, export.json
        public static WebApplication Create(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var store = new Store(DataDir(args));
            app.MapGet("/product", (int? size, int? page) => Json(store.Page(size ?? 1000, page ?? 1)));
            app.MapGet("/setting", () => Json(store.Settings()));
            app.MapGet("/download/getbase", () => Results.File(store.Base(), "application/octet-stream", "base.db"));
            app.MapPost("/import", () => Json(Messages($"Imported {store.Load()} products")));
            app.MapGet("/inventorydoc", () => Json(store.Documents()));
            app.MapPost("/inventorydoc", async (HttpRequest request) =>
                Json(store.Save(JsonConvert.DeserializeObject<ApiJsonContainer<InventoryDocument>>(await new StreamReader(request.Body).ReadToEndAsync()))));
            app.MapPost("/export", () => Json(Messages($"Exported {store.Export()} documents")));
            return app;
        }

        static string DataDir(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-")) return Path.GetFullPath(args[i]);
                if (!args[i].Contains('=')) i++;
            }
            throw new ArgumentException("usage: JRetailApi --urls http://127.0.0.1:5000 DATA_DIR");
        }

        static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");

        internal static ApiMessagesList Messages(params string[] items) => new ApiMessagesList { Items = items.ToList() };
    }

    class Store
    {
        readonly string dir;
        readonly object gate = new();
        List<StockItem> products = new();
        List<InventoryDocument> documents = new();
        string lastProduct = "";

        public Store(string dir)
        {
            this.dir = dir;
            Load();
            var file = Path.Combine(dir, "documents.json");
            if (File.Exists(file)) documents = JsonConvert.DeserializeObject<List<InventoryDocument>>(File.ReadAllText(file));
        }

        // products.csv in the app's default import layout: ';', a header line, Barcode;Name;PricePurchase;PriceSell;QtyStock;Index;Unit;Divisor;Grammage
        public int Load()
        {
            var file = Path.Combine(dir, "products.csv");
            var list = new List<StockItem>();
            if (File.Exists(file))
            {
                foreach (var line in File.ReadLines(file).Skip(1).Where(l => l.Trim() != ""))
                {
                    var f = line.Split(';').Select(x => x.Trim().Trim('"')).Concat(Enumerable.Repeat("", 9)).ToArray();
                    list.Add(new StockItem { BarCode = f[0] != "" ? f[0] : f[5], Name = f[1], PurchasePrice = Dec(f[2]), SellingPrice = Dec(f[3]),
                        AmountInStock = Dec(f[4]), Index = f[5], Unit = f[6], Divider = Dec(f[7]), Weight = f[8] });
                }
            }
            lock (gate)
            {
                products = list;
                lastProduct = File.Exists(file) ? File.GetLastWriteTime(file).ToString("yyyy-MM-dd HH:mm:ss") : "";
            }
            return list.Count;
        }

        static decimal? Dec(string s) => decimal.TryParse(s.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;

        public ApiJsonCollection<StockItem> Page(int size, int page)
        {
            lock (gate)
                return new ApiJsonCollection<StockItem> { Length = products.Count, Items = products.Skip((Math.Max(page, 1) - 1) * Math.Max(size, 1)).Take(Math.Max(size, 1)).ToList() };
        }

        public ApiSettingCollection Settings()
        {
            var folder = Path.Combine(dir, "settings");
            var settings = Directory.Exists(folder) ? Directory.GetFiles(folder).ToDictionary(Path.GetFileName, File.ReadAllText) : new Dictionary<string, string>();
            lock (gate) settings["info_last_product"] = lastProduct;
            return new ApiSettingCollection { Length = settings.Count, Settings = settings };
        }

        // The SQLite file the accelerated download copies: Table1 (first ten columns as on the device) and Table1info
        public byte[] Base()
        {
            var file = Path.Combine(Path.GetTempPath(), $"jretailapi-{Guid.NewGuid()}.db");
            using (var db = new SqliteConnection($"Data Source={file};Pooling=False"))
            {
                db.Open();
                using var tx = db.BeginTransaction();
                var cmd = db.CreateCommand();
                cmd.CommandText = @"CREATE TABLE Table1(KodKreskowy NVARCHAR(25) NOT NULL PRIMARY KEY, Nazwa NVARCHAR(60), CenaPC FLOAT(8), CenaPC2 FLOAT(8),
                    IloscPC FLOAT(8), Indeks NVARCHAR(40), Jednostka NVARCHAR(10), CenaZaJednostke NVARCHAR(14), Gramatura NVARCHAR(10), Dzielnik FLOAT(8));
                    CREATE TABLE Table1info(Parametr_Name NVARCHAR(20) PRIMARY KEY, Wartosc NVARCHAR(5000));
                    INSERT INTO Table1info VALUES('info_last_product', $t)";
                lock (gate)
                {
                    cmd.Parameters.AddWithValue("$t", lastProduct);
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "INSERT OR REPLACE INTO Table1 VALUES($1, $2, $3, $4, $5, $6, $7, $8, $9, $10)";
                    foreach (var p in products)
                    {
                        cmd.Parameters.Clear();
                        object[] values = { p.BarCode, p.Name, p.PurchasePrice, p.SellingPrice, p.AmountInStock, p.Index, p.Unit, p.UnitPrice, p.Weight, p.Divider };
                        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue($"${i + 1}", values[i] ?? DBNull.Value);
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
            }
            var bytes = File.ReadAllBytes(file);
            File.Delete(file);
            return bytes;
        }

        public ApiJsonCollection<InventoryDocument> Documents()
        {
            lock (gate) return new ApiJsonCollection<InventoryDocument> { Length = documents.Count, Items = documents.ToList() };
        }

        // A document replaces the one of the same name
        public ApiMessagesList Save(ApiJsonContainer<InventoryDocument> container)
        {
            var saved = new List<string>();
            lock (gate)
            {
                foreach (var doc in container?.Items ?? new List<InventoryDocument>())
                {
                    documents.RemoveAll(d => d.Name == doc.Name);
                    documents.Add(doc);
                    saved.Add($"Document saved: {doc.Name}");
                }
                File.WriteAllText(Path.Combine(dir, "documents.json"), JsonConvert.SerializeObject(documents, Formatting.Indented));
            }
            return Server.Messages(saved.ToArray());
        }

        public int Export()
        {
            lock (gate)
            {
                File.WriteAllText(Path.Combine(dir, "export.json"), JsonConvert.SerializeObject(documents, Formatting.Indented));
                return documents.Count;
            }
        }
    }
}
