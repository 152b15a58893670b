// Stand-in for the web hosts the code asks (google.com, icanhazip.com): a small HTTP responder on 127.0.0.1, reached through http_proxy.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Web
{
    /// <summary>
    /// Answers any GET with 200 and, as the body, the caller's address followed by "\n"; other methods get
    /// 405. One connection at a time, one request per connection (Connection: close).
    /// </summary>
    public sealed class Responder : IDisposable
    {
        const int MaxHeadBytes = 8192;
        const int ReadTimeoutMs = 5000;

        readonly TcpListener listener;
        readonly Thread acceptThread;

        public int Port { get; }

        Responder(TcpListener listener)
        {
            this.listener = listener;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "Web.Responder" };
            acceptThread.Start();
        }

        /// <summary>
        /// Listens on 127.0.0.1 at port (0 picks a free port).
        /// </summary>
        public static Responder Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            return new Responder(listener);
        }

        public void Dispose()
        {
            listener.Stop();
            acceptThread.Join();
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        Answer(client);
                    }
                    catch (Exception e) when (e is System.IO.IOException || e is SocketException)
                    {
                        // The caller went away or sent nothing in time; the next one is served.
                    }
                }
            }
        }

        static void Answer(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = ReadTimeoutMs;
            string head = ReadHead(stream);
            if (head == null)
                return;

            bool isGet = head.StartsWith("GET ", StringComparison.Ordinal);
            string body = isGet ? ((IPEndPoint)client.Client.RemoteEndPoint).Address + "\n" : "";
            byte[] bodyBytes = Encoding.ASCII.GetBytes(body);
            string responseHead = (isGet ? "HTTP/1.1 200 OK" : "HTTP/1.1 405 Method Not Allowed") + "\r\n"
                + "Content-Type: text/plain\r\n"
                + "Content-Length: " + bodyBytes.Length + "\r\n"
                + "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(responseHead);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(bodyBytes, 0, bodyBytes.Length);
        }

        /// <summary>
        /// Reads up to the blank line that ends the request head; null when the connection closes first or
        /// the head is longer than MaxHeadBytes.
        /// </summary>
        static string ReadHead(NetworkStream stream)
        {
            var buffer = new byte[MaxHeadBytes];
            int length = 0;
            while (length < buffer.Length)
            {
                int read = stream.Read(buffer, length, buffer.Length - length);
                if (read == 0)
                    return null;
                length += read;
                string text = Encoding.ASCII.GetString(buffer, 0, length);
                if (text.Contains("\r\n\r\n"))
                    return text;
            }
            return null;
        }
    }
}
