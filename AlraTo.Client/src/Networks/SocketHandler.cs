/*
 * Wraps an accepted TcpClient, opening a reader and writer over its NetworkStream with the system
 * default encoding. start runs ProcessClient on a new thread, and that method's finally block
 * closes the writer, reader and client. sendMessage writes one line of text and flushes it.
 */
namespace AlraTo.Client.Networks
{
    using System;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public class SocketHandler
    {
        private TcpClient client;
        private NetworkStream ns;
        private StreamReader sr;
        private StreamWriter sw;
        private string clientName;

        private string str = string.Empty;

        public SocketHandler(TcpClient client)
        {
            this.client = client;

            try
            {
                // Any exception while getting the stream or endpoint is caught and logged, leaving
                // ns, sr and sw unset.
                this.ns = client.GetStream();
                Socket sk = client.Client;
                this.clientName = sk.RemoteEndPoint.ToString();
                Console.WriteLine(this.clientName + " 접속");

                this.sr = new StreamReader(ns, Encoding.Default);
                this.sw = new StreamWriter(ns, Encoding.Default);
            }
            catch (Exception)
            {
                Console.WriteLine("연결 실패");
            }
        }

        public void start()
        {
            // New threads are foreground by default, so this one keeps the process alive while it
            // runs.
            Thread tp = new Thread(ProcessClient);

            tp.Start();
        }

        public void ProcessClient()
        {
            try
            {
            }
            finally
            {
                // The writer is closed first so any buffered text is flushed before the client is
                // closed.
                this.sw.Close();
                this.sr.Close();
                this.client.Close();
            }
        }

        public void sendMessage(string message)
        {
            this.sw.WriteLine(message);
            // StreamWriter buffers its output, so Flush pushes the line onto the network at once.
            this.sw.Flush();
        }
    }
}
