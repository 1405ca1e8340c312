/*
 * Turns a bound file path into a WPF image, or into null when the value is null, empty or names no
 * existing file, so the binding shows nothing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Visio
{
  public class ImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {

      if (value == null || value.ToString() == "")
      {
        return null;
      }
      else if (!File.Exists(value.ToString()))
      {
        return null;
      }
      else
      {
        var bitmap = new BitmapImage();

        bitmap.BeginInit();
        bitmap.UriSource = new Uri(value.ToString(), UriKind.RelativeOrAbsolute);
        // OnLoad reads the whole file during EndInit, so the bitmap does not keep the file open.
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.EndInit();
        return bitmap;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The conversion works one way only.
      throw new NotSupportedException();
    }
  }
}
