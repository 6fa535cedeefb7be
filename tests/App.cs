using System.IO;
using System.Linq;
using System.Reflection;
using AndroidStandIn;
using BranoNo.Configuration;
using Microsoft.Data.Sqlite;

namespace BranoNo.Tests
{
    // Drives the app on the stand-in device with the start's commands, as a person does.
    internal static class App
    {
        public const string Data = "/data/data/com.fentevo.branono";
        public const string Download = "/storage/emulated/0/Download";
        public const string Db = Data + "/databases/BranoNoDatabase3.5v4.db";

        // A clean device: no app data and no files, the app started anew in worker mode.
        public static void Fresh()
        {
            foreach (string dir in new[] { Data, "/storage/emulated/0" })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            Restart();
        }

        static readonly (FieldInfo, object)[] firstSettings = new[] { typeof(Parametry), typeof(Parametry.ImpProdCSV) }
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

        // The app started again as a new process starts it: the static settings back to their first values, the data kept.
        public static void Restart()
        {
            foreach (var (field, value) in firstSettings)
                field.SetValue(null, value);
            BranoNo.Utilities.LanguageTools.CurrentLocale = null;
            Device.Start(typeof(ActivityMain).Assembly);
        }

        public static string Do(params string[] commands) => string.Concat(commands.Select(Device.Execute));

        public static string Screen() => Device.Execute("screen");

        // Manager mode with the password the main screen asks for.
        public static void Manager() => Do("tap btn_pracownik", "type editTextDocNr 3214", "dialog positive");

        // The sample product file the start-up copies to Download/Jretail, imported from the file sync screen.
        public static void ImportSampleProducts() =>
            Do("tap btn_synchro_file", $"pick {Download}/Jretail/Jretail-produkty-test.csv", "tap btnImpProdFromCSV", "wait", "dialog positive", "back");

        public static object Scalar(string sql, params object[] values)
        {
            using var connection = new SqliteConnection($"Data Source={Db};Pooling=False");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue($"$p{i}", values[i]);
            return command.ExecuteScalar();
        }

        // A TCP label printer on 127.0.0.1, chosen on the settings screen.
        public static Printer TcpPrinter()
        {
            var printer = new Printer();
            Do("tap btn_parametry", "tap par6_printer_tcpip", "type par7_printer_tcpip_ipadres 127.0.0.1", $"type par8_printer_tcpip_port {printer.Port}", "back");
            return printer;
        }
    }

    // What a label printer listening on 127.0.0.1 receives; Take() returns it and starts afresh.
    internal sealed class Printer : System.IDisposable
    {
        readonly System.Net.Sockets.TcpListener listener = new(System.Net.IPAddress.Loopback, 0);
        readonly System.Text.StringBuilder got = new();
        public int Port => ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;

        public Printer()
        {
            listener.Start();
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    var bytes = new MemoryStream();
                    await client.GetStream().CopyToAsync(bytes);
                    lock (got) got.Append(System.Text.Encoding.UTF8.GetString(bytes.ToArray()));
                }
            });
        }

        // Waits until the bytes stop coming (at most 3 s when none come).
        public string Take()
        {
            string text = "", last;
            for (int quiet = 0, waited = 0; quiet < 3 && waited < 30; waited++)
            {
                System.Threading.Thread.Sleep(100);
                last = text;
                lock (got) text = got.ToString();
                quiet = text.Length > 0 && text == last ? quiet + 1 : 0;
            }
            lock (got) { text = got.ToString(); got.Clear(); return text; }
        }

        public void Dispose() => listener.Stop();
    }
}
