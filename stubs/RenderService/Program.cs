// Stand-in of the outside render service, on this machine: RenderService.exe FOLDER PORT serves FOLDER/KEY.html
// and FOLDER/KEY/SCREEN.html; a design states its size as data-size="WIDTHxHEIGHT".
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace RenderService
{
    public static class Program
    {
        private const string Base = "/v2.0.0/render/html/";

        public static void Main(string[] args)
        {
            Start(args[0], int.Parse(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string folder, int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + Base);
            listener.Start();
            new Thread(() => { while (true) Answer(listener.GetContext(), folder); }) { IsBackground = true }.Start();
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            var file = Path.Combine(folder, context.Request.Url.AbsolutePath.Substring(Base.Length) + ".html");
            var response = context.Response;
            if (!File.Exists(file)) { response.StatusCode = 404; response.Close(); return; }
            var html = File.ReadAllBytes(file);
            response.Headers["ETag"] = "\"" + BitConverter.ToString(MD5.Create().ComputeHash(html)) + "\"";
            var size = Regex.Match(Encoding.UTF8.GetString(html), "data-size=\"(\\d+)x(\\d+)\"");
            var width = context.Request.QueryString["width"];
            if (size.Success && width != null)
                response.Headers["x-canvas-height"] = (int.Parse(size.Groups[2].Value) * int.Parse(width) / int.Parse(size.Groups[1].Value)).ToString();
            response.Close(html, false);
        }
    }
}
