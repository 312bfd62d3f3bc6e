// Stands in for the phone platform: the phone's display. Where a renderer would draw the page,
// the host reads the shown page's visual tree and writes it as text lines, numbering what can be
// touched.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace meltetix.Host
{
    /// <summary>
    /// Something on the screen that can be touched, with the number the screen shows for it.
    /// </summary>
    public class ScreenItem
    {
        public int Number { get; internal set; }
        /// <summary>entry, editor, search, button, imagebutton, tap, row, action, switch, checkbox, signature, clear (the pad's clear button), select (a CollectionView item), background (a tap outside the popup).</summary>
        public string Kind { get; internal set; }
        /// <summary>The item's line as shown, without its number.</summary>
        public string Text { get; internal set; }
        /// <summary>The view (or the cell, or the menu item) behind the item.</summary>
        public object Element { get; internal set; }

        internal ListView List;
        internal int Group;
        internal int Index;
        internal ItemsView Items;
        internal object Item;

        public override string ToString()
        {
            return "[" + Number + "] " + Text;
        }
    }

    /// <summary>
    /// What the screen showed at one moment: its lines and its numbered items.
    /// </summary>
    public class ScreenSnapshot
    {
        /// <summary>page, modal or popup.</summary>
        public string Kind { get; internal set; }
        public string Title { get; internal set; }
        /// <summary>The shown page's class name.</summary>
        public string PageType { get; internal set; }
        public Page Page { get; internal set; }
        public List<string> Lines { get; } = new List<string>();
        public List<ScreenItem> Items { get; } = new List<ScreenItem>();
        public List<Dialog> Dialogs { get; } = new List<Dialog>();
        /// <summary>The lists shown, in screen order.</summary>
        public List<ListView> Lists { get; } = new List<ListView>();

        /// <summary>The item with that number, or null.</summary>
        public ScreenItem this[int number] => Items.FirstOrDefault(i => i.Number == number);

        /// <summary>The first item whose text contains the text (ignoring case), or null.</summary>
        public ScreenItem Find(string text)
        {
            return Items.FirstOrDefault(i => i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>True when a line of the screen contains the text (ignoring case).</summary>
        public bool Shows(string text)
        {
            return Lines.Any(l => l.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public string Text => string.Join(Environment.NewLine, Lines);

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Reads the screen: the top popup, else the top modal page, else the navigation's current page.
    /// </summary>
    public static class Screen
    {
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static readonly ConditionalWeakTable<Cell, object> appearedCells = new ConditionalWeakTable<Cell, object>();
        static readonly ConditionalWeakTable<VisualElement, object> focusable = new ConditionalWeakTable<VisualElement, object>();
        static readonly FieldInfo isFocusedKey = typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>The last screen read: the numbers of `tap`, `type` and `draw` refer to it.</summary>
        public static ScreenSnapshot Last { get; private set; }

        /// <summary>A new app start: the last screen read is gone.</summary>
        internal static void Forget()
        {
            Last = null;
        }

        /// <summary>Reads the screen now (on the UI thread) and keeps it as Last.</summary>
        public static ScreenSnapshot Read()
        {
            var snapshot = Phone.Ui.Invoke(() => ReadOnUi());
            Last = snapshot;
            return snapshot;
        }

        /// <summary>The shown page and how it is shown (page, modal, popup); null before the app has a page.</summary>
        public static Page TopPage(out string kind)
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                kind = "popup";
                return popups[popups.Count - 1];
            }
            kind = "page";
            var app = Application.Current;
            if (app == null || app.MainPage == null)
                return null;
            var modals = app.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                kind = "modal";
                return Shown(modals[modals.Count - 1]);
            }
            return Shown(app.MainPage);
        }

        /// <summary>The page shown by a page that contains pages (its current page).</summary>
        public static Page Shown(Page page)
        {
            while (page is IPageContainer<Page> container && container.CurrentPage != null && container.CurrentPage != page)
                page = container.CurrentPage;
            if (page is FlyoutPage flyout && flyout.Detail != null)
                return Shown(flyout.Detail);
            return page;
        }

        static ScreenSnapshot ReadOnUi()
        {
            Phone.SyncPages();
            var snapshot = new ScreenSnapshot();
            var page = TopPage(out string kind);
            snapshot.Kind = kind;
            snapshot.Page = page;
            if (page == null)
            {
                snapshot.Lines.Add("=== (no page) ===");
            }
            else
            {
                snapshot.Title = page.Title;
                snapshot.PageType = page.GetType().Name;
                var head = kind == "page" ? "" : kind + ": ";
                snapshot.Lines.Add("=== " + head + (string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ") + "[" + snapshot.PageType + "] ===");
                var lines = new List<Line>();
                var walker = new Walker(snapshot);
                walker.Walk(page, lines);
                if (page is PopupPage popup)
                {
                    var outside = new ScreenItem { Number = snapshot.Items.Count + 1, Kind = "background", Element = popup, Text = "outside the popup" };
                    snapshot.Items.Add(outside);
                    lines.Add(new Line { Text = outside.Text, Item = outside });
                }
                foreach (var line in lines)
                    snapshot.Lines.Add(new string(' ', 2 + line.Indent * 2) + (line.Item != null ? "[" + line.Item.Number + "] " : "") + line.Text);
            }
            foreach (var dialog in Dialogs.Open)
            {
                snapshot.Dialogs.Add(dialog);
                snapshot.Lines.Add("--- " + dialog);
            }
            return snapshot;
        }

        class Line
        {
            public string Text;
            public int Indent;
            public ScreenItem Item;
        }

        class Walker
        {
            readonly ScreenSnapshot _snapshot;

            public Walker(ScreenSnapshot snapshot)
            {
                _snapshot = snapshot;
            }

            ScreenItem NewItem(string kind, object element)
            {
                var item = new ScreenItem { Number = _snapshot.Items.Count + 1, Kind = kind, Element = element };
                _snapshot.Items.Add(item);
                return item;
            }

            void AddItem(List<Line> into, ScreenItem item, string text, int indent = 0)
            {
                item.Text = text;
                into.Add(new Line { Text = text, Item = item, Indent = indent });
            }

            static void AddText(List<Line> into, string text, int indent = 0)
            {
                if (!string.IsNullOrWhiteSpace(text))
                    into.Add(new Line { Text = text.Replace("\r", "").Replace("\n", " / ").Trim(), Indent = indent });
            }

            public void Walk(Element element, List<Line> into)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                    return;

                if (element is View view && !(element is Button) && !(element is ImageButton)
                    && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    var item = NewItem("tap", view);
                    var inner = new List<Line>();
                    WalkOwn(element, inner);
                    Group(into, item, "tap: " + Name(view, inner), inner);
                    return;
                }
                WalkOwn(element, into);
            }

            /// <summary>
            /// A touchable thing with content: when the content has nothing touchable, its texts
            /// join the item's line; otherwise they follow it, indented.
            /// </summary>
            void Group(List<Line> into, ScreenItem item, string head, List<Line> inner)
            {
                if (inner.All(l => l.Item == null))
                {
                    var texts = inner.Select(l => l.Text).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                    if (texts.Count > 0 && head.EndsWith(texts[0]))
                        texts.RemoveAt(0);
                    AddItem(into, item, texts.Count > 0 ? head + (head.EndsWith(":") ? " " : " | ") + string.Join(" | ", texts) : head);
                }
                else
                {
                    AddItem(into, item, head);
                    var first = inner.FirstOrDefault(l => l.Item == null && !string.IsNullOrWhiteSpace(l.Text));
                    if (first != null && head.EndsWith(": " + first.Text))
                        inner.Remove(first);
                    foreach (var line in inner)
                    {
                        line.Indent++;
                        into.Add(line);
                    }
                }
            }

            void WalkOwn(Element element, List<Line> into)
            {
                switch (element)
                {
                    case Page page:
                        foreach (var child in ((IPageController)page).InternalChildren)
                            Walk(child, into);
                        return;
                    case Label label:
                        AddText(into, label.FormattedText != null
                            ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                            : label.Text);
                        return;
                    case Entry entry:
                        Focusable(entry);
                        AddItem(into, NewItem("entry", entry), "entry" + Hint(entry.Placeholder) + ": " + Shown(entry.Text, entry.IsPassword) + States(entry));
                        return;
                    case Editor editor:
                        Focusable(editor);
                        AddItem(into, NewItem("editor", editor), "editor" + Hint(editor.Placeholder) + ": " + (editor.Text ?? "") + States(editor));
                        return;
                    case SearchBar search:
                        Focusable(search);
                        AddItem(into, NewItem("search", search), "search" + Hint(search.Placeholder) + ": " + (search.Text ?? "") + States(search));
                        return;
                    case Button button:
                        AddItem(into, NewItem("button", button), "button " + (string.IsNullOrWhiteSpace(button.Text) ? SourceName(button.ImageSource) : button.Text.Trim()) + States(button));
                        return;
                    case ImageButton imageButton:
                        AddItem(into, NewItem("imagebutton", imageButton), "image button " + Name(imageButton, null) + States(imageButton));
                        return;
                    case Switch toggle:
                        AddItem(into, NewItem("switch", toggle), "switch " + (toggle.IsToggled ? "on" : "off") + States(toggle));
                        return;
                    case CheckBox check:
                        AddItem(into, NewItem("checkbox", check), "checkbox " + (check.IsChecked ? "[x]" : "[ ]") + States(check));
                        return;
                    case ActivityIndicator indicator:
                        if (indicator.IsRunning)
                            AddText(into, "(busy...)");
                        return;
                    case SignaturePad.Forms.SignaturePadView pad:
                        AddItem(into, NewItem("signature", pad), "signature pad" + Hint(pad.CaptionText) + ": " + StandIns.StrokeCount(pad) + " strokes" + States(pad));
                        if (!pad.IsBlank)
                            AddItem(into, NewItem("clear", pad), "button " + (string.IsNullOrEmpty(pad.ClearText) ? "clear" : pad.ClearText) + " (signature pad)", 1);
                        return;
                    case Xamarin.Forms.Maps.Map map:
                        AddText(into, "map" + (map.VisibleRegion == null ? "" : " at " + map.VisibleRegion.Center) + ": "
                            + (map.Pins.Count == 0 ? "no pins" : string.Join("; ", map.Pins.Select(p => "pin " + p.Label + " " + p.Position))));
                        return;
                    case ListView list:
                        WalkList(list, into);
                        return;
                    case ItemsView items:
                        WalkItems(items, into);
                        return;
                    case Layout layout:
                        foreach (var child in ((ILayoutController)layout).Children)
                            Walk(child, into);
                        return;
                }
            }

            void WalkList(ListView list, List<Line> into)
            {
                var controller = (IListViewController)list;
                _snapshot.Lists.Add(list);
                if (controller.HeaderElement != null)
                    Walk(controller.HeaderElement, into);
                var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                var rows = new List<Line>();
                if (list.IsGroupingEnabled)
                {
                    for (int g = 0; g < templated.Count; g++)
                    {
                        var group = templated.GetGroup(g);
                        WalkCell(list, templated[g], rows, null);
                        for (int i = 0; i < group.Count; i++)
                            WalkCell(list, group[i], rows, (g, i));
                    }
                }
                else
                {
                    for (int i = 0; i < templated.Count; i++)
                        WalkCell(list, templated[i], rows, (0, i));
                }
                if (rows.Count == 0)
                    AddText(into, "(empty list)");
                into.AddRange(rows);
                if (controller.FooterElement != null)
                    Walk(controller.FooterElement, into);
            }

            void WalkCell(ListView list, Cell cell, List<Line> into, (int group, int index)? position)
            {
                if (cell == null)
                    return;
                // A device sends CellAppearing as a row comes into view, and again after it has
                // scrolled away and back. Here each cell gets it once, on the first read that
                // reaches it, whether or not the row would fit on the screen. CellDisappearing is
                // never sent.
                if (!appearedCells.TryGetValue(cell, out _))
                {
                    appearedCells.Add(cell, null);
                    list.SendCellAppearing(cell);
                }
                ScreenItem item = null;
                if (position != null)
                {
                    item = NewItem("row", cell);
                    item.List = list;
                    item.Group = position.Value.group;
                    item.Index = position.Value.index;
                    item.Item = cell.BindingContext;
                }
                var inner = new List<Line>();
                switch (cell)
                {
                    case ViewCell viewCell:
                        if (viewCell.View != null)
                            Walk(viewCell.View, inner);
                        break;
                    case TextCell textCell:
                        AddText(inner, textCell.Text);
                        AddText(inner, textCell.Detail);
                        break;
                    case SwitchCell switchCell:
                        AddText(inner, switchCell.Text + ": " + (switchCell.On ? "on" : "off"));
                        break;
                    case EntryCell entryCell:
                        AddText(inner, entryCell.Label + ": " + entryCell.Text);
                        break;
                }
                if (position == null)
                {
                    // a group header
                    foreach (var line in inner)
                        into.Add(line);
                    return;
                }
                Group(into, item, "row" + (cell.IsEnabled ? "" : " (disabled)") + ":", inner);
                foreach (var action in cell.ContextActions)
                    AddItem(into, NewItem("action", action), "action: " + action.Text + (action.IsEnabled ? "" : " (disabled)"), 1);
            }

            void WalkItems(ItemsView items, List<Line> into)
            {
                var source = items.ItemsSource;
                // A device's CollectionView builds views only for the items in view and reuses
                // them while scrolling. Here one view is built for every item, keyed by the item's
                // reference. The view is kept across reads and dropped once that item is no longer
                // in ItemsSource.
                var views = itemViews.GetValue(items, _ => new Dictionary<object, View>(ReferenceEqualityComparer.Instance));
                var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
                int count = 0;
                if (source != null)
                {
                    foreach (var element in source)
                    {
                        count++;
                        if (element == null)
                            continue;
                        seen.Add(element);
                        if (!views.TryGetValue(element, out View view))
                        {
                            view = CreateItemView(items, element);
                            views[element] = view;
                        }
                        var item = NewItem("select", element);
                        item.Items = items;
                        item.Item = element;
                        var inner = new List<Line>();
                        if (view != null)
                            Walk(view, inner);
                        else
                            AddText(inner, element.ToString());
                        Group(into, item, "item:", inner);
                    }
                }
                foreach (var gone in views.Keys.Where(k => !seen.Contains(k)).ToList())
                    views.Remove(gone);
                if (count == 0)
                {
                    if (items.EmptyView is View emptyView)
                        Walk(emptyView, into);
                    else if (items.EmptyView != null)
                        AddText(into, items.EmptyView.ToString());
                    else
                        AddText(into, "(empty list)");
                }
            }

            static View CreateItemView(ItemsView items, object element)
            {
                var template = items.ItemTemplate;
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(element, items);
                if (template == null)
                    return null;
                var content = template.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                    return null;
                view.BindingContext = element;
                view.Parent = items;
                return view;
            }

            /// <summary>The name of a touchable view: its texts, else its ids, else its image.</summary>
            static string Name(View view, List<Line> inner)
            {
                if (inner != null)
                {
                    var first = inner.FirstOrDefault(l => l.Item == null && !string.IsNullOrWhiteSpace(l.Text));
                    if (first != null)
                        return first.Text;
                }
                if (!string.IsNullOrEmpty(view.AutomationId))
                    return view.AutomationId;
                if (!string.IsNullOrEmpty(view.ClassId))
                    return view.ClassId;
                if (!string.IsNullOrEmpty(view.StyleId))
                    return view.StyleId;
                var sourceProperty = view.GetType().GetProperty("Source");
                if (sourceProperty != null && typeof(ImageSource).IsAssignableFrom(sourceProperty.PropertyType))
                {
                    var name = SourceName((ImageSource)sourceProperty.GetValue(view));
                    if (!string.IsNullOrEmpty(name))
                        return name;
                }
                foreach (var element in ((IElementController)view).Descendants())
                {
                    var name = element is Image image ? SourceName(image.Source)
                        : element is ImageButton button ? SourceName(button.Source) : null;
                    if (!string.IsNullOrEmpty(name))
                        return name;
                }
                return view.GetType().Name;
            }

            static string SourceName(ImageSource source)
            {
                switch (source)
                {
                    case FileImageSource file:
                        return System.IO.Path.GetFileName(file.File);
                    case UriImageSource uri:
                        return uri.Uri?.ToString();
                    case FontImageSource font:
                        return font.Glyph;
                    case null:
                        return "";
                    default:
                        return "(image)";
                }
            }

            static string Hint(string placeholder)
            {
                return string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")";
            }

            static string Shown(string text, bool password)
            {
                if (text == null)
                    return "";
                return password ? new string('*', text.Length) : text;
            }

            static string States(VisualElement element)
            {
                return (element.IsEnabled ? "" : " (disabled)") + (element.IsFocused ? " (focused)" : "");
            }
        }

        /// <summary>
        /// Lets Focus() work on a text field as a platform does: the field gets the focus and
        /// raises Focused; Unfocus() takes it away.
        /// </summary>
        internal static void Focusable(VisualElement element)
        {
            if (focusable.TryGetValue(element, out _))
                return;
            focusable.Add(element, null);
            // A device's renderer answers a focus request through the native control, and the
            // answer can be a refusal. Here every Focus() and Unfocus() request succeeds:
            // IsFocused is set at once and Result is always true.
            element.FocusChangeRequested += (sender, args) =>
            {
                SetFocused(element, args.Focus);
                args.Result = true;
            };
        }

        internal static void SetFocused(VisualElement element, bool focused)
        {
            if (element.IsFocused == focused)
                return;
            ((IElementController)element).SetValueFromRenderer((BindablePropertyKey)isFocusedKey.GetValue(null), focused);
        }
    }
}
