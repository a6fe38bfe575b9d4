/*
 * Maps a window state to one of three Visibility values set on the converter instance, so each use
 * in markup can choose which states show or hide an element. Values that are not a WindowState
 * give null.
 */
using System;


using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace CyviNor.Converters
{
  public class WindowStateToVisibilityConverter : IValueConverter
  {
    /// <summary>
    /// Each of these three defaults to Visible, the zero value of Visibility, unless markup sets
    /// it.
    /// </summary>
    public Visibility WindowStateMaximized { get; set; }
    public Visibility WindowStateNormal { get; set; }
    public Visibility WindowStateMinimized { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is WindowState)
      {
        WindowState state = (WindowState)value;

        if (state == WindowState.Maximized)
        {
          return WindowStateMaximized;
        }
        else if (state == WindowState.Normal)
        {
          return WindowStateNormal;
        }
        else if (state == WindowState.Minimized)
        {
          return WindowStateMinimized;
        }
      }

      // This returns null rather than UnsetValue, unlike ConvertBack, so the target gets null
      // instead of its fallback.
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return System.Windows.DependencyProperty.UnsetValue;
    }
  }
}
