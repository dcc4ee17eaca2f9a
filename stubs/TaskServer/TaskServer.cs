// Stand-in for the channel's task server: it answers zUserData.PostTaskRequest on this machine.
// GET /channel_task?token=T&sign=S: S must be the HMAC-SHA256 of T (lowercase hex) keyed by the secret that
// zUtils.GenToken uses; then 200 {"state":"succ","scheme":"","url":<return link>,"btn":..}, otherwise
// 403 {"state":"error"}. The return link is only handed to the game (its OpenURL logs it); nothing here serves it.
// Usage: TaskServer [--port N] [--secret S] [--return URL]
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

public sealed class TaskServer : IDisposable
{
    public const int DefaultPort = 47231; // zConfig.channel_task_url's port
    public const string DefaultSecret = "YOUR_TOKEN_SECRET"; // the game's placeholder secret in zUtils.GenToken

    readonly HttpListener mListener = new HttpListener();
    readonly string mSecret, mReturnUrl;

    public TaskServer(int port = DefaultPort, string secret = DefaultSecret, string returnUrl = null)
    {
        mSecret = secret;
        mReturnUrl = returnUrl ?? "http://127.0.0.1:" + port + "/return";
        mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        mListener.Start();
        mListener.BeginGetContext(OnRequest, null);
    }

    static int Main(string[] args)
    {
        int port = DefaultPort;
        string secret = DefaultSecret, returnUrl = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--secret": secret = args[i + 1]; break;
                case "--return": returnUrl = args[i + 1]; break;
                default: Console.Error.WriteLine("usage: TaskServer [--port N] [--secret S] [--return URL]"); return 2;
            }
        }
        using (new TaskServer(port, secret, returnUrl))
        {
            Console.WriteLine("channel task server on http://127.0.0.1:" + port + "/channel_task; Enter stops it");
            Console.ReadLine();
        }
        return 0;
    }

    public static string Sign(string secret, string token)
    {
        using (HMACSHA256 hmac = new HMACSHA256(Encoding.ASCII.GetBytes(secret)))
            return Convert.ToHexStringLower(hmac.ComputeHash(Encoding.ASCII.GetBytes(token)));
    }

    void OnRequest(IAsyncResult ar)
    {
        HttpListenerContext context;
        try { context = mListener.EndGetContext(ar); }
        catch (Exception) { return; } // stopped
        mListener.BeginGetContext(OnRequest, null);

        string token = context.Request.QueryString["token"], sign = context.Request.QueryString["sign"];
        string body;
        if (context.Request.Url.AbsolutePath == "/channel_task" && !string.IsNullOrEmpty(token) && sign == Sign(mSecret, token))
        {
            string url = mReturnUrl + (mReturnUrl.Contains("?") ? "&" : "?") + "token=" + Uri.EscapeDataString(token);
            body = "{\"state\":\"succ\",\"scheme\":\"\",\"url\":\"" + url + "\",\"btn\":\"Back to the channel\"}";
        }
        else
        {
            context.Response.StatusCode = 403;
            body = "{\"state\":\"error\"}";
        }
        Console.WriteLine(context.Request.Url.PathAndQuery + " -> " + context.Response.StatusCode);
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    public void Dispose()
    {
        mListener.Close();
    }
}
