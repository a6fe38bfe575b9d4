namespace UILib.Utils.Interop.Enums
{
    /// <summary>
    /// Windows GWL_ offsets for GetWindowLong and SetWindowLong.
    /// </summary>
    public enum WindowLongIndexFlags
    {
        GWL_EXSTYLE = -20
    }
}
