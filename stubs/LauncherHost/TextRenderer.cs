// Stand-in for the renderer of the launcher's desktop head (not shipped, not rebuilt): prints the
// current page as text, numbers what can be used, and carries out typed commands on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Launcher.Controls;
using Xamarin.Forms;

namespace LauncherHost
{
    public class TextRenderer
    {
        private readonly List<View> _controls = new List<View>();

        public string Render(Page page)
        {
            _controls.Clear();
            var text = new StringBuilder();
            if (page is TabbedPage tabs)
            {
                text.AppendLine(string.Join("   ", tabs.Children.Select((child, i) =>
                    child == tabs.CurrentPage ? $"[p{i + 1} {child.Title}]" : $"p{i + 1} {child.Title}")));
                page = tabs.CurrentPage;
            }
            text.AppendLine($"== {page.Title} ==");
            foreach (var line in Lines(page))
                text.AppendLine(line);
            return text.ToString();
        }

        /// <summary>
        /// A number presses a button or toggles a check box; a number and text fills an entry or
        /// picks a picker's item (by its text or its position); pN switches to page N.
        /// </summary>
        public void Handle(Page page, string command)
        {
            var parts = command.Trim().Split(' ', 2);
            if (page is TabbedPage tabs && parts[0].StartsWith("p") && int.TryParse(parts[0].Substring(1), out var pageNumber))
            {
                if (pageNumber >= 1 && pageNumber <= tabs.Children.Count)
                    tabs.CurrentPage = tabs.Children[pageNumber - 1];
                return;
            }
            if (!int.TryParse(parts[0], out var number) || number < 1 || number > _controls.Count)
                return;

            var text = parts.Length > 1 ? parts[1] : string.Empty;
            switch (_controls[number - 1])
            {
                case Button button:
                    ((IButtonController)button).SendClicked();
                    break;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                case Entry entry:
                    entry.Text = text;
                    entry.SendCompleted();
                    break;
                case Picker picker:
                    var index = picker.Items.IndexOf(text);
                    picker.SelectedIndex = index >= 0 ? index : int.TryParse(text, out var position) ? position - 1 : -1;
                    break;
            }
        }

        private string Number(View view)
        {
            _controls.Add(view);
            return $"[{_controls.Count}]";
        }

        private IEnumerable<string> Lines(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return Enumerable.Empty<string>();

            switch (element)
            {
                case Label label:
                    return string.IsNullOrEmpty(label.Text) ? Enumerable.Empty<string>() : new[] { label.Text };
                case Button button:
                    return new[] { $"{Number(button)} <{button.Text}>" + (button.IsEnabled ? "" : " (disabled)") };
                case Entry entry:
                    return new[] { $"{Number(entry)} [{entry.Text}]" };
                case CheckBox checkBox:
                    return new[] { $"{Number(checkBox)} [{(checkBox.IsChecked ? "x" : " ")}]" };
                case Picker picker:
                    return new[] { $"{Number(picker)} ({picker.SelectedItem}) of {string.Join(" | ", picker.Items)}" };
                case ProgressBar bar:
                    var filled = (int)Math.Round(Math.Clamp(bar.Progress, 0, 1) * 20);
                    return new[] { $"|{new string('#', filled)}{new string('-', 20 - filled)}|" };
                case CefWebView web:
                    return new[] { $"web: {web.Uri}" };
                case Image image:
                    return new[] { $"image: {(image.Source as UriImageSource)?.Uri?.ToString() ?? (image.Source as FileImageSource)?.File}" };
                case StackLayout row when row.Orientation == StackOrientation.Horizontal:
                    var items = row.Children.SelectMany(Lines).ToList();
                    return items.Count == 0 ? items : new[] { string.Join(" ", items) };
                default:
                    return ((IElementController)element).LogicalChildren.SelectMany(Lines).ToList();
            }
        }
    }
}
