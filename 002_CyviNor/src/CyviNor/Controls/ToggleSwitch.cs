using System.Windows.Controls.Primitives;

namespace CyviNor.Controls
{
    /// <summary>
    /// On/off switch for the settings pages. Behaves as a ToggleButton; the look comes from the
    /// theme's ToggleSwitch style.
    /// </summary>
    public class ToggleSwitch : ToggleButton
    {
    }
}
