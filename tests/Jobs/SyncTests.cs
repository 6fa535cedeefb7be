using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    // The API jobs (documents sent and fetched, products, settings, the base download) against the JRetail API stand-in, started here on 127.0.0.1.
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary folder,
        /// which Dispose deletes with everything in it.
        /// </summary>
        readonly string data = Directory.CreateTempSubdirectory("jretailapi").FullName;
        WebApplication server;
        string url;

        /// <summary>
        /// Row i has barcode "59" plus i in 11 digits, purchase price (i % 50),10 and sell price (i
        /// % 50 + 1),99 with decimal commas, and index IDXi. For i = 10 that is 5900000000010,
        /// 10,10, 11,99, stock 3, IDX10.
        /// </summary>
        void Serve(int products, Action<WebApplication> before = null)
        {
            File.WriteAllLines($"{data}/products.csv", new[] { "Barcode;Name;PricePurchase;PriceSell;QtyStock;Index;Unit;Divisor;Grammage" }
                .Concat(Enumerable.Range(0, products).Select(i => $"59{i:D11};Produkt {i};{i % 50},10;{i % 50 + 1},99;{i % 7};IDX{i};szt;1;100 g")));
            Directory.CreateDirectory($"{data}/settings");
            File.WriteAllText($"{data}/settings/info_weight_formats", "2800000000000;2;W");
            File.WriteAllText($"{data}/settings/info_device_name", "SKLEP_1");
            // Port 0 lets the OS pick a free port, so tests never clash on a fixed one.
            server = JRetailApi.Server.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning", data });
            // The hook runs before StartAsync, because middleware added with Use has to be in
            // place before the server starts.
            before?.Invoke(server);
            server.StartAsync().Wait();
            // The real port is known only after the start.
            url = server.Urls.First();
        }

        public void Dispose()
        {
            // server is null when the test never called Serve, or when it stopped the server
            // itself.
            server?.StopAsync().Wait();
            Directory.Delete(data, true);
        }

        string Get(string path) => new HttpClient().GetStringAsync(url + path).Result;

        // Manager mode; in the settings: the API address, API sync alone, notifications, packs of 1000, the given options.
        static void Configure(string address, bool accelerated = false, bool import = false, bool forceExport = false)
        {
            App.Manager();
            App.Do("tap btn_parametry", $"type api_sync_apiRoot_editText {address}", "type api_sync_packSize_editText 1000");
            // Only API sync is on, so no other sync path can feed Table1 or pick up documents.
            Tick("api_sync_checkbox", true);
            Tick("usbsync_checkbox", false);
            Tick("filesync_checkbox", false);
            Tick("api_sync_syncNotify_checkbox", true);
            Tick("api_sync_syncStockAcceleratedDownload_checkbox", accelerated);
            Tick("api_sync_ImportProductsOnServer_checkbox", import);
            Tick("api_sync_exportForce_checkbox", forceExport);
            App.Do("back");
        }

        /// <summary>
        /// A tap toggles the box, so it is tapped only when the shown state differs; a blind tap
        /// would flip a box that was already right.
        /// </summary>
        static void Tick(string id, bool on)
        {
            if (App.Screen().Contains($"{id} CheckBox [x]") != on)
                App.Do("tap " + id);
        }

        // What the screen showed (and the notifications) until the text appears.
        static string Until(string text)
        {
            // Every snapshot is kept, so a notification that shows for a moment still counts.
            // After 2 minutes it returns what it saw, and the assertion then fails on the text.
            string seen = "";
            for (var end = DateTime.Now.AddMinutes(2); !seen.Contains(text) && DateTime.Now < end; Thread.Sleep(200))
                seen += App.Screen();
            return seen;
        }

        static long Products() => (long)App.Scalar("select count(*) from Table1");

        static string NewDocument(string name, string code) => App.Do("tap btn_doc", "tap buttonAdd", $"type txtNewDocName {name}",
            "enter txtNewDocName", $"type txtkodREAD {code}", "enter txtkodREAD", "type txtIlosc 3", "enter txtIlosc", "back", "wait");

        [Fact]
        public void ProductsComePageByPageWithProgressOnScreenAndAsNotification()
        {
            // With packs of 1000, 2500 products come in pages of 1000, 1000 and 500. So there are
            // progress notes after 1000 (1500 left) and 2000.
            Serve(2500);
            App.Fresh();
            Configure(url);
            App.Do("tap btn_synchro", "tap btnStockUpdate");

            string seen = Until("Liczba produktów: 2500");
            Assert.Contains("notification: Synchronizacja online: pobieranie:  1000 stock items inserted. \n   Another 1500 to download.", seen);
            Assert.Contains("notification: Synchronizacja online: pobieranie:  2000 stock items inserted.", seen);
            Assert.Contains("notification: Synchronizacja online: zakończona: 2500 products inserted to DB. 2500 stock items in DB.", seen);
            Assert.Equal(2500L, Products());
            // Row i = 10 in Serve has the sell price 11,99.
            Assert.Equal(11.99, (double)App.Scalar("select CenaPC2 from Table1 where KodKreskowy = '5900000000010'"), 3);
            // The last row, i = 2499, must arrive too.
            Assert.Equal("IDX2499", App.Scalar("select Indeks from Table1 where KodKreskowy = '5900000002499'"));
        }

        [Fact]
        public void AcceleratedDownloadTakesTheServersDatabaseAfterItsImport()
        {
            Serve(1200);
            // 1200 generated rows plus this one make the expected 1201; the row only exists in the
            // file.
            File.AppendAllText($"{data}/products.csv", "5800000000001;Nowy;1;2;3;N1;szt;1;1 kg\n");
            File.SetLastWriteTime($"{data}/products.csv", DateTime.Now.AddMinutes(1));
            App.Fresh();
            // Server import is on, so the appended row has to reach the server's database before
            // the download.
            Configure(url, accelerated: true, import: true);
            App.Do("tap btn_synchro", "tap btnStockUpdate");

            Assert.Contains("Pobieranie produktów zakończone\\nLiczba produktów: 1201", Until("zakończone"));
            Assert.Equal("Nowy", App.Scalar("select Nazwa from Table1 where KodKreskowy = '5800000000001'"));
            // The last product mark stored on the device must equal the server's setting.
            Assert.Contains($"\"info_last_product\":\"{App.Scalar("select Wartosc from Table1Info where Parametr_Name = 'info_last_product'")}\"", Get("/setting"));
        }

        [Fact]
        public void CancellingADownloadStopsIt()
        {
            Serve(5000);
            App.Fresh();
            Configure(url);
            // The cancel is tapped right after the start. At least one page of 1000 must be
            // stored, but not all 5000.
            App.Do("tap btn_synchro", "tap btnStockUpdate", "tap btn_CancelRequest");

            Assert.Contains("Pobieranie produktów przerwane", Until("Pobieranie produktów przerwane"));
            Assert.InRange(Products(), 1, 4999);
        }

        // A cancel that comes while the last page is stored ends with that run: the next download runs in full.
        [Fact]
        public void CancelDuringTheLastPageLeavesTheNextDownload()
        {
            // 1000 products with packs of 1000 give a single page, so the cancel lands on the last
            // one.
            Serve(1000);
            App.Fresh();
            Configure(url);
            Assert.Contains("Oczekiwanie na wynik", App.Do("tap btn_synchro", "tap btnStockUpdate", "tap btn_CancelRequest", "screen"));
            Assert.Contains("Pobieranie produktów zakończone", Until("Liczba produktów:"));

            // If the cancel outlived the run, this second download would stop.
            App.Do("tap btnStockUpdate");
            Assert.Contains("Pobieranie produktów zakończone", Until("Liczba produktów:"));
        }

        // Products removed on the server during a download: the page after the last one comes back empty, and the download ends.
        [Fact]
        public void ProductsRemovedOnTheServerDuringADownloadEndIt()
        {
            Serve(2500, app => app.Use(async (context, next) =>
            {
                // When page 2 is asked for, the file is cut to the header and 1000 rows, and the
                // server imports it. Page 2 then comes back empty.
                if (context.Request.Query["page"] == "2")
                {
                    File.WriteAllLines($"{data}/products.csv", File.ReadAllLines($"{data}/products.csv").Take(1001));
                    await new HttpClient().PostAsync(url + "/import", null);
                }
                await next();
            }));
            App.Fresh();
            Configure(url);
            App.Do("tap btn_synchro", "tap btnStockUpdate");

            Assert.Contains("Pobieranie produktów zakończone\\nLiczba produktów: 1000", Until("Liczba produktów:"));
            Assert.Equal(1000L, Products());
        }

        [Fact]
        public void SettingsLandInTable1Info()
        {
            Serve(1);
            App.Fresh();
            Configure(url);
            App.Do("tap btn_synchro", "tap btn_Settings", "dialog positive");

            Assert.Contains("Ustawienia zaktualizowane.", Until("Ustawienia zaktualizowane."));
            Assert.Equal("2800000000000;2;W", App.Scalar("select Wartosc from Table1Info where Parametr_Name = 'info_weight_formats'"));
            Assert.Equal("SKLEP_1", App.Scalar("select Wartosc from Table1Info where Parametr_Name = 'info_device_name'"));
            // The settings download does not set the last product mark, so the row is absent.
            // Clearing products sets it to "" instead.
            Assert.Null(App.Scalar("select Wartosc from Table1Info where Parametr_Name = 'info_last_product'"));
        }

        [Fact]
        public void ClearingTheLocalProductsEmptiesTable1()
        {
            App.Fresh();
            App.ImportSampleProducts();
            Configure("http://127.0.0.1:5000");
            App.Do("tap btn_synchro", "tap btn_CancelUpdate");

            // The dialog shows the count from before the clearing.
            Assert.Contains($"Liczba produktów w bazie: {Products()}", App.Screen());
            App.Do("dialog positive", "wait");
            Assert.Equal(0L, Products());
            Assert.Equal("", App.Scalar("select Wartosc from Table1Info where Parametr_Name = 'info_last_product'"));
        }

        [Fact]
        public void SentDocumentIsOnTheServerAndExported()
        {
            Serve(1);
            App.Fresh();
            App.ImportSampleProducts();
            Configure(url, forceExport: true);
            NewDocument("Spis1", "5900000000015");
            App.Do("longitem lv 0", "menu Wyślij");

            string seen = Until("Exported 1 documents");
            Assert.Contains("Document saved: Spis1", seen);
            string onServer = Get("/inventorydoc");
            Assert.Contains("\"Name\":\"Spis1\"", onServer);
            // Amount 3.0 is the quantity typed in NewDocument.
            Assert.Contains("\"BarCode\":\"5900000000015\",\"Name\":\"Mleko 2% 1L\",\"Amount\":3.0", onServer);
            Assert.Contains("Spis1", File.ReadAllText($"{data}/export.json"));
            // 1 marks a sent document; a failed send leaves 0.
            Assert.Equal(1L, App.Scalar("select DocSendStatus from DocTable1 where DocOpis = 'Spis1'"));
        }

        [Fact]
        public void DocumentPostedToTheServerIsFetchedIntoTheDatabase()
        {
            Serve(1);
            // The expected amounts are 5 and 2.5, so the list shows 2 positions and a total of
            // 7,5. The second position has no Amount at all.
            string doc = "{\"DeviceData\":{\"UniqueIdentifier\":\"office\"},\"Items\":[{\"Id\":\"7\",\"Name\":\"Dostawa7\",\"DocumentType\":\"STD\"," +
                         "\"Positions\":[{\"BarCode\":\"5900000000003\",\"Amount\":0,\"AmountExpected\":5},{\"BarCode\":\"5900000000004\",\"AmountExpected\":2.5}]}]}";
            Assert.Contains("Document saved: Dostawa7", new HttpClient().PostAsync(url + "/inventorydoc", new StringContent(doc, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
            App.Fresh();
            Configure(url);
            App.Do("tap btn_doc", "tap btnMenu", "menu 0");
            Until("Dostawa7");
            App.Do("tap cb_is_select 0", "tap imageButtonDocsDownloadSelected");

            Assert.Contains("Zakończono", Until("Zakończono"));
            App.Do("dialog positive", "wait");
            Assert.Contains("Dostawa7 | STD | 2 | 7,5", App.Screen());
            Assert.Equal(7.5, (double)App.Scalar("select sum(IloscZad) from Table2 join DocTable1 on DocId1 = DocId where DocOpis = 'Dostawa7'"));
        }

        void Post(string items) =>
            new HttpClient().PostAsync(url + "/inventorydoc", new StringContent("{\"DeviceData\":{\"UniqueIdentifier\":\"office\"},\"Items\":[" + items + "]}", Encoding.UTF8, "application/json")).Wait();

        [Fact]
        public void TickOnAFetchedDocumentOutlivesScrollingTheList()
        {
            Serve(1);
            // Twelve documents; the list shows Dok12 as row 0.
            Post(string.Join(",", Enumerable.Range(1, 12).Select(i => $"{{\"Id\":\"{i}\",\"Name\":\"Dok{i}\",\"DocumentType\":\"STD\",\"Positions\":[]}}")));
            App.Fresh();
            Configure(url);
            App.Do("tap btn_doc", "tap btnMenu", "menu 0");
            Until("Dok1");
            // Row 0 is ticked. The long presses on row 11 and then row 0 move the list away from
            // the ticked row and back.
            App.Do("tap cb_is_select 0", "longitem listViewIt 11", "longitem listViewIt 0");

            Assert.Contains("[0] [x]  | Dok12 |", App.Screen());
        }

        [Fact]
        public void FetchedDocumentWithoutPositionsIsListed()
        {
            Serve(1);
            // Positions null must neither crash the fetch nor hide the document.
            Post("{\"Id\":\"8\",\"Name\":\"Pusty8\",\"DocumentType\":\"STD\",\"Positions\":null}");
            App.Fresh();
            Configure(url);
            App.Do("tap btn_doc", "tap btnMenu", "menu 0");

            string seen = Until("Pusty8");
            Assert.Contains("[0] [ ]  | Pusty8 | STD |", seen);
            Assert.DoesNotContain("app exception", seen);
        }

        [Fact]
        public void ServerDownGivesTheErrorAndLeavesTheData()
        {
            // Starting and stopping gives a url whose port no longer answers. The null keeps
            // Dispose from stopping it again.
            Serve(1);
            server.StopAsync().Wait();
            server = null;
            App.Fresh();
            App.ImportSampleProducts();
            long before = Products();
            Configure(url);
            App.Do("tap btn_synchro", "tap btnStockUpdate");

            Assert.Contains("Connection refused", Until("Wystąpił błąd"));
            App.Do("tap btn_Settings", "dialog positive");
            Assert.Contains("Błąd aktualizacji ustawień", Until("Błąd aktualizacji ustawień"));
            Assert.Equal(before, Products());
            App.Do("back");
            NewDocument("Spis2", "5900000000015");
            App.Do("longitem lv 0", "menu Wyślij");
            Assert.Contains("Connection refused", Until("Connection refused"));
            // The failed send leaves the document unsent.
            Assert.Equal(0L, App.Scalar("select DocSendStatus from DocTable1 where DocOpis = 'Spis2'"));
        }

        [Fact]
        public void WrongApiAddressIsReported()
        {
            App.Fresh();
            // No server is started. The address without a scheme must give the error at once, read
            // without Until.
            Configure("127.0.0.1:5000");
            App.Do("tap btn_synchro", "tap btnStockUpdate");

            Assert.Contains("Błędny adres API. Sprawdź parametry.", App.Screen());
        }
    }
}
