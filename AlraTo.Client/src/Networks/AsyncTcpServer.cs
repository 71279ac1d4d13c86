/*
 * Runs two small TCP servers. One accepts clients on any interface and echoes back the first chunk
 * each sends; the other listens on the loopback address and replies with that chunk prefixed by a
 * greeting. In both, the accept loop hands each client to a handler it does not wait for, so
 * accepting resumes while earlier clients are still being served.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AlraTo.Client.Networks
{
  public class AsyncTcpServer
  {
    public void Start(int port)
    {
      _port = port;
      // Wait blocks the calling thread; the loop never ends normally, so Start returns only by
      // throwing if the listener fails.
      AysncEchoServer().Wait();
    }

    private int _port;

    private async Task AysncEchoServer()
    {
      var listener = new TcpListener(IPAddress.Any, _port);
      listener.Start();

      while (true)
      {
        var client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
        Task.Factory.StartNew(AsyncTcpProcess, client);
      }
    }

    private async void AsyncTcpProcess(object o)
    {
      var client = (TcpClient)o;
      int len = 1024;
      NetworkStream stream = null;
      try
      {
      stream = client.GetStream();
      var buffer = new byte[len];

      // A single read of at most 1024 bytes: longer messages are echoed only in part, and a read
      // of 0, meaning the peer closed, skips the reply.
      var read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
      if (read > 0)
      {
        var text = ASCIIEncoding.ASCII.GetString(buffer, 0, read);

        await stream.WriteAsync(buffer, 0, read).ConfigureAwait(false);
      }
      }
      catch (System.IO.IOException)
      {
      }
      finally
      {
      // cleanup
      if (stream != null) stream.Close();
      client.Close();
      }
    }

  }

  public class MyClass
  {
    private void Method()
    {
      TcpListener server = null;
      try
      {
        Int32 port = 13000;
        IPAddress localAddr = IPAddress.Parse("127.0.0.1");
        server = new TcpListener(localAddr, port);
        server.Start();

        while (true)
        {
          Console.Write("Waiting for a connection... ");
          TcpClient tcpClient = server.AcceptTcpClient();
          Console.WriteLine("Connected!");
          // The handler is async void, so it returns at its first await and the loop goes straight
          // back to accepting.
          PrograssTcpClient(tcpClient);
        }
      }
      catch (SocketException e)
      {
        Console.WriteLine("SocketException: {0}", e);
      }
      finally
      {
        server.Stop();
      }
      Console.WriteLine("\nHit enter to continue...");
      Console.Read();
    }

    private async static void PrograssTcpClient(TcpClient tcpClient)
    {
      try
      {
      using (var tcpStream = tcpClient.GetStream())
      {
        byte[] buffer = new byte[1024];
        int read = await tcpStream.ReadAsync(buffer, 0, buffer.Length);
        int amountRead = read;
        string data = System.Text.Encoding.UTF8.GetString(buffer, 0, amountRead);
        Console.WriteLine(data);
        // Reply back with a quick Hello message.
        var bytesToSend = System.Text.Encoding.UTF8.GetBytes("Hello: " + data);
        await tcpStream.WriteAsync(bytesToSend, 0, bytesToSend.Length);
        tcpStream.Close();
      }
      }
      catch (System.IO.IOException e)
      {
        Console.WriteLine("IOException: {0}", e.Message);
      }
      finally
      {
        tcpClient.Close();
      }
    }
  }
}
