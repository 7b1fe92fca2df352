using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace StandIns
{
    /// <summary>
    /// Starts every stand-in on 127.0.0.1 and serves until killed. The arguments are the folder with the keys
    /// and certificates made at setup, where the stand-ins also keep what they store, and the portal's
    /// Web.config, whose settings (shared secrets, credentials) they read.
    /// </summary>
    public static class Program
    {
        public static string DataDirectory { get; private set; }
        public static NameValueCollection Settings { get; } = new NameValueCollection();

        public static void Main(string[] args)
        {
            DataDirectory = args[0];
            foreach (XmlElement setting in XDocument(args[1]).SelectNodes("/configuration/appSettings/add"))
            {
                Settings[setting.GetAttribute("key")] = setting.GetAttribute("value");
            }
            Serve(8091, new Payments().Handle);
            Serve(8092, new OpenData().Handle);
            Serve(8093, new EAuth().Handle);
            Serve(8094, new InternalRegistry().Handle);
            Serve(8095, new EDelivery().Handle);
            Serve(8096, new Regix().Handle);
            new Smtp().Listen(2525);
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
            Accept(listener.GetContext, context =>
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

        /// <summary>
        /// Takes each connection or request as it comes and handles it on a pool thread; a failure is written
        /// to the error output.
        /// </summary>
        public static void Accept<T>(Func<T> next, Action<T> handle)
        {
            new Thread(() =>
            {
                while (true)
                {
                    var item = next();
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            handle(item);
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine(ex);
                        }
                    });
                }
            }) { IsBackground = true }.Start();
        }

        private static XmlDocument XDocument(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        /// <summary>
        /// Writes the text to a new file in the named folder under the data folder and returns its path.
        /// </summary>
        public static string Store(string folder, string extension, string text)
        {
            var dir = Directory.CreateDirectory(Path.Combine(DataDirectory, folder)).FullName;
            var path = Path.Combine(dir, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(path, text, Encoding.UTF8);
            return path;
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
