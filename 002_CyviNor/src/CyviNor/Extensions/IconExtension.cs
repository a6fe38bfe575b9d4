using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Resources;

namespace CyviNor.Extensions
{
    public static class IconExtension
    {
        /// <summary>
        /// Loads the image's pack resource and wraps it as a System.Drawing.Icon; a null image
        /// gives null.
        /// </summary>
        public static Icon ToIcon(this ImageSource imageSource)
        {
            if (imageSource == null)
            {
                return null;
            }

            // Relies on the image's ToString yielding an application-relative path starting with
            // "/", appended after the pack authority.
            var uri = new Uri($"pack://application:,,,{imageSource}");
            StreamResourceInfo streamResourcesInfo = Application.GetResourceStream(uri);

            // A missing resource is reported with the image path rather than returned as null.
            if (streamResourcesInfo == null)
            {
                var message = $"Image converter can not find resource [{imageSource}]";
                throw new ArgumentException(message);
            }

            return new Icon(streamResourcesInfo.Stream);
        }
    }
}
