// Stand-in for the Norvira lookups web service: a small local minimal API that answers the phone
// app's calls (lookups, suggestions, countries, app version, geocode) from lookups-data.json.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);

// Listen on the loopback address only; --urls may change the port but not the address.
string urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
{
    if (!Uri.TryCreate(url, UriKind.Absolute, out Uri? u) || u.Host != "127.0.0.1")
    {
        Console.Error.WriteLine($"Refusing to listen on '{url}': only http://127.0.0.1:PORT is allowed.");
        return 1;
    }
}
builder.WebHost.UseUrls(urls);

builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null; // PascalCase, as the app's models are named
    o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
});

var app = builder.Build();

var readOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
string dataPath = Path.Combine(AppContext.BaseDirectory, "lookups-data.json");
DataFile data = JsonSerializer.Deserialize<DataFile>(File.ReadAllText(dataPath), readOptions)
                ?? throw new InvalidDataException($"{dataPath} is empty.");

string suggestionsPath = Path.Combine(app.Environment.ContentRootPath, "suggestions.jsonl");
var suggestions = new List<StoredSuggestion>();
var suggestionsLock = new object();

const double LookupRadiusKm = 25;
const double GeocodeRadiusKm = 500;

app.MapGet("/api/lookups", (HttpRequest req) =>
{
    string? authError = Token.Check(req.Query["auth"]);
    if (authError != null)
    {
        return new LookupsResponse("MS01", authError, []);
    }

    string val = req.Query["val"].ToString().Trim();
    string latText = req.Query["lat"].ToString().Trim();
    string lngText = req.Query["lng"].ToString().Trim();
    string country = req.Query["country"].ToString().Trim();

    IEnumerable<DataRecord> inCountry = data.Records
        .Where(r => country.Length == 0 || string.Equals(r.Country, country, StringComparison.OrdinalIgnoreCase));

    if (val.Length > 0)
    {
        DataRecord[] found = inCountry.Where(r => Search.Matches(r, val)).ToArray();
        return found.Length == 0
            ? new LookupsResponse("MS02", $"No results found for '{val}'.", [])
            : Found(found);
    }

    if (latText.Length == 0 && lngText.Length == 0)
    {
        return new LookupsResponse("MS03", "Please enter something to look up.", []);
    }

    if (!Geo.TryParse(latText, lngText, out double lat, out double lng))
    {
        return new LookupsResponse("MS03", "The location to look up is not valid.", []);
    }

    DataRecord[] near = inCountry
        .Select(r => (Record: r, Km: Geo.NearestKm(r, lat, lng)))
        .Where(x => x.Km <= LookupRadiusKm)
        .OrderBy(x => x.Km)
        .Select(x => x.Record)
        .ToArray();
    return near.Length == 0
        ? new LookupsResponse("MS02", $"No results found near {latText},{lngText}.", [])
        : Found(near);
});

app.MapPost("/api/suggestions", (SuggestionRequest body) =>
{
    string? authError = Token.Check(body.Auth);
    if (authError != null)
    {
        return new SuggestionResponse("MS01", authError);
    }
    if (string.IsNullOrWhiteSpace(body.Suggestion))
    {
        return new SuggestionResponse("MS04", "Feedback is empty.");
    }

    var stored = new StoredSuggestion(DateTime.UtcNow, body.Suggestion.Trim(), body.Name ?? "", body.Email ?? "",
                                      body.LastTransaction ?? "", body.Country ?? "");
    lock (suggestionsLock)
    {
        suggestions.Add(stored);
        File.AppendAllText(suggestionsPath, JsonSerializer.Serialize(stored) + "\n");
    }
    app.Logger.LogInformation("Stored suggestion {Count} in {Path}", suggestions.Count, suggestionsPath);
    return new SuggestionResponse("MS11", "Thank you for your feedback");
});

app.MapGet("/api/countries", () =>
    data.Countries.OrderBy(c => c.CountryName, StringComparer.OrdinalIgnoreCase).ToArray());

app.MapGet("/api/appversion", (string? platform) =>
{
    string? version = null;
    if (!string.IsNullOrWhiteSpace(platform))
    {
        version = data.AppVersions.FirstOrDefault(kv => string.Equals(kv.Key, platform.Trim(), StringComparison.OrdinalIgnoreCase)).Value;
    }
    return new Dictionary<string, string> { ["AppVersion"] = version ?? data.AppVersions.GetValueOrDefault("Default", "") };
});

// The country of the nearest record location in the data file, if one lies within GeocodeRadiusKm.
app.MapGet("/api/geocode", (string? lat, string? lng) =>
{
    string country = "";
    if (Geo.TryParse(lat ?? "", lng ?? "", out double la, out double lo))
    {
        var nearest = data.Records
            .Select(r => (r.Country, Km: Geo.NearestKm(r, la, lo)))
            .Where(x => x.Km <= GeocodeRadiusKm)
            .OrderBy(x => x.Km)
            .FirstOrDefault();
        country = nearest.Country ?? "";
    }
    return new Dictionary<string, string> { ["Country"] = country };
});

app.Run();
return 0;

static LookupsResponse Found(DataRecord[] records) =>
    new("MS10", records.Length == 1 ? "1 record found" : $"{records.Length} records found",
        records.Select(r => new OutRecord(r.Category, r.Title, r.URI, r.Results, r.Product, r.ProductURI, r.Items)).ToArray());

/// <summary>Checks the app's token: AES-CBC under SHA-256 of the shared secret, IV first, base64url, holding a UTC time.</summary>
static class Token
{
    private const string SharedSecret = "norvira-lookups-shared-token-key";
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes(SharedSecret));
    private static readonly CultureInfo EnUs = CultureInfo.CreateSpecificCulture("en-US");

    /// <summary>Null when the token is good, else the reason it was refused.</summary>
    public static string? Check(string? token)
    {
        DateTime? issued = Decrypt(token);
        if (issued == null)
        {
            return "Authorization failed: token is invalid.";
        }
        TimeSpan age = DateTime.UtcNow - issued.Value;
        if (age > TimeSpan.FromMinutes(10) || age < TimeSpan.FromMinutes(-5))
        {
            return "Authorization failed: token is stale.";
        }
        return null;
    }

    private static DateTime? Decrypt(string? token)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            return null;
        }
        string b64 = token.Trim().Replace('-', '+').Replace('_', '/');
        if (b64.Length % 4 == 1)
        {
            return null;
        }
        b64 = b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=');
        try
        {
            byte[] bytes = Convert.FromBase64String(b64);
            if (bytes.Length < 32 || bytes.Length % 16 != 0)
            {
                return null;
            }
            using Aes aes = Aes.Create();
            aes.Key = Key;
            byte[] plain = aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16));
            // Some ICU versions put a narrow no-break space before AM/PM.
            string text = Encoding.UTF8.GetString(plain).Replace('\u202F', ' ').Replace('\u00A0', ' ');
            return DateTime.TryParse(text, EnUs, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime t)
                ? t : null;
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException)
        {
            return null;
        }
    }
}

static class Search
{
    /// <summary>True when the text is in one of the record's item values; phone items also match by digits alone.</summary>
    public static bool Matches(DataRecord record, string text)
    {
        string digits = Digits(text);
        bool phoneLike = digits.Length >= 7 && text.All(c => char.IsDigit(c) || " ()+-.".Contains(c));
        return record.Items.Any(i =>
            i.Data.Contains(text, StringComparison.OrdinalIgnoreCase) ||
            (phoneLike && i.Name.Contains("Phone", StringComparison.OrdinalIgnoreCase) && DigitsMatch(Digits(i.Data), digits)));
    }

    // "5552013344" is in "5552013344"; "15552013344" (with a country code) ends with it.
    private static bool DigitsMatch(string data, string query) =>
        data.Length >= 7 && (data.Contains(query) || query.EndsWith(data));

    private static string Digits(string s) => new(s.Where(char.IsAsciiDigit).ToArray());
}

static class Geo
{
    public static bool TryParse(string latText, string lngText, out double lat, out double lng)
    {
        lng = 0;
        return TryParse(latText, out lat) && TryParse(lngText, out lng) &&
               Math.Abs(lat) <= 90 && Math.Abs(lng) <= 180;
    }

    // Invariant culture; a lone decimal comma (from a device locale) is accepted too.
    private static bool TryParse(string s, out double value) =>
        double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
        (!s.Contains('.') && double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value));

    /// <summary>Distance in km from the point to the record's nearest location (record lat/lng or item MapInfo), or infinity.</summary>
    public static double NearestKm(DataRecord r, double lat, double lng)
    {
        var points = new List<(double Lat, double Lng)>();
        if (r.Lat is double rl && r.Lng is double rg)
        {
            points.Add((rl, rg));
        }
        foreach (DataItem item in r.Items)
        {
            string[] parts = item.MapInfo.Split(':');
            if (parts.Length == 3 && TryParse(parts[1], parts[2], out double il, out double ig))
            {
                points.Add((il, ig));
            }
        }
        return points.Count == 0 ? double.PositiveInfinity : points.Min(p => Haversine(lat, lng, p.Lat, p.Lng));
    }

    private static double Haversine(double lat1, double lng1, double lat2, double lng2)
    {
        const double EarthRadiusKm = 6371.0;
        double dLat = Radians(lat2 - lat1), dLng = Radians(lng2 - lng1);
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                   Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
        return 2 * EarthRadiusKm * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    private static double Radians(double degrees) => degrees * Math.PI / 180;
}

// The data file.
record DataFile(Dictionary<string, string> AppVersions, CountryRecord[] Countries, DataRecord[] Records);
record DataRecord(string Country, double? Lat, double? Lng, string Category, string Title, string URI, string Results,
                  string Product, string ProductURI, DataItem[] Items);
record DataItem(string Seq, string Name, string Data, string URI, string MapInfo, string InCard, string Picture);
record CountryRecord(string CountryName, string CountryISO);

// What the app sends and reads.
record OutRecord(string Category, string Title, string URI, string Results, string Product, string ProductURI, DataItem[] Items);
record LookupsResponse(string TransmissionResults, string TransmissionReference, OutRecord[] Records);
record SuggestionRequest(string? Auth, string? Suggestion, string? Name, string? Email, string? LastTransaction, string? Country);
record SuggestionResponse(string TransmissionResults, string TransmissionReference);
record StoredSuggestion(DateTime ReceivedUtc, string Suggestion, string Name, string Email, string LastTransaction, string Country);
