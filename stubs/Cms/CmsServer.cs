// Stand-in for the content server (CMS): serves the files under assets/ by path, on loopback.
// The app reaches it through the standard http_proxy setting (http_proxy=http://127.0.0.1:PORT).
using System.Net;

namespace Cms
{
    public static class CmsServer
    {
        public static HttpListener Start(int port, string root)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://+:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    Serve(context, root);
                }
            });
            return listener;
        }

        private static void Serve(HttpListenerContext context, string root)
        {
            var path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            var response = context.Response;
            if (path.StartsWith(Path.GetFullPath(root)) && File.Exists(path))
            {
                var bytes = File.ReadAllBytes(path);
                response.ContentType = path.EndsWith(".json") ? "application/json" : path.EndsWith(".png") ? "image/png" : "application/octet-stream";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes);
            }
            else
                response.StatusCode = 404;
            response.Close();
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            Start(port, AppContext.BaseDirectory);
            Console.WriteLine($"CMS stand-in on port {port}, serving {AppContext.BaseDirectory}assets/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
