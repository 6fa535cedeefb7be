/*
 * Tests ListFromFile, which reads semicolon-separated temp files into Product objects. A
 * FieldInFile list maps each property name to a 1-based column and can set a divisor for numbers.
 * The tests cover header skipping, decimal commas, divisors, rejected lines and which mapping wins
 * over the Index attribute.
 */
using System.Collections.Generic;
using System.IO;
using JCsvParseFieldNo.Models;
using JCsvParseFieldNo.Services;
using Xunit;

namespace BranoNo.Tests.Libraries
{
    public class CsvTests
    {
        public class Product
        {
            public string Code { get; set; }
            public decimal? Price { get; set; }
            /// <summary>
            /// This attribute points Name at another column, but FieldListWinsOverIndexAttribute
            /// shows the field list decides.
            /// </summary>
            [Index(1)]
            public string Name { get; set; }
        }

        private static string File(params string[] lines)
        {
            // GetTempFileName creates an empty file, which is then overwritten with the given
            // lines.
            string path = Path.GetTempFileName();
            System.IO.File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Code sits in column 1 and Price in column 2. Price is divided by 100, so "1250" becomes
        /// 12.5.
        /// </summary>
        private static List<FieldInFile> Fields(int nameColumn) => new List<FieldInFile>
        {
            new FieldInFile { Name = "Code", FieldNoInFile = 1 },
            new FieldInFile { Name = "Price", FieldNoInFile = 2, Divisor = 100 },
            new FieldInFile { Name = "Name", FieldNoInFile = nameColumn },
        };

        [Fact]
        public void HeaderDecimalCommaDivisorAndABadLine()
        {
            var reader = new ListFromFile<Product>(Fields(3), File("kod;cena;nazwa", "590123;1250;Mleko", "590124;3,5;Chleb", "590125;abc;Masło"), ";");
            // The first line "kod;cena;nazwa" is skipped as a header.
            reader.IsHeaderLine = true;

            List<Product> products = reader.GetList();

            Assert.Equal(2, products.Count);
            Assert.Equal(12.5m, products[0].Price);
            // "3,5" is parsed with the comma as decimal point and then divided by 100, giving
            // 0.035.
            Assert.Equal(0.035m, products[1].Price);
            // The "abc" price rejects only the Masło line, and reading continues past it.
            Assert.Single(reader.Errors);
            // The three numbers match two parsed rows, one rejected row and three data lines.
            Assert.Equal(System.Tuple.Create(2, 1, 3), reader.GetReadProcessStatus());
        }

        [Fact]
        public void FieldListWinsOverIndexAttribute()
        {
            // IsHeaderLine is left unset, so the single line is read as data.
            var reader = new ListFromFile<Product>(Fields(3), File("590123;100;Mleko"), ";");

            Assert.Equal("Mleko", reader.GetList()[0].Name);
        }
    }
}
