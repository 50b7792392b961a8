// Stand-in for the publisher's live-ops server (not this project's code): a small HTTP server on
// 127.0.0.1. POST /getActiveEvent, /getPermanentEvent, /getVipEvent answer
// {"code", "data", "requestId"} with the event from events.json (code 100 when it has none);
// POST /clickEvent, /buyEvent are recorded. Every POST is printed and kept in Received
// (GET /received lists them). GET /picture.png serves the picture whose md5 is PictureMd5.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class LiveOpsServer
{
    /// <summary>Event data by action; a null or missing entry answers code 100 (no activity).</summary>
    public JsonObject Events;
    /// <summary>Body of every POST received, with its "action".</summary>
    public List<JsonObject> Received = new List<JsonObject>();
    public string Url;
    public string PictureMd5;

    private byte[] picture;
    private HttpListener listener = new HttpListener();
    private int requestId;

    public LiveOpsServer(int port)
    {
        Url = "http://127.0.0.1:" + port + "/";
        Events = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "events.json"))).AsObject();
        picture = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "picture.png"));
        PictureMd5 = Convert.ToHexString(MD5.HashData(picture)).ToLowerInvariant();
    }

    public void Start()
    {
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (true)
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
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Console.WriteLine("LiveOpsServer: " + e.Message);
                context.Response.Abort();
            }
        }
    }

    private void Handle(HttpListenerContext context)
    {
        string action = context.Request.Url.AbsolutePath.Trim('/');
        byte[] reply;
        context.Response.ContentType = "application/json";
        if (context.Request.HttpMethod == "GET" && action == "picture.png")
        {
            context.Response.ContentType = "image/png";
            reply = picture;
        }
        else if (context.Request.HttpMethod == "GET" && action == "received")
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject record in Received)
            {
                list.Add(record.DeepClone());
            }
            reply = Encoding.UTF8.GetBytes(list.ToJsonString());
        }
        else
        {
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            JsonObject record = JsonNode.Parse(body.Length == 0 ? "{}" : body).AsObject();
            record["action"] = action;
            Received.Add(record);
            Console.WriteLine("received " + record.ToJsonString());

            int code = 0;
            JsonNode data = null;
            if (Events.ContainsKey(action))
            {
                data = Events[action];
                code = data == null ? 100 : 0;
            }
            else if (action != "clickEvent" && action != "buyEvent")
            {
                code = 99;
            }
            JsonObject answer = new JsonObject();
            answer["code"] = code;
            answer["data"] = data == null ? null : data.DeepClone();
            answer["requestId"] = (++requestId).ToString();
            reply = Encoding.UTF8.GetBytes(answer.ToJsonString());
        }
        context.Response.OutputStream.Write(reply, 0, reply.Length);
        context.Response.Close();
    }

    public static void Main(string[] args)
    {
        LiveOpsServer server = new LiveOpsServer(args.Length > 0 ? int.Parse(args[0]) : 18080);
        server.Start();
        Console.WriteLine("LiveOps server on " + server.Url + " (picture.png md5 " + server.PictureMd5 + "); Ctrl-C stops it");
        Thread.Sleep(Timeout.Infinite);
    }
}
