using System.IO;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    public class PrintSaleTests
    {
        [Fact]
        public void SaleLabelHoldsTheNewPriceAndDiscount()
        {
            // a clean device has no sale template: the sale label the app ships is printed
            using var printer = PrintingTests.Ready();
            App.Do("tap btn_print_wyprzedaz", "dialog positive", "type txtkodREAD 5900000000015", "enter txtkodREAD",
                "type txtRabat 20", "tap chkNiekompletny", "tap btnPrint");
            string label = printer.Take();
            foreach (string text in new[] { "^FDDemo Mleko 2% 1L^FS", "BYLO: 3,49 PLN", "JEST: 2,79 PLN", "-20% Artykuł niekompletny^FS", "^FD5900000000015^FS" })
                Assert.Contains(text, label);

            App.Do("type txtRabat", "tap chkNiekompletny", "type txtkodREAD 5900000000022", "enter txtkodREAD", "type txtCenaNowa 4,50", "tap btnPrint");
            label = printer.Take();
            foreach (string text in new[] { "BYLO: 5,99 PLN", "JEST: 4,50 PLN", "-25% ^FS", "^FD5900000000022^FS" })
                Assert.Contains(text, label);

            // a sale template from the exchange folder replaces it when the screen opens again
            File.WriteAllText($"{PrintingTests.Jretail}/info_label1_sale.prn", "--WYPRZ\r\n^XA^FD@CenaPC2Nowa@|@Rabat@^FS^XZ");
            App.Do("back", "tap btn_print_wyprzedaz", "dialog positive", "type txtkodREAD 5900000000022", "enter txtkodREAD", "type txtCenaNowa 4,50", "tap btnPrint");
            Assert.Equal("^XA^FD4,50|25^FS^XZ", printer.Take());
        }
    }
}
