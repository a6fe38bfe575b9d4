using System;
using System.Collections.Specialized;
using System.IO;
using CyviNor.Common.Utils;
using CyviNor.Helpers;
using VpnSDK.Enums;
using Xunit;

namespace CyviNor.Tests
{
    public class SettingsAndCollectionTests
    {
        [Fact]
        public void MigrationGetValue_ReadsSettingsAndEnumsAndFallsBackToTheDefault()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            File.WriteAllText(path, "<configuration><settings>"
                + "<setting name=\"ReconnectTries\">7</setting>"
                + "<setting name=\"Protocol\">WireGuard</setting>"
                + "<setting name=\"Broken\">not-a-number</setting>"
                + "</settings></configuration>");
            try
            {
                var migrator = new MigrationHelper(path);

                Assert.Equal(7, migrator.GetValue("ReconnectTries", 3));
                Assert.Equal(NetworkConnectionType.WireGuard, migrator.GetValue("Protocol", NetworkConnectionType.Ras));
                Assert.Equal(3, migrator.GetValue("Missing", 3));
                Assert.Equal(3, migrator.GetValue("Broken", 3));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ConcurrentCollection_RaisesChangesAfterReleasingItsLock()
        {
            var collection = new ConcurrentObservableCollection<string>();
            var seen = new System.Collections.Generic.List<string>();
            // A handler that reads the collection would throw if the write lock were still held.
            collection.CollectionChanged += (s, e) => seen.Add(e.Action + ":" + collection.Count);

            collection.Add("a");
            collection.Insert(0, "b");
            collection.Remove("a");
            collection.Clear();

            Assert.Equal(new[] { "Add:1", "Add:2", "Remove:1", "Reset:0" }, seen);
        }
    }
}
