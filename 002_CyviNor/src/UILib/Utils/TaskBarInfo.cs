using UILib.Utils.Interop.Enums;

namespace UILib.Utils
{
    /// <summary>
    /// Where the Windows taskbar sits, as read by <see cref="WindowHelper.GetTaskBarInfo"/>.
    /// </summary>
    public class TaskBarInfo
    {
        public TaskBarAlignment Alignment { get; set; }
    }
}
