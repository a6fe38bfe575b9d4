/*
 * Renders HighlightText into the block's inlines and colours every span found between a start
 * marker and an end marker. Setting HighlightText runs Update, which builds a case-insensitive
 * pattern from the two markers, walks its matches in order and alternates plain runs with
 * brush-coloured runs of the captured inner text.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CyviNor.Controls;

public class TextBlockHighlight : TextBlock
{
    /// <summary>
    /// Foreground for the highlighted runs; white unless set.
    /// </summary>
    public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.RegisterAttached(
        "HighlightBrush",
        typeof( Brush ),
        typeof( TextBlockHighlight ),
        new PropertyMetadata( Brushes.White ) );

    /// <summary>
    /// Both markers go into a regular expression exactly as written, so characters such as [ or (
    /// must be escaped by whoever sets them.
    /// </summary>
    public static readonly DependencyProperty HighlightStartProperty = DependencyProperty.RegisterAttached(
        "HighlightStart",
        typeof( string ),
        typeof( TextBlockHighlight ),
        new PropertyMetadata( string.Empty ) );

    public static readonly DependencyProperty HighlightEndProperty = DependencyProperty.RegisterAttached(
        "HighlightEnd",
        typeof( string ),
        typeof( TextBlockHighlight ),
        new PropertyMetadata( string.Empty ) );

    // Only changes to HighlightText rebuild the inlines. Changes to the markers or the brush
    // take effect at the next text change. The change callback holds no reference to the
    // control, so discarded controls can be collected.
    public static readonly DependencyProperty HighlightTextProperty = DependencyProperty.RegisterAttached(
        "HighlightText",
        typeof( string ),
        typeof( TextBlockHighlight ),
        new PropertyMetadata( string.Empty, ( d, e ) => ( d as TextBlockHighlight )?.Update( d, EventArgs.Empty ) ) );

    public Brush HighlightBrush
    {
        get => (Brush)GetValue( HighlightBrushProperty );
        set => SetValue( HighlightBrushProperty, value );
    }

    public string HighlightStart
    {
        get => (string)GetValue( HighlightStartProperty );
        set => SetValue( HighlightStartProperty, value );
    }

    public string HighlightEnd
    {
        get => (string)GetValue( HighlightEndProperty );
        set => SetValue( HighlightEndProperty, value );
    }

    public string HighlightText
    {
        get => (string)GetValue( HighlightTextProperty );
        set => SetValue( HighlightTextProperty, value );
    }

    private void Update( object sender, EventArgs args )
    {
        // When any input is empty, the existing inlines are left as they are, not cleared.
        if ( string.IsNullOrEmpty( HighlightText ) || string.IsNullOrEmpty( HighlightStart ) || string.IsNullOrEmpty( HighlightEnd ) )
        {
            return;
        }

        Inlines.Clear();

        // The lazy group stops at the nearest end marker, and . does not match a newline.
        var expression = HighlightStart + "(.*?)" + HighlightEnd;

        var matches = Regex.Matches( HighlightText, expression, RegexOptions.IgnoreCase );
        
        var index = 0;

        foreach ( Match match in matches )
        {
            // With markers "<b>" and "</b>" and the text "x <b>y</b> z", the match sits at 2 with
            // length 8, so the plain run is "x " and the highlighted run is "y".
            Inlines.Add( new Run( HighlightText.Substring( index, match.Index - index ) ) );
            Inlines.Add( new Run( match.Groups[ 1 ].Value ) { Foreground = HighlightBrush } );
            // Skips past the end marker, so marker text is never shown.
            index = match.Index + match.Length;
        }

        // Adds the tail after the last match, or the whole text when nothing matched.
        Inlines.Add( new Run( HighlightText.Substring( index, HighlightText.Length - index ) ) );
    }
}
