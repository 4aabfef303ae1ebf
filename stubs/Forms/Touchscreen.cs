// Stands in for the phone's touch screen: finds what a user sees on the front page (views by name, texts, list rows,
// the title bar, the side menu) and touches it as a finger does. Each touch runs on the main thread and returns when
// its effects have settled (replies arrived, handlers done). The host and the tests both touch the app through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace HeadlessForms
{
    public static class Touchscreen
    {
        /// <summary>The page at the front: top modal, else the navigation's current page, descending into a flyout's Detail.</summary>
        public static Page Current => Platform.FrontPage;

        /// <summary>A view of the front page by x:Name, else a field of that name on the page; then the pages holding it (and a side menu).</summary>
        public static T Find<T>(string name) where T : class
        {
            foreach (var page in Pages())
            {
                try { if (page.FindByName<object>(name) is T found) return found; } catch (InvalidOperationException) { }
                for (var t = page.GetType(); t != null; t = t.BaseType)
                    if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.GetValue(page) is T field)
                        return field;
            }
            throw new InvalidOperationException($"No {typeof(T).Name} '{name}' on {Current?.GetType().Name}");
        }

        static IEnumerable<Page> Pages()
        {
            yield return Current;
            for (var e = Current?.Parent; e != null; e = e.Parent)
            {
                if (e is MasterDetailPage m) yield return m.Master;
                if (e is FlyoutPage f) yield return f.Flyout;
                if (e is Page p) yield return p;
            }
        }

        /// <summary>The names a user reads views by: the fields (x:Name, or the field of a page built in code) of the front page and the pages holding it.</summary>
        public static Dictionary<Element, string> Names()
        {
            var names = new Dictionary<Element, string>();
            foreach (var page in Pages())
                for (var t = page.GetType(); t != null && t.Assembly != typeof(Page).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(page) is Element e && !names.ContainsKey(e)) names[e] = f.Name;
            return names;
        }

        /// <summary>The side menu of the flyout holding the front page, if it has one.</summary>
        public static Page SideMenu => Pages().Skip(1).FirstOrDefault(p => p.Parent is MasterDetailPage m && m.Master == p || p.Parent is FlyoutPage f && f.Flyout == p);

        /// <summary>The element and what shows inside it, top to bottom: visible views only, a list's rows (realised cells) after its header.</summary>
        public static List<Element> Seen(Element root)
        {
            var seen = new List<Element>();
            void Walk(Element e)
            {
                if (e is VisualElement v && !v.IsVisible) return;
                seen.Add(e);
                foreach (var child in ((IElementController)e).LogicalChildren) Walk(child);
                if (e is ListView list) foreach (var cell in Cells(list)) Walk(cell);
            }
            if (root != null) Platform.Run(() => Walk(root));
            return seen;
        }

        /// <summary>The navigation bar above the page where it shows one: its back arrow's page, if any, and its title view.</summary>
        public static (bool Shown, NavigationPage Back, View TitleView) TitleBar(Page page) =>
            page?.Parent is NavigationPage nav && NavigationPage.GetHasNavigationBar(page)
                ? (true, nav.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(page) ? nav : null, NavigationPage.GetTitleView(page))
                : (false, null, null);

        public static void Act(Action action) { Platform.Run(action); Settle(); }

        /// <summary>Runs the main thread until it is idle and no reply is still on its way.</summary>
        public static void Settle() => Platform.Settle(TimeSpan.FromMilliseconds(50), TimeSpan.FromSeconds(10));

        /// <summary>Focus the field, type the text, leave the field.</summary>
        public static void Type(string name, string text)
        {
            var input = Find<InputView>(name);
            Act(() =>
            {
                input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                input.Text = text;
                input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        public static void Click(string name) => Click(Find<View>(name));

        /// <summary>Clicks a button (also one inside a list row); a disabled button does nothing.</summary>
        public static void Click(View button)
        {
            if (button.IsEnabled) Act(() => ((IButtonController)button).SendClicked());
        }

        public static void Tap(string name) => Tap(Find<View>(name));

        /// <summary>Taps a view with a tap gesture (also one inside a list row); a disabled view does nothing.</summary>
        public static void Tap(View view)
        {
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() ?? throw new InvalidOperationException($"{view} takes no tap");
            if (view.IsEnabled) Act(() => tap.SendTapped(view));
        }

        /// <summary>Taps a tile: the named StackLayout holds the Frame that takes the tap.</summary>
        public static void TapTile(string name) => Tap(Find<StackLayout>(name).Children[0]);

        /// <summary>A finger on the n-th place (from 1) that takes a touch where this text shows, or on the view of this name:
        /// a button is clicked, a view with a tap gesture (or the one its text is on: a tile, a label) is tapped, a list row
        /// (a side-menu entry, by either text of a text cell) is tapped; "&lt;" is the title bar's back arrow.</summary>
        public static void TapText(string text, int n = 1)
        {
            var bar = TitleBar(Current);
            if (text == "<" && bar.Back != null) { Act(() => bar.Back.PopAsync()); return; }
            var names = Names();
            var touches = new Element[] { bar.TitleView, Current, SideMenu }.SelectMany(Seen)
                .Where(e => Shows(e)?.Trim() == text || e is TextCell c && c.Detail?.Trim() == text || names.TryGetValue(e, out var name) && name == text)
                .Select(Touch).Where(touch => touch != null).ToList();
            if (n < 1 || n > touches.Count) throw new InvalidOperationException($"'{text}' takes {touches.Count} touch(es) on {Current?.GetType().Name}");
            touches[n - 1]();
        }

        /// <summary>The text a user reads on a label, button, text cell or tappable image (its picture's file).</summary>
        public static string Shows(Element e) =>
            e is Label l ? l.Text ?? l.FormattedText?.ToString()
            : e is Button b ? b.Text
            : e is TextCell c ? c.Text
            : e is Image i && i.GestureRecognizers.Count > 0 ? (i.Source as FileImageSource)?.File
            : null;

        /// <summary>What a finger on this element does: the element or the nearest holding it that takes a touch, else
        /// the first inside it that does (a tile by its name); null when nothing does.</summary>
        static Action Touch(Element hit)
        {
            for (var e = hit; e != null && !(e is Page); e = e.Parent)
            {
                if (e is Button b) return () => Click(b);
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return () => Tap(v);
                if (e is Cell c && c.Parent is ListView list) return () => TapRow(list, Cells(list).IndexOf(c));
            }
            var inner = Descendants<View>(hit).FirstOrDefault(v => v is Button || v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            return inner == null ? null : Touch(inner);
        }

        /// <summary>The first visible button or label of type T showing this text, on the front page or inside within.</summary>
        public static T ByText<T>(string text, Element within = null) where T : View
        {
            T Walk(Element e) =>
                e is VisualElement v && !v.IsVisible ? null
                : e is T found && (e is Button b && b.Text == text || e is Label l && l.Text == text) ? found
                : ((IElementController)e).LogicalChildren.Select(Walk).FirstOrDefault(x => x != null);
            var root = within ?? Current;
            return Walk(root) ?? throw new InvalidOperationException($"No {typeof(T).Name} '{text}' on {root}");
        }

        /// <summary>The element and everything inside it (shown or not) that is a T, in order.</summary>
        public static IEnumerable<T> Descendants<T>(Element root) where T : Element =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Descendants<Element>)).OfType<T>();

        /// <summary>Taps the side-menu entry showing this title.</summary>
        public static void ChooseMenuItem(string title)
        {
            var list = Descendants<ListView>(SideMenu ?? throw new InvalidOperationException("No side menu")).Single();
            var cells = Cells(list);
            int index = cells.FindIndex(c => Texts(c).Contains(title));
            if (index < 0) throw new InvalidOperationException($"No side-menu entry '{title}'");
            TapRow(list, index);
        }

        /// <summary>The device's hardware back button.</summary>
        public static void PressHardwareBack() => Act(() => Application.Current.MainPage.SendBackButtonPressed());

        /// <summary>Chooses the item of a picker, or sets a date picker to the date yyyy-MM-dd.</summary>
        public static void Pick(string name, string item)
        {
            if (Find<View>(name) is DatePicker date)
            {
                if (!DateTime.TryParseExact(item, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    throw new ArgumentException($"'{item}' is not a date yyyy-MM-dd");
                Act(() => date.Date = day);
                return;
            }
            var picker = Find<Picker>(name);
            int index = picker.Items.IndexOf(item);
            if (index < 0) throw new ArgumentException($"'{item}' is not in {name}: {string.Join(", ", picker.Items)}");
            Act(() => picker.SelectedIndex = index);
        }

        /// <summary>The list's rows as realised cells (bound to their items).</summary>
        public static List<Cell> Cells(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var cells = new List<Cell>();
            Platform.Run(() => { for (int i = 0; i < ((ICollection)items).Count; i++) cells.Add(items[i]); });
            return cells;
        }

        public static void TapRow(string listName, int index) => TapRow(Find<ListView>(listName), index);

        public static void TapRow(ListView list, int index) => Act(() => list.NotifyRowTapped(index, null));

        /// <summary>The texts a user reads inside an element or cell: its visible labels (and text cells), in order.</summary>
        public static string[] Texts(Element root)
        {
            var texts = new List<string>();
            void Walk(Element e)
            {
                if (e is VisualElement v && !v.IsVisible) return;
                if (e is Label l && (l.Text ?? l.FormattedText?.ToString()) is string s) texts.Add(s);
                if (e is TextCell t) texts.AddRange(new[] { t.Text, t.Detail }.Where(x => x != null));
                foreach (var child in ((IElementController)e).LogicalChildren) Walk(child);
            }
            Walk(root);
            return texts.ToArray();
        }

        /// <summary>Presses this button of the oldest open alert or sheet.</summary>
        public static void Answer(string button) { Open().Answer(button); Settle(); }

        /// <summary>Accepts (true) or cancels (false) the oldest open alert or sheet.</summary>
        public static void Answer(bool accept) { Open().Answer(accept); Settle(); }

        public static Dialog Open() => Platform.Dialogs.FirstOrDefault(d => !d.Answered) ?? throw new InvalidOperationException("No dialog is waiting for an answer");
    }
}
