// Stands in for the phone platform: the native alert, action sheet and prompt dialogs that
// Page.DisplayAlert / DisplayActionSheet / DisplayPromptAsync ask the platform for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace meltetix.Host
{
    /// <summary>
    /// A dialog on screen, waiting for the user's answer.
    /// </summary>
    public class Dialog
    {
        public string Kind { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        /// <summary>The buttons in the order shown (for a prompt: accept and cancel).</summary>
        public List<string> Buttons { get; internal set; }
        internal AlertArguments Alert;
        internal ActionSheetArguments Sheet;
        internal PromptArguments Prompt;

        /// <summary>The dialog as the screen shows it, one line.</summary>
        public override string ToString()
        {
            var text = Kind + ":";
            if (!string.IsNullOrEmpty(Title))
                text += " " + Title;
            if (!string.IsNullOrEmpty(Message))
                text += (string.IsNullOrEmpty(Title) ? " " : " - ") + Message;
            if (Prompt != null && !string.IsNullOrEmpty(Prompt.Placeholder))
                text += " (" + Prompt.Placeholder + ")";
            return text + " [" + string.Join("] [", Buttons) + "]";
        }
    }

    /// <summary>
    /// Receives the dialog requests of every page (MessagingCenter, as a platform does) and keeps
    /// them open until answered; the newest one is on top and gets the next answer.
    /// </summary>
    public static class Dialogs
    {
        static readonly object subscriber = new object();
        static readonly List<Dialog> open = new List<Dialog>();
        static bool subscribed;

        internal static void Subscribe()
        {
            if (subscribed)
                return;
            subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Accept != null)
                    buttons.Add(args.Accept);
                if (args.Cancel != null)
                    buttons.Add(args.Cancel);
                Add(new Dialog { Kind = "alert", Title = args.Title, Message = args.Message, Buttons = buttons, Alert = args });
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Destruction != null)
                    buttons.Add(args.Destruction);
                if (args.Buttons != null)
                    buttons.AddRange(args.Buttons.Where(b => b != null));
                if (args.Cancel != null)
                    buttons.Add(args.Cancel);
                Add(new Dialog { Kind = "choose", Title = args.Title, Buttons = buttons, Sheet = args });
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Accept != null)
                    buttons.Add(args.Accept);
                if (args.Cancel != null)
                    buttons.Add(args.Cancel);
                Add(new Dialog { Kind = "prompt", Title = args.Title, Message = args.Message, Buttons = buttons, Prompt = args });
            });
        }

        static void Add(Dialog dialog)
        {
            lock (open)
                open.Add(dialog);
            Phone.Say("dialog " + dialog);
        }

        /// <summary>The open dialogs, oldest first (the last one is on top).</summary>
        public static IReadOnlyList<Dialog> Open
        {
            get { lock (open) return open.ToList(); }
        }

        /// <summary>Closes every open dialog without an answer (a new app start).</summary>
        internal static void Clear()
        {
            lock (open)
                open.Clear();
        }

        /// <summary>
        /// Answers the dialog on top: an alert with its accept (true) or cancel (false) text; an action
        /// sheet with one of its buttons (the text is the result); a prompt with its cancel text (no
        /// result) or with the text entered (the accept text alone accepts the initial value).
        /// </summary>
        public static string Answer(string text)
        {
            Dialog dialog;
            lock (open)
                dialog = open.LastOrDefault();
            if (dialog == null)
                return "no dialog is open";
            text = text ?? "";
            if (dialog.Alert != null)
            {
                if (Same(text, dialog.Alert.Accept))
                    Close(dialog, () => dialog.Alert.SetResult(true));
                else if (Same(text, dialog.Alert.Cancel))
                    Close(dialog, () => dialog.Alert.SetResult(false));
                else
                    return "the dialog has no button \"" + text + "\": " + dialog;
            }
            else if (dialog.Sheet != null)
            {
                var button = dialog.Buttons.FirstOrDefault(b => Same(text, b));
                if (button == null)
                    return "the dialog has no button \"" + text + "\": " + dialog;
                Close(dialog, () => dialog.Sheet.SetResult(button));
            }
            else
            {
                if (dialog.Prompt.Cancel != null && Same(text, dialog.Prompt.Cancel))
                    Close(dialog, () => dialog.Prompt.SetResult(null));
                else if (dialog.Prompt.Accept != null && Same(text, dialog.Prompt.Accept))
                    Close(dialog, () => dialog.Prompt.SetResult(dialog.Prompt.InitialValue ?? ""));
                else
                    Close(dialog, () => dialog.Prompt.SetResult(text));
            }
            return null;
        }

        /// <summary>The back key on a dialog: it is dismissed (an alert answers false, the others no result).</summary>
        public static bool Dismiss()
        {
            Dialog dialog;
            lock (open)
                dialog = open.LastOrDefault();
            if (dialog == null)
                return false;
            if (dialog.Alert != null)
                Close(dialog, () => dialog.Alert.SetResult(false));
            else if (dialog.Sheet != null)
                Close(dialog, () => dialog.Sheet.SetResult(null));
            else
                Close(dialog, () => dialog.Prompt.SetResult(null));
            return true;
        }

        static void Close(Dialog dialog, Action setResult)
        {
            lock (open)
                open.Remove(dialog);
            setResult();
        }

        /// <summary>Same button text, ignoring case and accents ("si" answers "Sì").</summary>
        static bool Same(string a, string b)
        {
            return b != null && string.Compare(a.Trim(), b.Trim(), CultureInfo.InvariantCulture,
                CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0;
        }
    }
}
