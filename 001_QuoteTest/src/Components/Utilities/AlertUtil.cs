/*
 * Shows a yes/no confirmation dialog through Acr.UserDialogs, using the caller's button texts and
 * title, and passes the user's choice to the callback as a bool.
 */
using Acr.UserDialogs;
using System;

namespace QuoteTest.Components.Utilities
{
    public class AlertUtil
    {
        public static void ShowYesNo(string okText, string cancelText, string title, Action<bool> callback)
        {
            var confirmConfig = new ConfirmConfig
            {
                OkText = okText,
                CancelText = cancelText,
                Title = title,
                OnAction = callback
            };
            UserDialogs.Instance.Confirm(confirmConfig);
        }
    }
}
