// Phone stand-in: the phone itself. Starts the app as a phone would and reads the user's actions from
// standard input, one a line:
//   screen | type NAME TEXT [~] | tap NAME-or-TEXT | pick NAME INDEX | back | answer BUTTON | quit
// NAME is an x:Name, else text the element shows (a field's placeholder), "quoted" when it has spaces.
// type replaces the field's text and presses return; a line ending in " ~" leaves out the return.
using System.Collections.Concurrent;
using Device;
using Microsoft.Maui.Dispatching;

var loop = new PhoneLoop();
SynchronizationContext.SetSynchronizationContext(loop);
DispatcherProvider.SetCurrent(loop);
PhoneServices.Install(loop);

var alerts = new Alerts();
var window = PhoneHost.Start(loop, alerts);
loop.Settle();

var lines = new ConcurrentQueue<string?>();
new Thread(() =>
{
    string? line;
    do { line = Console.ReadLine(); lines.Enqueue(line); loop.Wake(); } while (line != null);
}) { IsBackground = true }.Start();

while (true)
{
    string? line = loop.WaitFor(() => lines.TryDequeue(out var l) ? new[] { l } : null)[0];
    if (line is null) return 0;
    var (verb, name, rest) = Split(line);
    if (verb.Length == 0) continue;
    var page = Screen.CurrentPage(window);
    try
    {
        switch (verb.ToLowerInvariant())
        {
            case "quit": return 0;
            case "screen": Screen.Print(page, alerts); continue;
            case "answer" when name.Length > 0: alerts.Answer(Join(name, rest)); break;
            case var _ when alerts.Showing: Console.WriteLine("[phone] an alert is showing: answer it first"); continue;
            case "tap" when name.Length > 0: Touch.Tap(page, Join(name, rest)); break;
            case "type" when name.Length > 0: Touch.Type(page, name, rest); break;
            case "pick" when rest.Length > 0: Touch.Pick(page, name, rest); break;
            case "back": Touch.Back(window); break;
            default: Console.WriteLine("[phone] actions: screen | type NAME TEXT [~] | tap NAME-or-TEXT | pick NAME INDEX | back | answer BUTTON | quit"); continue;
        }
    }
    catch (Exception ex) { Console.WriteLine($"[crash] {ex}"); }
    loop.Settle();
    Touch.DropFocusOff(Screen.CurrentPage(window));
    loop.Settle();
}

// "verb NAME REST": NAME is one word or "quoted words".
static (string Verb, string Name, string Text) Split(string line)
{
    var parts = line.Trim().Split(' ', 2);
    var rest = parts.Length > 1 ? parts[1].TrimStart() : "";
    int close = rest.StartsWith('"') ? rest.IndexOf('"', 1) : -1;
    if (close > 0) return (parts[0], rest[1..close], rest[(close + 1)..].TrimStart());
    var words = rest.Split(' ', 2);
    return (parts[0], words[0], words.Length > 1 ? words[1].TrimStart() : "");
}

static string Join(string name, string rest) => rest.Length > 0 ? $"{name} {rest}" : name;
