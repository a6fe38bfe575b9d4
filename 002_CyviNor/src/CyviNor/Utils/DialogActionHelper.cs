using System.Runtime.CompilerServices;
using System.Windows;
using Prism.Services.Dialogs;
using CyviNor.Properties;
using CyviNor.Services.Dialogs.Dtos;
using UILib.Utils;

namespace CyviNor.Utils
{
    /// <summary>
    /// A static class used to create various <see cref="DialogAction"/> instances.
    /// </summary>
    public static class DialogActionHelper
    {
        /// <summary>Creates a custom <see cref="DialogAction"/>.</summary>
        /// <param name="buttonText">The dialog button text.</param>
        /// <param name="value">The result of the dialog button based on the clicked button.</param>
        /// <param name="style">The optional button <see cref="Style"/>.</param>
        /// <param name="visibility">The optional <see cref="Visibility"/>.</param>
        /// <param name="alignment">The optional <see cref="HorizontalAlignment"/>.</param>
        /// <param name="isDefault">Optionally specify whether it is the default button.</param>
        /// <param name="isCancel">Optionally specify whether it is the cancel button.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogAction CreateButton(
            string buttonText,
            ButtonResult value,
            Style? style = null,
            Visibility? visibility = null,
            HorizontalAlignment? alignment = null,
            bool? isDefault = null,
            bool? isCancel = null)
        {
            // Any argument left null falls back to its default here: the secondary button style,
            // centred, visible, and neither default nor cancel. The typed helpers below depend on
            // these fallbacks for the properties they do not pass.
            return new DialogAction
                   {
                       ButtonText = buttonText,
                       Value = value,
                       Style = style ?? ResourceHelper.SecondaryButton,
                       HorizontalAlignment = alignment ?? HorizontalAlignment.Center,
                       Visibility = visibility ?? Visibility.Visible,
                       IsDefault = isDefault ?? false,
                       IsCancel = isCancel ?? false
                   };
        }

        /// <summary>
        /// Creates an "OK" dialog action.
        /// </summary>
        /// <param name="isDefault">Optionally specify whether it is the default button.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogAction OkButton(bool isDefault = false)
        {
            // The style is passed explicitly even though it matches the fallback, so changing the
            // default in CreateButton does not restyle OK buttons.
            return CreateButton(Strings.OK, ButtonResult.OK, ResourceHelper.SecondaryButton, isDefault: isDefault);
        }

        /// <summary>Creates a "Cancel" dialog action.</summary>
        /// <param name="isDefault">Optionally specify whether it is the default button.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogAction CancelButton(bool isDefault = false)
        {
            // This is the only helper that sets isCancel, so Escape maps to ButtonResult.Cancel
            // only when this button is present.
            return CreateButton(
                Strings.Cancel,
                ButtonResult.Cancel,
                ResourceHelper.CancelButton,
                isDefault: isDefault,
                isCancel: true);
        }

        /// <summary>Creates a custom "OK" dialog action.</summary>
        /// <param name="text">The button text.</param>
        /// <param name="isDefault">Optionally specify whether it is the default button.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogAction CustomOkButton(string text, bool isDefault = false)
        {
            // Same result and style as OkButton, with caller-supplied text. Callers that check for
            // ButtonResult.OK cannot tell the two apart.
            return CreateButton(text, ButtonResult.OK, ResourceHelper.SecondaryButton, isDefault: isDefault);
        }

        /// <summary>Creates a "Close" dialog action.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogAction CloseButton()
        {
            // This returns ButtonResult.Cancel but, unlike CancelButton, does not set isCancel.
            // Escape does not trigger it, and it can never become the default button.
            return CreateButton(Strings.Close, ButtonResult.Cancel, ResourceHelper.CancelButton);
        }

        /// <summary>Creates a "Yes" dialog action.</summary>
        /// <param name="isDefault">Optionally specify whether it is the default button.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogAction YesButton(bool isDefault = false)
        {
            // A dialog with Yes and No buttons should mark at most one as default. Nothing here
            // stops both being set.
            return CreateButton(Strings.Yes, ButtonResult.Yes, ResourceHelper.SecondaryButton, isDefault: isDefault);
        }

        /// <summary>Creates a "No" dialog action.</summary>
        /// <param name="isDefault">Optionally specify whether it is the default button.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogAction NoButton(bool isDefault = false)
        {
            // This uses the cancel style but returns ButtonResult.No, so callers can tell it apart
            // from a true cancel.
            return CreateButton(Strings.No, ButtonResult.No, ResourceHelper.CancelButton, isDefault: isDefault);
        }
    }
}
