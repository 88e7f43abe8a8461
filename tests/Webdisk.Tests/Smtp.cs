using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Webdisk.Tests
{
    /// <summary>A one-message SMTP listener on 127.0.0.1:25, the mail server the seeded config names.</summary>
    public class Smtp
    {
        /// <summary>
        /// Started in the constructor before the task runs, so a mail sent right after construction
        /// already finds the port listening.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 25);
        readonly Task<string> message;

        public Smtp()
        {
            listener.Start();
            message = Task.Run(() => Receive());
        }

        string Receive()
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                StreamWriter writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
                // The server speaks first, and a client waits for this 220 greeting before it
                // sends EHLO or HELO.
                writer.WriteLine("220 test");
                StringBuilder data = new StringBuilder();
                bool inData = false;
                string line;
                // Runs until the client sends QUIT or closes the connection (ReadLine returns
                // null); either way the collected text is returned.
                while ((line = reader.ReadLine()) != null)
                {
                    // Inside DATA every line is kept except the lone dot that ends it; outside
                    // DATA, commands other than DATA, QUIT and EHLO/HELO get a bare 250 so the
                    // client goes on.
                    if (inData)
                    {
                        if (line == ".") { inData = false; writer.WriteLine("250 ok"); continue; }
                        // Lines are joined with \n, so the blank line between headers and body
                        // becomes "\n\n", which Message searches for.
                        data.Append(line).Append("\n");
                    }
                    else if (line.StartsWith("DATA")) { inData = true; writer.WriteLine("354 go"); }
                    else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else if (line.StartsWith("EHLO") || line.StartsWith("HELO")) writer.WriteLine("250 test");
                    else writer.WriteLine("250 ok");
                }
                // Frees port 25 so the next Smtp instance can bind it.
                listener.Stop();
                return data.ToString();
            }
        }

        /// <summary>The message's headers and decoded body, once it has arrived.</summary>
        public string Message
        {
            get
            {
                // Returns null after 60 seconds without a mail, so a test expecting one fails on
                // its assertion instead of hanging.
                if (!message.Wait(60000)) return null;
                string m = message.Result;
                // Example: for "Subject: x\nContent-Transfer-Encoding: base64\n\naGk=\n", the rest
                // trims to "aGk=", which decodes to "hi".
                int body = m.IndexOf("\n\n");
                if (body < 0 || !m.Contains("Content-Transfer-Encoding: base64")) return m;
                return m.Substring(0, body) + "\n\n" + Encoding.UTF8.GetString(System.Convert.FromBase64String(m.Substring(body).Trim()));
            }
        }
    }
}
