using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace StandIns
{
    /// <summary>
    /// Starts every stand-in on 127.0.0.1 and serves until killed. The argument is the folder with the keys
    /// and certificates made at setup, where the stand-ins also keep what they store.
    /// </summary>
    public static class Program
    {
        public static string DataDirectory { get; private set; }

        public static void Main(string[] args)
        {
            DataDirectory = args[0];
            Serve(8093, new EAuth().Handle);
            Console.WriteLine("stand-ins started");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers each request on the port on a thread of its own; a failing request gets a 500 with the
        /// exception's message.
        /// </summary>
        public static void Serve(int port, Action<HttpListenerContext> handle)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            handle(context);
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine(ex);
                            Reply(context, 500, "text/plain", ex.Message);
                        }
                    });
                }
            }) { IsBackground = true }.Start();
        }

        public static string Body(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
