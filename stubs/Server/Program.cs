// Stands in for the TELTALIA backend: an ASP.NET Core minimal API on 127.0.0.1 that serves the endpoints
// the app calls, keeping its state in SQLite.
//
// Start:  dotnet run --project stubs/Server -- --port N [--seed FILE] [--db FILE]
//         (db default: <temp>/teltalia-server/server.db; organisation and shop images are read from <db folder>/images/)
// Auth:   "Authorization: Basic base64(email:passwordHash)"; missing or wrong -> 401, unknown e-mail -> 403.
// Seed (JSON, applied on every start; rows with the same key are replaced):
// {
//   "organisations": [ { "uid": 2, "name": "Club", "members": [ { "email": "a@b.c", "memberType": "ADMIN" } ],
//                        "tags": [ "Skating" ], "groups": [ { "id": 1, "name": "U12", "parentId": 0 } ],
//                        "articles": [ { "uid": 10, "name": "Breakouts", "price": 4.99 } ],
//                        "sponsorImages": [ { "location": "2_1", "name": "bank.png", "updated": 1700000000 } ] } ],
//   "configuration": { "CoachLimitedConfiguration:MaxNumberOfShares": "5" },
//   "permissions": { "a@b.c": "CONTENT_MANAGEMENT" },
//   "versions": [ { "operatingSystem": "WINDOWS", "applicationType": "COACH", "version": "1.2.0", "buildNumber": 120 } ]
// }
// memberType: ADMIN, CONTENT_MANAGER, CONTENT_PROVIDER, WEBMASTER_ADMIN or MEMBER. Members are keyed by e-mail, so
// they may register later. Organisation 1 is the drill store and always exists. Seeded articles are production-ready
// (price null: free); permission: NONE (the default) or CONTENT_MANAGEMENT. A sponsor image's file lies in
// images/organisations_{uid}/{name}; location: 1, 2_1, 2_2, 3, 4_1, 4_2, 5_1 or 5_2. The drill store's are the global ones.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;
using TeltaliaServer;

var builder = WebApplication.CreateBuilder(args);
if (!int.TryParse(builder.Configuration["port"], out var port))
{
    Console.Error.WriteLine("usage: Server --port N [--seed FILE] [--db FILE]");
    return 2;
}
builder.WebHost.ConfigureKestrel(options =>
{
    options.Listen(IPAddress.Loopback, port);
    options.Limits.MaxRequestBodySize = null;
});
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

var dbPath = Path.GetFullPath(builder.Configuration["db"] ?? Path.Combine(Path.GetTempPath(), "teltalia-server", "server.db"));
var imagesFolder = Path.Combine(Path.GetDirectoryName(dbPath), "images");
var db = new Db(dbPath);
if (builder.Configuration["seed"] != null)
{
    Seed(JsonNode.Parse(File.ReadAllText(builder.Configuration["seed"])));
}

string[] editors = { "ADMIN", "CONTENT_MANAGER", "CONTENT_PROVIDER", "WEBMASTER_ADMIN" };
string[] managers = { "ADMIN", "CONTENT_MANAGER", "WEBMASTER_ADMIN" };
const string ArticleSelect = "SELECT a.uid, a.organisation_uid, a.name, a.description, a.keypoints, a.price, a.production_ready, "
    + "a.group_id, a.inner_order, a.created, a.updated, o.name FROM Article a JOIN Organisation o ON o.uid = a.organisation_uid";

var app = builder.Build();
var authed = app.MapGroup("/app").AddEndpointFilter(async (context, next) =>
{
    var user = Authenticate(context.HttpContext, 403, 401, out var failure);
    if (user == null)
    {
        return failure;
    }
    context.HttpContext.Items["user"] = user;
    return await next(context);
});

// ---- Account ----
app.MapPost("/app/sc/4/authorize", async (HttpContext ctx) =>
{
    var user = Authenticate(ctx, 404, 400, out var failure);
    if (user == null)
    {
        return failure;
    }
    var body = await ReadJson(ctx);
    var deviceId = Str(body?["deviceId"]);
    if (!string.IsNullOrEmpty(deviceId))
    {
        db.Execute("INSERT OR REPLACE INTO Device (user_id, device_id, operating_system) VALUES ($0, $1, $2)", user.Id, deviceId, Str(body["operatingSystem"]));
    }
    var organisations = new JsonArray();
    foreach (var row in db.Query("SELECT o.uid, o.name, m.member_type FROM Member m JOIN Organisation o ON o.uid = m.organisation_uid WHERE m.email = $0 ORDER BY o.uid", user.Email))
    {
        organisations.Add(new JsonObject { ["organisationUid"] = (long)row[0], ["organisationName"] = (string)row[1], ["memberType"] = (string)row[2], ["sponsorImages"] = SponsorImages((long)row[0]) });
    }
    return Json(new JsonObject
    {
        ["userId"] = user.Id,
        ["accountConfirmed"] = user.Confirmed,
        ["permission"] = (string)db.Scalar("SELECT permission FROM Permission WHERE email = $0", user.Email) ?? "NONE",
        ["appVersion"] = user.ApplicationType == "PLAYER" ? "PLAYER" : "COACH",
        ["debugMode"] = 0,
        ["expirationDate"] = user.ExpirationDate,
        ["organisations"] = organisations,
        ["globalSponsorImages"] = SponsorImages(1)
    });
});

app.MapPost("/app/user/register", async (HttpContext ctx) =>
{
    var body = await ReadJson(ctx);
    var email = Str(body?["email"])?.Trim();
    var password = Str(body?["password"]);
    var type = Str(body?["applicationType"]);
    if (email == null || !email.Contains('@'))
    {
        return Fail(400, "Invalid e-mail");
    }
    if (string.IsNullOrEmpty(password) || (type != "COACH LIMITED" && type != "PLAYER"))
    {
        return Fail(400, "Invalid password or application type");
    }
    // A limited coach has no running licence: its expiration date (ms) is the registration time.
    var now = Now();
    var userId = db.Atomic(() => FindUser(email) != null ? 0 : db.Insert(
        "INSERT INTO User (email, password, application_type, confirmed, expiration_date, created) VALUES ($0, $1, $2, 1, $3, $4)",
        email, password, type, type == "COACH LIMITED" ? now * 1000 : null, now));
    return userId == 0 ? Fail(409, "User already exists") : Json(new JsonObject { ["userId"] = userId });
});

app.MapPost("/app/user/password/forgot", async (HttpContext ctx) =>
{
    var email = Str((await ReadJson(ctx))?["email"]);
    return email == null || FindUser(email) == null
        ? Fail(404, "User does not exist")
        : Results.Text($"Instructions to reset the password were sent to {email}.");
});

authed.MapPost("/sc/2/unregister/device", async (HttpContext ctx) =>
{
    var deviceId = Str((await ReadJson(ctx))?["deviceId"]);
    return db.Execute("DELETE FROM Device WHERE user_id = $0 AND device_id = $1", Me(ctx).Id, deviceId) == 0
        ? Fail(404, "No such device")
        : Results.Ok();
});

authed.MapPost("/sc/2/change/password", async (HttpContext ctx) =>
{
    var body = await ReadJson(ctx);
    var user = FindUser(Str(body?["email"]) ?? "");
    if (user == null)
    {
        return Fail(404, "User does not exist");
    }
    if (user.Id != Me(ctx).Id)
    {
        return Fail(403, "Not your account");
    }
    var newPassword = Str(body["newPassword"]);
    if (Str(body["password"]) != user.Password || string.IsNullOrEmpty(newPassword))
    {
        return Fail(400, "Invalid password");
    }
    db.Execute("UPDATE User SET password = $0 WHERE id = $1", newPassword, user.Id);
    return Results.Text("Password changed.");
});

authed.MapDelete("/user", (HttpContext ctx) =>
{
    var id = Me(ctx).Id;
    db.Atomic(() =>
    {
        foreach (var table in new[] { "Device", "SyncLog", "FileContent", "Invitation" })
        {
            db.Execute($"DELETE FROM {table} WHERE user_id = $0", id);
        }
        db.Execute("DELETE FROM Message WHERE recipient_id = $0", id);
        return db.Execute("DELETE FROM User WHERE id = $0", id);
    });
    return Results.Ok();
});

// ---- Configuration, version, roster, newsletter ----
authed.MapGet("/configuration", () =>
{
    var values = new JsonArray();
    foreach (var row in db.Query("SELECT key, value FROM Configuration ORDER BY key"))
    {
        values.Add(new JsonObject { ["key"] = (string)row[0], ["value"] = (string)row[1] });
    }
    return Json(values);
});

app.MapPost("/teltalia/version/latest/", async (HttpContext ctx) =>
{
    var body = await ReadJson(ctx);
    var row = db.Query("SELECT version, build_number FROM Version WHERE operating_system = $0 AND application_type = $1",
        Str(body?["operatingSystem"]), Str(body?["applicationType"])).FirstOrDefault();
    return row == null ? Fail(404, "No version known") : Json(new JsonObject { ["version"] = (string)row[0], ["buildNumber"] = (long)row[1] });
});

authed.MapPost("/sc/2/existing-users/", async (HttpContext ctx) =>
{
    var users = new JsonArray();
    foreach (var email in ((await ReadJson(ctx))?["emails"] as JsonArray ?? new JsonArray()).Select(Str).Where(e => e != null).Distinct())
    {
        var user = FindUser(email);
        if (user != null)
        {
            users.Add(new JsonObject { ["id"] = user.Id, ["email"] = user.Email, ["rightsLevel"] = user.ApplicationType == "PLAYER" ? "PLAYER" : "PRO" });
        }
    }
    return Json(new JsonObject { ["users"] = users });
});

authed.MapPost("/sc/2/invite/", async (HttpContext ctx) =>
{
    var body = await ReadJson(ctx);
    var email = Str(body?["email"]);
    if (AsLong(body?["userId"]) != Me(ctx).Id)
    {
        return Fail(403, "Not your account");
    }
    if (email == null || !email.Contains('@'))
    {
        return Fail(400, "Invalid e-mail");
    }
    db.Execute("INSERT INTO Invitation (user_id, email, sent) VALUES ($0, $1, $2)", Me(ctx).Id, email, Now());
    return Results.Ok();
});

authed.MapGet("/user/newsletter", (HttpContext ctx) =>
    Results.Text((long)db.Scalar("SELECT newsletter FROM User WHERE id = $0", Me(ctx).Id) == 1 ? "true" : "false"));

authed.MapPut("/user/newsletter", (HttpContext ctx) =>
{
    db.Execute("UPDATE User SET newsletter = 1 WHERE id = $0", Me(ctx).Id);
    return Results.Ok();
});

// ---- Synchronisation logs ----
authed.MapGet("/sync/logs/1/findAll", (HttpContext ctx) =>
{
    var time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    if (!LogsAfter(ctx, out var after, out var failure))
    {
        return failure;
    }
    var logs = new JsonArray();
    foreach (var row in db.Query("SELECT sync_id, type, table_name, entity_key, creation_date, entity_type, data FROM SyncLog WHERE user_id = $0 AND seq > $1 ORDER BY seq", Me(ctx).Id, after))
    {
        logs.Add(new JsonObject
        {
            ["syncId"] = (string)row[0], ["type"] = (long)row[1], ["tableName"] = (string)row[2], ["entityKey"] = (string)row[3],
            ["creationDate"] = (long)row[4], ["entityType"] = (string)row[5], ["data"] = (string)row[6]
        });
    }
    return Json(new JsonObject { ["utcTime"] = time, ["logs"] = logs });
});

authed.MapPost("/sync/logs/1/update", async (HttpContext ctx) =>
{
    if (await ReadJson(ctx) is not JsonArray body)
    {
        return Fail(400, "Logs must be a JSON array");
    }
    var logs = new List<object[]>();
    foreach (var log in body)
    {
        var syncId = Guid.TryParse(Str(log?["syncId"]), out var guid) ? guid.ToString() : null;
        var type = AsLong(log?["type"]);
        var creationDate = AsLong(log?["creationDate"]);
        if (syncId == null || type == null || creationDate == null)
        {
            return Fail(400, "Logs must be an array of logs with syncId, type and creationDate");
        }
        logs.Add(new object[] { Me(ctx).Id, syncId, type, Str(log["tableName"]), Str(log["entityKey"]), creationDate, Str(log["entityType"]), Str(log["data"]) });
    }
    return db.Atomic(() =>
    {
        var requested = ctx.Request.Query["syncId"].ToString();
        if (!LogsAfter(ctx, out _, out var failure))
        {
            return failure;
        }
        var last = (string)db.Scalar("SELECT sync_id FROM SyncLog WHERE user_id = $0 ORDER BY seq DESC LIMIT 1", Me(ctx).Id);
        if (last != (requested == "" ? null : Guid.Parse(requested).ToString()))
        {
            return Fail(404, $"Log {(requested == "" ? "(none)" : requested)} is not last log");
        }
        foreach (var log in logs)
        {
            db.Execute("INSERT INTO SyncLog (user_id, sync_id, type, table_name, entity_key, creation_date, entity_type, data) VALUES ($0, $1, $2, $3, $4, $5, $6, $7)", log);
        }
        return Results.Ok();
    });
});

authed.MapGet("/sync/logs/1/check", (HttpContext ctx) =>
    LogsAfter(ctx, out var after, out var failure) ? Json(new JsonObject { ["hasChanges"] = CountLogs(ctx, after) > 0 }) : failure);

authed.MapGet("/sync/logs/2/check", (HttpContext ctx) =>
    LogsAfter(ctx, out var after, out var failure) ? Json(new JsonObject { ["logsToFetch"] = CountLogs(ctx, after) }) : failure);

// ---- Sync file contents ----
authed.MapPut("/files/{id}", async (HttpContext ctx, string id) =>
{
    db.Execute("INSERT OR REPLACE INTO FileContent (user_id, id, content) VALUES ($0, $1, $2)", Me(ctx).Id, id, await ReadBytes(ctx));
    return Results.Ok();
});

authed.MapGet("/files/{id}", (HttpContext ctx, string id) =>
    Download(db.Scalar("SELECT content FROM FileContent WHERE user_id = $0 AND id = $1", Me(ctx).Id, id) as byte[], ctx, "application/octet-stream"));

authed.MapDelete("/files/{id}", (HttpContext ctx, string id) =>
{
    db.Execute("DELETE FROM FileContent WHERE user_id = $0 AND id = $1", Me(ctx).Id, id);
    return Results.Ok();
});

// ---- Shop and organisation portal ----
authed.MapPost("/organisation/{orgUid:long}/user/{userId:long}/scene/upload", async (HttpContext ctx, long orgUid, long userId) =>
{
    if (userId != Me(ctx).Id)
    {
        return Fail(403, "Not your account");
    }
    if (!IsMember(ctx, orgUid, editors, out _, out var failure))
    {
        return failure;
    }
    var upload = await ReadBytes(ctx);
    try
    {
        var (scene, folder, type) = Archives.ReadSceneUpload(upload);
        var uid = db.Insert("INSERT INTO Scene (organisation_uid, user_id, scene_json, folder, type, archive, created) VALUES ($0, $1, $2, $3, $4, $5, $6)",
            orgUid, userId, scene.ToJsonString(), folder, type, upload, Now());
        return Results.Text(uid.ToString());
    }
    catch (InvalidDataException e)
    {
        return Fail(400, "Not a scene archive: " + e.Message);
    }
});

app.MapGet("/app/articles/shop", (HttpContext ctx) => DrillStore(ctx, ctx.Request.Query.ContainsKey("user"), false));
app.MapGet("/app/articles/shop/player", (HttpContext ctx) => DrillStore(ctx, true, true));

authed.MapGet("/organisation/{orgId:long}/articles-grouped-2", (HttpContext ctx, long orgId) =>
{
    if (!IsMember(ctx, orgId, null, out var memberType, out var failure))
    {
        return failure;
    }
    var entries = new JsonArray();
    foreach (var row in db.Query("SELECT id, name, parent_id, inner_order FROM ArticleGroup WHERE organisation_uid = $0 ORDER BY inner_order, id", orgId))
    {
        entries.Add(new JsonObject
        {
            ["type"] = "GROUP", ["groupInfo"] = new JsonObject { ["id"] = (long)row[0], ["name"] = (string)row[1] },
            ["orderInGroup"] = (long)row[3], ["parentGroupId"] = (long)row[2]
        });
    }
    foreach (var row in db.Query(ArticleSelect + " WHERE a.organisation_uid = $0 AND (a.production_ready = 1 OR $1) ORDER BY a.inner_order, a.uid", orgId, editors.Contains(memberType)))
    {
        entries.Add(new JsonObject
        {
            ["type"] = "SINGLE", ["articleInfo"] = ArticleJson(ctx, row),
            ["orderInGroup"] = (long)row[8], ["parentGroupId"] = (long)row[7]
        });
    }
    return Json(entries);
});

authed.MapGet("/teltalia/1/shop/package/download/{articleUid:long}", (HttpContext ctx, long articleUid) =>
{
    var article = db.Query(ArticleSelect + " WHERE a.uid = $0", articleUid).FirstOrDefault();
    if (article == null)
    {
        return Fail(404, "Article does not exist");
    }
    if (!CanRead(ctx, article))
    {
        return Fail(403, "Article not available to this user");
    }
    var package = new JsonObject { ["Uid"] = articleUid, ["Name"] = (string)article[2], ["Description"] = (string)article[3], ["Keypoints"] = (string)article[4] };
    var scenes = db.Query("SELECT s.uid, x.minutes, s.scene_json, s.archive, s.folder FROM ArticleScene x JOIN Scene s ON s.uid = x.scene_uid WHERE x.article_uid = $0 ORDER BY x.inner_order", articleUid)
        .Select(r => ((long)r[0], (int)(long)r[1], (JsonObject)JsonNode.Parse((string)r[2]), (byte[])r[3], (string)r[4]));
    return Download(Archives.Package(package, scenes), ctx, "application/zip");
});

authed.MapPut("/article/create", async (HttpContext ctx) =>
{
    var body = await ReadJson(ctx);
    var orgUid = AsLong(body?["organisationId"]) ?? 0;
    if (!IsMember(ctx, orgUid, managers, out _, out var failure))
    {
        return failure;
    }
    var now = Now();
    var uid = db.Atomic(() => db.Insert("INSERT INTO Article (organisation_uid, name, production_ready, group_id, inner_order, author_id, created, updated) "
        + "VALUES ($0, $1, 0, 0, (SELECT COUNT(*) FROM Article WHERE organisation_uid = $0 AND group_id = 0), $2, $3, $3)", orgUid, Str(body["name"]) ?? "", Me(ctx).Id, now));
    return Json(ArticleJson(ctx, db.Query(ArticleSelect + " WHERE a.uid = $0", uid)[0]));
});

authed.MapPost("/article", async (HttpContext ctx) =>
{
    var body = (await ReadJson(ctx))?["article"] as JsonObject;
    var article = db.Query(ArticleSelect + " WHERE a.uid = $0", AsLong(body?["uid"]) ?? 0).FirstOrDefault();
    if (article == null)
    {
        return Fail(404, "Article does not exist");
    }
    var (uid, orgUid) = ((long)article[0], (long)article[1]);
    if (!IsMember(ctx, orgUid, editors, out var memberType, out var failure))
    {
        return failure;
    }
    var productionReady = body["productionReady"] is JsonValue ready && ready.TryGetValue<bool>(out var value) ? value : (long)article[6] == 1;
    if (productionReady != ((long)article[6] == 1) && !managers.Contains(memberType))
    {
        return Fail(403, "Only managers may change production readiness");
    }
    var groupId = body.ContainsKey("groupId") ? AsLong(body["groupId"]) ?? 0 : (long?)null;
    if (groupId > 0 && db.Scalar("SELECT 1 FROM ArticleGroup WHERE id = $0 AND organisation_uid = $1", groupId, orgUid) == null)
    {
        return Fail(400, $"Group {groupId} does not exist");
    }
    var scenes = (body["scenes"] as JsonArray ?? new JsonArray()).Select(s => (uid: AsLong(s?["uid"]) ?? 0, minutes: AsLong(s?["minutes"]) ?? 0)).ToList();
    var unknown = scenes.Where(s => db.Scalar("SELECT 1 FROM Scene WHERE uid = $0", s.uid) == null).Select(s => (long?)s.uid).FirstOrDefault();
    if (groupId == null && unknown != null)
    {
        return Fail(400, $"Scene {unknown} does not exist");
    }
    var updated = Math.Max(Now(), (long)article[10] + 1);
    db.Atomic(() =>
    {
        db.Execute("UPDATE Article SET name = COALESCE($1, name), description = COALESCE($2, description), keypoints = COALESCE($3, keypoints), "
            + "production_ready = $4, updated = $5 WHERE uid = $0", uid, Str(body["name"]), Str(body["description"]), Str(body["keypoints"]), productionReady, updated);
        if (groupId != null)
        {
            return db.Execute("UPDATE Article SET group_id = $1, inner_order = (SELECT COUNT(*) FROM Article WHERE organisation_uid = $2 AND group_id = $1) WHERE uid = $0", uid, groupId, orgUid);
        }
        db.Execute("DELETE FROM ArticleScene WHERE article_uid = $0", uid);
        for (int i = 0; i < scenes.Count; i++)
        {
            db.Execute("INSERT INTO ArticleScene (article_uid, scene_uid, minutes, inner_order) VALUES ($0, $1, $2, $3)", uid, scenes[i].uid, scenes[i].minutes, i);
        }
        return 0;
    });
    return Json(new JsonObject { ["epochSecond"] = updated });
});

foreach (var store in new[] { "/purchase/android/package", "/purchase/android/subscription", "/purchase/ios/package", "/purchase/ios/subscription" })
{
    // Every receipt check fails with 402. This stub grants nothing for a purchase, so no article
    // ever becomes bought here.
    authed.MapPost(store, () => Fail(402, "No store can validate a receipt here"));
}

// A scene goes to its uploader, the editors of its organisation, and whoever may read an article holding it.
authed.MapGet("/teltalia/1/shop/scene/download/{sceneUid:long}", (HttpContext ctx, long sceneUid) =>
{
    var scene = db.Query("SELECT organisation_uid, user_id, scene_json, archive, folder FROM Scene WHERE uid = $0", sceneUid).FirstOrDefault();
    if (scene == null)
    {
        return Fail(404, "Scene does not exist");
    }
    var allowed = (long)scene[1] == Me(ctx).Id || editors.Contains(MemberType(ctx, (long)scene[0]))
        || db.Query(ArticleSelect + " WHERE a.uid IN (SELECT article_uid FROM ArticleScene WHERE scene_uid = $0)", sceneUid).Any(a => CanRead(ctx, a));
    return allowed
        ? Download(Archives.SingleScene(sceneUid, (JsonObject)JsonNode.Parse((string)scene[2]), (byte[])scene[3], (string)scene[4]), ctx, "application/zip")
        : Fail(403, "Scene not available to this user");
});

// The drill store's tags are readable by every user, as its articles are.
authed.MapGet("/tags/{organisationId:long}", (HttpContext ctx, long organisationId) =>
{
    if (organisationId != 1 && !IsMember(ctx, organisationId, null, out _, out var failure))
    {
        return failure;
    }
    return Json(new JsonArray(db.Query("SELECT name FROM Tag WHERE organisation_uid = $0 ORDER BY name", organisationId)
        .Select(r => (JsonNode)new JsonObject { ["name"] = (string)r[0] }).ToArray()));
});

// ---- Images and web shop links (article thumbnails and previews) ----
app.MapGet("/files/fetch/organisations_{portalId:long}/{name}", (HttpContext ctx, long portalId, string name) =>
    StoredImage(ctx, Path.Combine($"organisations_{portalId}", name)));

app.MapGet("/shop/organisations/{uid:long}.jpg", (HttpContext ctx, long uid) => StoredImage(ctx, Path.Combine("shop", "organisations", $"{uid}.jpg")));

app.MapGet("/shop/articles/{uid:long}/previews/{sceneUid:long}", (HttpContext ctx, long uid, long sceneUid) =>
{
    var scene = db.Query("SELECT s.archive, s.folder FROM ArticleScene x JOIN Scene s ON s.uid = x.scene_uid WHERE x.article_uid = $0 AND s.uid = $1", uid, sceneUid).FirstOrDefault();
    var preview = scene == null ? null : Archives.Preview((byte[])scene[0], (string)scene[1]);
    return Download(preview?.bytes, ctx, preview?.extension.ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg");
});

// The web shop link that ArticleJson gives every article points here and always answers 402,
// because this stub has no page for buying.
app.MapGet("/shop/articles/{uid:long}", () => Fail(402, "This server has no web shop"));

// ---- Sharing ----
authed.MapPost("/share/reserve", (HttpContext ctx) =>
{
    var fileId = Guid.NewGuid().ToString();
    db.Execute("INSERT INTO SharedFile (id, user_id, content) VALUES ($0, $1, NULL)", fileId, Me(ctx).Id);
    return Json(new JsonObject { ["fileId"] = fileId });
});

authed.MapPut("/share/file/{fileId}", async (HttpContext ctx, string fileId) =>
    db.Execute("UPDATE SharedFile SET content = $2 WHERE id = $0 AND user_id = $1", fileId, Me(ctx).Id, await ReadBytes(ctx)) == 0
        ? Fail(404, "Unknown file id")
        : Results.Ok());

authed.MapPost("/share/message", async (HttpContext ctx) =>
{
    var body = await ReadJson(ctx);
    var me = Me(ctx);
    if (AsLong(body?["userId"]) != me.Id)
    {
        return Fail(403, "Not your account");
    }
    var fileId = Str(body["fileId"]);
    if (db.Scalar("SELECT 1 FROM SharedFile WHERE id = $0 AND user_id = $1 AND content IS NOT NULL", fileId, me.Id) == null)
    {
        return Fail(404, "Unknown or empty file id");
    }
    var (sentTo, failed) = (new JsonArray(), new JsonArray());
    var now = Now();
    db.Atomic(() =>
    {
        foreach (var email in (body["emails"] as JsonArray ?? new JsonArray()).Select(Str).Where(e => e != null).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            var recipient = FindUser(email.Trim());
            if (recipient == null)
            {
                failed.Add(email);
                continue;
            }
            db.Execute("INSERT INTO Message (recipient_id, file_id, title, file_type, sender_email, sender_id, message, sent_date, expiration_date) "
                + "VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8)", recipient.Id, fileId, Str(body["title"]), Str(body["fileType"]), me.Email, me.Id, Str(body["message"]), now, now + 14 * 24 * 3600);
            sentTo.Add(email);
        }
        return 0;
    });
    return Json(new JsonObject { ["sentTo"] = sentTo, ["failed"] = failed });
});

authed.MapGet("/share/messages", (HttpContext ctx) =>
{
    if (!long.TryParse(ctx.Request.Query["user"], out var userId) || userId != Me(ctx).Id)
    {
        return Fail(403, "Not your inbox");
    }
    long.TryParse(ctx.Request.Query["after"], out var after);
    var messages = new JsonArray();
    foreach (var row in db.Query("SELECT id, title, file_type, sender_email, sender_id, message, sent_date, expiration_date, file_id FROM Message WHERE recipient_id = $0 AND id > $1 ORDER BY id", userId, after))
    {
        messages.Add(new JsonObject
        {
            ["server_file_id"] = (long)row[0], ["file_name"] = (string)row[1], ["file_type"] = (string)row[2], ["sent_from_email"] = (string)row[3],
            ["sent_from_id"] = (long)row[4], ["message"] = (string)row[5], ["sent_date"] = (long)row[6], ["expiration_date"] = (long)row[7], ["file_id"] = (string)row[8]
        });
    }
    return Json(messages);
});

authed.MapGet("/share/messages/{serverFileId:long}/file", (HttpContext ctx, long serverFileId) =>
    Download(db.Scalar("SELECT f.content FROM Message m JOIN SharedFile f ON f.id = m.file_id WHERE m.id = $0 AND m.recipient_id = $1", serverFileId, Me(ctx).Id) as byte[], ctx, "application/zip"));

// ---- Uploaded logs and events ----
foreach (var kind in new[] { "logs", "events" })
{
    app.MapPost($"/app/{kind}/upload", async (HttpContext ctx) =>
    {
        var body = await ReadJson(ctx);
        var events = body as JsonArray ?? body?["events"] as JsonArray;
        if (events == null)
        {
            return Fail(400, "Expected an array of events or {\"events\": [...]}");
        }
        var userId = Authenticate(ctx, 403, 401, out _)?.Id;
        db.Atomic(() => events.Sum(e => db.Execute("INSERT INTO UploadedLog (kind, user_id, received, event) VALUES ($0, $1, $2, $3)", kind, userId, Now(), e?.ToJsonString() ?? "null")));
        return Results.Ok();
    });
}

app.Run();
return 0;

// ---- Helpers ----
long Now()
{
    return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
}

User Me(HttpContext ctx)
{
    return (User)ctx.Items["user"];
}

User FindUser(string email)
{
    var row = db.Query("SELECT id, email, password, application_type, confirmed, expiration_date FROM User WHERE email = $0", email).FirstOrDefault();
    return row == null ? null : new User((long)row[0], (string)row[1], (string)row[2], (string)row[3], (long)row[4] == 1, (long?)row[5]);
}

// Basic credentials: e-mail and password hash. Unknown e-mail and wrong hash give the caller's statuses.
User Authenticate(HttpContext ctx, int unknownStatus, int wrongStatus, out IResult failure)
{
    failure = Fail(401, "Missing credentials");
    var header = ctx.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        return null;
    }
    string credentials;
    try
    {
        credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
    }
    catch (FormatException)
    {
        return null;
    }
    var colon = credentials.IndexOf(':');
    var user = colon < 0 ? null : FindUser(credentials.Substring(0, colon));
    if (user == null)
    {
        failure = Fail(unknownStatus, "User does not exist");
        return null;
    }
    if (user.Password != credentials.Substring(colon + 1))
    {
        failure = Fail(wrongStatus, "Wrong credentials");
        return null;
    }
    return user;
}

string MemberType(HttpContext ctx, long organisationUid)
{
    return (string)db.Scalar("SELECT member_type FROM Member WHERE organisation_uid = $0 AND email = $1", organisationUid, Me(ctx).Email);
}

// 404 for an unknown organisation, 403 for a non-member or a member type outside `allowed` (null: any).
bool IsMember(HttpContext ctx, long organisationUid, string[] allowed, out string memberType, out IResult failure)
{
    memberType = MemberType(ctx, organisationUid);
    failure = db.Scalar("SELECT 1 FROM Organisation WHERE uid = $0", organisationUid) == null ? Fail(404, "Organisation does not exist")
        : memberType == null ? Fail(403, "Not a member of this organisation")
        : allowed != null && !allowed.Contains(memberType) ? Fail(403, "Member type not allowed") : null;
    return failure == null;
}

// Members read the production-ready articles of their organisation (editors all of them); anyone reads
// the free production-ready articles of the drill store. Nothing is ever bought here.
bool CanRead(HttpContext ctx, object[] article)
{
    var memberType = MemberType(ctx, (long)article[1]);
    var ready = (long)article[6] == 1;
    return memberType != null ? ready || editors.Contains(memberType) : (long)article[1] == 1 && ready && ((double?)article[5] ?? 0) == 0;
}

// The drill store's catalogue, or with ownedOnly the articles the user has: those bought (never, here) and the free ones.
IResult DrillStore(HttpContext ctx, bool withUser, bool ownedOnly)
{
    if (withUser)
    {
        var user = Authenticate(ctx, 403, 401, out var failure);
        if (user == null)
        {
            return failure;
        }
        if (ctx.Request.Query["user"].ToString() != user.Id.ToString())
        {
            return Fail(403, "Not your account");
        }
    }
    return Json(new JsonArray(db.Query(ArticleSelect + " WHERE a.organisation_uid = 1 AND a.production_ready = 1 AND (NOT $0 OR COALESCE(a.price, 0) = 0) ORDER BY a.inner_order, a.uid", ownedOnly)
        .Select(r => (JsonNode)ArticleJson(ctx, r)).ToArray()));
}

// The Article JSON that ShopService.jTokenToArticle reads; image links point at this server.
JsonObject ArticleJson(HttpContext ctx, object[] a)
{
    var uid = (long)a[0];
    var baseUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}";
    var scenes = db.Query("SELECT s.uid, s.type FROM ArticleScene x JOIN Scene s ON s.uid = x.scene_uid WHERE x.article_uid = $0 ORDER BY x.inner_order", uid);
    var previews = scenes.Select(s => $"{baseUrl}/shop/articles/{uid}/previews/{s[0]}").ToList();
    // bought is fixed at false for every article because this stub records no purchases. Free,
    // production-ready drill store articles are still readable through CanRead.
    return new JsonObject
    {
        ["id"] = uid, ["organisationId"] = (long)a[1], ["name"] = (string)a[2], ["description"] = (string)a[3],
        ["thumbnail"] = previews.FirstOrDefault(), ["levels"] = new JsonArray(),
        ["previews"] = new JsonArray(previews.Select(p => (JsonNode)p).ToArray()),
        ["files"] = new JsonObject
        {
            ["animations"] = scenes.Count(s => (string)s[1] == "Animation"), ["pictures"] = scenes.Count(s => (string)s[1] == "Picture"),
            ["videos"] = scenes.Count(s => (string)s[1] == "Video")
        },
        ["fastSpringUrl"] = $"{baseUrl}/shop/articles/{uid}", ["googleId"] = $"package.{uid}", ["appleId"] = $"package.{uid}",
        ["author"] = new JsonObject { ["id"] = (long)a[1], ["name"] = (string)a[11], ["biography"] = "" },
        ["created"] = (long)a[9], ["updated"] = (long)a[10], ["price"] = (double?)a[5], ["bought"] = false, ["productionReady"] = (long)a[6] == 1
    };
}

// An organisation's sponsor images as the login lists them; their files are images/organisations_{uid}/{name}.
JsonArray SponsorImages(long organisationUid)
{
    return new JsonArray(db.Query("SELECT location, name, updated FROM SponsorImage WHERE organisation_uid = $0 ORDER BY location", organisationUid)
        .Select(r => (JsonNode)new JsonObject { ["portalId"] = organisationUid, ["location"] = (string)r[0], ["name"] = (string)r[1], ["updated"] = (long)r[2] }).ToArray());
}

// Reads the optional syncId of a sync request into the position after which logs are wanted.
bool LogsAfter(HttpContext ctx, out long after, out IResult failure)
{
    after = 0;
    failure = null;
    var syncId = ctx.Request.Query["syncId"].ToString();
    if (syncId == "")
    {
        return true;
    }
    var seq = Guid.TryParse(syncId, out var guid) ? db.Scalar("SELECT seq FROM SyncLog WHERE user_id = $0 AND sync_id = $1", Me(ctx).Id, guid.ToString()) : null;
    if (seq == null)
    {
        failure = Fail(404, $"Log with id {syncId} does not exists");
        return false;
    }
    after = (long)seq;
    return true;
}

long CountLogs(HttpContext ctx, long after)
{
    return (long)db.Scalar("SELECT COUNT(*) FROM SyncLog WHERE user_id = $0 AND seq > $1", Me(ctx).Id, after);
}

IResult StoredImage(HttpContext ctx, string relativePath)
{
    var path = Path.GetFullPath(Path.Combine(imagesFolder, relativePath));
    var known = path.StartsWith(imagesFolder + Path.DirectorySeparatorChar) && System.IO.File.Exists(path);
    return Download(known ? System.IO.File.ReadAllBytes(path) : null, ctx, path.EndsWith(".png") ? "image/png" : "image/jpeg");
}

void Seed(JsonNode seed)
{
    db.Atomic(() =>
    {
        foreach (var org in seed?["organisations"] as JsonArray ?? new JsonArray())
        {
            var uid = AsLong(org["uid"]) ?? throw new InvalidDataException("An organisation needs a uid");
            db.Execute("INSERT OR REPLACE INTO Organisation (uid, name) VALUES ($0, $1)", uid, Str(org["name"]) ?? "");
            foreach (var member in org["members"] as JsonArray ?? new JsonArray())
            {
                db.Execute("INSERT OR REPLACE INTO Member (organisation_uid, email, member_type) VALUES ($0, $1, $2)", uid, Str(member["email"]), Str(member["memberType"]) ?? "MEMBER");
            }
            foreach (var tag in org["tags"] as JsonArray ?? new JsonArray())
            {
                db.Execute("INSERT OR IGNORE INTO Tag (organisation_uid, name) VALUES ($0, $1)", uid, Str(tag));
            }
            foreach (var image in org["sponsorImages"] as JsonArray ?? new JsonArray())
            {
                db.Execute("INSERT OR REPLACE INTO SponsorImage (organisation_uid, location, name, updated) VALUES ($0, $1, $2, $3)",
                    uid, Str(image["location"]), Str(image["name"]), AsLong(image["updated"]) ?? 0);
            }
            foreach (var article in org["articles"] as JsonArray ?? new JsonArray())
            {
                db.Execute("INSERT OR REPLACE INTO Article (uid, organisation_uid, name, price, production_ready, author_id, created, updated) VALUES ($0, $1, $2, $3, 1, 0, $4, $4)",
                    AsLong(article["uid"]), uid, Str(article["name"]) ?? "", (double?)article["price"], Now());
            }
            var order = 0;
            foreach (var group in org["groups"] as JsonArray ?? new JsonArray())
            {
                db.Execute("INSERT OR REPLACE INTO ArticleGroup (id, organisation_uid, name, parent_id, inner_order) VALUES ($0, $1, $2, $3, $4)",
                    AsLong(group["id"]), uid, Str(group["name"]) ?? "", AsLong(group["parentId"]) ?? 0, order++);
            }
        }
        foreach (var pair in seed?["configuration"] as JsonObject ?? new JsonObject())
        {
            db.Execute("INSERT OR REPLACE INTO Configuration (key, value) VALUES ($0, $1)", pair.Key, Str(pair.Value));
        }
        foreach (var pair in seed?["permissions"] as JsonObject ?? new JsonObject())
        {
            db.Execute("INSERT OR REPLACE INTO Permission (email, permission) VALUES ($0, $1)", pair.Key, Str(pair.Value));
        }
        foreach (var version in seed?["versions"] as JsonArray ?? new JsonArray())
        {
            db.Execute("INSERT OR REPLACE INTO Version (operating_system, application_type, version, build_number) VALUES ($0, $1, $2, $3)",
                Str(version["operatingSystem"]), Str(version["applicationType"]), Str(version["version"]), AsLong(version["buildNumber"]) ?? 0);
        }
        return 0;
    });
}

static IResult Fail(int status, string message)
{
    return new Failure(status, message);
}

static IResult Json(JsonNode node)
{
    return Results.Text(node.ToJsonString(), "application/json", Encoding.UTF8);
}

// Streams stored bytes with the File-Size header the client's download progress reads; null -> 404.
static IResult Download(byte[] bytes, HttpContext ctx, string contentType)
{
    if (bytes == null)
    {
        return Fail(404, "File not found");
    }
    ctx.Response.Headers["File-Size"] = bytes.Length.ToString();
    return Results.Bytes(bytes, contentType);
}

static async Task<byte[]> ReadBytes(HttpContext ctx)
{
    using (var memory = new MemoryStream())
    {
        await ctx.Request.Body.CopyToAsync(memory);
        return memory.ToArray();
    }
}

static async Task<JsonNode> ReadJson(HttpContext ctx)
{
    try
    {
        return JsonNode.Parse(new MemoryStream(await ReadBytes(ctx)));
    }
    catch (JsonException)
    {
        return null;
    }
}

static string Str(JsonNode node)
{
    return node == null ? null : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
}

static long? AsLong(JsonNode node)
{
    return node is JsonValue value && (value.TryGetValue<long>(out var number) || long.TryParse(value.ToString(), out number)) ? number : null;
}

/// <summary>
/// A registered account as stored: the password is the hash the client sent.
/// </summary>
public sealed record User(long Id, string Email, string Password, string ApplicationType, bool Confirmed, long? ExpirationDate);

/// <summary>
/// An error answer: the status, with the message as reason phrase and as body text, since the client
/// reads either (BestHTTP's Message is the reason phrase; the sync client reads the body).
/// </summary>
public sealed class Failure : IResult
{
    private readonly int _status;
    private readonly string _message;

    public Failure(int status, string message)
    {
        _status = status;
        _message = message;
    }

    public Task ExecuteAsync(HttpContext httpContext)
    {
        httpContext.Response.StatusCode = _status;
        if (_message.All(c => c >= ' ' && c < 127))
        {
            httpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase = _message;
        }
        return httpContext.Response.WriteAsync(_message);
    }
}
