// Stand-in for the phone platform that hosts the MAUI app: the user's touches and typing, given
// as commands (tap, type, pick, ok, cancel, back, menu, open, scan).
using System.Reflection;

namespace PhoneHost
{
    public sealed partial class Phone
    {
        /// <summary>Runs one command and returns the screen once the app has settled.</summary>
        public string Do(string command)
        {
            command = (command ?? "").Trim();
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command[..space]).ToLowerInvariant();
            var rest = space < 0 ? "" : command[(space + 1)..].Trim();
            string message;
            try { message = OnUi(() => Execute(verb, rest)); }
            catch (Exception e) { message = "!! " + (e is TargetInvocationException t ? t.InnerException : e); }
            Settle();
            return (message != null ? message + "\n" : "") + Screen();
        }

        string Execute(string verb, string rest)
        {
            Render();
            var dialog = PendingAlert;
            switch (verb)
            {
                case "": case "screen": return null;
                case "ok":
                    if (dialog == null) return "?? no dialog";
                    // On an alert, ok answers true. On an action sheet, ok picks the first option,
                    // which is the destruction button when there is one, so ok on a sheet with no
                    // options answers null.
                    AnswerDialog(dialog.Options == null ? true : dialog.Options.FirstOrDefault());
                    return null;
                case "cancel":
                    if (dialog == null) return "?? no dialog";
                    AnswerDialog(dialog.Options == null ? false : dialog.Cancel);
                    return null;
            }
            if (dialog != null)
            {
                if (dialog.Options != null && (verb == "pick" || verb == "tap"))
                {
                    var option = int.TryParse(rest, out var k) && k >= 0 && k < dialog.Options.Length ? dialog.Options[k]
                        : dialog.Options.FirstOrDefault(o => string.Equals(o, rest, StringComparison.OrdinalIgnoreCase));
                    if (option == null) return "?? no option " + rest;
                    AnswerDialog(option);
                    return null;
                }
                return "?? answer the dialog first (ok / cancel)";
            }
            switch (verb)
            {
                case "tap": return Tap(rest);
                case "type": return TypeText(rest);
                case "enter":
                    switch (Find(rest))
                    {
                        case Entry en: en.SendCompleted(); return null;
                        case SearchBar s: s.OnSearchButtonPressed(); return null;
                        default: return "?? no entry " + rest;
                    }
                case "pick": return Pick(rest);
                case "back": return Back();
                case "menu":
                    var flyout = Flyout();
                    if (flyout == null) return "?? no menu here";
                    flyout.IsPresented = !flyout.IsPresented;
                    return null;
                case "open": return Open(rest);
                case "scan": return Scan(rest);
                case "quit": return null;
                default: return "?? commands: tap NAME [N [K]], type NAME TEXT, enter NAME, pick NAME N, ok, cancel, back, menu, open PAGE, scan NAME TEXT, quit";
            }
        }

        Element Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (var (n, e) in shown) if (n == name) return e;
            foreach (var (n, e) in shown) if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return e;
            // by what it shows: a button, toolbar item or tappable label with that text
            foreach (var (_, e) in shown)
                if (string.Equals((e as Button)?.Text ?? (e as ToolbarItem)?.Text ?? (e as Label)?.Text, name, StringComparison.OrdinalIgnoreCase)) return e;
            // or, with no text, by the file name of its image (glutine.png)
            foreach (var (_, e) in shown)
                if (e is Button { Text: null or "" } or ImageButton && string.Equals(Path.GetFileName(Src((e as Button)?.ImageSource ?? (e as ImageButton)?.Source)), name, StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        /// <summary>"NAME N [K]": a list and a row index (and a tappable part of the row).</summary>
        bool FindRow(string text, out Element list, out Row row, out int part)
        {
            list = null; row = null; part = -1;
            var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int take = words.Length - 1; take >= 1 && take >= words.Length - 2; take--)
            {
                if (!words.Skip(take).All(w => int.TryParse(w, out _))) continue;
                var found = Find(string.Join(' ', words.Take(take)));
                if (found == null || !rows.TryGetValue(found, out var list_rows)) continue;
                var index = int.Parse(words[take]);
                list = found;
                row = index >= 0 && index < list_rows.Count ? list_rows[index] : null;
                part = words.Length - take == 2 ? int.Parse(words[take + 1]) : -1;
                return true;
            }
            return false;
        }

        string Tap(string target)
        {
            if (FindRow(target, out var list, out var row, out var part))
            {
                if (row == null) return "?? no such row";
                if (part >= 0)
                    return part < row.Tappables.Count ? TapElement(row.Tappables[part]) : "?? no part " + part + " in the row";
                if (list is ListView lv) { lv.NotifyRowTapped(row.Index, row.Cell); return null; }
                if (HasTap(row.View)) return TapElement(row.View);
                if (list is SelectableItemsView sv && sv.SelectionMode != SelectionMode.None) { sv.SelectedItem = row.Item; return null; }
                return row.Tappables.Count > 0 ? TapElement(row.Tappables[0]) : "?? nothing to tap in the row";
            }
            var e = Find(target);
            return e == null ? "?? no element " + target : TapElement(e);
        }

        static string TapElement(Element e)
        {
            if (e is VisualElement ve && !ve.IsEnabled) return "?? disabled";
            switch (e)
            {
                case Button b: b.SendClicked(); return null;
                case ImageButton ib: ib.SendClicked(); return null;
                case Switch sw: sw.IsToggled = !sw.IsToggled; return null;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; return null;
                case RadioButton rb: rb.IsChecked = true; return null;
                case ToolbarItem t: ((IMenuItemController)t).Activate(); return null;
            }
            // a tap goes to the nearest element that takes it
            for (var p = e; p != null; p = p.Parent)
            {
                if (p is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } g)
                {
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(g, new object[] { v, null });
                    return null;
                }
                if (p is Button or ImageButton && p != e) return TapElement(p);
            }
            return "?? nothing to tap";
        }

        string TypeText(string rest)
        {
            var space = rest.IndexOf(' ');
            var name = space < 0 ? rest : rest[..space];
            var text = space < 0 ? "" : rest[(space + 1)..];
            switch (Find(name))
            {
                case InputView input when input is Entry or Editor or SearchBar:
                    if (!input.IsEnabled || input.IsReadOnly) return "?? read only";
                    // The whole text is set in one assignment, so the field sees a single change
                    // rather than one change per key as on a device keyboard.
                    input.Text = text; return null;
                case DatePicker dp: dp.Date = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture); return null;
                case null: return "?? no element " + name;
                default: return "?? not a text field: " + name;
            }
        }

        string Pick(string rest)
        {
            if (FindRow(rest, out var list, out var row, out _))
            {
                if (row == null) return "?? no such row";
                switch (list)
                {
                    case ListView lv: lv.NotifyRowTapped(row.Index, row.Cell); return null;
                    case SelectableItemsView sv: sv.SelectedItem = row.Item; return null;
                    default: return Tap(rest);
                }
            }
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && Find(words[0]) is Picker pk && int.TryParse(words[1], out var i))
            {
                if (i < 0 || i >= pk.Items.Count) return "?? no such item";
                pk.SelectedIndex = i;
                return null;
            }
            return "?? no list " + rest;
        }

        string Back()
        {
            var modal = window.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) modal.Navigation.PopModalAsync();
                return null;
            }
            var flyout = Flyout();
            if (flyout != null && flyout.IsPresented) { flyout.IsPresented = false; return null; }
            // When nothing handles back at the root, a device would close the app. This phone only
            // reports that, and the app keeps running.
            return window.Page.SendBackButtonPressed() ? null : "(the app would close)";
        }

        FlyoutPage Flyout()
        {
            for (Element e = VisiblePage(); e != null; e = e.Parent)
                if (e is FlyoutPage f) return f;
            return window.Page as FlyoutPage;
        }

        /// <summary>Opens a page of the app by its class name on the app's navigation page.</summary>
        string Open(string typeName)
        {
            var type = typeof(com.albedex.fendaria.App).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(Page).IsAssignableFrom(t));
            if (type == null) return "?? no page " + typeName;
            // The page is built with its parameterless constructor and pushed directly, a jump
            // that no tap on a device makes. A page type without such a constructor cannot be
            // opened this way.
            var page = (Page)Activator.CreateInstance(type);
            var nav = typeof(com.albedex.fendaria.App).GetProperty("NavigationPage", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as NavigationPage;
            (nav?.Navigation ?? VisiblePage().Navigation).PushAsync(page);
            return null;
        }

        /// <summary>"scan NAME TEXT": the camera reader view NAME reads a barcode holding TEXT.</summary>
        string Scan(string rest)
        {
            var space = rest.IndexOf(' ');
            if (space < 0) return "?? scan NAME TEXT";
            var view = Find(rest[..space]);
            if (view == null) return "?? no element " + rest[..space];
            var method = view.GetType().GetMethods().FirstOrDefault(m => m.Name.Contains("Detect") && m.GetParameters() is { Length: > 0 } p
                && p[0].ParameterType == typeof(string) && p.Skip(1).All(o => o.IsOptional));
            if (method == null) return "?? not a barcode reader: " + rest[..space];
            var args = new object[] { rest[(space + 1)..] }.Concat(method.GetParameters().Skip(1).Select(o => o.DefaultValue)).ToArray();
            if (method.Invoke(view, args) is false) return "?? the reader is not reading";
            return null;
        }
    }
}
