// Replacement of the app settings web service that SettingsIni asks: on 127.0.0.1 it answers
// GET /appsettings2/?id=ID with the settings XML kept for that id in the file ID.xml beside it,
// and 404 for an unknown id.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public static class AppSettingsServer
{
    public static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
        Listen(port).Wait();
        return 0;
    }

    public static Task Listen(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("App settings service on http://127.0.0.1:" + port + "/appsettings2/?id=");
        return Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Answer(context.Request, context.Response);
            }
        });
    }

    private static void Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        string id = request.QueryString["id"] ?? "";
        string file = Path.Combine(AppContext.BaseDirectory, id + ".xml");
        bool known = request.Url.AbsolutePath == "/appsettings2/" && id != "" && Path.GetFileName(id) == id && File.Exists(file);
        byte[] body = Encoding.UTF8.GetBytes(known ? File.ReadAllText(file) : "unknown id");
        response.StatusCode = known ? 200 : 404;
        response.ContentType = known ? "text/xml" : "text/plain";
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
        Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " " + response.StatusCode);
    }
}
