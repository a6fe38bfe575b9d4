/*
 * Keeps one shared AppSettings instance for the app, reading it from a version-stamped JSON file
 * under local app data when the manager is first built. If the current version's file is missing,
 * it falls back to the newest readable file from an earlier or equal version, then to fresh
 * defaults. Fresh defaults may be filled from older XML user data. Any such change, or the
 * replacement of an obsolete protocol, is written back at once. Later changes go through Save,
 * which can debounce rapid calls; all writes run under one lock.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Threading;
using CyviNor.Constants;
using CyviNor.Enums;
using CyviNor.Extensions;
using CyviNor.Helpers;
using CyviNor.Settings;
using CyviNor.Settings.Converters;
using Microsoft.Extensions.Logging;
using WPFLocalizeExtension.Engine;

namespace CyviNor.Services;

public class AppSettingsManager : IAppSettingsManager
{
    /// <summary>
    /// Single instance created lazily by GetInstance and returned on every later call.
    /// </summary>
    private static AppSettingsManager _instance;
    private readonly string _settingsFileName;
    private readonly ILogger _logger;
    /// <summary>
    /// Guards SaveSettings so an immediate save and a debounced save cannot write the file at the
    /// same time.
    /// </summary>
    private readonly object _locker;
    /// <summary>
    /// Collapses bursts of Save calls into one write; see Save.
    /// </summary>
    private readonly UILib.Utils.DebounceDispatcher _debouncer;
    private readonly JsonSerializerOptions _jsonSerializerOptions;
    /// <summary>
    /// Same shape as the main options, but swaps the enum converter for
    /// NullifyUserSettingsJsonConverter; used only to render SettingsDataString, never to read or
    /// write the file.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptionsForNotifications;
    private readonly string settingsFilePath;
    /// <summary>
    /// Assigned once in the constructor on every path, by file load, previous-version load or
    /// defaults, and never replaced afterwards.
    /// </summary>
    private readonly AppSettings settings;

    /// <summary>
    ///     Loads ands saves (settings.json) in the local app data folder
    ///     with a file pattern <i>settings.*.json</i> giving the AppSettings object graph
    /// </summary>
    /// <inheritdoc />
    [MethodImpl(MethodImplOptions.NoInlining)]
    private AppSettingsManager(ILogger logger)
    {
        // The versioned file name is the base name with its version placeholder swapped for the
        // running assembly version, so each release reads and writes its own file.
        _settingsFileName = CyviNorConstants.AppSettingsFileName.Replace(
            CyviNorConstants.AppSettingsFileVersionPlaceholder,
            $"{CurrentAssemblyVersion}");
        _locker = new object();
        _debouncer = new UILib.Utils.DebounceDispatcher();
        // Reading is case-insensitive and tolerates trailing commas; writing uses camelCase,
        // indents and omits nulls. The ApplicationCloseType converter is listed before the general
        // string-enum converter because System.Text.Json uses the first converter that can handle
        // a type, so it wins for that enum.
        _jsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            AllowTrailingCommas = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            Converters =
            {
                new JsonDefaultStringEnumConverter<ApplicationCloseType>(),
                new JsonStringEnumConverter()
            }
        };
        _jsonSerializerOptionsForNotifications = new JsonSerializerOptions()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            AllowTrailingCommas = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            Converters =
            {
                new NullifyUserSettingsJsonConverter(),
                new JsonStringEnumConverter()
            }
        };

        _logger = logger;
        settingsFilePath = Path.Combine(SettingsDirectory, _settingsFileName);

        // Must run before TryLoadPrevConfig, whose Directory.GetFiles call throws when the folder
        // does not exist.
        if (!Directory.Exists(SettingsDirectory))
        {
            Directory.CreateDirectory(SettingsDirectory);
        }

        var anySettingsUpdates = false;
        var startedWithDefaults = false;
        try
        {
            // SettingsFilePath returns the field assigned just above, so that assignment has to
            // come first.
            if (File.Exists(SettingsFilePath))
            {
                settings = LoadSettingsFromFile(SettingsFilePath);
            }
            else
            {
                _logger.LogInformation(
                    "{settings.*.json} file not yet created. Use the current assembly version: {CurrentAssemblyVersion}");

                // try to load the prev version settings
                if (TryLoadPrevConfig(out var prevSettings))
                {
                    settings = prevSettings;
                }
                else
                {
                    settings = new AppSettings();
                    startedWithDefaults = true;
                    _logger.LogInformation(
                        "{settings.*.json} file not found! Fresh start, create a brand new settings");
                }

                // The current-version file does not exist yet, so whatever was loaded or created
                // must be written under the new name.
                anySettingsUpdates = true;
            }
        }
        catch (Exception ex)
        {
            // Reached for a corrupt or unreadable current file as well as a directory error; since
            // anySettingsUpdates is set, the bad file is overwritten with defaults by the save
            // below.
            _logger.LogError(ex,
                "!! Failed to LoadSettingsFromFile(json/v{CurrentAssemblyVersion}) !! New default settings being applied");
            settings = new AppSettings();
            startedWithDefaults = true;
            anySettingsUpdates = true;
        }

        // Runs only when defaults were used and the settings do not record an earlier migration.
        // Because defaults always set anySettingsUpdates, migrated values are saved by Save(true)
        // below.
        if (startedWithDefaults && !Settings.IsMigratedFromV3ToV4)
        {
            try
            {
                var v3SettingsFolder =
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VelneLor");
                if (Directory.Exists(v3SettingsFolder))
                {
                    // Searches all subfolders and picks the most recently written userData.xml
                    // when several exist.
                    var v3SettingsPath = Directory.EnumerateFiles(v3SettingsFolder, "userData.xml",
                        SearchOption.AllDirectories).OrderByDescending(f => File.GetLastWriteTime(f)).FirstOrDefault();
                    if (!string.IsNullOrEmpty(v3SettingsPath))
                    {
                        MigrationHelper.MigrateSettingsV3toV4(v3SettingsPath, Settings);
                        _logger.LogInformation("Migration from v3 settings successful");
                    }
                }
                else
                {
                    _logger.LogInformation("Migration not performed, v3 folders can't be found");
                }
            }
            catch (Exception ex)
            {
                // A failed migration is logged and startup continues with the default settings.
                _logger.LogError(ex, "Exception in V3 to V4 migration (trymig)");
            }
        }

        // An obsolete stored protocol is replaced with Auto_TH and forces a save, so the old value
        // is not read again on the next start.
        if (Settings.Vpn.ConnectionProtocol.IsObsolete())
        {
            anySettingsUpdates = true;
            Settings.Vpn.ConnectionProtocol = VpnSDK.Enums.NetworkConnectionType.Auto_TH;
        }

        if (anySettingsUpdates)
        {
            // Writes synchronously, without the debouncer, so the file exists before the
            // constructor returns.
            Save(true);
        }

        _logger.LogInformation("Application settings initialized {CurrentAssemblyVersion}", CurrentAssemblyVersion);
    }

    /// <summary>
    ///     LocalAppData/{AssemblyName}/{settings}/settings.*.json
    /// </summary>
    /// <inheritdoc />
    public string SettingsFilePath
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => settingsFilePath;
    }

    /// <inheritdoc />
    public AppSettings Settings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => settings;
    }

    /// <summary>
    /// Wraps the serialized settings in a fenced pre block; if serialization throws, the block is
    /// returned empty rather than failing the caller.
    /// </summary>
    public string SettingsDataString
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            var settingsData = string.Empty;
            try
            {
                settingsData = JsonSerializer.Serialize(Settings, _jsonSerializerOptionsForNotifications);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Exception in AppSettingsManager SettingsDataString");
            }

            return "<pre>```" + Environment.NewLine + settingsData + Environment.NewLine + "```</pre>";
        }
    }

    /// <summary>
    /// Read from the executing assembly each time; it names the settings file and caps which
    /// earlier files TryLoadPrevConfig accepts.
    /// </summary>
    private static Version CurrentAssemblyVersion
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => Assembly.GetExecutingAssembly().GetName().Version;
    }

    /// <summary>
    /// Recomputed on each access as LocalAppData, then the assembly name, then the settings folder
    /// name.
    /// </summary>
    private string SettingsDirectory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            Assembly.GetExecutingAssembly().GetName().Name,
            ApplicationConstants.Directories.SettingsDirectoryName);
    }

    /// <summary>
    /// The logger argument matters only on the first call; once the instance exists, later calls
    /// ignore it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static AppSettingsManager GetInstance(ILogger logger = null)
    {
        if (_instance == null)
        {
            // Without a supplied logger, one is created from a Serilog provider.
            logger ??= new Serilog.Extensions.Logging.SerilogLoggerProvider()
                .CreateLogger(nameof(AppSettingsManager));

            _instance = new AppSettingsManager(logger);
        }

        return _instance;
    }

    /// <summary>
    ///     Save the settings debounced 250ms
    /// </summary>
    /// <param name="saveNow">Save the settings immediately?</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Save(bool saveNow = false)
    {
        if (saveNow)
        {
            SaveSettings();
            return;
        }

        // Each call within 250 ms restarts the wait, so five quick calls produce one write after
        // the last.
        _debouncer.Debounce(250, p => { SaveSettings(); });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private AppSettings LoadSettingsFromFile(string settingsFileName)
    {
        var appSettingsFileContents = File.ReadAllText(settingsFileName);
        // Unknown JSON keys land in ExtensionData rather than failing the load; SaveSettings
        // clears them before writing.
        return JsonSerializer.Deserialize<AppSettings>(appSettingsFileContents, _jsonSerializerOptions);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TryLoadPrevConfig(out AppSettings appSettings)
    {
        appSettings = default;
        var unknownVersion = new Version(0, 0, 0, 0);

        var orderedPrevSetingsVersions = Directory
            .GetFiles(SettingsDirectory, CyviNorConstants.AppSettingsFileName, SearchOption.TopDirectoryOnly)
            .Select(f =>
            {
                var fileVersion = Path.GetFileNameWithoutExtension(f).Substring(
                    CyviNorConstants.AppSettingsFileName.IndexOf('*'));
                return Version.TryParse(fileVersion, out var version)
                    ? version
                    : unknownVersion;
            })
            .Where(v => v > unknownVersion && v <= CurrentAssemblyVersion)
            .OrderByDescending(v => v);

        var loadedPrevSettings = false;
        if (orderedPrevSetingsVersions.Any())
        {
            // A file that fails to read or parse is skipped and the next older version is tried;
            // the first success stops the loop.
            foreach (var prevVersion in orderedPrevSetingsVersions)
            {
                try
                {
                    var prevVersionedSettingsFileName =
                        Path.Combine(
                            SettingsDirectory,
                            CyviNorConstants.AppSettingsFileName
                                .Replace(CyviNorConstants.AppSettingsFileVersionPlaceholder, prevVersion.ToString()));
                    appSettings = LoadSettingsFromFile(prevVersionedSettingsFileName);
                    loadedPrevSettings = true;
                    _logger.LogInformation(
                        "{settings.*.json} file not found! Attempted migration settings from previous version: {prevVersion}",
                        prevVersion);
                    break;
                }
                catch
                {
                    // ignored
                }
            }
        }

        // False when no candidate file exists or every candidate failed, which sends the
        // constructor to fresh defaults.
        return loadedPrevSettings;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CheckMissingProperties(string sectionName, JsonBase jbase)
    {
        var missingSettingKeys = false;
        if (jbase.ExtensionData.Count > 0)
        {
            foreach (var key in jbase.ExtensionData.Keys)
            {
                _logger.LogWarning("Missing Setting! {SectionName}.{key} = {Value}", sectionName, key,
                    jbase.ExtensionData[key]);
            }

            missingSettingKeys = true;
        }

        return missingSettingKeys;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CheckSettingsSection(object jbase = null)
    {
        var missingSettingKeys = false;
        var o = jbase ?? this;
        var t = o.GetType();
        var sectionProperties = t.GetProperties().Where(p => p.PropertyType.BaseType.Name == nameof(JsonBase)).ToList();
        foreach (var sectionProperty in sectionProperties)
        {
            if (sectionProperty.GetValue(o) is JsonBase jb)
            {
                if (CheckMissingProperties(sectionProperty.Name, jb))
                {
                    missingSettingKeys = true;
                }

                CheckSettingsSection(jb);
            }
        }

        return missingSettingKeys;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SaveSettings()
    {
        lock (_locker)
        {
            try
            {
                // Clears captured unknown keys so keys the current model does not define are not
                // written back into the file.
                Settings.ExtensionData = null;
                var appSettingsFileContents = JsonSerializer.Serialize(Settings, _jsonSerializerOptions);
                File.WriteAllText(SettingsFilePath, appSettingsFileContents);
            }
            catch (Exception ex)
            {
                // Write failures are logged, not thrown, so callers of Save never see them.
                _logger.LogError(ex, "Exception in save settings");
            }
        }
    }
}
