/*
 * Builds requests for one shared dialog named MainDialog. Each public method puts its buttons and
 * any extra values into new DialogParameters. The private ShowDialog then adds the title, message,
 * dialog type and canBeIgnored, and shows the dialog through RunOnDisplayThread, with the callback
 * receiving its IDialogResult. Yes/No, custom-button and message-box calls use the Confirmation
 * type, and only the closable dialog uses SelfClosableOrCloseOnly.
 */
using System;
using Prism.Services.Dialogs;
using System.Windows;
using System.Collections.Generic;
using CyviNor.Utils;
using System.Threading;
using CyviNor.Services.Dialogs.Dtos;
using CyviNor.Enums;
using CyviNor.Services.Dialogs;
using UILib.Utils;
using CyviNor.Constants;
using Guard = UILib.Utils.Guard;

namespace Prism.Services.Dialogs
{
    public static class DialogServiceExtension
    {
        public static void ShowYesNoDialog(this IDialogService dialogService, string title, string message, bool canBeIgnored, Action<IDialogResult> callback = null)
        {
            DialogParameters par = new DialogParameters();
            // The dialog receives the buttons in list order: Yes, then No.
            par.Add(CyviNorConstants.DIALOG_PARAM_BUTTONS, new List<DialogAction>() { DialogActionHelper.YesButton(true), DialogActionHelper.NoButton(false) });

            dialogService.ShowDialog(DialogType.Confirmation, par, title, message, canBeIgnored, callback);
        }

        public static void ShowDialog(this IDialogService dialogService, string title, string message, bool canBeIgnored, List<DialogAction> buttons, Action<IDialogResult> callback = null)
        {
            DialogParameters par = new DialogParameters();
            // The caller's list goes in as it is, so this method does not check for a null or
            // empty list.
            par.Add(CyviNorConstants.DIALOG_PARAM_BUTTONS, buttons);

            dialogService.ShowDialog(DialogType.Confirmation, par, title, message, canBeIgnored, callback);
        }

        public static void ShowMessageBox(this IDialogService dialogService, string title, string message, bool canBeIgnored = false, Action<IDialogResult> callback = null, bool canBeCancelled = false)
        {
            DialogParameters par = new DialogParameters();
            List<DialogAction> buttons = new List<DialogAction>();
            // With canBeCancelled the list is Cancel then OK; otherwise it is OK alone.
            if (canBeCancelled)
            {
                buttons.Add(DialogActionHelper.CancelButton(false));
            }
            buttons.Add(DialogActionHelper.OkButton(false));
            par.Add(CyviNorConstants.DIALOG_PARAM_BUTTONS, buttons);

            dialogService.ShowDialog(DialogType.Confirmation, par, title, message, canBeIgnored, callback);
        }

        public static void ShowClosableDialog(this IDialogService dialogService, string title, string messageTemplate, TimeSpan reconnectDelay, CancellationToken cancellationToken, Action<IDialogResult> callback)
        {
            DialogParameters par = new DialogParameters();
            // These three values are only carried to the dialog, and this method reads none of
            // them; the dialog gets an empty message and canBeIgnored false.
            par.Add(CyviNorConstants.DIALOG_PARAM_MESSAGE_TEMPLATE, messageTemplate);
            par.Add(CyviNorConstants.DIALOG_PARAM_RECONNECT_DELAY, reconnectDelay);
            par.Add(CyviNorConstants.DIALOG_PARAM_CANCEL_TOKEN, cancellationToken);
            par.Add(CyviNorConstants.DIALOG_PARAM_BUTTONS, new List<DialogAction>() { DialogActionHelper.CancelButton(false) });

            dialogService.ShowDialog(DialogType.SelfClosableOrCloseOnly, par, title, string.Empty, false, callback);
        }

        private static void ShowDialog(this IDialogService dialogService, DialogType dialogType, IDialogParameters data, string title, string message, bool canBeIgnored, Action<IDialogResult> callback = null)
        {
            // The common fields are added to the caller's parameters object, so data is checked
            // before any Add.
            Guard.Requires.NotNull(data, nameof(data));

            data.Add(CyviNorConstants.DIALOG_PARAM_TITLE, title);
            data.Add(CyviNorConstants.DIALOG_PARAM_MESSAGE, message);
            data.Add(CyviNorConstants.DIALOG_PARAM_DIALOG_TYPE, dialogType);
            data.Add(CyviNorConstants.DIALOG_PARAM_CAN_BE_IGNORED, canBeIgnored);
            
            // Only the show call is wrapped, and the parameters are filled on the calling thread
            // first; a null dialogService meets ?. here and nothing is shown.
            UIHelper.RunOnDisplayThread(() =>
            {
                dialogService?.ShowDialog("MainDialog", data, callback);
            });
        }
    }

}
