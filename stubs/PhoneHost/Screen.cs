// Stand-in for the phone platform that hosts the MAUI app: "draws" the visible page as text, each
// element addressed by the page's field that holds it, list rows drawn by their templates.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace PhoneHost
{
    public sealed partial class Phone
    {
        /// <summary>A drawn list row: its view (or cell), the item and what can be tapped in it.</summary>
        sealed class Row
        {
            public int Index;
            public object Item;
            public Cell Cell;
            public Element View;
            public List<Element> Tappables = new();
            /// <summary>Lists inside the row (a course's dishes), drawn under it.</summary>
            public List<Element> Lists = new();
        }

        Dictionary<object, string> names = new(ReferenceEqualityComparer.Instance);
        readonly List<(string Name, Element Element)> shown = new();
        readonly Dictionary<Element, List<Row>> rows = new(ReferenceEqualityComparer.Instance);
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new();
        readonly ConditionalWeakTable<Cell, object> appeared = new();
        StringBuilder sb;

        /// <summary>The current screen as text.</summary>
        public string Screen() => OnUi(Render);

        string Render()
        {
            EnablePages();
            names = new(ReferenceEqualityComparer.Instance);
            shown.Clear();
            rows.Clear();
            sb = new StringBuilder();
            var page = VisiblePage();
            if (page == null) return "(no page)\n";
            sb.AppendLine($"== {page.Title} [{page.GetType().Name}] ==");
            Collect(page, "");
            Walk(page, 0);
            foreach (var t in ToolbarItems(page))
            {
                var n = NameOf(t);
                shown.Add((n ?? t.Text, t));
                sb.AppendLine($"toolbar {n ?? ""}: \"{t.Text}\"");
            }
            var d = PendingAlert;
            if (d != null) sb.AppendLine("!! " + d);
            return sb.ToString();
        }

        static IEnumerable<ToolbarItem> ToolbarItems(Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
                if (e is Page p)
                    foreach (var t in p.ToolbarItems) yield return t;
        }

        string NameOf(object e) => names.TryGetValue(e, out var n) ? n : (e as Element)?.StyleId;

        /// <summary>Names the elements held in the fields of a page or of a view the app defines.</summary>
        void Collect(object owner, string prefix)
        {
            for (var t = owner.GetType(); t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var name = prefix + Regex.Replace(f.Name, @"^<(.*)>k__BackingField$", "$1");
                    var v = f.GetValue(owner);
                    if (v is Element or ToolbarItem) { if (!ReferenceEquals(v, owner)) names.TryAdd(v, name); }
                    else if (v is IList list && list.Count > 0 && list[0] is Element)
                        for (int i = 0; i < list.Count; i++) if (list[i] != null) names.TryAdd(list[i], $"{name}[{i}]");
                }
        }

        void Line(int depth, string name, string text)
        {
            sb.Append(' ', depth * 2);
            sb.AppendLine(name != null ? $"{name}: {text}" : text);
        }

        static bool HasTap(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string Src(ImageSource s) => s switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            null => "",
            _ => s.GetType().Name
        };

        static string LabelText(Label l) => l.Text ?? (l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : "");

        static string Flags(VisualElement v) => v.IsEnabled ? "" : " (disabled)";

        // the colour a view is drawn on (a booked day, a booked service), from itself or the first view inside it that has one
        static Color BgColor(Element e) => e is VisualElement { BackgroundColor: { Alpha: > 0 } bg } ? bg
            : ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().Select(BgColor).FirstOrDefault(c => c != null);
        static string Bg(Element e) => BgColor(e) is { } c ? $" [bg {c.ToArgbHex()}]" : "";
        // a tappable view's text drawn in another colour than black (a day of another month, greyed)
        static string Fg(Element e) => ((IVisualTreeElement)e).GetVisualTreeDescendants().OfType<Label>().FirstOrDefault()?.TextColor is { } c && c.ToArgbHex() != Colors.Black.ToArgbHex() ? $" [fg {c.ToArgbHex()}]" : "";

        void Walk(Element e, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            var name = NameOf(e);
            if (name != null || HasTap(e) || e is Button or ImageButton) shown.Add((name, e));
            if (e is not Page && e.GetType().Assembly != typeof(Element).Assembly) Collect(e, name != null ? name + "." : "");
            var tap = HasTap(e) ? " (tap)" : "";
            switch (e)
            {
                case Label l: Line(depth, name, $"\"{LabelText(l)}\"{tap}"); return;
                case Entry en: Line(depth, name, $"entry \"{en.Text}\"" + (string.IsNullOrEmpty(en.Placeholder) ? "" : $" ({en.Placeholder})") + (en.IsPassword ? " password" : "") + Flags(en)); return;
                case Editor ed: Line(depth, name, $"editor \"{ed.Text}\"" + (string.IsNullOrEmpty(ed.Placeholder) ? "" : $" ({ed.Placeholder})") + Flags(ed)); return;
                case SearchBar sbar: Line(depth, name, $"search \"{sbar.Text}\"" + (string.IsNullOrEmpty(sbar.Placeholder) ? "" : $" ({sbar.Placeholder})")); return;
                case Button b: Line(depth, name, $"button \"{b.Text}\"" + (b.ImageSource != null && string.IsNullOrEmpty(b.Text) ? " " + Src(b.ImageSource) : "") + Bg(b) + Flags(b)); return;
                case ImageButton ib: Line(depth, name, $"imagebutton {Src(ib.Source)}" + Flags(ib)); return;
                case Switch sw: Line(depth, name, "switch " + (sw.IsToggled ? "on" : "off")); return;
                case CheckBox cb: Line(depth, name, "checkbox " + (cb.IsChecked ? "[x]" : "[ ]")); return;
                case Picker pk: Line(depth, name, $"picker \"{pk.SelectedItem}\" of {pk.Items.Count}" + (string.IsNullOrEmpty(pk.Title) ? "" : $" ({pk.Title})")); return;
                case DatePicker dp: Line(depth, name, "date " + dp.Date?.ToString("yyyy-MM-dd")); return;
                case ActivityIndicator ai: if (ai.IsRunning) Line(depth, name, "activity (running)"); return;
                case Image img: if (name != null || tap != "") Line(depth, name, "image " + Src(img.Source) + tap); return;
                case WebView wv:
                    var web = wv.Source is HtmlWebViewSource h ? Regex.Replace(Regex.Replace(h.Html ?? "", "<[^>]*>", " "), @"\s+", " ").Trim() : (wv.Source as UrlWebViewSource)?.Url;
                    Line(depth, name, "web \"" + (web?.Length > 400 ? web[..400] + "..." : web) + "\""); return;
                case Microsoft.Maui.Controls.Maps.Map map:
                    Line(depth, name, $"map ({map.Pins.Count} pins)");
                    foreach (var pin in map.Pins) Line(depth + 1, null, $"pin \"{pin.Label}\" {pin.Address} ({pin.Location?.Latitude}, {pin.Location?.Longitude})");
                    return;
                case ListView lv: DrawListView(lv, name, depth); return;
                case ItemsView iv: DrawItemsView(iv, name, depth); return;
            }
            // buttons with no text in a named layout also go by the layout and their index (hsFilterAllergeni[0])
            if (e is Layout named && name != null)
                for (int i = 0; i < named.Children.Count; i++)
                    if (named.Children[i] is ImageButton or Button { Text: null or "" } && named.Children[i] is VisualElement { IsVisible: true } child)
                    {
                        shown.Add(($"{name}[{i}]", child));
                        names.TryAdd(child, $"{name}[{i}]");
                    }
            if (e is Layout layout && BindableLayout.GetItemsSource(layout) != null)
            {
                var list = new List<Row>();
                int i = 0;
                foreach (var child in layout.Children.OfType<View>())
                    list.Add(new Row { Index = i++, Item = child.BindingContext, View = child });
                DrawRows(e, name, depth, list);
                return;
            }
            var children = ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().ToList();
            if (tap != "" && children.Count > 0 && e is not Page && e.GetType().Assembly != typeof(Element).Assembly)
            {
                // a tappable view the app defines (a calendar cell, a tile) is drawn on one line
                var parts = new List<string>();
                RowText(e, new Row { View = e }, parts);
                Line(depth, name, e.GetType().Name + " \"" + string.Join(" | ", parts.Where(p => !string.IsNullOrWhiteSpace(p))) + "\"" + Bg(e) + Fg(e) + tap);
                AddNamed(e);
                return;
            }
            if ((name != null || tap != "") && children.Count == 0 && e is not Page)
            {
                var value = e.GetType().GetProperty("Text")?.GetValue(e) ?? e.GetType().GetProperty("Value")?.GetValue(e);
                Line(depth, name, e.GetType().Name + (value != null ? $" \"{value}\"" : "") + tap);
            }
            else if (tap != "") Line(depth, name, "(tap)");
            foreach (var c in children) Walk(c, depth + (tap != "" ? 1 : 0));
        }

        void AddNamed(Element e)
        {
            foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            {
                if (c is VisualElement v && !v.IsVisible) continue;
                if (NameOf(c) is { } n) shown.Add((n, c));
                AddNamed(c);
            }
        }

        void DrawListView(ListView lv, string name, int depth)
        {
            if (lv.Header is View hv) Walk(hv, depth);
            var list = new List<Row>();
            void Add(Cell cell)
            {
                // the list shows the row: its cell appears, once, as on a phone
                if (appeared.TryAdd(cell, null)) cell.SendAppearing();
                list.Add(new Row { Index = list.Count, Item = cell.BindingContext, Cell = cell, View = cell is ViewCell vc ? vc.View : cell });
            }
            var cells = lv.TemplatedItems;
            // Every cell of the list is built and drawn here, even far down a long list, unlike a
            // ListView on a phone, which creates cells only as rows scroll into view.
            for (int i = 0; i < cells.Count; i++)
            {
                if (!lv.IsGroupingEnabled) { Add(cells[i]); continue; }
                // a grouped list: the group's header, then its rows (numbered as the list numbers them)
                var group = ((ITemplatedItemsList<Cell>)cells).GetGroup(i);
                Add(group.HeaderContent);
                for (int j = 0; j < group.Count; j++) Add(group[j]);
            }
            DrawRows(lv, name, depth, list);
            if (lv.Footer is View fv) Walk(fv, depth);
        }

        void DrawItemsView(ItemsView iv, string name, int depth)
        {
            var cache = itemViews.GetOrCreateValue(iv);
            var list = new List<Row>();
            int i = 0;
            // Every item gets its view at once, made from the template and then kept per item,
            // unlike a CollectionView on a phone, which creates item views only for the items
            // scrolled into view.
            foreach (var item in iv.ItemsSource ?? Array.Empty<object>())
            {
                if (item == null || !cache.TryGetValue(item, out var view))
                {
                    var template = iv.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, iv) : iv.ItemTemplate;
                    var content = template?.CreateContent();
                    view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    iv.AddLogicalChild(view);
                    if (item != null) cache[item] = view;
                }
                list.Add(new Row { Index = i++, Item = item, View = view });
            }
            if (list.Count == 0 && iv.EmptyView != null)
            {
                if (iv.EmptyView is View ev) Walk(ev, depth); else Line(depth, name, $"\"{iv.EmptyView}\"");
            }
            DrawRows(iv, name, depth, list);
        }

        void DrawRows(Element owner, string name, int depth, List<Row> list)
        {
            rows[owner] = list;
            shown.Add((name, owner));
            Line(depth, name, $"list ({list.Count})");
            foreach (var r in list)
            {
                // fields of a row the app defines (its inner lists) are named LIST[N].FIELD
                if ((r.Cell ?? (object)r.View) is { } holder && holder.GetType().Assembly != typeof(Element).Assembly) Collect(holder, $"{name ?? "row"}[{r.Index}].");
                var parts = new List<string>();
                if (r.View is Cell c) parts.Add(c is TextCell tc ? tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " | " + tc.Detail) : c.ToString());
                else RowText(r.View, r, parts);
                Line(depth + 1, $"{name ?? "row"} {r.Index}", string.Join(" | ", parts.Where(p => !string.IsNullOrWhiteSpace(p))));
                for (int k = 0; k < r.Lists.Count; k++)
                {
                    names.TryAdd(r.Lists[k], $"{name ?? "row"}[{r.Index}].list{k}");
                    Walk(r.Lists[k], depth + 2);
                }
            }
        }

        /// <summary>The texts of a row; buttons and tappable parts are numbered {k:...} for "tap LIST N k".</summary>
        void RowText(Element e, Row row, List<string> parts)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            string Mark(string text) { row.Tappables.Add(e); return $"{{{row.Tappables.Count - 1}:{text}}}"; }
            bool tap = HasTap(e) && e != row.View;
            if (e is ListView or ItemsView && e != row.View) { row.Lists.Add(e); return; }
            switch (e)
            {
                case Label l: parts.Add(tap ? Mark(LabelText(l)) : LabelText(l)); return;
                case Button b: parts.Add(Mark(b.Text)); return;
                case ImageButton ib: parts.Add(Mark(Src(ib.Source))); return;
                case Entry en: parts.Add($"[entry \"{en.Text}\"]"); return;
                case Switch sw: parts.Add(Mark(sw.IsToggled ? "on" : "off")); return;
                case CheckBox cb: parts.Add(Mark(cb.IsChecked ? "[x]" : "[ ]")); return;
                case Image img: if (tap) parts.Add(Mark(Src(img.Source))); return;
            }
            if (tap) parts.Add(Mark("tap"));
            foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) RowText(c, row, parts);
        }
    }
}
