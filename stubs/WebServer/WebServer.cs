// Stand-in for the game's web hosts (not the real service): a small HTTP/1.1 server on 127.0.0.1 that takes
// requests as a forward proxy does (GET http://host/path HTTP/1.1, or origin form with a Host header) and
// answers for leaderboard.example (the leaderboard API) and files.example (the level sheets) only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WebHosts
{
    public sealed class WebServer : IDisposable
    {
        public const string LeaderboardHost = "leaderboard.example";
        public const string FilesHost = "files.example";

        private readonly int _requestedPort;
        private readonly string _sheetFolder;
        private readonly LeaderboardStore _leaderboard = new LeaderboardStore();
        private TcpListener _listener;

        // port 0 takes any free port; sheetFolder holds the CSV files served under files.example/levels/.
        public WebServer(int port, string sheetFolder)
        {
            _requestedPort = port;
            _sheetFolder = sheetFolder;
        }

        public int Port { get; private set; }

        // One line per request when set.
        public TextWriter Log { get; set; }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, _requestedPort);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Name = "WebServer accept";
            accept.Start();
        }

        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Stop();
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        // One request per connection: the answer says Connection: close.
        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    client.ReceiveTimeout = 10000;
                    string requestLine = ReadLine(stream);
                    if (string.IsNullOrEmpty(requestLine))
                    {
                        return;
                    }
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                        {
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                        }
                    }
                    string body = ReadBody(stream, headers);

                    int status;
                    string contentType;
                    byte[] content = Answer(requestLine, headers, body, out status, out contentType);
                    if (Log != null)
                    {
                        Log.WriteLine(requestLine + " -> " + status);
                    }

                    string head = "HTTP/1.1 " + status + " " + Reason(status) + "\r\n"
                        + "Content-Type: " + contentType + "\r\n"
                        + "Content-Length: " + content.Length + "\r\n"
                        + "Connection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
            catch (Exception)
            {
                // A client that went away mid-request: nothing to answer.
            }
        }

        private byte[] Answer(string requestLine, Dictionary<string, string> headers, string body, out int status, out string contentType)
        {
            contentType = "text/plain; charset=utf-8";
            string[] parts = requestLine.Split(' ');
            if (parts.Length != 3)
            {
                status = 400;
                return Text("bad request line");
            }
            string method = parts[0];
            string target = parts[1];

            // Absolute form (as sent to a proxy) names the host; origin form takes it from Host.
            string host;
            string pathAndQuery;
            int schemeEnd = target.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd > 0)
            {
                string rest = target.Substring(schemeEnd + 3);
                int slash = rest.IndexOf('/');
                host = slash < 0 ? rest : rest.Substring(0, slash);
                pathAndQuery = slash < 0 ? "/" : rest.Substring(slash);
            }
            else
            {
                headers.TryGetValue("Host", out host);
                pathAndQuery = target;
            }
            host = (host ?? string.Empty).ToLowerInvariant();
            int portColon = host.IndexOf(':');
            if (portColon >= 0)
            {
                host = host.Substring(0, portColon);
            }

            int question = pathAndQuery.IndexOf('?');
            string path = Uri.UnescapeDataString(question < 0 ? pathAndQuery : pathAndQuery.Substring(0, question));
            string query = question < 0 ? string.Empty : pathAndQuery.Substring(question + 1);

            if (host == LeaderboardHost)
            {
                if (path != "/api/webservice.php")
                {
                    status = 404;
                    return Text("no such page");
                }
                if (method != "GET" && method != "POST")
                {
                    status = 405;
                    return Text("GET or POST");
                }
                Dictionary<string, string> args = ParseQuery(query);
                foreach (KeyValuePair<string, string> pair in ParseQuery(body))
                {
                    args[pair.Key] = pair.Value;
                }
                contentType = "application/json; charset=utf-8";
                return Encoding.UTF8.GetBytes(_leaderboard.Handle(args, out status));
            }

            if (host == FilesHost)
            {
                const string prefix = "/levels/";
                string name = path.StartsWith(prefix, StringComparison.Ordinal) ? path.Substring(prefix.Length) : string.Empty;
                string file = Path.Combine(_sheetFolder, name);
                if (name.Length == 0 || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.Contains("..") || !File.Exists(file))
                {
                    status = 404;
                    return Text("no such sheet: " + path);
                }
                if (method != "GET")
                {
                    status = 405;
                    return Text("GET only");
                }
                status = 200;
                contentType = "text/csv; charset=utf-8";
                return File.ReadAllBytes(file);
            }

            status = 502;
            return Text("this stand-in answers only " + LeaderboardHost + " and " + FilesHost + ", not '" + host + "'");
        }

        // a=1&b=x+y%21 -> {a: "1", b: "x y!"}; '+' is a space, as WWW.EscapeURL writes it.
        private static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> args = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                args[Decode(key)] = Decode(value);
            }
            return args;
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static string ReadLine(Stream stream)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (bytes.Count > 16384)
                {
                    throw new IOException("line too long");
                }
                bytes.Add((byte)b);
            }
            if (b < 0 && bytes.Count == 0)
            {
                return null;
            }
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        private static string ReadBody(Stream stream, Dictionary<string, string> headers)
        {
            string lengthText;
            int length;
            if (!headers.TryGetValue("Content-Length", out lengthText) || !int.TryParse(lengthText, out length) || length <= 0)
            {
                return string.Empty;
            }
            byte[] body = new byte[Math.Min(length, 1 << 20)];
            int read = 0;
            int n;
            while (read < body.Length && (n = stream.Read(body, read, body.Length - read)) > 0)
            {
                read += n;
            }
            return Encoding.UTF8.GetString(body, 0, read);
        }

        private static byte[] Text(string message)
        {
            return Encoding.UTF8.GetBytes(message + "\n");
        }

        private static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 400: return "Bad Request";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 502: return "Bad Gateway";
                default: return "Status";
            }
        }
    }
}
