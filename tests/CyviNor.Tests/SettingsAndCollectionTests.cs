/*
 * Tests two helpers. MigrationHelper reads named values from an XML settings file, and
 * ConcurrentObservableCollection is a list guarded by a lock that raises CollectionChanged. The
 * migration test writes a temporary config and checks typed and enum reads, the fallback default
 * and a nested string collection. The collection tests record every notification together with the
 * count seen inside the handler. They also check that a second thread can change the collection
 * while another thread's notification is still running.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
            // A GUID file name keeps runs apart, and the finally block deletes the file even when
            // an assertion fails.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            // FavoriteLocations nests its items as value/ArrayOfString/string, unlike the
            // plain-text settings before it; "Broken" holds text that is not a number.
            File.WriteAllText(path, "<configuration><settings>"
                + "<setting name=\"ReconnectTries\">7</setting>"
                + "<setting name=\"Protocol\">WireGuard</setting>"
                + "<setting name=\"Broken\">not-a-number</setting>"
                + "<setting name=\"FavoriteLocations\"><value><ArrayOfString><string>de-ber</string><string>us-nyc</string></ArrayOfString></value></setting>"
                + "</settings></configuration>");
            try
            {
                var migrator = new MigrationHelper(path);

                Assert.Equal(7, migrator.GetValue("ReconnectTries", 3));
                Assert.Equal(NetworkConnectionType.WireGuard, migrator.GetValue("Protocol", NetworkConnectionType.Ras));
                // The default comes back both for a name that is absent and for text that does not
                // parse as an int.
                Assert.Equal(3, migrator.GetValue("Missing", 3));
                Assert.Equal(3, migrator.GetValue("Broken", 3));
                // ?. turns a null result into a null sequence, so a missing value fails the
                // comparison instead of throwing.
                Assert.Equal(new[] { "de-ber", "us-nyc" }, migrator.GetValue<StringCollection>("FavoriteLocations", null)?.Cast<string>());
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
            // Both indexers replace the item in place.
            collection[1] = "c";
            ((IList)collection)[0] = "d";
            Assert.Equal(new[] { "d", "c" }, collection);
            collection.Remove("c");
            collection.Clear();

            // Each entry pairs the action with the count seen in the handler: both Replace events
            // keep 2 items, Remove leaves 1, and Clear arrives as Reset with 0.
            Assert.Equal(new[] { "Add:1", "Add:2", "Replace:2", "Replace:2", "Remove:1", "Reset:0" }, seen);
        }

        [Fact]
        public void ConcurrentCollection_AnotherThreadMayChangeItWhileANotificationRuns()
        {
            var collection = new ConcurrentObservableCollection<string>();
            // notifying signals that the Add handler is running; release lets that handler finish.
            using var notifying = new ManualResetEventSlim();
            using var release = new ManualResetEventSlim();
            // With two listeners, a change is refused only from inside a notification on the same thread.
            collection.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    notifying.Set();
                    // Keeps the pool thread inside its notification for up to ten seconds while
                    // the test thread acts.
                    release.Wait(TimeSpan.FromSeconds(10));
                }
            };
            // Empty handler whose only job is to bring the listener count to two.
            collection.CollectionChanged += (s, e) => { };

            var adding = Task.Run(() => collection.Add("a"));
            Assert.True(notifying.Wait(TimeSpan.FromSeconds(10)));
            try
            {
                // Runs on the test thread while the other thread's notification is blocked, so it
                // must go through rather than be refused.
                collection.AddRange(new[] { "b" });
            }
            finally
            {
                // Released in finally so the pool thread always ends, even when AddRange throws.
                release.Set();
            }

            Assert.True(adding.Wait(TimeSpan.FromSeconds(10)));
            // Both items arrive, with the blocked Add's item first.
            Assert.Equal(new[] { "a", "b" }, collection);
        }
    }
}
