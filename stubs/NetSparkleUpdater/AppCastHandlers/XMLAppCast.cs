// Stand-in for NetSparkleUpdater: reads the items of an RSS appcast.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace NetSparkleUpdater.AppCastHandlers
{
    /// <summary>
    /// Reads each RSS &lt;item&gt;: version, download link and os from its &lt;enclosure&gt; attributes or
    /// its own child elements, release notes link, description, publication date and the critical flag.
    /// Names are matched without their XML namespace. Items with no parsable version or for another
    /// os are left out; relative links are resolved against the appcast's own address.
    /// </summary>
    public static class XMLAppCast
    {
        public static List<AppCastItem> Parse(string xml, Uri appCastUri, string installedVersion)
        {
            List<AppCastItem> items = new List<AppCastItem>();
            foreach (XElement item in XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == "item"))
            {
                XElement enclosure = Child(item, "enclosure");
                string version = Value(item, enclosure, "version")?.Trim();
                string os = Value(item, enclosure, "os");
                if (!Version.TryParse(version, out _) || (os != null && !os.Trim().StartsWith("windows", StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                items.Add(new AppCastItem
                {
                    Version = version,
                    AppVersionInstalled = installedVersion,
                    Description = Child(item, "description")?.Value,
                    ReleaseNotesLink = Link(appCastUri, Child(item, "releaseNotesLink")?.Value),
                    DownloadLink = Link(appCastUri, Value(item, enclosure, "url")),
                    IsCriticalUpdate = Child(item, "criticalUpdate") != null || string.Equals(Value(item, enclosure, "criticalUpdate"), "true", StringComparison.OrdinalIgnoreCase),
                    PublicationDate = DateTimeOffset.TryParse(Child(item, "pubDate")?.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset date) ? date.LocalDateTime : DateTime.MinValue
                });
            }
            return items;
        }

        private static XElement Child(XElement parent, string name)
        {
            return parent?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        private static string Value(XElement item, XElement enclosure, string name)
        {
            return enclosure?.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value ?? Child(item, name)?.Value;
        }

        private static string Link(Uri appCastUri, string link)
        {
            link = link?.Trim();
            if (string.IsNullOrEmpty(link))
            {
                return null;
            }
            return appCastUri != null && Uri.TryCreate(appCastUri, link, out Uri uri) ? uri.AbsoluteUri : link;
        }
    }
}
