using System;
using System.Diagnostics;
using System.Windows;

namespace UILib.Utils
{
    public static class ClipboardHelper
    {
        /// <summary>
        /// Copies the provided string to the clipboard by invoking <see cref="Clipboard.SetDataObject(object)"/>
        /// </summary>
        /// <param name="text">Text to copy to the clipboard.</param>
        /// <param name="process">Name of lcipboard process</param>
        /// <returns>Returns a true/false value that indicates whether the operation succeeded.</returns>
        public static bool Set(string text, out string process)
        {
            try
            {
                // The second argument keeps the data on the clipboard after the application exits.
                Clipboard.SetDataObject(text, true);
                process = null;
                return true;
            }
            catch (Exception)
            {
                try
                {
                    // Asks for the handle of the window holding the clipboard open, to name the
                    // process that blocks the copy.
                    IntPtr clipboardWindow = Interop.NativeMethods.GetOpenClipboardWindow();
                    // With no such window, or no process found for it, the null-reference
                    // exception lands in the inner catch, and process comes back null.
                    process = FindProcess(clipboardWindow).ProcessName;
                    return false;
                }
                catch { process = null; }
                return false;
            }
        }

        #region Private Methods
        static Process FindProcess(IntPtr windowHandle)
        {
            // The handle is a window's, so it is matched by the id of the process that owns the
            // window; reading ids opens no process, so none that cannot be opened stops the search.
            if (Interop.NativeMethods.GetWindowThreadProcessId(windowHandle, out uint processId) == 0)
                return null;

            Process[] processes = Process.GetProcesses();

            foreach (Process process in processes)
            {
                if (process.Id == processId)
                    return process;
            }

            return null;
        }
        #endregion
    }
}
