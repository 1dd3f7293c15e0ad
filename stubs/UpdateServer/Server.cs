// Stands in for the program's update server. From one folder it serves the newest software version of a tag
// (the highest version among files named <tag>-<version>.exe) and the newest firmware of a device model
// (<DeviceModel>-<version>.bin, newer than the asked MCUVersion), each with its size, SHA1 and MD5 computed
// from the file, and stores uploaded boot logs as bootlog-<time>.txt.
// Usage: UpdateServer <folder> <port> [force]   ("force" marks every update as one that must be taken)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace UpdateServer
{
    public class Server
    {
        private readonly HttpListener listener = new HttpListener();

        private readonly string folder;

        private readonly bool force;

        public string Address { get; }

        /// <summary>
        /// Starts serving folder on 127.0.0.1:port (port 0: a free one).
        /// </summary>
        public Server(string folder, int port = 0, bool force = false)
        {
            this.folder = folder;
            this.force = force;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string body = new StreamReader(request.InputStream).ReadToEnd();
            byte[] answer;
            JsonElement asked;
            switch (request.Url.AbsolutePath)
            {
                case "/software":
                    asked = JsonDocument.Parse(body).RootElement;
                    answer = Newest(asked.GetProperty("TagString").GetString() + "-", ".exe", asked.GetProperty("Version").GetString());
                    break;
                case "/hardware":
                    asked = JsonDocument.Parse(body).RootElement;
                    answer = Newest(asked.GetProperty("DeviceModel").GetString() + "-", ".bin", asked.GetProperty("MCUVersion").GetString());
                    break;
                case "/file":
                    answer = File.ReadAllBytes(Path.Combine(folder, Path.GetFileName(request.QueryString["name"])));
                    break;
                case "/bootlog":
                    string name = "bootlog-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt";
                    File.WriteAllText(Path.Combine(folder, name), body);
                    answer = Encoding.UTF8.GetBytes(name);
                    break;
                default:
                    response.StatusCode = 404;
                    answer = new byte[0];
                    break;
            }
            response.ContentLength64 = answer.Length;
            response.OutputStream.Write(answer);
            response.Close();
        }

        /// <summary>
        /// The newest file named prefix + version + extension whose version is above the asked one.
        /// </summary>
        private byte[] Newest(string prefix, string extension, string version)
        {
            var current = Version.Parse(version);
            var newest = Directory.GetFiles(folder, prefix + "*" + extension)
                .Select(f => (File: f, Version: Version.TryParse(Path.GetFileNameWithoutExtension(f).Substring(prefix.Length), out var v) ? v : null))
                .Where(f => f.Version > current)
                .OrderByDescending(f => f.Version)
                .FirstOrDefault();
            if (newest.File == null)
            {
                return Encoding.UTF8.GetBytes("{\"HasUpdate\":false}");
            }
            byte[] data = File.ReadAllBytes(newest.File);
            return JsonSerializer.SerializeToUtf8Bytes(new
            {
                HasUpdate = true,
                MustForceUpdate = force,
                Version = newest.Version.ToString(),
                FileName = Path.GetFileName(newest.File),
                FileSize = data.LongLength,
                SHA1 = Convert.ToHexString(SHA1.HashData(data)),
                MD5 = Convert.ToHexString(MD5.HashData(data))
            });
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server(args[0], int.Parse(args[1]), args.Contains("force"));
            Console.WriteLine("Update server on " + server.Address + " serving " + Path.GetFullPath(args[0]) + "; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
