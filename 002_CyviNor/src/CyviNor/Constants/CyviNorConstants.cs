namespace CyviNor.Constants
{
    public static class CyviNorConstants
    {
        /// <summary>
        /// Settings file pattern; the '*' is replaced by the assembly version, so each release
        /// keeps its own file (settings.1.2.3.4.json).
        /// </summary>
        public const string AppSettingsFileName = "settings.*.json";
        public const string AppSettingsFileVersionPlaceholder = "*";

        /// <summary>
        /// Dialog parameter keys; they equal the property names DialogViewModel reads them by.
        /// </summary>
        public const string DIALOG_PARAM_TITLE = "Title";
        public const string DIALOG_PARAM_MESSAGE = "Message";
        public const string DIALOG_PARAM_DIALOG_TYPE = "DialogType";
        public const string DIALOG_PARAM_CAN_BE_IGNORED = "CanBeIgnored";
        public const string DIALOG_PARAM_BUTTONS = "ActionList";
        public const string DIALOG_PARAM_MESSAGE_TEMPLATE = "MessageTemplateWithSeconds";
        public const string DIALOG_PARAM_RECONNECT_DELAY = "CloseAfterPeriod";
        public const string DIALOG_PARAM_CANCEL_TOKEN = "CancellationToken";
    }
}
