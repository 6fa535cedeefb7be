using System;
using System.IO;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    public class PrintSaleTests
    {
        [Fact]
        public void SaleLabelHoldsTheNewPriceAndDiscount()
        {
            using var printer = PrintingTests.Ready();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets/info_label1_sale.prn"), $"{PrintingTests.Jretail}/info_label1_sale.prn");

            App.Do("tap btn_print_wyprzedaz", "dialog positive", "type txtkodREAD 5900000000015", "enter txtkodREAD",
                "type txtRabat 20", "tap chkNiekompletny", "tap btnPrint");
            string label = printer.Take();
            foreach (string text in new[] { "^FDDemo Mleko 2% 1L^FS", "BYLO: 3,49 PLN", "JEST: 2,79 PLN", "-20% Artykuł niekompletny^FS", "^FD5900000000015^FS" })
                Assert.Contains(text, label);

            App.Do("type txtRabat", "tap chkNiekompletny", "type txtkodREAD 5900000000022", "enter txtkodREAD", "type txtCenaNowa 4,49", "tap btnPrint");
            label = printer.Take();
            foreach (string text in new[] { "BYLO: 5,99 PLN", "JEST: 4,49 PLN", "-25% ^FS", "^FD5900000000022^FS" })
                Assert.Contains(text, label);
        }

        [Fact]
        public void UnknownCodePrintsNothingAndDemoStopsAfterTenReads() => PrintingTests.UnknownCodeAndDemoCap("btn_print_wyprzedaz");
    }
}
