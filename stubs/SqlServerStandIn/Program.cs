// STAND-IN for SQL Server: listens for TDS on a loopback port and hands the SQL to SQLite.
// Usage: SqlServerStandIn.exe <port> <database file> [schema script ...]
// The schema scripts are applied only when the database file is new.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            bool isNew = !File.Exists(args[1]);
            SqliteDatabase database = new SqliteDatabase(args[1]);
            for (int i = 2; isNew && i < args.Length; i++)
            {
                database.RunScript(File.ReadAllText(args[i]));
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:{0}, database {1}", port, args[1]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(() => new TdsSession(client, database).Run());
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }
}
