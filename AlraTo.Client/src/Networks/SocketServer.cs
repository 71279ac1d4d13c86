/*
 * Runs a standalone TCP echo server on the loopback address and reports its progress as status
 * strings. A background thread loops forever, posting one asynchronous accept at a time and
 * blocking on allDone until AcceptCallback signals that the accept finished. Each accepted socket
 * gets its own StateObject. ReadCallback keeps appending UTF-8 text until the marker <EOF>
 * appears, then sends the text back without its last five characters, and SendCallback closes the
 * connection. Status messages go out through onStatusEvent only when a handler is attached.
 */
using AlraTo.Client.Entities;
using System;
using System.Windows;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.IO;

namespace AlraTo.Client.Networks
{
    /// <summary>
    /// State object for receiving data from remote device.  
    /// </summary>  
    public class StateObject
    {
        /// <summary>  
        /// Size of receive buffer.  
        /// </summary>  
        public const int BufferSize = 1024;
        /// <summary>  
        /// Receive buffer.  
        /// </summary>  
        public byte[] buffer = new byte[BufferSize];
        /// <summary>  
        /// Received data string.  
        /// </summary>  
        public StringBuilder sb = new StringBuilder();
        /// <summary>  
        /// Client socket.  
        /// </summary>  
        public Socket workSocket = null;
        /// <summary>  
        /// Decoder that keeps partial characters between reads.  
        /// </summary>  
        public Decoder decoder = Encoding.UTF8.GetDecoder();
    }

    public class SocketServer
    {
        internal delegate void SocketStatusEventHandler(string status);
        internal event SocketStatusEventHandler onStatusEvent;

        // Thread signal.  
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Static, so it is shared by every SocketServer instance; the loop calls Reset before each
        /// accept and AcceptCallback calls Set, which keeps one accept pending per pass.
        /// </summary>
        public Socket g_listener;

        public void Start(int port)
        {
            var ipAddr = "127.0.0.1";
            var ipEndPoint = new IPEndPoint(IPAddress.Parse(ipAddr), port);
            g_listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            
            // Only Bind, Listen and thread creation are covered here; a failure is reported as a
            // status string and Start returns normally.
            try
            {
                g_listener.Bind(ipEndPoint);
                g_listener.Listen(100);

                // The loop never exits, and a new Thread is a foreground thread by default, so it
                // keeps the process alive.
                Thread thread = new Thread(delegate ()
                {
                    while (true)
                    {
                        allDone.Reset();
                        OnMessage(String.Format("Waiting for a connection..."));
                        g_listener.BeginAccept(new AsyncCallback(AcceptCallback), g_listener);
                        allDone.WaitOne();
                    }
                });
                thread.Start();
            }
            catch (SocketException se)
            {
                OnMessage(String.Format("StartListening [SocketException] Error : {0} ", se.Message.ToString()));
            }
            catch (Exception e)
            {
                OnMessage(String.Format("StartListening [Exception] Error : {0} ", e.Message.ToString()));
            }
        }
      
        public void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue.  
            allDone.Set();
            
            // Get the socket that handles the client request.  
            Socket listener = (Socket)ar.AsyncState;
            // EndAccept returns the newly connected socket; the listener itself stays open for the
            // next BeginAccept.
            Socket handler = listener.EndAccept(ar);
            // Create the state object.  
            StateObject state = new StateObject();
            state.workSocket = handler;
            handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
        }

        public void ReadCallback(IAsyncResult ar)
        {
            String content = String.Empty;

            // Retrieve the state object.  
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.workSocket;

            int bytesRead = handler.EndReceive(ar);
            // A zero count means the peer closed its side, so no further receive is posted and the
            // socket is closed.
            if (bytesRead > 0)
            {
                // Text accumulates in sb across reads, so the marker is found even when it arrives
                // split over two chunks.
                char[] chars = new char[state.decoder.GetCharCount(state.buffer, 0, bytesRead)];
                int charCount = state.decoder.GetChars(state.buffer, 0, bytesRead, chars, 0);
                state.sb.Append(chars, 0, charCount);

                content = state.sb.ToString();
                if (content.IndexOf("<EOF>") > -1)
                {
                    // Drops the last five characters, the length of <EOF>; for "hello<EOF>" (10
                    // characters) maxLength is 5 and the result is "hello".
                    content = TruncateLeft(content, content.Length - 5);
                    OnMessage(String.Format("Read {0} bytes from socket. Data : {1}", content.Length, content));
                    // The echoed text is the whole accumulated content, and sending ends the
                    // exchange because SendCallback closes the socket.
                    Send(handler, content);
                }
                else
                {
                    // Not all data received. Get more.
                    handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
                }
            }
            else
            {
                handler.Close();
            }
        }

        public void Send(Socket handler, String data)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(data);
            handler.BeginSend(buffer, 0, buffer.Length, 0, new AsyncCallback(SendCallback), handler);
        }

        public void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket handler = (Socket)ar.AsyncState;
                var bytesSent = handler.EndSend(ar);
                OnMessage(String.Format("Sent {0} bytes to client", bytesSent));
                // Shutdown followed by Close ends the connection after one reply, so each client
                // gets a single request and response.
                handler.Shutdown(SocketShutdown.Both);
                handler.Close();
            }
            catch (SocketException se)
            {
                OnMessage(String.Format("SendCallback [SocketException] Error : {0} ", se.Message.ToString()));
            }
            catch (Exception e)
            {
                OnMessage(String.Format("SendCallback [Exception] Error : {0} ", e.Message.ToString()));
            }
        }

        public String TruncateLeft(string value, int maxLength)
        {
            // Null or empty input comes back unchanged; otherwise at most maxLength leading
            // characters are kept.
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        public String LocalIPAddress()
        {
            var serverAddress = "";
            // Returns the first IPv4 address of the local host entry, or the loopback address when
            // there is none.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    serverAddress = ip.ToString();
                    return serverAddress;
                }
            }
            return "127.0.0.1";
        }

        private void OnMessage(string msg)
        {
            if (onStatusEvent != null)
                onStatusEvent(msg);
        }
    }
}
