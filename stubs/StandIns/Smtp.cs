// Stand-in for the mail server: SMTP on 127.0.0.1 that offers STARTTLS with the certificate made at setup
// (trusted by Mono's store), accepts AUTH LOGIN or PLAIN with the credentials from the portal's settings, and
// stores each message as a file under mail/ in the data folder.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace StandIns
{
    public class Smtp
    {
        private readonly X509Certificate2 certificate = new X509Certificate2(
            Path.Combine(Program.DataDirectory, "smtp.pfx"), "smtp", X509KeyStorageFlags.Exportable);

        public void Listen(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Program.Accept(listener.AcceptTcpClient, client =>
            {
                using (client)
                {
                    Session(client.GetStream());
                }
            });
        }

        private void Session(Stream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            bool secure = false, authenticated = false;
            writer.WriteLine("220 127.0.0.1 ESMTP stand-in");
            while (true)
            {
                var line = reader.ReadLine();
                if (line == null) return;
                var command = line.Split(' ')[0].ToUpperInvariant();
                switch (command)
                {
                    case "EHLO":
                    case "HELO":
                        writer.WriteLine("250-127.0.0.1");
                        writer.WriteLine(secure ? "250 AUTH LOGIN PLAIN" : "250 STARTTLS");
                        break;
                    case "STARTTLS":
                        writer.WriteLine("220 Ready to start TLS");
                        var tls = new SslStream(stream);
                        tls.AuthenticateAsServer(certificate, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                        stream = tls;
                        reader = new StreamReader(stream, Encoding.ASCII);
                        writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        secure = true;
                        break;
                    case "AUTH":
                        authenticated = secure && Authenticate(line, reader, writer);
                        writer.WriteLine(authenticated ? "235 Authenticated" : "535 Authentication failed");
                        break;
                    case "MAIL":
                    case "RCPT":
                        writer.WriteLine(authenticated ? "250 OK" : "530 Authentication required");
                        break;
                    // DATA is accepted after AUTH alone, with no MAIL or RCPT before it, where an
                    // SMTP server answers 503 for that order; and only lines starting with two
                    // dots lose their first dot, while RFC 5321 removes the leading dot of any
                    // dotted line.
                    case "DATA":
                        if (!authenticated)
                        {
                            writer.WriteLine("530 Authentication required");
                            break;
                        }
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        var message = new StringBuilder();
                        for (var data = reader.ReadLine(); data != "."; data = reader.ReadLine())
                        {
                            message.Append(data.StartsWith("..") ? data.Substring(1) : data).Append("\r\n");
                        }
                        Program.Store("mail", ".eml", message.ToString());
                        writer.WriteLine("250 OK");
                        break;
                    case "QUIT":
                        writer.WriteLine("221 Bye");
                        return;
                    // Unknown commands get 250 OK here, while RFC 5321 has a server reject an
                    // unrecognized command with 500.
                    default:
                        writer.WriteLine("250 OK");
                        break;
                }
            }
        }

        private static bool Authenticate(string line, StreamReader reader, StreamWriter writer)
        {
            var parts = line.Split(' ');
            string user, password;
            if (parts[1].ToUpperInvariant() == "PLAIN")
            {
                if (parts.Length < 3)
                {
                    writer.WriteLine("334 ");
                    parts = new[] { "AUTH", "PLAIN", reader.ReadLine() };
                }
                var fields = Decode(parts[2]).Split('\0');
                user = fields[1];
                password = fields[2];
            }
            else
            {
                writer.WriteLine("334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Username:")));
                user = Decode(parts.Length > 2 ? parts[2] : reader.ReadLine());
                writer.WriteLine("334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Password:")));
                password = Decode(reader.ReadLine());
            }
            return user == Program.Settings["EMailUsername"] && password == Program.Settings["EMailPassword"];
        }

        private static string Decode(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
