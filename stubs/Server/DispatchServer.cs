// Stand-in for the dispatch server: logs crews in, answers an ambulance's latest call and keeps the app's
// remote log entries. Users and calls are read from data.json on each request, so a call can be added while
// it runs; issued tokens are kept in tokens.json and log entries in remote-logs.jsonl beside it.
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace Server;

public record User(string UserName, string Password, string AmbulanceNumber);
public record Location(double Latitude, double Longitude);
public record Call(int Id, string AmbulanceNumber, string PatientName, string Address, string StartDateTime, Location Location);
public record Data(List<User> Users, List<Call> Calls);
public record Login(string UserName, string Password, string AndroidNum);

public static class DispatchServer
{
    public static void Main(string[] args) => Build(args).Run();

    /// Options: --data FILE (default: data.json beside this file), --urls (default: http://localhost:5080).
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://localhost:5080");
        var dataFile = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(Here(), "data.json"));
        var tokensFile = Path.Combine(Path.GetDirectoryName(dataFile)!, "tokens.json");
        var logFile = Path.Combine(Path.GetDirectoryName(dataFile)!, "remote-logs.jsonl");
        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        var gate = new object();

        Data Read() => JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile), options)!;
        Dictionary<string, string> Tokens() => File.Exists(tokensFile)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(tokensFile))! : new();
        bool Authorized(HttpRequest request) => Tokens().ContainsKey(request.Headers.Authorization.ToString());

        var app = builder.Build();
        app.MapGet("/api/ping", () => Results.Ok());
        app.MapPost("/api/login", (Login login) =>
        {
            var user = Read().Users.FirstOrDefault(u => u.UserName == login.UserName && u.Password == login.Password);
            if (user == null) return Results.Unauthorized();
            var token = Guid.NewGuid().ToString("N");
            lock (gate)
            {
                var tokens = Tokens();
                tokens[token] = user.AmbulanceNumber;
                File.WriteAllText(tokensFile, JsonSerializer.Serialize(tokens));
            }
            return Results.Ok(new { token, user.AmbulanceNumber });
        });
        app.MapGet("/api/calls/latest", (string ambulanceNumber, HttpRequest request) =>
        {
            if (!Authorized(request)) return Results.Unauthorized();
            var call = Read().Calls.Where(c => c.AmbulanceNumber == ambulanceNumber).MaxBy(c => c.StartDateTime);
            return call == null ? Results.NoContent() : Results.Ok(call);
        });
        app.MapPost("/api/logs", (JsonElement entry) =>
        {
            lock (gate) File.AppendAllText(logFile, entry.GetRawText() + "\n");
            return Results.Ok();
        });
        return app;
    }

    static string Here([CallerFilePath] string path = "") => Path.GetDirectoryName(path)!;
}
