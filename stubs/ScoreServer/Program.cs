// Stand-in for the game's score server: a small web service on 127.0.0.1 (port from --urls) with
// its data in memory. It answers what src/APIClient.cs asks: the missions, the scores of a user
// or of a mission, best first, and the posting of a score, which answers with the leaderboard
// around it and the rank of the first score listed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class ScoreServer
{
    // The three missions of MissionsManager, in that order.
    static readonly (string Id, string Name)[] Missions =
    {
        ("5f0c1a2b3c4d5e6f70000001", "First Contact"),
        ("5f0c1a2b3c4d5e6f70000002", "Rampage"),
        ("5f0c1a2b3c4d5e6f70000003", "Big Fish"),
    };

    record Score(string OculusId, string OculusName, string Mission, int Points, DateTime CreatedAt);

    readonly List<Score> scores = new List<Score>();

    public static void Main(string[] args)
    {
        WebApplication app = Build(args);
        app.Start();
        Console.WriteLine("Score server listening on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        new ScoreServer().Map(app);
        return app;
    }

    void Map(WebApplication app)
    {
        app.MapGet("/missions", () => Json(new JsonObject
        {
            ["missions"] = new JsonArray(Missions.Select(m => (JsonNode)new JsonObject { ["_id"] = m.Id, ["name"] = m.Name }).ToArray())
        }));

        app.MapGet("/scores/user/{oculusId}", (string oculusId) =>
        {
            lock (scores) return Json(new JsonObject { ["scores"] = List(scores.Where(s => s.OculusId == oculusId)) });
        });

        app.MapGet("/scores/mission/{missionId}", (string missionId) =>
        {
            if (!Missions.Any(m => m.Id == missionId)) return Results.NotFound();
            lock (scores) return Json(new JsonObject { ["scores"] = List(scores.Where(s => s.Mission == missionId)) });
        });

        app.MapPost("/score", async (HttpRequest request) =>
        {
            Score score;
            try
            {
                JsonNode body = await JsonNode.ParseAsync(request.Body);
                score = new Score((string)body["oculus_id"], (string)body["oculus_name"], (string)body["mission"],
                    (int)body["points"], DateTime.UtcNow);
                if (string.IsNullOrEmpty(score.OculusId) || string.IsNullOrEmpty(score.OculusName)
                    || string.IsNullOrEmpty((string)body["hash"]))
                    return Results.BadRequest();
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is NullReferenceException)
            {
                return Results.BadRequest();
            }
            if (!Missions.Any(m => m.Id == score.Mission)) return Results.NotFound();

            lock (scores)
            {
                scores.Add(score);
                List<Score> board = Best(scores.Where(s => s.Mission == score.Mission)).ToList();
                // A window of ten around the new score; the rank is that of the first one listed.
                int first = Math.Max(0, board.IndexOf(score) - 4);
                // It starts at the first of a group of equal points, so the ranks that follow are right.
                while (first > 0 && board[first - 1].Points == board[first].Points) first--;
                int rank = 1 + board.Count(s => s.Points > board[first].Points);
                return Json(new JsonObject { ["scores"] = List(board.Skip(first).Take(10)), ["rank"] = rank });
            }
        });
    }

    static IEnumerable<Score> Best(IEnumerable<Score> list) => list.OrderByDescending(s => s.Points).ThenBy(s => s.CreatedAt);

    static JsonArray List(IEnumerable<Score> list) => new JsonArray(Best(list).Select(s => (JsonNode)new JsonObject
    {
        ["user"] = new JsonObject { ["oculus_id"] = s.OculusId, ["oculus_name"] = s.OculusName },
        ["mission"] = new JsonObject { ["_id"] = s.Mission, ["name"] = Missions.First(m => m.Id == s.Mission).Name },
        ["points"] = s.Points,
        ["createdAt"] = s.CreatedAt.ToString("o"),
    }).ToArray());

    static IResult Json(JsonObject o) => Results.Text(o.ToJsonString(), "application/json");
}
