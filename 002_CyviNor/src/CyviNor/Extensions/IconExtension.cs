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

            // The image's ToString is an application-relative path starting with "/", or, for an
            // image loaded from a resource dictionary, already the full pack URI.
            var uri = new Uri(imageSource.ToString(), UriKind.RelativeOrAbsolute);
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
