// The course server stand-in's routes, for the game's calls under GeneralData.URL_HEADER; startable in-process by tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using static CourseServer.CourseState;

namespace CourseServer
{
    public static class CourseServerHost
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };
        static readonly string[] UrlFields = { "video_download_url", "video_download_HQ_url", "video_stream_url", "subtitles_url" };

        // Listens on http://127.0.0.1:<port> (0 = a free port) with courseFile, or the first course JSON FindCourse finds;
        // mediaRoot null = the "media" folder beside the course file, if there is one.
        public static (WebApplication app, string url, CourseState state) Start(int port = 0, string mediaRoot = null, string courseFile = null)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            CourseState state = new CourseState { MediaRoot = mediaRoot };
            // Requests wait until the course is loaded, which needs the address the server got.
            TaskCompletionSource ready = new TaskCompletionSource();
            app.Use(async (context, next) =>
            {
                await ready.Task;
                double delay = 0;
                int failure = 0;
                lock (state.Lock)
                {
                    delay = state.Delays.Where(d => context.Request.Path.StartsWithSegments(d.Key)).Select(d => d.Value).DefaultIfEmpty(0).Max();
                    failure = state.Failures.Where(f => context.Request.Path.StartsWithSegments(f.Key)).Select(f => f.Value).DefaultIfEmpty(0).Max();
                }
                if (delay > 0)
                {
                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(delay), context.RequestAborted);
                    }
                    catch (OperationCanceledException)
                    {
                        Console.WriteLine(context.Request.Method + " " + context.Request.Path + context.Request.QueryString + " -> dropped by the client while held back");
                        return;
                    }
                }
                if (failure > 0)
                {
                    context.Response.StatusCode = failure;
                }
                else
                {
                    await next(context);
                }
                Console.WriteLine(context.Request.Method + " " + context.Request.Path + context.Request.QueryString + " -> " + context.Response.StatusCode);
            });
            MapRoutes(app, state);
            app.Start();
            state.Url = app.Urls.First().TrimEnd('/');
            LoadCourse(state, courseFile ?? FindCourse());
            // Without a media folder named, the course's own "media" folder beside it serves.
            if (mediaRoot == null && state.CourseFile != null && Directory.Exists(Path.Combine(Path.GetDirectoryName(state.CourseFile), "media")))
            {
                state.MediaRoot = Path.Combine(Path.GetDirectoryName(state.CourseFile), "media");
            }
            ready.SetResult();
            return (app, state.Url, state);
        }

        static IResult Json(object value, int status = 200)
        {
            return Results.Text(JsonSerializer.Serialize(value, JsonOptions), "application/json", Encoding.UTF8, status);
        }

        static IResult Error(int status, string error)
        {
            return Json(new { status = "error", error }, status);
        }

        // The form fields sent (BestHTTP's AddField).
        static async Task<Dictionary<string, string>> Fields(HttpRequest request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (var field in await request.ReadFormAsync())
            {
                fields[field.Key] = field.Value.ToString();
            }
            return fields;
        }

        static string Field(Dictionary<string, string> fields, string name)
        {
            return fields.TryGetValue(name, out string value) ? value : null;
        }

        static int Number(string text)
        {
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
            return (int)value;
        }

        static object Registration(Player player)
        {
            return new
            {
                licence_expiry = player.LicenceExpiry.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                player_name = player.Name,
                player_registration = new
                {
                    licence_code = player.LicenceCode,
                    public_id = player.PublicId,
                    rapid_response_code = player.RapidResponseCode,
                    target_completed_at = player.TargetCompletedAt.ToString("yyyy-MM-ddTHH:mm:ssZ")
                }
            };
        }

        static void MapRoutes(WebApplication app, CourseState state)
        {
            // Sign-in: the email is answered with the registration, and a confirmation code is "mailed" (printed).
            app.MapPost("/player_registrations", async (HttpRequest request) =>
            {
                var fields = await Fields(request);
                string email = Field(fields, "email");
                if (string.IsNullOrEmpty(email))
                {
                    return Error(422, "An email address is needed");
                }
                lock (state.Lock)
                {
                    if (state.CourseStartsAt is DateTime start && start > DateTime.UtcNow)
                    {
                        double minutes = Math.Round((start - DateTime.UtcNow).TotalMinutes, 2);
                        return Json(new { status = "course_not_started", error = "The course starts in " + minutes + " minutes", course_starts_in = minutes }, 403);
                    }
                    Player player = state.FindByEmail(email);
                    if (player == null)
                    {
                        player = new Player
                        {
                            PublicId = Guid.NewGuid().ToString("N").Substring(0, 16),
                            Email = email,
                            Name = email.Split('@')[0],
                            LicenceCode = Field(fields, "course_mnemonic").ToUpperInvariant() + "-" + Random.Shared.Next(100000, 1000000),
                            RapidResponseCode = Random.Shared.Next(1000, 10000).ToString(),
                            LicenceExpiry = DateTime.UtcNow.AddDays(365),
                            TargetCompletedAt = DateTime.UtcNow.AddDays(90)
                        };
                        state.Players[player.PublicId] = player;
                    }
                    player.ConfirmationCode = Random.Shared.Next(100000, 1000000).ToString();
                    Console.WriteLine("Mail to " + email + ": your confirmation code is " + player.ConfirmationCode);
                    return Json(Registration(player));
                }
            });
            app.MapPut("/player_registrations/{publicId}", async (string publicId, HttpRequest request) =>
            {
                var fields = await Fields(request);
                lock (state.Lock)
                {
                    if (!state.Players.TryGetValue(publicId, out Player player))
                    {
                        return Error(404, "Unknown player");
                    }
                    if (Field(fields, "confirmation_code_response") != player.ConfirmationCode)
                    {
                        return Error(422, "The confirmation code is not right");
                    }
                    return Json(Registration(player), 201);
                }
            });

            // Progress: the "session" field as sent, handed back as it was.
            app.MapGet("/session/{publicId}", (string publicId) =>
            {
                lock (state.Lock)
                {
                    if (!state.Players.TryGetValue(publicId, out Player player))
                    {
                        return Error(404, "Unknown player");
                    }
                    return player.Session == null ? Results.StatusCode(204) : Results.Text(player.Session, "application/json", Encoding.UTF8);
                }
            });
            app.MapPut("/session/{publicId}", async (string publicId, HttpRequest request) =>
            {
                string session = Field(await Fields(request), "session");
                lock (state.Lock)
                {
                    if (!state.Players.TryGetValue(publicId, out Player player))
                    {
                        return Error(404, "Unknown player");
                    }
                    player.Session = session;
                    return Json(new { status = "ok" });
                }
            });

            // Questions: the version, the course when the client's is older (204 otherwise), and uploads, each a new version.
            app.MapGet("/questions/version/{publicId?}", () =>
            {
                lock (state.Lock)
                {
                    return Json(new { version = state.Version, date = state.Date });
                }
            });
            app.MapGet("/questions/{publicId?}", (HttpRequest request) =>
            {
                int known = Number(request.Query["version"]);
                lock (state.Lock)
                {
                    if (state.Course == null || known >= state.Version)
                    {
                        return Results.StatusCode(204);
                    }
                    return Results.Text(CourseForClient(state), "application/json", Encoding.UTF8);
                }
            });
            app.MapPut("/questions/{id}/{publicId?}", async (string id, HttpRequest request) =>
            {
                var fields = await Fields(request);
                JsonObject quiz = JsonNode.Parse(Field(fields, "question[quiz]")).AsObject();
                lock (state.Lock)
                {
                    state.Course ??= new JsonObject();
                    state.Course["quiz"] = quiz;
                    state.Course["id"] = Number(Field(fields, "question[id]") ?? id);
                    state.Version++;
                    state.Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    return Json(new { status = "ok", version = state.Version });
                }
            });

            // Scores: each player's best per topic (topic 0 = the overall board), and the boards sorted best first.
            app.MapPut("/topic_scores", (HttpRequest request) => PutScore(state, request, false));
            app.MapPut("/scores", (HttpRequest request) => PutScore(state, request, true));
            app.MapGet("/topic_scores", (HttpRequest request) => Board(state, (uint)Number(request.Query["topic_id"])));
            app.MapGet("/scores", () => Board(state, 0));

            app.MapPost("/player_registration_results", async (HttpRequest request) =>
            {
                var fields = await Fields(request);
                lock (state.Lock)
                {
                    if (!state.Players.TryGetValue(Field(fields, "public_id") ?? string.Empty, out Player player))
                    {
                        return Error(401, "Not signed in");
                    }
                    bool.TryParse(Field(fields, "passed"), out bool passed);
                    player.CourseComplete = passed;
                    return Json(new { status = "ok", course_complete = passed });
                }
            });

            app.MapPost("/minigame_stats", async (HttpRequest request) =>
            {
                var fields = await Fields(request);
                lock (state.Lock)
                {
                    state.MinigameStats.Add(fields);
                    return Json(new { status = "ok", count = state.MinigameStats.Count });
                }
            });

            // Resets: a device asks whether one waits for it, and acknowledges it once applied.
            app.MapGet("/device_reset", (string uid) =>
            {
                lock (state.Lock)
                {
                    bool pending = state.Resets.TryGetValue(uid, out int resetId);
                    return Json(new { reset = pending, reset_id = resetId });
                }
            });
            app.MapPost("/clearReset", async (HttpRequest request) =>
            {
                var fields = await Fields(request);
                string uid = Field(fields, "uid");
                lock (state.Lock)
                {
                    bool cleared = state.Resets.TryGetValue(uid, out int resetId) && Number(Field(fields, "reset_id")) == resetId && state.Resets.Remove(uid);
                    return Json(new { status = "ok", cleared });
                }
            });

            app.MapGet("/media/{*name}", (string name) =>
            {
                byte[] data = Media.Get(state, name);
                return data == null ? Error(404, "No such file") : Results.Bytes(data);
            });
        }

        static async Task<IResult> PutScore(CourseState state, HttpRequest request, bool overall)
        {
            var fields = await Fields(request);
            lock (state.Lock)
            {
                if (!state.Players.TryGetValue(Field(fields, "public_id") ?? string.Empty, out Player player))
                {
                    return Error(401, "Not signed in");
                }
                uint topic = overall ? 0 : (uint)Number(Field(fields, "topic_id"));
                Score score = new Score
                {
                    public_id = player.PublicId,
                    player_name = player.Name,
                    score = Number(Field(fields, "score")),
                    app_duration = Number(Field(fields, "app_duration")),
                    star_count = Number(Field(fields, "star_count")),
                    passed = bool.TryParse(Field(fields, "passed"), out bool passed) && passed,
                    ninja = bool.TryParse(Field(fields, "ninja"), out bool ninja) && ninja,
                    topic_stats = Field(fields, "topic_stats")
                };
                if (!state.Boards.TryGetValue(topic, out var board))
                {
                    state.Boards[topic] = board = new Dictionary<string, Score>();
                }
                if (!board.TryGetValue(player.PublicId, out Score best) || score.score > best.score
                    || (score.score == best.score && score.app_duration < best.app_duration))
                {
                    board[player.PublicId] = score;
                }
                return Json(new { status = "ok", rank = Sorted(board).FindIndex(s => s.public_id == player.PublicId) + 1 });
            }
        }

        static List<Score> Sorted(Dictionary<string, Score> board)
        {
            return board.Values.OrderByDescending(s => s.score).ThenBy(s => s.app_duration).ToList();
        }

        static IResult Board(CourseState state, uint topic)
        {
            lock (state.Lock)
            {
                var scores = state.Boards.TryGetValue(topic, out var board) ? Sorted(board) : new List<Score>();
                return Json(new { topic_id = topic, scores });
            }
        }

        // The stored course with its version and date, and the length of each of this server's media files it names.
        static string CourseForClient(CourseState state)
        {
            string url = state.Url;
            JsonObject course = JsonNode.Parse(state.Course.ToJsonString()).AsObject();
            course["version"] = state.Version;
            course["date"] = state.Date;
            foreach (JsonObject asset in Assets(course))
            {
                foreach (var (urlField, lengthField) in new[] { ("video_download_url", "video_download_url_length"), ("video_download_HQ_url", "video_download_HQ_length") })
                {
                    string mediaUrl = asset[urlField]?.GetValue<string>();
                    if (mediaUrl != null && mediaUrl.StartsWith(url + "/media/"))
                    {
                        byte[] data = Media.Get(state, Uri.UnescapeDataString(mediaUrl.Substring(url.Length + 7)));
                        if (data != null)
                        {
                            asset[lengthField] = data.Length;
                        }
                    }
                }
            }
            return course.ToJsonString();
        }

        static IEnumerable<JsonObject> Assets(JsonObject course)
        {
            if (course["quiz"]?["topic"] is not JsonArray topics)
            {
                return Enumerable.Empty<JsonObject>();
            }
            return topics.OfType<JsonObject>().SelectMany(t => (t["mediaAssets"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>());
        }

        // Loads a course file (a GameDataJSON); its media addresses are pointed at this server's /media/.
        static void LoadCourse(CourseState state, string file)
        {
            string url = state.Url;
            if (file == null)
            {
                return;
            }
            JsonObject course = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            foreach (JsonObject asset in Assets(course))
            {
                foreach (string field in UrlFields)
                {
                    string mediaUrl = asset[field]?.GetValue<string>();
                    if (!string.IsNullOrEmpty(mediaUrl))
                    {
                        asset[field] = url + "/media/" + Uri.EscapeDataString(Path.GetFileName(mediaUrl));
                    }
                }
            }
            lock (state.Lock)
            {
                state.Course = course;
                state.Version = course["version"].GetValue<int>();
                state.Date = course["date"].GetValue<string>();
                state.CourseFile = file;
            }
        }

        // The game's Resources copied beside this program (as in a build that references the game), else src/Resources above the working or program folder.
        static string FindCourse()
        {
            List<string> folders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    folders.Add(Path.Combine(dir.FullName, "src", "Resources"));
                }
            }
            foreach (string resources in folders.Where(Directory.Exists))
            {
                foreach (string file in Directory.GetFiles(resources).Where(f => f.EndsWith(".json") || f.EndsWith(".txt")).OrderBy(f => f))
                {
                    try
                    {
                        if (JsonNode.Parse(File.ReadAllText(file)) is JsonObject o && (o["quiz"] != null))
                        {
                            return file;
                        }
                    }
                    catch (JsonException)
                    {
                    }
                }
            }
            return null;
        }
    }
}
