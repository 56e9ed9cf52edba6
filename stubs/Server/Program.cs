// Stand-in for SAM Mini's API servers (auth, portal, backend, questions and checklist), which
// can't be reached from here: one local server answering every path that the app calls, computed
// from seed.json and from what the app sends it. Start: dotnet run --project stubs/Server
// (address from --urls, default http://127.0.0.1:5081); point the app at it with SAM_MINI_API.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SAM_Mini.Server;

public static class ServerStandIn
{
    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://127.0.0.1:5081");
        builder.Services.AddSingleton<Store>();
        var app = builder.Build();
        var store = app.Services.GetRequiredService<Store>();
        var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!;
        var users = seed["users"]!.AsArray();
        var suites = seed["venues"]!.AsArray().SelectMany(v => v!["suites"]!.AsArray()).ToList();

        JsonNode? User(string? email) => users.FirstOrDefault(u => string.Equals((string?)u!["email"], email, StringComparison.OrdinalIgnoreCase));
        IEnumerable<JsonNode> Assigned(JsonNode? user) => user == null ? [] : suites.Where(s => user["suiteIDs"]!.AsArray().Any(id => (int)id! == (int)s!["id"]!))!;
        JsonNode? ByUserID(JsonNode body) => users.FirstOrDefault(u => (string?)u!["userID"] == (string?)body["userID"]);
        JsonObject AssignedSuite(JsonNode user, JsonNode suite) => new()
        {
            ["id"] = (int)user["id"]! * 1000 + (int)suite["id"]!, ["userID"] = (string?)user["userID"], ["suiteID"] = (int)suite["id"]!,
            ["venuesId"] = (int)suite["venuesId"]!, ["name"] = (string?)suite["name"], ["caterer"] = (string?)suite["caterer"], ["capacity"] = (int?)suite["capacity"], ["isDeleted"] = false,
        };
        JsonArray AssignedVenues(JsonNode? user) => new(seed["venues"]!.AsArray()
            .Where(v => Assigned(user).Any(s => (int)s["venuesId"]! == (int)v!["id"]!))
            .Select(v => { var venue = v!.DeepClone(); venue["suites"] = new JsonArray(Assigned(user).Where(s => (int)s["venuesId"]! == (int)v["id"]!).Select(s => s.DeepClone()).ToArray()); return venue; }).ToArray());
        JsonObject Facilitator(JsonNode user) => new()
        {
            ["id"] = (int)user["id"]!, ["userID"] = (string?)user["userID"], ["facilitatorID"] = (int)user["ownerID"]!, ["hasSAMMiniAccess"] = (bool)user["hasSAMMiniAccess"]!,
            ["assignedVenues"] = AssignedVenues(user), ["assignedSuites"] = new JsonArray(Assigned(user).Select(s => (JsonNode)AssignedSuite(user, s)).ToArray()),
        };
        JsonObject Caterer(JsonNode user) => new()
        {
            ["id"] = (int)user["id"]!, ["catererID"] = (int)user["ownerID"]!, ["userID"] = (string?)user["userID"], ["hasSAMMiniAccess"] = (bool)user["hasSAMMiniAccess"]!,
        };
        IEnumerable<JsonNode> OfRole(string role) => users.Where(u => (string?)u!["role"] == role)!;

        app.MapPost("/api/auth/login", (JsonNode body) =>
        {
            var user = User((string?)body["email"]);
            if (user == null || (string?)user["password"] != (string?)body["password"])
                return Results.Json(new { type = "about:blank", title = "Unauthorized", status = 401, detail = "Failed" }, statusCode: 401);
            return Results.Json(new { tokenType = "Bearer", accessToken = Guid.NewGuid().ToString("N"), expiresIn = 3600, refreshToken = Guid.NewGuid().ToString("N") });
        });
        app.MapPost("/api/SubUser/CheckSubUserRole", (JsonNode body) => (string?)User((string?)body["username"])?["role"] ?? "");
        app.MapPost("/api/SubUser/CheckFacilitatorSubUserAccess", (JsonNode body) =>
            Results.Json(User((string?)body["username"]) is { } user && (string?)user["role"] == "Facilitator" ? Facilitator(user) : null));
        app.MapPost("/api/SubUser/CheckCatererSubUserAccess", (JsonNode body) =>
            Results.Json(User((string?)body["username"]) is { } user && (string?)user["role"] == "Caterer" ? Caterer(user) : null));
        app.MapGet("/api/FacilitatorSubUser/GetFacilitatorSubUsers", () => Results.Json(OfRole("Facilitator").Select(Facilitator)));
        app.MapGet("/api/SubUser/GetCatererSubUsers", () => Results.Json(OfRole("Caterer").Select(Caterer)));
        app.MapPost("/api/SubUser/GetAssignedSuites", (JsonNode body) => Results.Json(ByUserID(body) is { } user ? Assigned(user).Select(s => AssignedSuite(user, s)) : []));
        app.MapPost("/api/SubUser/GetAssignedVenues", (JsonNode body) => Results.Json(AssignedVenues(ByUserID(body))));
        app.MapGet("/api/Facilitator/GetAllQuestions", () => Results.Json(seed["questions"]));
        app.MapGet("/api/Venue/GetAllVenues", () => Results.Json(seed["venues"]!.AsArray().Select(v => new { id = (int)v!["id"]!, name = (string?)v["name"], isDeleted = false })));

        app.MapPost("/api/FacilitatorResponse/SaveResponsesList", (JsonArray body) => store.Keep(store.Responses, body));
        app.MapPost("/api/FacilitatorResponse/SaveResponse", (JsonNode body) => store.Keep(store.Responses, body));
        app.MapGet("/api/FacilitatorResponse/GetAllResponses", () => Results.Json(store.Read(store.Responses)));
        app.MapPost("/api/FacilitatorResponse/UploadPhoto", async (HttpRequest request) =>
        {
            var file = (await request.ReadFormAsync()).Files["file"];
            if (file == null)
                return Results.BadRequest();
            var name = $"{Guid.NewGuid():N}{Path.GetExtension(file.FileName.Trim('"'))}";
            using (var saved = File.Create(Path.Combine(store.Uploads, name)))
                await file.CopyToAsync(saved);
            return Results.Text($"{request.Scheme}://{request.Host}/uploads/{name}");
        });
        app.MapGet("/uploads/{name}", (string name) => Results.File(Path.Combine(store.Uploads, Path.GetFileName(name))));

        app.MapPost("/api/OrderChecklist/GetChecklist", (JsonNode body) =>
        {
            var suite = suites.FirstOrDefault(s => (string?)s!["name"] == (string?)body["Value"]);
            return Results.Json(seed["orders"]!.AsArray().Where(o => suite != null && (string?)o!["suiteID"] == ((int)suite["id"]!).ToString()));
        });
        app.MapPost("/api/OrderChecklist/GetCatererLinks", (JsonNode body) =>
            Results.Json(seed["catererLinks"]!.AsArray().Where(l => (string?)l!["linkedCaterer"] == ((int?)body["Value"])?.ToString())));
        app.MapPost("/api/OrderChecklist/SaveChecklist", (JsonArray body) => store.Keep(store.SavedChecklists, body));
        app.MapPost("/api/OrderChecklist/SendNotReceived", (JsonNode body) => store.Keep(store.NotReceived, body));
        return app;
    }
}

/// <summary>What the app has sent, kept while the server runs.</summary>
public class Store
{
    public List<JsonNode> Responses { get; } = new();
    public List<JsonNode> SavedChecklists { get; } = new();
    public List<JsonNode> NotReceived { get; } = new();
    public string Uploads { get; } = Directory.CreateTempSubdirectory("sam-mini-uploads").FullName;

    /// <summary>A list keeps each of its rows; anything else is one row.</summary>
    public IResult Keep(List<JsonNode> rows, JsonNode body)
    {
        lock (rows)
            rows.AddRange(body is JsonArray list ? list.Select(r => r!.DeepClone()) : [body.DeepClone()]);
        return Results.Ok();
    }

    public List<JsonNode> Read(List<JsonNode> rows)
    {
        lock (rows)
            return rows.ToList();
    }
}
