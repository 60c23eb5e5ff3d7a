// Phone stand-in: the user's finger and keyboard. Taps, typing, picking and the back button reach the
// app the way a phone delivers them: focus, text changes, return key, clicks, tap gestures, selection.
using System.Reflection;

namespace Device;

static class Touch
{
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!;
    static readonly HashSet<VisualElement> tracked = [];
    static VisualElement? focused;

    /// <summary>Lets the app's own Focus()/Unfocus() calls move the keyboard focus, as a phone's platform does.</summary>
    public static void Track(VisualElement v)
    {
        if (!tracked.Add(v)) return;
        v.FocusChangeRequested += (_, request) =>
        {
            if (request.Focus) Focus(v); else if (focused == v) Unfocus();
            request.Result = true;
        };
    }

    static void Focus(VisualElement v)
    {
        if (focused == v && v.IsFocused) return;
        Unfocus();
        focused = v;
        v.SetValue(VisualElement.IsFocusedPropertyKey, true);
    }

    public static void Unfocus()
    {
        var was = focused;
        focused = null;
        was?.SetValue(VisualElement.IsFocusedPropertyKey, false);
    }

    /// <summary>A page that is no longer shown loses the keyboard focus.</summary>
    public static void DropFocusOff(Page page)
    {
        if (focused != null && !Screen.Walk(page).Any(n => n.Element == focused)) Unfocus();
    }

    static void Say(string line) => Console.WriteLine($"[phone] {line}");

    /// <summary>The visible element named key (x:Name), else the one showing exactly that text, else containing it, else of that kind.</summary>
    static Node? Find(List<Node> nodes, string key, Func<Element, bool>? kind = null)
    {
        var candidates = nodes.Where(n => kind?.Invoke(n.Element) ?? true).ToList();
        return candidates.FirstOrDefault(n => Screen.Name(n.Element) == key)
            ?? candidates.Where(n => Matches(n.Element, key, exact: true)).OrderBy(n => n.Element is Span ? 0 : 1).FirstOrDefault()
            ?? candidates.FirstOrDefault(n => Matches(n.Element, key, exact: false))
            ?? candidates.FirstOrDefault(n => n.Element.GetType().Name == key);
    }

    static bool Matches(Element e, string key, bool exact)
    {
        var text = Screen.Text(e)?.Trim() ?? "";
        if (e is Image or ImageButton && exact && Path.GetFileNameWithoutExtension(text).Equals(key, StringComparison.OrdinalIgnoreCase)) return true;
        return text.Length > 0 && (exact ? text.Equals(key, StringComparison.OrdinalIgnoreCase) : text.Contains(key, StringComparison.OrdinalIgnoreCase));
    }

    static bool IsInput(Element e) => e is Entry or Editor or SearchBar;

    public static void Tap(Page page, string key)
    {
        var nodes = Screen.Walk(page);
        if (Find(nodes, key) is not { } node) { Say($"nothing on screen is named or shows \"{key}\""); return; }
        var e = node.Element;
        if (e is VisualElement { IsEnabled: false }) { Say($"\"{key}\" is disabled"); return; }
        if (IsInput(e)) { Focus((VisualElement)e); return; }
        Unfocus();
        switch (e)
        {
            case Button or ImageButton:
                ((IButtonController)e).SendClicked();
                return;
            case CheckBox c: c.IsChecked = !c.IsChecked; return;
            case Switch s: s.IsToggled = !s.IsToggled; return;
            case Picker p: Say($"{key} offers: {string.Join(", ", p.Items.Select((t, i) => $"{i} {t}"))} (use: pick {key} INDEX)"); return;
        }
        // The tap lands on the innermost element that listens for taps; a collection item's own row selects it.
        for (Element? at = e; at != null && at is not Page; at = at.Parent)
        {
            if (node.Item is { } item && at == item.Collection) { Select(item.Collection, item.Data); return; }
            var gestures = (at as View)?.GestureRecognizers ?? (at as GestureElement)?.GestureRecognizers;
            var taps = gestures?.OfType<TapGestureRecognizer>().ToList() ?? [];
            if (taps.Count == 0) continue;
            var sender = at as View ?? Ancestor<View>(at)!;
            foreach (var tap in taps) SendTapped.Invoke(tap, [sender, null]);
            return;
        }
        Say($"\"{key}\" does not respond to taps");
    }

    static T? Ancestor<T>(Element e) where T : Element
    {
        for (var at = e.Parent; at != null; at = at.Parent) if (at is T t) return t;
        return null;
    }

    static void Select(Element collection, object? data)
    {
        switch (collection)
        {
            case SelectableItemsView { SelectionMode: SelectionMode.Multiple } many:
                if (!many.SelectedItems.Remove(data!)) many.SelectedItems.Add(data!);
                break;
            case SelectableItemsView { SelectionMode: SelectionMode.Single } one: one.SelectedItem = data; break;
            case ListView list: list.SelectedItem = data; break;
            default: Say("that list does not select items"); break;
        }
    }

    /// <summary>type NAME TEXT: focus the field, replace its text, then press return (unless the line ends in " ~").</summary>
    public static void Type(Page page, string key, string text)
    {
        bool pressReturn = true;
        if (text == "~" || text.EndsWith(" ~")) { pressReturn = false; text = text[..^1].TrimEnd(); }
        if (text.Length >= 2 && text[0] == '"' && text[^1] == '"') text = text[1..^1];
        if (Find(Screen.Walk(page), key, IsInput) is not { Element: InputView field }) { Say($"no text field named \"{key}\" on screen"); return; }
        if (!field.IsEnabled || field.IsReadOnly) { Say($"\"{key}\" does not take text"); return; }
        Focus(field);
        field.Text = text;
        if (!pressReturn) return;
        switch (field)
        {
            case Entry entry: ((IEntryController)entry).SendCompleted(); break;
            case SearchBar search: ((ISearchBarController)search).OnSearchButtonPressed(); break;
        }
    }

    /// <summary>pick NAME INDEX: a picker's entry, or a collection's item.</summary>
    public static void Pick(Page page, string key, string index)
    {
        var nodes = Screen.Walk(page);
        if (!int.TryParse(index, out int i) || i < 0) { Say("pick NAME INDEX: INDEX is a number from 0"); return; }
        switch (Find(nodes, key, e => e is Picker or ItemsView or ListView)?.Element)
        {
            case Picker p when i < p.Items.Count: Unfocus(); p.SelectedIndex = i; break;
            case Element list when nodes.FirstOrDefault(n => n.Item?.Collection == list && n.Item.Index == i)?.Item is { } item:
                Unfocus();
                Select(list, item.Data);
                break;
            case null: Say($"no picker or list named \"{key}\" on screen"); break;
            default: Say($"\"{key}\" has no entry {i}"); break;
        }
    }

    /// <summary>The phone's back button: the page may handle it, else the shell goes back a page.</summary>
    public static void Back(Window window)
    {
        Unfocus();
        var root = window.Page!;
        if (root.SendBackButtonPressed()) return;
        Say("back on the first page: the app closes");
    }
}
