// Phone stand-in: the phone with the app started on it, taking the user's actions one at a time.
//   screen | type NAME TEXT [~] | tap NAME-or-TEXT | pick NAME INDEX | back | answer BUTTON | quit
// NAME is an x:Name, else text the element shows (a field's placeholder), "quoted" when it has spaces.
// type replaces the field's text and presses return; a line ending in " ~" leaves out the return.
using Microsoft.Maui.Dispatching;

namespace Device;

sealed class Phone
{
    public PhoneLoop Loop { get; } = new();

    public Alerts Alerts { get; } = new();

    public Window Window { get; }

    public Page Page => Screen.CurrentPage(Window);

    static readonly BindablePropertyKey WindowKey =
        (BindablePropertyKey)typeof(VisualElement).GetField("WindowPropertyKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;

    /// <summary>Installs the device services on this thread's loop and starts the app on them.</summary>
    public Phone()
    {
        SynchronizationContext.SetSynchronizationContext(Loop);
        DispatcherProvider.SetCurrent(Loop);
        PhoneServices.Install(Loop);
        Window = PhoneHost.Start(Loop, Alerts);
        Loop.Settle();
    }

    /// <summary>Does one action of the user's, then lets the app's work run; false for quit.</summary>
    public bool Do(string line)
    {
        var (verb, name, rest) = Split(line);
        var page = Page;
        // A page on screen is in the phone's one window and can show its own alerts.
        page.IsPlatformEnabled = true;
        if (page.Window is null) page.SetValue(WindowKey, Window);
        try
        {
            switch (verb.ToLowerInvariant())
            {
                case "": return true;
                case "quit": return false;
                case "screen": Screen.Print(page, Alerts); return true;
                case "answer" when name.Length > 0: Alerts.Answer(Join(name, rest)); break;
                case var _ when Alerts.Showing: Console.WriteLine("[phone] an alert is showing: answer it first"); return true;
                case "tap" when name.Length > 0: Touch.Tap(page, Join(name, rest)); break;
                case "type" when name.Length > 0: Touch.Type(page, name, rest); break;
                case "pick" when rest.Length > 0: Touch.Pick(page, name, rest); break;
                case "back": Touch.Back(Window); break;
                default: Console.WriteLine("[phone] actions: screen | type NAME TEXT [~] | tap NAME-or-TEXT | pick NAME INDEX | back | answer BUTTON | quit"); return true;
            }
        }
        catch (Exception ex) { Console.WriteLine($"[crash] {ex}"); }
        Loop.Settle();
        Touch.DropFocusOff(Page);
        Loop.Settle();
        return true;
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
}
