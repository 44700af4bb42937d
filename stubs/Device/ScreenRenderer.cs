// Part of the phone stand-in: draws what Android would show of a Forms page as numbered lines of text, and keeps
// for each line what a tap, typing or picking does to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Android.Content;
using Android.Text.Style;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    internal sealed class ScreenRenderer
    {
        // Item views made from item templates, kept per items view so a redraw does not make them again.
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        // The item sources whose changes are watched: Android binds a replaced item (or a replaced group's items) again.
        private readonly ConditionalWeakTable<INotifyCollectionChanged, ItemsView> _watched = new ConditionalWeakTable<INotifyCollectionChanged, ItemsView>();
        // The renderers the app registers (ExportRenderer), made for their elements as Android's platform does.
        private readonly ConditionalWeakTable<VisualElement, object> _renderers = new ConditionalWeakTable<VisualElement, object>();
        private readonly Context _context;
        private readonly Action<string> _openLink;
        private readonly Action<Exception> _crashed;
        private readonly StringBuilder _text = new StringBuilder();
        private readonly List<ScreenElement> _elements = new List<ScreenElement>();
        private string _indent = "";

        public ScreenRenderer(Context context, Action<string> openLink, Action<Exception> crashed)
        {
            _context = context;
            _openLink = openLink;
            _crashed = crashed;
        }

        public string Text => _text.ToString();

        public IReadOnlyList<ScreenElement> Elements => _elements;

        public void Clear()
        {
            _text.Clear();
            _elements.Clear();
        }

        public void Plain(string line) => _text.AppendLine(line);

        public void Element(string line, Action tap = null, Action<string> type = null, Action<string> pick = null)
        {
            _elements.Add(new ScreenElement { Line = line, Tap = tap, Type = type, Pick = pick });
            _text.AppendLine($"{_indent}{_elements.Count}. {line}");
        }

        public void Content(Element element)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                    return;
                // Only makes the app's registered renderer and gives it its element. The renderer
                // is never measured or drawn, and only its Control's links are read (DrawLinks).
                // On Android, the renderer's native view is what appears on the screen.
                Renderer(visual);
            }

            switch (element)
            {
                case Label label:
                    DrawLabel(label);
                    return;
                case Button button:
                    Element(Disabled($"button: {button.Text}", button), () => ((IButtonController)button).SendClicked());
                    return;
                case ImageButton imageButton:
                    Element(Disabled($"button: [{Source(imageButton.Source)}]", imageButton), () => imageButton.SendClicked());
                    return;
                case Entry entry:
                    Element(Disabled($"entry \"{entry.Placeholder}\": {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}", entry),
                            () => entry.SendCompleted(),
                            text => entry.Text = text);
                    return;
                case Editor editor:
                    Element(Disabled($"editor \"{editor.Placeholder}\": {editor.Text}", editor), null, text => editor.Text = text);
                    return;
                case SearchBar searchBar:
                    Element(Disabled($"search \"{searchBar.Placeholder}\": {searchBar.Text}", searchBar),
                            () => ((ISearchBarController)searchBar).OnSearchButtonPressed(),
                            text => searchBar.Text = text);
                    return;
                case Switch toggle:
                    Element(Disabled($"switch: {(toggle.IsToggled ? "on" : "off")}", toggle), () => toggle.IsToggled = !toggle.IsToggled);
                    return;
                case CheckBox checkBox:
                    Element(Disabled($"checkbox: {(checkBox.IsChecked ? "on" : "off")}", checkBox), () => checkBox.IsChecked = !checkBox.IsChecked);
                    return;
                case Picker picker:
                    DrawPicker(picker);
                    return;
                case Slider slider:
                    Element(Disabled($"slider: {slider.Value} ({slider.Minimum}-{slider.Maximum})", slider), null,
                            text => slider.Value = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Element("busy");
                    return;
                case CarouselView carousel:
                    DrawCarousel(carousel);
                    return;
                case ItemsView itemsView:
                    DrawItems(itemsView);
                    return;
                case TableView tableView:
                    DrawTable(tableView);
                    return;
                case RefreshView refreshView:
                    // Pulling the list down; its content is drawn below.
                    Element(Disabled($"pull to refresh{(refreshView.IsRefreshing ? ": refreshing" : "")}", refreshView), () => refreshView.IsRefreshing = true);
                    break;
                case View view when Tapper(view) is Action tap:
                    Element(Disabled($"button: {Caption(view)}", view), tap);
                    return;
            }

            foreach (var child in Children(element))
                Content(child);
        }

        private void DrawLabel(Label label)
        {
            var text = LabelText(label);
            var tap = Tapper(label);

            if (tap != null)
                Element(Disabled($"button: {text}", label), tap);
            else if (!string.IsNullOrWhiteSpace(text))
                Element($"label: {text}");

            // A span with its own tap (a link in the text) is a button of its own.
            foreach (var span in label.FormattedText?.Spans ?? Enumerable.Empty<Span>())
            {
                var spanTap = span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (spanTap != null)
                    Element($"button: {span.Text}", () => spanTap.SendTapped(label));
            }

            DrawLinks(label);
        }

        // The links its renderer put in the text view; Android opens a tapped one in the browser.
        private void DrawLinks(Label label)
        {
            var textView = Renderer(label)?.GetType().GetProperty("Control")?.GetValue(Renderer(label)) as TextView;
            foreach (var span in textView?.GetUrls() ?? Array.Empty<URLSpan>())
                Element($"link: {span.URL}", () => _openLink(span.URL));
        }

        private object Renderer(VisualElement element)
        {
            if (_renderers.TryGetValue(element, out var renderer))
                return renderer;

            try
            {
                var type = Registrar.Registered.GetHandlerType(element.GetType());
                var setElement = type?.GetMethod("SetElement", new[] { typeof(VisualElement) });
                if (setElement != null)
                {
                    renderer = Activator.CreateInstance(type, _context);
                    setElement.Invoke(renderer, new object[] { element });
                }
            }
            catch (Exception ex)
            {
                // A renderer that throws while being made or given its element is reported through
                // the crash callback, and the page still draws. Null is then cached, so that
                // element's renderer is not tried again. On Android, the exception would escape
                // renderer creation instead.
                _crashed(ex);
            }

            _renderers.AddOrUpdate(element, renderer);
            return renderer;
        }

        private void DrawPicker(Picker picker)
        {
            var choices = picker.Items.ToList();
            var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < choices.Count ? choices[picker.SelectedIndex] : "";

            Element(Disabled($"picker \"{picker.Title}\": {selected}  (choices: {string.Join(" | ", choices)})", picker), null, null, choice =>
            {
                var index = choices.FindIndex(c => string.Equals(c, choice, StringComparison.OrdinalIgnoreCase));
                if (index < 0 && int.TryParse(choice, out var number))
                    index = number - 1;
                if (index < 0 || index >= choices.Count)
                    throw new ArgumentException($"no choice \"{choice}\"; choices: {string.Join(" | ", choices)}");
                picker.SelectedIndex = index;
            });
        }

        private void DrawCarousel(CarouselView carousel)
        {
            var items = (carousel.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0)
                return;

            var position = Math.Max(0, Math.Min(carousel.Position, items.Count - 1));
            var view = ItemView(carousel, items[position], carousel.ItemTemplate);
            // Shows only the current item, and a tap moves to the next one, wrapping from the last
            // back to the first (position 2 of 3 items: (2 + 1) % 3 = 0). On Android, a tap does
            // not move a carousel; a swipe does.
            Element($"carousel: {position + 1} of {items.Count}{Texts(view, " ")}", () => carousel.Position = (position + 1) % items.Count);
            Prune(carousel, new[] { items[position] });
        }

        private void DrawItems(ItemsView itemsView)
        {
            var items = (itemsView.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            var shown = new List<object>();
            if (itemsView.ItemsSource is INotifyCollectionChanged observable && !_watched.TryGetValue(observable, out _))
            {
                _watched.Add(observable, itemsView);
                observable.CollectionChanged += (sender, e) => Rebind(itemsView, e);
            }

            if (itemsView is StructuredItemsView structured && structured.Header != null)
                Templated(itemsView, structured.Header, structured.HeaderTemplate, shown);

            if (items.Count == 0)
            {
                if (itemsView.EmptyView != null)
                    Templated(itemsView, itemsView.EmptyView, itemsView.EmptyViewTemplate, shown);
            }
            else if (itemsView is GroupableItemsView groupable && groupable.IsGrouped)
            {
                foreach (var group in items)
                {
                    if (groupable.GroupHeaderTemplate != null)
                        Templated(itemsView, group, groupable.GroupHeaderTemplate, shown);

                    foreach (var item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                        DrawItem(itemsView, item, shown);

                    if (groupable.GroupFooterTemplate != null)
                        Templated(itemsView, group, groupable.GroupFooterTemplate, shown);
                }
            }
            else
            {
                foreach (var item in items)
                    DrawItem(itemsView, item, shown);
            }

            if (itemsView is StructuredItemsView structuredFooter && structuredFooter.Footer != null)
                Templated(itemsView, structuredFooter.Footer, structuredFooter.FooterTemplate, shown);

            Prune(itemsView, shown);
        }

        // One line for the item (its texts), then its own buttons and fields; a tap selects it or sends its tap.
        private void DrawItem(ItemsView itemsView, object item, List<object> shown)
        {
            shown.Add(item);
            var view = ItemView(itemsView, item, itemsView.ItemTemplate);

            Action tap = Tapper(view);
            if (itemsView is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
            {
                tap = () =>
                {
                    if (selectable.SelectionMode == SelectionMode.Single)
                        selectable.SelectedItem = item;
                    else if (selectable.SelectedItems.Contains(item))
                        selectable.SelectedItems.Remove(item);
                    else
                        selectable.SelectedItems.Add(item);
                };
            }

            var caption = view == null ? item?.ToString() : Texts(view, " | ").TrimStart(' ', '|');
            // An item laid out at the end of its row (one's own chat message) is drawn on the right.
            var side = view?.HorizontalOptions.Alignment == LayoutAlignment.End ? "  (right)" : "";
            Element($"item: {caption}{side}", tap);

            if (view != null)
            {
                var indent = _indent;
                _indent += "  ";
                foreach (var child in Children(view))
                    Controls(child);
                _indent = indent;
            }
        }

        // Inside an item: only what the user can act on gets a line (its texts are on the item's line).
        private void Controls(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            switch (element)
            {
                case Label label when Tapper(label) == null && !(label.FormattedText?.Spans.Any(s => s.GestureRecognizers.Count > 0) ?? false):
                    DrawLinks(label);
                    return;
                case Label _:
                case Button _:
                case ImageButton _:
                case InputView _:
                case Switch _:
                case CheckBox _:
                case Picker _:
                case Slider _:
                case ItemsView _:
                case TableView _:
                    Content(element);
                    return;
                case View view when Tapper(view) != null:
                    Content(element);
                    return;
            }

            foreach (var child in Children(element))
                Controls(child);
        }

        private void Templated(ItemsView itemsView, object content, DataTemplate template, List<object> shown)
        {
            if (content is View view && template == null)
            {
                // As on Android, a header, footer or empty view is a logical child of the list and takes its context.
                if (view.Parent == null)
                    itemsView.AddLogicalChild(view);
                Content(view);
                return;
            }

            if (template == null)
            {
                Element($"label: {content}");
                return;
            }

            var key = new TemplatedKey(content, template);
            shown.Add(key);
            Content(ItemView(itemsView, key, template, content));
        }

        private View ItemView(ItemsView itemsView, object key, DataTemplate template, object bindingContext = null)
        {
            var views = _itemViews.GetOrCreateValue(itemsView);
            bindingContext = bindingContext ?? key;

            if (!views.TryGetValue(key ?? string.Empty, out var view))
            {
                if (template == null)
                    return null;

                var content = template.SelectDataTemplate(bindingContext, itemsView).CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                    return null;

                view.BindingContext = bindingContext;
                itemsView.AddLogicalChild(view);
                views[key ?? string.Empty] = view;
            }

            return view;
        }

        // A replaced item's view (a replaced group's item views) is made again, as Android binds the item again.
        private void Rebind(ItemsView itemsView, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Replace)
                return;
            var views = _itemViews.GetOrCreateValue(itemsView);
            foreach (var item in e.NewItems.Cast<object>().Concat(e.OldItems.Cast<object>()))
            {
                foreach (var key in (item as IEnumerable)?.Cast<object>().Append(item) ?? new[] { item })
                {
                    if (key != null && views.TryGetValue(key, out var view))
                    {
                        itemsView.RemoveLogicalChild(view);
                        views.Remove(key);
                    }
                }
            }
        }

        private void Prune(ItemsView itemsView, IEnumerable<object> shown)
        {
            var views = _itemViews.GetOrCreateValue(itemsView);
            var keep = new HashSet<object>(shown.Select(k => k ?? string.Empty));

            foreach (var gone in views.Keys.Where(k => !keep.Contains(k)).ToList())
            {
                itemsView.RemoveLogicalChild(views[gone]);
                views.Remove(gone);
            }
        }

        private void DrawTable(TableView tableView)
        {
            foreach (var section in tableView.Root ?? new TableRoot())
            {
                if (!string.IsNullOrEmpty(section.Title))
                    Plain($"{_indent}-- {section.Title}");

                foreach (var cell in section)
                {
                    switch (cell)
                    {
                        case ViewCell viewCell when viewCell.View != null:
                            Content(viewCell.View);
                            break;
                        case SwitchCell switchCell:
                            Element($"switch: {switchCell.Text} {(switchCell.On ? "on" : "off")}", () => switchCell.On = !switchCell.On);
                            break;
                        case EntryCell entryCell:
                            Element($"entry \"{entryCell.Label}\": {entryCell.Text}", null, text => entryCell.Text = text);
                            break;
                        case TextCell textCell:
                            Element($"cell: {textCell.Text}{(string.IsNullOrEmpty(textCell.Detail) ? "" : " / " + textCell.Detail)}",
                                    textCell.Command == null ? null : (Action)(() => textCell.Command.Execute(textCell.CommandParameter)));
                            break;
                    }
                }
            }
        }

        private static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren;

            // A grid reads row by row, left to right, whatever the order of its children in the XAML.
            if (element is Grid)
                return children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList();

            return children.ToList();
        }

        private static Action Tapper(View view)
        {
            var tap = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap == null)
                return null;
            return () => tap.SendTapped(view);
        }

        /// <summary>
        /// Only marks the line: the tap, typing and pick actions stay in place for a disabled
        /// element. So in this stub a disabled switch, checkbox, entry or picker still changes when
        /// used, unlike Android, where a disabled view takes no input.
        /// </summary>
        private static string Disabled(string line, VisualElement element) => element.IsEnabled ? line : line + " (disabled)";

        private static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            // Bold spans in a text (a highlighted match) are named after it, as Android draws them apart.
            var bold = label.FormattedText?.Spans.Where(s => s.FontAttributes.HasFlag(FontAttributes.Bold)).Select(s => s.Text).ToList();
            if (bold?.Count > 0)
                text += $" (bold: {string.Join(", ", bold)})";
            return label.UpdateFormsText(text, label.TextTransform)?.Replace("\r", "").Replace("\n", " / ");
        }

        // The texts a view shows, for the caption of a tappable frame or an item.
        private static string Caption(View view)
        {
            var texts = Texts(view, " ").Trim();
            return texts.Length > 0 ? texts : $"[{view.GetType().Name}]";
        }

        private static string Texts(Element element, string separator)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return "";

            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    return string.IsNullOrWhiteSpace(text) ? "" : separator + text;
                case Button button:
                    return "";
                case Image image when Tapper(image) != null:
                    return separator + $"[{Source(image.Source)}]";
            }

            return string.Concat(Children(element).Select(c => Texts(c, separator)));
        }

        private static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                default:
                    // A wrapping source (an SVG source over a resource) names what it wraps.
                    var inner = source?.GetType().GetProperty("ImageSource")?.GetValue(source) as ImageSource;
                    return inner != null ? Source(inner) : "image";
            }
        }

        private sealed class TemplatedKey
        {
            private readonly object _content;
            private readonly DataTemplate _template;

            public TemplatedKey(object content, DataTemplate template)
            {
                _content = content;
                _template = template;
            }

            public override bool Equals(object obj) => obj is TemplatedKey other && Equals(other._content, _content) && other._template == _template;

            public override int GetHashCode() => (_content?.GetHashCode() ?? 0) ^ _template.GetHashCode();
        }
    }
}
