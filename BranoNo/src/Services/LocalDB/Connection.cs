/*
 * Keeps one shared TcpClient on a lazily created static Connection; the public constructor still
 * allows separate instances, each with its own client.
 */
using System.Net.Sockets;

namespace BranoNo.Services.LocalDB
{
    public class Connection
    {
        private static Connection _instance = null;

        public static Connection Instance
        {
            //if null, create it
            get
            {
                if (_instance == null)
                    _instance = new Connection();

                return _instance;
            }
        }

        public Connection()
        {
        }

        public TcpClient client { get; set; }
    }
}
