// Stand-in for the Xamarin.Forms renderer: draws the page on top as lines of text, in the order a person would
// read it, and remembers for each line what a tap on it does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Obvodor.Host
{
    public partial class Phone
    {
        /// <summary>
        /// One line of the screen and the view it shows; Tap is what a tap on it does (null: nothing).
        /// </summary>
        internal class Line
        {
            public string Text;
            public Element Element;
            public Action Tap;
        }

        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        Dictionary<char, string> icons;
        readonly HashSet<View> hooked = new HashSet<View>();
        View openPicker;
        List<Line> lines;
        bool bullet, mark;

        /// <summary>
        /// The screen as text.
        /// </summary>
        public string Screen() => string.Join("\n", Render().Select(l => l.Text)) + "\n";

        /// <summary>
        /// The pages from the one on top (popup, else modal, else main page) down to the page shown inside it.
        /// </summary>
        List<Page> TopChain()
        {
            var chain = new List<Page>();
            for (var page = (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? BasePage(); page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        internal List<Line> Render()
        {
            lines = new List<Line>();
            var chain = TopChain();
            if (chain.Count == 0)
                return lines;
            var leaf = chain.Last();
            Add($"== {Icons(leaf.Title)} ({Regex.Replace(leaf.GetType().Name, "`.*", "")}) ==", leaf, null, "");
            foreach (var page in chain)
            {
                if (NavigationPage.GetTitleView(page) is View titleView)
                    Walk(titleView, "", null);
                foreach (var item in page.ToolbarItems)
                    Add($"[{Icons(item.Text) ?? SourceText(item.IconImageSource)}] (toolbar){(item.IsEnabled ? "" : " (disabled)")}", item, () => ((IMenuItemController)item).Activate(), "");
                if (page is TabbedPage tabs)
                    Add("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"*{Icons(c.Title)}*" : Icons(c.Title))), tabs, null, "");
            }
            if (leaf is ContentPage content && content.Content != null)
                Walk(content.Content, "", null);
            if (openPicker != null)
                Add($"-- {FieldName(openPicker, null)} is open: pick its value, or back --", null, null, "");
            if (dialogs.Count > 0)
                AddDialog(dialogs[0]);
            return lines;
        }

        /// <summary>
        /// The picker's renderer opens its dialog when the app focuses the picker (a hidden one too); picking a value
        /// or back closes it (unfocuses the picker).
        /// </summary>
        void OpenOnFocus(View picker)
        {
            if (!hooked.Add(picker))
                return;
            picker.FocusChangeRequested += (sender, e) =>
            {
                picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
                openPicker = e.Focus ? picker : openPicker == picker ? null : openPicker;
                e.Result = true;
            };
        }

        void AddDialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments a:
                    Add($"-- alert: {a.Title} --", null, null, "");
                    Add(a.Message, null, null, "");
                    Add(string.Join(" ", new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => $"[{b}]")), null, null, "");
                    break;
                case ActionSheetArguments s:
                    Add($"-- choose: {s.Title} --", null, null, "");
                    foreach (var button in new[] { s.Destruction }.Concat(s.Buttons ?? new string[0]).Append(s.Cancel).Where(b => b != null))
                        Add($"[{button}]", null, null, "");
                    break;
                case PromptArguments p:
                    Add($"-- prompt: {p.Title} --", null, null, "");
                    Add(p.Message, null, null, "");
                    Add(string.IsNullOrEmpty(p.Placeholder + p.InitialValue) ? null : $"<{p.Placeholder} = {p.InitialValue}>", null, null, "");
                    Add($"[{p.Accept}] [{p.Cancel}]  (answer TEXT, or answer {p.Cancel})", null, null, "");
                    break;
            }
        }

        void Add(string text, Element element, Action tap, string indent)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            if (bullet)
                indent = indent.Substring(0, indent.Length - 2) + "- ";
            lines.Add(new Line { Text = indent + Regex.Replace(text.Trim(), @"\s*\n\s*", " / ") + (mark ? " (tap)" : ""), Element = element, Tap = tap });
            bullet = mark = false;
        }

        void Walk(Element element, string indent, Action tap)
        {
            if (element is Picker || element is DatePicker || element is TimePicker)
                OpenOnFocus((View)element);
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0) && element != openPicker)
                return;
            var outerMark = mark;
            // Only the first TapGestureRecognizer on a view is used, and a single tap fires it
            // whatever its NumberOfTapsRequired, unlike Xamarin.Forms, where a recognizer that
            // needs two taps fires only on a double tap; any further recognizers on the same view
            // are never fired here.
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture)
            {
                tap = () => gesture.SendTapped(view);
                mark = true;
            }
            switch (element)
            {
                case Label label:
                    Add(Icons(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.UpdateFormsText(label.Text, label.TextTransform)), label, tap, indent);
                    break;
                case Button button:
                    Add($"[{Icons(button.Text)}]{(button.IsEnabled ? "" : " (disabled)")}", button, () => TapButton(button), indent);
                    break;
                case ImageButton button:
                    Add($"[{SourceText(button.Source)}]{(button.IsEnabled ? "" : " (disabled)")}", button, () => ((IButtonController)button).SendClicked(), indent);
                    break;
                case Entry entry:
                    Add($"<{FieldName(entry, entry.Placeholder)} = {(entry.IsPassword ? new string('•', entry.Text?.Length ?? 0) : entry.Text)}>", entry, tap, indent);
                    break;
                case Editor editor:
                    Add($"<{FieldName(editor, editor.Placeholder)} = {editor.Text}>", editor, tap, indent);
                    break;
                case SearchBar search:
                    Add($"<search {FieldName(search, search.Placeholder)} = {search.Text}>", search, tap, indent);
                    break;
                case Switch toggle:
                    Add($"({(toggle.IsToggled ? "on" : "off")}) {NearText(toggle)}", toggle, tap, indent);
                    break;
                case CheckBox check:
                    Add($"({(check.IsChecked ? "x" : " ")}) {NearText(check)}", check, tap, indent);
                    break;
                case Picker picker:
                    Add($"<{FieldName(picker, picker.Title)} ▾ {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "")}>", picker, tap, indent);
                    break;
                case DatePicker date:
                    Add($"<date {date.Date.ToString(date.Format)}>", date, tap, indent);
                    break;
                case TimePicker time:
                    Add($"<time {DateTime.Today.Add(time.Time).ToString(time.Format)}>", time, tap, indent);
                    break;
                case Image image:
                    Add(image.Source == null ? null : $"(image {SourceText(image.Source)})", image, tap, indent);
                    break;
                case WebView web:
                    // A URL source shows only its address. An HTML source shows only its text:
                    // script and style blocks and all tags become line breaks, runs of spaces and
                    // tabs become one space, and just the first three non-blank lines appear, each
                    // HTML-decoded. A real WebView renders the whole page.
                    if (web.Source is UrlWebViewSource url)
                        Add($"(web {url.Url})", web, tap, indent);
                    else if (web.Source is HtmlWebViewSource html)
                        foreach (var text in Regex.Replace(Regex.Replace(html.Html ?? "", @"<(script|style)[\s\S]*?</\1>|<[^>]+>", "\n"), @"[ \t]+", " ").Split('\n').Where(t => t.Trim().Length > 0).Take(3))
                            Add($"(web) {System.Net.WebUtility.HtmlDecode(text)}", web, tap, indent);
                    break;
                case ActivityIndicator busy:
                    Add(busy.IsRunning ? "(loading…)" : null, busy, null, indent);
                    break;
                case ListView list:
                    WalkListView(list, indent, tap);
                    break;
                case TableView table:
                    for (var i = 0; i < table.Root.Count; i++)
                    {
                        Add(table.Root[i].Title, null, null, indent);
                        for (var j = 0; j < table.Root[i].Count; j++)
                        {
                            var (section, row) = (i, j);
                            WalkCell(table.Root[i][j], indent, () => ((ITableViewController)table).Model.RowSelected(section, row));
                        }
                    }
                    break;
                case ItemsView items:
                    WalkItemsView(items, indent, tap);
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        Walk(child, indent, tap);
                    break;
            }
            mark = outerMark && mark;
        }

        void WalkListView(ListView list, string indent, Action tap)
        {
            var controller = (IListViewController)list;
            WalkHeader(controller.HeaderElement, null, indent, tap);
            ITemplatedItemsList<Cell> templated = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    if (group.HeaderContent != null)
                        WalkCell(group.HeaderContent, indent, null);
                    for (var i = 0; i < group.Count; i++)
                    {
                        var (groupIndex, index, cell) = (g, i, group[i]);
                        bullet = true;
                        WalkCell(cell, indent + "  ", () => list.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++)
                {
                    var (index, cell) = (i, templated[i]);
                    bullet = true;
                    WalkCell(cell, indent + "  ", () => list.NotifyRowTapped(index, cell));
                }
            }
            bullet = false;
            WalkHeader(controller.FooterElement, null, indent, tap);
        }

        void WalkCell(Cell cell, string indent, Action tap)
        {
            if (!cell.IsEnabled)
                tap = null;
            switch (cell)
            {
                case SwitchCell toggle:
                    Add($"({(toggle.On ? "on" : "off")}) {toggle.Text}", toggle, tap, indent);
                    break;
                case EntryCell entry:
                    Add($"<{entry.Label} {entry.Placeholder} = {entry.Text}>", entry, tap, indent);
                    break;
                case TextCell text:
                    Add(Icons(string.Join(" · ", new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrWhiteSpace(t)))), text, tap, indent);
                    break;
                case ViewCell viewCell when viewCell.View != null:
                    Walk(viewCell.View, indent, tap);
                    break;
            }
            bullet = false;
        }

        /// <summary>
        /// A header or footer: a view, or an object drawn through its template.
        /// </summary>
        void WalkHeader(object header, DataTemplate template, string indent, Action tap)
        {
            if (header is View view)
                Walk(view, indent, tap);
            else if (header != null && template != null)
                Walk(ItemView(null, header, template), indent, tap);
            else
                Add(header?.ToString(), null, tap, indent);
        }

        /// <summary>
        /// A collection or carousel view: each item built through its template (kept per item, as a renderer keeps
        /// its cells); a tap selects the item.
        /// </summary>
        void WalkItemsView(ItemsView items, string indent, Action tap)
        {
            var structured = items as StructuredItemsView;
            WalkHeader(structured?.Header, structured?.HeaderTemplate, indent, tap);
            // Every item of the source is built and drawn on each render, however long the list,
            // while a platform CollectionView builds only the items in view.
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
                WalkHeader(items.EmptyView, items.EmptyViewTemplate, indent, tap);
            foreach (var entry in source)
            {
                var groups = (items as GroupableItemsView)?.IsGrouped == true && entry is IEnumerable group ? group.Cast<object>() : new[] { entry };
                if (groups.Count() != 1 || groups.First() != entry)
                    WalkHeader(entry, ((GroupableItemsView)items).GroupHeaderTemplate, indent, tap);
                foreach (var item in groups)
                {
                    // In Multiple mode a tap only adds the item to SelectedItems, even one already
                    // there, whereas a platform renderer deselects an item that is already
                    // selected when it is tapped again.
                    var select = items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None
                        ? () => { if (selectable.SelectionMode == SelectionMode.Single) selectable.SelectedItem = item; else selectable.SelectedItems.Add(item); }
                        : tap;
                    bullet = true;
                    if (items.ItemTemplate == null)
                        Add(item?.ToString(), null, select, indent + "  ");
                    else
                        Walk(ItemView(items, item, items.ItemTemplate), indent + "  ", select);
                    bullet = false;
                }
            }
            WalkHeader(structured?.Footer, structured?.FooterTemplate, indent, tap);
        }

        View ItemView(ItemsView owner, object item, DataTemplate template)
        {
            // With no owner (a header, footer, empty view or group header drawn through a
            // template), a new view is built on every render, so anything set on it lasts only
            // until the next screen. Item views are kept per owner and item for as long as the
            // owner lives.
            var views = owner == null ? new Dictionary<object, View>() : itemViews.GetOrCreateValue(owner);
            if (!views.TryGetValue(item, out var view))
            {
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, owner);
                view = (View)template.CreateContent();
                view.BindingContext = item;
                view.Parent = owner;
                views[item] = view;
            }
            return view;
        }

        /// <summary>
        /// A field's name on the screen: its placeholder or title, else its x:Name.
        /// </summary>
        static string FieldName(Element field, string placeholder) => string.IsNullOrWhiteSpace(placeholder) ? field.StyleId : placeholder;

        /// <summary>
        /// The text beside a switch or check box: the nearest label before it in its layout, else after it.
        /// </summary>
        string NearText(View view)
        {
            if (!(view.Parent is Layout<View> layout))
                return view.StyleId;
            var index = layout.Children.IndexOf(view);
            return layout.Children.Take(index).Reverse().Concat(layout.Children.Skip(index + 1)).OfType<Label>().Select(l => Icons(l.Text)).FirstOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? view.StyleId;
        }

        string SourceText(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            FontImageSource font => Icons(font.Glyph),
            null => null,
            _ => source.GetType().Name
        };

        /// <summary>
        /// Icon-font glyphs (the private use area) are shown by the names the app's font classes give them.
        /// </summary>
        string Icons(string text)
        {
            if (text == null || !text.Any(c => c >= '\ue000' && c <= '\uf8ff'))
                return text;
            icons ??= App.GetType().Assembly.GetTypes().Where(t => t.Name == "FontAwesome" || t.Name.EndsWith("Font"))
                .SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                    .Select(f => (f.Name, Value: f.GetValue(null) as string)).Where(f => f.Value?.Length == 1).GroupBy(f => f.Value[0]).Select(g => g.First()))
                .GroupBy(f => f.Value[0]).ToDictionary(g => g.Key, g => string.Join("/", g.Select(f => f.Name)));
            // Each private-use character becomes {name}, where name joins with a slash the names
            // of the font-class fields that hold that glyph, or {icon} when no field holds it; a
            // real renderer draws the glyph from the icon font instead.
            return string.Concat(text.Select(c => c >= '\ue000' && c <= '\uf8ff' ? "{" + (icons.TryGetValue(c, out var name) ? name : "icon") + "}" : c.ToString()));
        }
    }
}
