/*
 * Highlights every occurrence of a search string inside a TextBlock by rebuilding its Inlines as
 * plain runs that alternate with runs painted in a chosen brush. Selection holds the search string
 * and Forecolor holds the highlight brush. Both share the SelectText callback, so changing either
 * one redraws the block.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace UILib.Utils
{
    /// <summary>
    /// Xaml helper to highlight searched text in TextBlock
    /// </summary>
    public static class TextBlockHelper
    {
        /// <summary>
        /// Only the highlighted runs use this brush, and it defaults to black. The plain runs keep
        /// the TextBlock's own Foreground.
        /// </summary>
        public static readonly DependencyProperty ForecolorProperty =
            DependencyProperty.RegisterAttached(
                "Forecolor"
                , typeof(Brush)
                , typeof(TextBlockHelper)
                , new PropertyMetadata(
                    Brushes.Black
                    , SelectText));

        /// <summary>
        /// No default value is given, so it starts as null and nothing is highlighted until a
        /// search string is set.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty =
            DependencyProperty.RegisterAttached(
                "Selection"
                , typeof(string)
                , typeof(TextBlockHelper)
                , new PropertyMetadata(
                    SelectText));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string? GetSelection(DependencyObject obj)
        {
            // The null-conditional call makes a null obj return null instead of throwing.
            return (string)obj?.GetValue(SelectionProperty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetSelection(
            DependencyObject obj
            , string? value)
        {
            // A null obj is ignored.
            obj?.SetValue(SelectionProperty, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Brush? GetForecolor(DependencyObject obj)
        {
            return (Brush)obj?.GetValue(ForecolorProperty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetForecolor(
            DependencyObject obj
            , Brush value)
        {
            obj?.SetValue(ForecolorProperty, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SelectText(
            DependencyObject d
            , DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
            {
                return;
            }

            // The callback works on TextBlock.Inlines, so attaching it to anything else throws.
            if (!(d is TextBlock))
            {
                throw new System.InvalidOperationException(Resources.InvalidOperation_AttachedOnlyToTextBlock);
            }

            TextBlock? tb = d as TextBlock;
            string? text = tb.Text;
            // Empty text, an empty search or no match each return before Inlines is cleared, so
            // the block's content stays as it was.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            string? search = (string)d.GetValue(SelectionProperty);
            if (string.IsNullOrEmpty(search))
            {
                return;
            }

            // Matching ignores case under the current culture, so searching "AB" finds "ab".
            int index = text.IndexOf(search, System.StringComparison.CurrentCultureIgnoreCase);

            if (index < 0)
            {
                return;
            }

            Brush? foreColor = (Brush)d?.GetValue(ForecolorProperty);

            // Clearing happens only once a match is known, and the loop then rebuilds the whole
            // content.
            tb.Inlines.Clear();

            // Each pass adds the text before the match and then the highlighted match, and
            // continues on the remainder. For text "abcab" and search "ab", the first pass adds ""
            // and a highlighted "ab" and leaves "cab". The second adds "c" and a highlighted "ab"
            // and leaves "", where IndexOf returns -1.
            do
            {
                tb.Inlines.AddRange(new []{
                                                  new Run(text.Substring(
                                                      0
                                                      , index))
                                                  , new Run(
                                                      text.Substring(
                                                          index
                                                          , search.Length))
                                                  {
                                                      Foreground = foreColor
                                                  },
                                              });

                text = text.Substring(index + search.Length);
                index = text.IndexOf(search, System.StringComparison.CurrentCultureIgnoreCase);
            }
            while (index >= 0);

            // The tail after the last match is added without highlighting, even when it is empty.
            tb.Inlines.Add(new Run(text));
        }
    }
}
