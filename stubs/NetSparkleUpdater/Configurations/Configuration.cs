// Stand-in for NetSparkleUpdater: the updater's saved state (the skipped version), kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace NetSparkleUpdater.Configurations
{
    public abstract class Configuration
    {
        /// <summary>The version the user chose to skip; empty when none.</summary>
        public string LastVersionSkipped { get; protected set; } = string.Empty;

        public virtual void SetVersionToSkip(string version)
        {
            LastVersionSkipped = version ?? string.Empty;
            Save();
        }

        protected abstract void Save();
    }

    /// <summary>Keeps the state in a small JSON file so a skipped version stays skipped across runs.</summary>
    public class JSONConfiguration : Configuration
    {
        private readonly string _path;

        public JSONConfiguration(string path)
        {
            _path = path;
            try
            {
                if (File.Exists(_path))
                {
                    Dictionary<string, string> data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path));
                    LastVersionSkipped = data.GetValueOrDefault(nameof(LastVersionSkipped)) ?? string.Empty;
                }
            }
            catch (Exception)
            {
                // An unreadable file is treated as no saved state.
            }
        }

        protected override void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    [nameof(LastVersionSkipped)] = LastVersionSkipped
                }));
            }
            catch (Exception)
            {
                // The state then lasts for this run only.
            }
        }
    }
}
