// A stand-in for the game's score server. It listens on 127.0.0.1 and keeps the scores in memory
// for as long as it runs:
//   POST /submitScore (form: name, score) stores the score and answers {"success": true};
//   POST /highScores (form: name) answers the best scores, that name's best score (highest) and
//   where it stands among all scores (rank, 1 for the top), both 0 when the name has no score.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;
using System.Web;

public class ScoreServer
{
    /// <summary>How many of the best scores a list holds.</summary>
    const int ListSize = 20;
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
    readonly List<(string name, int score)> scores = new List<(string name, int score)>();
    readonly HttpListener listener = new HttpListener();

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 3000;
        Start(port);
        Console.WriteLine($"score server listening on http://127.0.0.1:{port}");
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }

    public static ScoreServer Start(int port)
    {
        var server = new ScoreServer();
        server.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.listener.Start();
        Task.Run(server.Serve);
        return server;
    }

    public void Stop() => listener.Close();

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            var form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            var (status, answer) = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath, form["name"], form["score"]);
            var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer, json));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }

    (int status, object answer) Answer(string method, string path, string name, string score)
    {
        if (method != "POST" || name == null) return (400, new { success = false });
        lock (scores)
        {
            if (path == "/submitScore")
            {
                if (!int.TryParse(score, out var value)) return (400, new { success = false });
                scores.Add((name, value));
                return (200, new { success = true });
            }
            if (path == "/highScores")
            {
                var best = scores.OrderByDescending(s => s.score).Take(ListSize).Select(s => new { s.name, s.score });
                var own = scores.Where(s => s.name == name).Select(s => s.score).ToList();
                int highest = own.Count > 0 ? own.Max() : 0;
                int rank = own.Count > 0 ? 1 + scores.Count(s => s.score > highest) : 0;
                return (200, new { success = true, scores = best.ToList(), highest, rank });
            }
        }
        return (404, new { success = false });
    }
}
