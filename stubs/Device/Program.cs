// Phone stand-in: the phone itself. Starts the app as a phone would and reads the user's actions from
// standard input, one a line (see Phone.cs).
using System.Collections.Concurrent;
using Device;

var phone = new Phone();

var lines = new ConcurrentQueue<string?>();
new Thread(() =>
{
    string? line;
    do { line = Console.ReadLine(); lines.Enqueue(line); phone.Loop.Wake(); } while (line != null);
}) { IsBackground = true }.Start();

while (phone.Loop.WaitFor(() => lines.TryDequeue(out var l) ? new[] { l } : null)[0] is { } line && phone.Do(line)) { }
return 0;
