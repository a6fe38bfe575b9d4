/*
 * A button that exposes an arrow style, an expand direction and a column index as dependency
 * properties for styles and bindings to read, and that swallows left and right arrow key presses.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyviNor.Enums;

#endregion

namespace CyviNor.Controls;

#pragma warning disable CA1010

public class GridExpanderButton : Button
{
    public static readonly DependencyProperty ArrowStyleProperty = DependencyProperty.Register(nameof(ArrowStyle), typeof(Style), typeof(GridExpanderButton), new PropertyMetadata(null));

    /// <summary>
    /// Defaults to None until a direction is set.
    /// </summary>
    public static readonly DependencyProperty DirectionProperty =
        DependencyProperty.Register(nameof(Direction), typeof(GridExpanderDirection), typeof(GridExpanderButton), new PropertyMetadata(GridExpanderDirection.None));

    /// <summary>
    /// Defaults to zero.
    /// </summary>
    public static readonly DependencyProperty ColumnIndexProperty = DependencyProperty.Register(nameof(ColumnIndex), typeof(int), typeof(GridExpanderButton), new PropertyMetadata(0));

    public GridExpanderButton()
    {
        KeyDown += (_, e) =>
        {
            // Marking the key handled stops the bubbling KeyDown here, so ancestor handlers that
            // don't ask for handled events never see these arrows.
            if (e.Key is Key.Left or Key.Right)
            {
                e.Handled = true;
            }
        };
    }

    public Style ArrowStyle
    {
        get => (Style)GetValue(ArrowStyleProperty);
        set => SetValue(ArrowStyleProperty, value);
    }

    public GridExpanderDirection Direction
    {
        get => (GridExpanderDirection)GetValue(DirectionProperty);
        set => SetValue(DirectionProperty, value);
    }

    public int ColumnIndex
    {
        get => (int)GetValue(ColumnIndexProperty);
        set => SetValue(ColumnIndexProperty, value);
    }
}
