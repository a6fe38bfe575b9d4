/*
 * Extends Button with foreground brushes for the disabled and mouse-over states, a style for its
 * image and a text string, all as dependency properties. The class only stores them, so a style or
 * template must read them to change how the button looks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyviNor.Controls
{
    /// <summary>
    /// Image Button
    /// </summary>
    public class ImageButton : Button
    {
        #region Properties
        /// <summary>
        /// Registered without metadata, so each of these properties, the text included, stays null
        /// until a style, template or caller sets it.
        /// </summary>
        public static readonly DependencyProperty DisabledForegroundProperty = DependencyProperty.Register(nameof(DisabledForeground), typeof(Brush), typeof(ImageButton));
        public Brush DisabledForeground
        {
            get => (Brush)GetValue(DisabledForegroundProperty);
            set => SetValue(DisabledForegroundProperty, value);
        }

        public static readonly DependencyProperty MouseoverForegroundProperty = DependencyProperty.Register(nameof(MouseoverForeground), typeof(Brush), typeof(ImageButton));
        public Brush MouseoverForeground
        {
            get => (Brush)GetValue(MouseoverForegroundProperty);
            set => SetValue(MouseoverForegroundProperty, value);
        }

        public static readonly DependencyProperty ImageStyleProperty = DependencyProperty.Register(nameof(ImageStyle), typeof(Style), typeof(ImageButton));
        public Style ImageStyle
        {
            get => (Style)GetValue(ImageStyleProperty);
            set => SetValue(ImageStyleProperty, value);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(ImageButton));
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ImageButton()
        { }
        #endregion
    }
}
