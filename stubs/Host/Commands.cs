// Stands in for the phone platform: the user's hands on the phone. Each command is a touch, a
// typed text, the back key, an answer to a dialog, or an event from the phone's hardware and
// services (push, camera, fingerprint, network, time passing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace meltetix.Host
{
    /// <summary>
    /// Runs the host's commands, one a line, as the console and the tests give them.
    /// </summary>
    public static class Commands
    {
        /// <summary>The commands, as `help` shows them.</summary>
        public const string Help =
            "tap N | type N TEXT | back | answer TEXT | push TITLE | MESSAGE | KEY=VALUE ... | camera FILE | camera none\n" +
            "draw N X,Y X,Y ... | pull [N] | finger ok|fail|none | net on|off | wait SECONDS | help | quit";

        /// <summary>Set by `quit`.</summary>
        public static bool Quit { get; private set; }

        /// <summary>A new app start: commands run again after a `quit`.</summary>
        internal static void Restart()
        {
            Quit = false;
            LastError = null;
        }

        /// <summary>The problem with the last command (unknown command, no such item...), or null.</summary>
        public static string LastError { get; private set; }

        /// <summary>
        /// Runs one command, lets the app settle, reads the screen and returns it as text: the
        /// command's problem first (a line starting with "! ") if it had one. `quit` sends the app
        /// to sleep and returns null. An empty line only shows the screen again. Item numbers refer
        /// to the last screen read (Screen.Last).
        /// </summary>
        public static string Execute(string commandLine)
        {
            var snapshot = Run(commandLine);
            if (snapshot == null)
                return null;
            return (LastError != null ? "! " + LastError + Environment.NewLine : "") + snapshot.Text;
        }

        /// <summary>Runs one command as Execute does and returns the screen after it (null after quit).</summary>
        public static ScreenSnapshot Run(string commandLine)
        {
            if (Phone.Ui.IsCurrent)
                throw new InvalidOperationException("Commands run from outside the UI thread");
            LastError = null;
            try
            {
                LastError = Dispatch((commandLine ?? "").Trim());
            }
            catch (Exception ex)
            {
                LastError = ex.GetType().Name + ": " + ex.Message;
            }
            if (Quit)
                return null;
            Phone.Settle();
            return Screen.Read();
        }

        static string Dispatch(string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
                return null;
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            if ((verb == "tap" || verb == "type" || verb == "draw" || verb == "pull") && Dialogs.Open.Count > 0)
                return "a dialog is open: answer it (or back)";
            switch (verb)
            {
                case "tap":
                    return Tap(rest);
                case "type":
                    return Type(rest);
                case "back":
                    return Phone.Ui.Invoke(() => Back());
                case "answer":
                    return Phone.Ui.Invoke(() => Dialogs.Answer(rest));
                case "push":
                    return Push(rest);
                case "camera":
                    return Camera(rest);
                case "draw":
                    return Draw(rest);
                case "pull":
                    return Pull(rest);
                case "finger":
                    return Finger(rest);
                case "net":
                    return Net(rest);
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) || seconds < 0)
                        return "wait SECONDS";
                    Phone.Wait(TimeSpan.FromSeconds(seconds));
                    return null;
                case "help":
                    return Help;
                case "quit":
                case "exit":
                    Phone.Ui.Invoke(() => Application.Current?.SendSleep());
                    Quit = true;
                    return null;
                default:
                    return "unknown command \"" + verb + "\" (help lists the commands)";
            }
        }

        /// <summary>The item with the number on the last screen read.</summary>
        static ScreenItem Item(string number, out string error)
        {
            error = null;
            if (!int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
            {
                error = "a number of the screen was expected, not \"" + number + "\"";
                return null;
            }
            var screen = Screen.Last ?? Screen.Read();
            var item = screen[n];
            if (item == null)
                error = "the screen has no item " + n;
            return item;
        }

        static string Tap(string rest)
        {
            var item = Item(rest, out string error);
            if (item == null)
                return error;
            return Phone.Ui.Invoke(() => Tap(item));
        }

        static string Tap(ScreenItem item)
        {
            if (item.Element is VisualElement visual && !IsEnabled(visual))
                return "[" + item.Number + "] is disabled";
            switch (item.Element)
            {
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return null;
                case ImageButton imageButton:
                    imageButton.SendPressed();
                    imageButton.SendReleased();
                    imageButton.SendClicked();
                    return null;
                case Switch toggle:
                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    return null;
                case CheckBox check:
                    ((IElementController)check).SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
                    return null;
                case PopupPage popup when item.Kind == "background":
                    Observe(popup.SendBackgroundClick());
                    return null;
                case SignaturePad.Forms.SignaturePadView pad when item.Kind == "clear":
                    pad.Clear();
                    return null;
                case Entry _:
                case Editor _:
                case SearchBar _:
                    ((VisualElement)item.Element).Focus();
                    return null;
                case Cell cell:
                    if (!cell.IsEnabled)
                        return "[" + item.Number + "] is disabled";
                    item.List.NotifyRowTapped(item.Group, item.Index, cell);
                    return null;
                case MenuItem menuItem:
                    if (!menuItem.IsEnabled)
                        return "[" + item.Number + "] is disabled";
                    ((IMenuItemController)menuItem).Activate();
                    return null;
                case View view when item.Kind == "tap":
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
                    // A real single tap fires no recognizer that needs two or more taps; here,
                    // when a view has only such recognizers, the first of them fires anyway, once.
                    foreach (var tap in single.Count > 0 ? single : taps.Take(1).ToList())
                        tap.SendTapped(view);
                    return null;
                default:
                    if (item.Kind == "select" && item.Items is SelectableItemsView selectable)
                    {
                        if (selectable.SelectionMode == SelectionMode.None)
                            return null;
                        if (selectable.SelectionMode == SelectionMode.Single)
                            selectable.SelectedItem = item.Item;
                        else if (!selectable.SelectedItems.Contains(item.Item))
                            selectable.SelectedItems.Add(item.Item);
                        return null;
                    }
                    if (item.Kind == "signature")
                        return "draw on the signature pad: draw " + item.Number + " X,Y X,Y ...";
                    return "[" + item.Number + "] can't be tapped";
            }
        }

        /// <summary>A view takes touches when it and every parent are enabled.</summary>
        static bool IsEnabled(VisualElement element)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled)
                    return false;
            return true;
        }

        static string Type(string rest)
        {
            var space = rest.IndexOf(' ');
            var number = space < 0 ? rest : rest.Substring(0, space);
            var text = space < 0 ? "" : rest.Substring(space + 1);
            var item = Item(number, out string error);
            if (item == null)
                return error;
            if (!(item.Element is InputView input) || !(input is Entry || input is Editor || input is SearchBar))
                return "[" + item.Number + "] is not a text field";
            return Phone.Ui.Invoke(() =>
            {
                if (!IsEnabled(input))
                    return "[" + item.Number + "] is disabled";
                if (input.IsReadOnly)
                    return "[" + item.Number + "] is read-only";
                Screen.Focusable(input);
                Screen.SetFocused(input, true);
                ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
                // Every type command ends as if the user had pressed Return (Entry), left the
                // field (Editor) or pressed the search key (SearchBar); on a phone the user can
                // stop typing without doing any of these, and then no Completed or search event is
                // raised.
                switch (input)
                {
                    case Entry entry:
                        entry.SendCompleted();
                        Screen.SetFocused(input, false);
                        break;
                    case Editor editor:
                        Screen.SetFocused(input, false);
                        editor.SendCompleted();
                        break;
                    case SearchBar search:
                        search.OnSearchButtonPressed();
                        Screen.SetFocused(input, false);
                        break;
                }
                return (string)null;
            });
        }

        /// <summary>
        /// The back key: closes the dialog on top; else the top popup (unless it keeps itself
        /// open); else the top modal page; else the navigation's page, as the page allows.
        /// </summary>
        static string Back()
        {
            if (Dialogs.Dismiss())
                return null;
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var popup = popups[popups.Count - 1];
                if (!popup.SendBackButtonPressed() && PopupNavigation.Instance.PopupStack.Contains(popup))
                    Observe(PopupNavigation.Instance.RemovePageAsync(popup));
                return null;
            }
            var app = Application.Current;
            if (app?.MainPage == null)
                return "no page";
            var modals = app.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                var modal = modals[modals.Count - 1];
                if (!modal.SendBackButtonPressed() && app.MainPage.Navigation.ModalStack.Contains(modal))
                    Observe(app.MainPage.Navigation.PopModalAsync());
                return null;
            }
            // When the first page does not handle back, Android would close the app's activity;
            // this stub only reports it through Phone.Say, and the app keeps running on the same
            // page.
            if (!app.MainPage.SendBackButtonPressed())
                Phone.Say("back on the first page: the phone would leave the app");
            return null;
        }

        static async void Observe(Task task)
        {
            await task;
        }

        static string Push(string rest)
        {
            var parts = rest.Split('|');
            var title = parts[0].Trim();
            var message = parts.Length > 1 ? parts[1].Trim() : "";
            var data = new Dictionary<string, string>();
            foreach (var part in parts.Skip(2))
            {
                foreach (var token in part.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var eq = token.IndexOf('=');
                    if (eq <= 0)
                        return "push TITLE | MESSAGE | KEY=VALUE ...: \"" + token + "\" is not KEY=VALUE";
                    data[token.Substring(0, eq)] = token.Substring(eq + 1);
                }
            }
            Phone.Ui.Invoke(() => App.CheckPushData(title, message, data));
            return null;
        }

        static string Camera(string rest)
        {
            if (rest.Length == 0)
                return "camera FILE (or camera none)";
            if (rest.Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                StandIns.SetNextPhoto(null);
                return null;
            }
            var path = Path.GetFullPath(rest);
            if (!File.Exists(path))
                return "no file " + path;
            StandIns.SetNextPhoto(path);
            return null;
        }

        static string Draw(string rest)
        {
            var tokens = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length < 2)
                return "draw N X,Y X,Y ...";
            var item = Item(tokens[0], out string error);
            if (item == null)
                return error;
            if (item.Kind != "signature")
                return "[" + item.Number + "] is not a signature pad";
            var points = new List<Point>();
            foreach (var token in tokens.Skip(1))
            {
                var xy = token.Split(',');
                if (xy.Length != 2
                    || !double.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                    || !double.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                    return "\"" + token + "\" is not X,Y";
                points.Add(new Point(x, y));
            }
            Phone.Ui.Invoke(() => StandIns.AddStroke(item.Element, points));
            return null;
        }

        /// <summary>
        /// Pulls a list down to refresh it, as a finger does: the list of row N, else the first
        /// list on the screen that can be pulled.
        /// </summary>
        static string Pull(string rest)
        {
            ListView list = null;
            if (rest.Length > 0)
            {
                var item = Item(rest, out string error);
                if (item == null)
                    return error;
                list = item.List;
                if (list == null)
                    return "[" + item.Number + "] is not a row of a list";
            }
            var shown = (Screen.Last ?? Screen.Read()).Lists;
            return Phone.Ui.Invoke(() =>
            {
                list = list ?? shown.FirstOrDefault(l => l.IsPullToRefreshEnabled);
                if (list == null || !list.IsPullToRefreshEnabled || !IsEnabled(list))
                    return "no list on the screen can be pulled";
                list.BeginRefresh();
                return (string)null;
            });
        }

        static string Finger(string rest)
        {
            switch (rest.ToLowerInvariant())
            {
                case "ok":
                case "fail":
                case "none":
                    StandIns.SetFinger(rest.ToLowerInvariant());
                    return null;
                default:
                    return "finger ok|fail|none";
            }
        }

        static string Net(string rest)
        {
            switch (rest.ToLowerInvariant())
            {
                case "on":
                    Phone.Ui.Invoke(() => StandIns.SetNetwork(true));
                    return null;
                case "off":
                    Phone.Ui.Invoke(() => StandIns.SetNetwork(false));
                    return null;
                default:
                    return "net on|off";
            }
        }
    }
}
