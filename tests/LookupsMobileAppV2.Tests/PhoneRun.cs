using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using Device;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LookupsMobileAppV2.Tests;

/// <summary>
/// Starts the app on the phone stand-in, against the lookups service stand-in, and does a user's
/// actions as the README's start does; what the phone printed comes back.
/// </summary>
public static class PhoneRun
{
    private const string Api = "http://127.0.0.1:5081/";

    private static readonly Lazy<string> service = new(StartService);

    // The service's working folder, where it keeps the suggestions it gets
    public static string ServiceFolder => service.Value;

    public static string Run(params string[] actions) => RunWith([], actions);

    public static string RunWith(Dictionary<string, string> settings, params string[] actions)
    {
        return OnPhone(settings, phone =>
        {
            foreach (string action in actions)
                phone.Do(action);
        });
    }

    /// <summary>Runs on a phone whose language writes numbers with a decimal comma, as German does.</summary>
    public static string InGerman(Func<string> run)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            return run();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>Starts the app with these settings (besides the service's address and a current app version) and hands the phone on.</summary>
    internal static string OnPhone(Dictionary<string, string> settings, Action<Phone> use)
    {
        _ = service.Value;
        var all = new Dictionary<string, string> { ["LOOKUPS_API"] = Api, ["LOOKUPS_APP_VERSION"] = "2.1.3", ["LOOKUPS_LOCATION"] = null, ["LOOKUPS_OFFLINE"] = null };
        foreach (var (key, value) in settings)
            all[key] = value;
        foreach (var (key, value) in all)
            Environment.SetEnvironmentVariable(key, value);

        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            use(new Phone());
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString().Replace("\r\n", "\n");
    }

    private static string StartService()
    {
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs")))
            root = Path.GetDirectoryName(root)!;

        string folder = Directory.CreateTempSubdirectory("lookups-service").FullName;
        var start = new ProcessStartInfo("dotnet", [Path.Combine(root, "stubs/LookupsApi/bin/Debug/net10.0/LookupsApi.dll"), "--urls", Api.TrimEnd('/')])
        {
            WorkingDirectory = folder,
            RedirectStandardOutput = true,
        };
        Process process = Process.Start(start)!;
        AppDomain.CurrentDomain.ProcessExit += (_, _) => process.Kill();

        for (int i = 0; i < 100; i++)
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", 5081);
                return folder;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new InvalidOperationException("The lookups service stand-in did not start.");
    }
}
