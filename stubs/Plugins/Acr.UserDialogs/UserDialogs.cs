// Stand-in for Acr.UserDialogs: each dialog is printed, stays in UserDialogs.Open until the device answers it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// The dialogs on screen, oldest first.
        /// </summary>
        public static readonly List<OpenDialog> Open = new List<OpenDialog>();

        /// <summary>
        /// The activity is ignored, since dialogs here are only printed and listed in Open.
        /// </summary>
        public static void Init(object activity)
        {
        }

        /// <summary>
        /// Returns nothing, where Acr.UserDialogs returns an IDisposable that can close the dialog;
        /// the same holds for Confirm and Prompt.
        /// </summary>
        public void Alert(string message)
        {
            Show(null, message, null, (button, text) => { }, "OK");
        }

        public Task AlertAsync(string message, string title = null)
        {
            var answered = new TaskCompletionSource<bool>();
            Show(title, message, null, (button, text) => answered.SetResult(true), "OK");
            return answered.Task;
        }

        public void Confirm(ConfirmConfig config)
        {
            Show(config.Title, config.Message, null, (button, text) => config.OnAction?.Invoke(button == config.OkText),
                config.OkText, config.CancelText);
        }

        public void Prompt(PromptConfig config)
        {
            // Button captions are fixed here, whereas the library's PromptConfig has OkText and
            // CancelText.
            string[] buttons = config.IsCancellable ? new[] { "OK", "Cancel" } : new[] { "OK" };
            Show(config.Title, config.Message, config.Placeholder, (button, text) =>
            {
                text = text ?? "";
                // The limit only cuts the text once answered, not while typing as the library's
                // input field does.
                if (config.MaxLength > 0 && text.Length > config.MaxLength)
                    text = text.Substring(0, config.MaxLength);
                config.OnAction?.Invoke(new PromptResult(button == "OK", text));
            }, buttons);
        }

        static void Show(string title, string message, string placeholder, Action<string, string> answered, params string[] buttons)
        {
            Open.Add(new OpenDialog(title, message, placeholder, buttons, answered));
            Console.WriteLine($"[dialog] {title}: {message} [{string.Join(" | ", buttons)}]");
        }
    }

    public class OpenDialog
    {
        readonly Action<string, string> answered;

        internal OpenDialog(string title, string message, string placeholder, IList<string> buttons, Action<string, string> answered)
        {
            Title = title;
            Message = message;
            Placeholder = placeholder;
            Buttons = buttons;
            this.answered = answered;
        }

        public string Title { get; }

        public string Message { get; }

        public string Placeholder { get; }

        public IList<string> Buttons { get; }

        /// <summary>
        /// The user presses buttonText, having typed text into a prompt.
        /// </summary>
        public void Answer(string buttonText, string text = null)
        {
            UserDialogs.Open.Remove(this);
            answered(buttonText, text);
        }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; } = "OK";

        public string CancelText { get; set; } = "Cancel";

        public Action<bool> OnAction { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string Placeholder { get; set; }

        public int MaxLength { get; set; }

        public bool IsCancellable { get; set; } = true;

        public Action<PromptResult> OnAction { get; set; }

        public PromptConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public PromptConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        public PromptConfig SetPlaceholder(string placeholder)
        {
            Placeholder = placeholder;
            return this;
        }

        public PromptConfig SetMaxLength(int maxLength)
        {
            MaxLength = maxLength;
            return this;
        }

        public PromptConfig SetAction(Action<PromptResult> action)
        {
            OnAction = action;
            return this;
        }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }

        public string Text { get; }
    }
}
