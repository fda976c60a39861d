// Stand-in for the sign-in server (the real one can't be had). Answers POST /auth/login and
// /auth/register on 127.0.0.1 in the shape PmAuth.Authenticator parses, and ALWAYS refuses:
// a non-200 status with a message, never a token.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace AuthServer
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public static void Main(string[] args)
        {
            using (Start(int.Parse(args[0])))
            {
                Console.WriteLine($"AuthServer (stand-in, always refuses) on http://127.0.0.1:{args[0]}/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static Server Start(int port) => new Server(port);

        private Server(int port)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { context.Response.Abort(); }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var fields = body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => Uri.UnescapeDataString(x.Split('=')[0].Replace('+', ' ')))
                .ToList();

            // Registration is closed; a login is refused by its kind (token or email and password).
            var (status, message) = (request.HttpMethod, request.Url.AbsolutePath) switch
            {
                ("POST", "/auth/register") => (403, "Регистрация новых пользователей закрыта"),
                ("POST", "/auth/login") => (401, fields.Contains("token") ? "Токен не принят" : "Неверный email или пароль"),
                _ => (404, "Не найдено"),
            };

            // The body is a JSON string literal around the JSON object, as the real server sends it.
            var json = $"{{\"Message\":\"{message}\",\"Description\":\"Сервер входа недоступен: это заглушка\",\"Token\":null,\"Name\":null,\"Family\":null}}";
            var bytes = Encoding.UTF8.GetBytes("\"" + json.Replace("\"", "\\\"") + "\"");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
