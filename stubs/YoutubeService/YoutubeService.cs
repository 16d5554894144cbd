// Video address service stand-in: gives a YouTube video's stream address at a quality, from a folder
// of stream files named <videoId>-<quality>.mp4, and serves those files.
// Usage: YoutubeService <port> [<folder>]
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class YoutubeService
{
    public static void Main(string[] args)
    {
        Start(int.Parse(args[0]), args.Length > 1 ? args[1] : "videos");
        Console.WriteLine("Video address service on http://127.0.0.1:" + args[0] + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Listens on 127.0.0.1 at the port until the listener is stopped.
    /// </summary>
    public static HttpListener Start(int port, string folder)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();

        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;

                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                Answer(context, folder);
            }
        });

        return listener;
    }

    static void Answer(HttpListenerContext context, string folder)
    {
        var request = context.Request;
        var response = context.Response;
        string name = null;
        byte[] body = null;

        if (request.Url.AbsolutePath == "/video")
        {
            name = VideoId(request.QueryString["url"]) + "-" + request.QueryString["quality"] + ".mp4";
            body = System.Text.Encoding.UTF8.GetBytes("http://" + request.Url.Authority + "/files/" + name);
        }
        else if (request.Url.AbsolutePath.StartsWith("/files/"))
        {
            name = Path.GetFileName(request.Url.AbsolutePath);
        }

        if (name == null || !File.Exists(Path.Combine(folder, name)))
        {
            response.StatusCode = 404;
        }
        else
        {
            body = body ?? File.ReadAllBytes(Path.Combine(folder, name));
            response.OutputStream.Write(body, 0, body.Length);
        }

        response.Close();
    }

    /// <summary>
    /// The v= of a watch link, or the path of a youtu.be link.
    /// </summary>
    static string VideoId(string youtubeUrl)
    {
        if (!Uri.TryCreate(youtubeUrl, UriKind.Absolute, out var uri)) return null;

        return uri.Host == "youtu.be" ? uri.AbsolutePath.Trim('/') : HttpUtility.ParseQueryString(uri.Query)["v"];
    }
}
