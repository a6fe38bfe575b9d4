/*
 * Opens the drop-down when Space is pressed, then lets the normal ComboBox key handling run as
 * well.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyviNor.Controls
{
    public class ComboBoxEx : ComboBox
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                IsDropDownOpen = true;
            }
            
            base.OnKeyDown(e);
        }
    }
}
