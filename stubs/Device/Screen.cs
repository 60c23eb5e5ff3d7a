// Phone stand-in: the screen. Instead of pixels it reads out what the current page shows, element by
// element; collections are built from their own item templates, as a phone's renderer would.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Device;

/// <summary>One visible element: its printed line (if it shows one) and the collection item it belongs to.</summary>
sealed record Node(Element Element, int Depth, string? Line, Item? Item);

/// <summary>An item of a collection, with the view built for it.</summary>
sealed record Item(Element Collection, object? Data, int Index, View View);

static class Screen
{
    static readonly ConditionalWeakTable<Element, List<(object? Data, View View)>> built = new();
    static readonly Dictionary<Element, string> fieldNames = [];

    public static Page CurrentPage(Window window)
    {
        var page = window.Page!;
        // A phone's shell renderer builds the page of the shown ShellContent when it first shows it.
        if (page is Shell { CurrentItem.CurrentItem.CurrentItem: IShellContentController content }) content.GetOrCreateContent();
        var modal = page.Navigation.ModalStack;
        // Only the topmost modal page is read out; pages beneath it are not printed.
        if (modal.Count > 0) page = modal[^1];
        while (true)
        {
            if (page is Shell shell && shell.CurrentPage is { } shown) page = shown;
            else if (page is NavigationPage nav && nav.CurrentPage is { } top) page = top;
            else if (page is FlyoutPage flyout && flyout.Detail is { } detail) page = detail;
            else return page;
        }
    }

    public static void Print(Page page, Alerts alerts)
    {
        Console.WriteLine($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==");
        Item? lastItem = null;
        foreach (var node in Walk(page).Where(n => n.Line != null))
        {
            string mark = "";
            if (node.Item != null)
            {
                mark = node.Item == lastItem ? "  " : IsSelected(node.Item) ? "* " : "- ";
                lastItem = node.Item;
            }
            Console.WriteLine(new string(' ', node.Depth * 2) + mark + node.Line);
        }
        foreach (var line in alerts.Lines) Console.WriteLine(line);
    }

    /// <summary>The page's visible elements in tree order.</summary>
    public static List<Node> Walk(Page page)
    {
        // Pages built in C# name their elements by fields, as x:Name does in XAML.
        fieldNames.Clear();
        foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (!field.Name.Contains('<') && field.GetValue(page) is Element named) fieldNames.TryAdd(named, field.Name);
        var nodes = new List<Node>();
        Visit(page is ContentPage cp ? cp.Content : page, 0, null, nodes);
        return nodes;
    }

    static void Visit(Element? e, int depth, Item? item, List<Node> nodes)
    {
        // A hidden element is skipped together with its whole subtree, so nothing inside it is
        // printed or can be found by name or text.
        if (e is null || e is VisualElement { IsVisible: false }) return;
        string? line = Describe(e);
        nodes.Add(new Node(e, depth, line, item));
        int inner = line != null ? depth + 1 : depth;
        if (e is Label { FormattedText: { } text })
            foreach (var span in text.Spans) nodes.Add(new Node(span, inner, null, item));
        if (e is ItemsView or ListView)
        {
            var items = Build(e);
            for (int i = 0; i < items.Count; i++)
                Visit(items[i].View, inner, new Item(e, items[i].Data, i, items[i].View), nodes);
            if (items.Count == 0 && e is ItemsView { EmptyView: { } empty })
                Visit(empty as View ?? new Label { Text = empty.ToString() }, inner, item, nodes);
            return;
        }
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            Visit(child, inner, item, nodes);
    }

    /// <summary>The collection's item views, each made from its item template with the item as binding context.</summary>
    static List<(object? Data, View View)> Build(Element collection)
    {
        var (source, template) = collection switch
        {
            ItemsView iv => (iv.ItemsSource, iv.ItemTemplate),
            ListView lv => (lv.ItemsSource, lv.ItemTemplate),
            _ => (null, null),
        };
        var data = source?.Cast<object?>().ToList() ?? [];
        var cache = built.GetValue(collection, _ => []);
        for (int i = 0; i < data.Count; i++)
        {
            // A view is rebuilt only where the item at that index no longer Equals the cached one,
            // so an item changed in place keeps its earlier view; cached views past the end of the
            // data are dropped afterwards.
            if (i < cache.Count && Equals(cache[i].Data, data[i])) continue;
            var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(data[i], collection) : template;
            var content = chosen?.CreateContent();
            if (content is Cell c) { c.Parent = collection; c.BindingContext = data[i]; }
            // Content that is neither a View, a ViewCell nor a TextCell, including a missing
            // template, becomes a Label of the item's ToString.
            View view = content switch
            {
                View v => v,
                ViewCell cell => cell.View,
                TextCell cell => new Label { Text = string.Join(" | ", new[] { cell.Text, cell.Detail }.Where(t => !string.IsNullOrEmpty(t))) },
                _ => new Label { Text = data[i]?.ToString() },
            };
            view.Parent = collection;
            view.BindingContext = data[i];
            foreach (var v in view.GetVisualTreeDescendants().OfType<VisualElement>().Append(view)) Touch.Track(v);
            if (i < cache.Count) cache[i] = (data[i], view); else cache.Add((data[i], view));
        }
        if (cache.Count > data.Count) cache.RemoveRange(data.Count, cache.Count - data.Count);
        return cache;
    }

    public static bool IsSelected(Item item) => item.Collection switch
    {
        SelectableItemsView s => s.SelectionMode == SelectionMode.Multiple
            ? s.SelectedItems?.Contains(item.Data) == true
            : s.SelectionMode == SelectionMode.Single && item.Data != null && Equals(s.SelectedItem, item.Data),
        ListView lv => item.Data != null && Equals(lv.SelectedItem, item.Data),
        _ => false,
    };

    public static string? Name(Element e) => !string.IsNullOrEmpty(e.StyleId) ? e.StyleId : fieldNames.GetValueOrDefault(e);

    /// <summary>The text a user sees on the element (for finding it by text), or null.</summary>
    public static string? Text(Element e) => e switch
    {
        Label l => Show(l.FormattedText is { } f ? string.Concat(f.Spans.Select(s => s.Text)) : l.Text),
        Span s => Show(s.Text),
        Button b => Show(b.Text),
        ImageButton ib => Source(ib.Source),
        Image img => Source(img.Source),
        InputView iv => Show(iv.Placeholder),
        Picker p => Show(p.Title),
        _ => null,
    };

    static string? Describe(Element e)
    {
        string? value = e switch
        {
            Label => Text(e) is { Length: > 0 } t ? t : Name(e) != null ? "\"\"" : null,
            Entry or Editor or SearchBar => Typed((InputView)e),
            Button b => Show(b.Text),
            ImageButton or Image => Text(e),
            Picker p => $"{(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : $"({p.Title})")} [{string.Join(", ", p.Items)}]",
            WebView { Source: UrlWebViewSource u } => u.Url,
            WebView { Source: HtmlWebViewSource } => "(html)",
            CheckBox c => c.IsChecked ? "[x]" : "[ ]",
            Switch s => s.IsToggled ? "on" : "off",
            ActivityIndicator { IsRunning: true } => "running",
            ItemsView or ListView => $"{Build(e).Count} items",
            _ => null,
        };
        if (value is null) return null;
        var kind = e.GetType().Name;
        if (e is VisualElement { IsEnabled: false }) value += " [disabled]";
        return $"{kind}{(Name(e) is { } n ? "#" + n : "")}: {value}";
    }

    static string Typed(InputView v)
    {
        // A password field prints one asterisk per character, e.g. "abc" as "***", never the typed
        // text.
        var text = v is Entry { IsPassword: true } ? new string('*', v.Text?.Length ?? 0) : Show(v.Text);
        var line = $"\"{text}\"";
        if (!string.IsNullOrEmpty(v.Placeholder)) line += $" (placeholder: {Show(v.Placeholder)})";
        return v.IsFocused ? line + " [focused]" : line;
    }

    static string? Source(ImageSource? source) => source switch
    {
        FileImageSource f => f.File,
        UriImageSource u => u.Uri?.ToString(),
        FontImageSource g => Show(g.Glyph),
        null => null,
        _ => source.ToString(),
    };

    /// <summary>Icon-font glyphs (private use characters) show as &lt;icon:f002&gt;.</summary>
    static string Show(string? text) => string.Concat((text ?? "").Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"<icon:{(int)c:x4}>" : c.ToString()));
}
