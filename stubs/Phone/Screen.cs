// Stand-in for the phone's screen and touch, part of the platform stand-in: the start program
// hands it its standard input. It prints the page the user sees as a numbered list of its views
// and takes one command a line: tap N, type N TEXT, swipe left|right N, answer TEXT, sleep,
// resume, open PAGE, screen. At the end of its input the app keeps running.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using LibVLCSharp.Forms.Shared;
using Vapolia.Lib.Ui;
using Xamarin.Forms;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace ValroDor.Phone
{
    public static class Screen
    {
        static List<View> shown = new List<View>();

        /// <summary>Takes the user's commands from input, one a line, printing the screen after
        /// each; pages is what `open PAGE` may show.</summary>
        public static void Run(TextReader input, IDictionary<string, Func<Page>> pages)
        {
            Console.WriteLine(Platform.Invoke(Print));
            string line;
            while ((line = input.ReadLine()?.Trim()) != null)
            {
                if (line.Length > 0)
                    Console.WriteLine(Platform.Invoke(() => Command(line, pages) ?? Print()));
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Does one command; returns what it says when it changes nothing, else null.</summary>
        static string Command(string line, IDictionary<string, Func<Page>> pages)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "screen":
                    return null;
                case "answer":
                    Platform.Queue(rest);
                    return null;
                case "sleep":
                    Platform.Sleep();
                    return null;
                case "resume":
                    Platform.Resume();
                    return null;
                case "open":
                    if (!pages.TryGetValue(rest, out Func<Page> page))
                        return $"no page {rest}; open takes {string.Join(", ", pages.Keys)}";
                    Platform.App.MainPage = page();
                    return null;
                case "tap":
                    return Touch(rest, view => Tap(view));
                case "type":
                    string[] number_text = rest.Split(new[] { ' ' }, 2);
                    return Touch(number_text[0], view =>
                    {
                        if (!(view is InputView entry))
                            return "it takes no typing";
                        entry.Text = number_text.Length > 1 ? number_text[1] : "";
                        return null;
                    });
                case "swipe":
                    string[] side_number = rest.Split(new[] { ' ' }, 2);
                    if (side_number[0] != "left" && side_number[0] != "right" || side_number.Length < 2)
                        return "swipe left N or swipe right N";
                    return Touch(side_number[1], view =>
                    {
                        var swipe = side_number[0] == "left" ? Gesture.GetSwipeLeftCommand(view) : Gesture.GetSwipeRightCommand(view);
                        if (swipe == null)
                            return "it takes no swipe " + side_number[0];
                        swipe.Execute(null);
                        return null;
                    });
                default:
                    return $"unknown command: {line}";
            }
        }

        /// <summary>Finds view N of the screen last printed, still on the screen, shown and enabled,
        /// and hands it to act.</summary>
        static string Touch(string number, Func<View, string> act)
        {
            var (view, hidden) = int.TryParse(number, out int n) && n >= 1 && n <= shown.Count
                ? Views(Platform.Top()).FirstOrDefault(v => v.view == shown[n - 1]) : default;
            if (view == null)
                return $"{number} is not on the screen";
            if (hidden || !view.IsEnabled)
                return $"{n} is not visible or not enabled";
            string refused = act(view);
            return refused == null ? null : $"{n}: {refused}";
        }

        static string Tap(View view)
        {
            if (view is Button button)
                ((IButtonController)button).SendClicked();
            else if (view.GestureRecognizers.OfType<TapGestureRecognizer>().LastOrDefault() is TapGestureRecognizer tap)
                tap.SendTapped(view);
            else if (Gesture.GetTapCommand(view) is ICommand command)
                command.Execute(null);
            else
                return "it takes no tap";
            return null;
        }

        static string Print()
        {
            Page page = Platform.Top();
            var views = Views(page);
            shown = views.Select(v => v.view).ToList();
            var lines = views.Select((v, i) => $"{i + 1,3}. {v.view.GetType().Name}: {Text(v.view)}"
                + (v.hidden ? " (not visible)" : "") + (v.view.IsEnabled ? "" : " (not enabled)"));
            return $"--- {page?.GetType().Name}" + Environment.NewLine + string.Join(Environment.NewLine, lines);
        }

        /// <summary>The page's views in layout order, each with whether it or a view holding it is
        /// not visible.</summary>
        static List<(View view, bool hidden)> Views(Page page)
        {
            var views = new List<(View, bool)>();
            if (page is ContentPage content)
                Add(content.Content, false, views);
            return views;
        }

        static void Add(View view, bool hidden, List<(View, bool)> views)
        {
            if (view == null)
                return;
            hidden |= !view.IsVisible;
            if (view is Label || view is Button || view is InputView || view is CheckBox || view is Image || view is VideoView
                || view.GestureRecognizers.Count > 0 || Gesture.GetTapCommand(view) != null
                || Gesture.GetSwipeLeftCommand(view) != null || Gesture.GetSwipeRightCommand(view) != null)
                views.Add((view, hidden));
            if (!(view is CheckBox))
                foreach (View child in ((IElementController)view).LogicalChildren.OfType<View>())
                    Add(child, hidden, views);
        }

        static string Text(View view)
        {
            switch (view)
            {
                case Label label:
                    return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                case Button button:
                    return button.Text;
                case InputView entry:
                    return entry.Text;
                case CheckBox box:
                    return (box.IsChecked ? "[x] " : "[ ] ") + box.Text;
                case Image image:
                    return image.Source is FileImageSource file ? file.File : image.Source is UriImageSource uri ? uri.Uri?.ToString() : image.Source?.GetType().Name;
                case VideoView video:
                    return video.MediaPlayer?.Media?.Mrl;
                default:
                    return "";
            }
        }
    }
}
