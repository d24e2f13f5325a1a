/*
 * Rewrites the server's in-memory map data and bot settings from the SWAG JSON config.
 * ApplyLocationOverrides restores each map's saved default waves and boss spawns, filters them by
 * the UseDefaultSpawns flags, forces PMC hostility, then builds new boss-location spawn entries
 * from the boss, other and custom spawn files and appends them to each map. ApplyClientItems
 * switches maps to the old spawn flags and turns off several LocationConfig features.
 * ApplyRaidConfiguration zeroes PMC conversion ranges and applies day or night bot caps. Game
 * objects are mostly reached by property name through reflection, and the parsed files, per-map
 * backups and cached boss spawn type persist on the instance between calls.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using SPTarkov.DI.Annotations;
using SPTarkov.Server.Core.Helpers;
using SPTarkov.Server.Core.Models.Common;
using SPTarkov.Server.Core.Models.Eft.Common;
using SPTarkov.Server.Core.Models.Spt.Config;
using SPTarkov.Server.Core.Models.Spt.Server;
using SPTarkov.Server.Core.Models.Utils;
using SPTarkov.Server.Core.Servers;
using SPTarkov.Server.Core.Services;
using Swag.Server.Models;

namespace Swag.Server;

/// <summary>
/// Registered as scoped, so the parsed spawn files, map backups and cached type below live only as
/// long as one instance of this service does.
/// </summary>
[Injectable(InjectionType.Scoped)]
public class SwagSpawnService
{
    /// <summary>
    /// Lower-case boss names compared case-insensitively against spawn patterns; punisher and
    /// legion get a progress-file chance in AdjustBossSpawnChance.
    /// </summary>
    private const string BossNamePunisher = "bosspunisher";
    private const string BossNameLegion = "bosslegion";
    /// <summary>
    /// Gifter is both a custom spawn gated by the santa and Christmas checks and a member of the
    /// PMC always-friends list.
    /// </summary>
    private const string BossNameGifter = "gifter";
    /// <summary>
    /// Boar sniper patterns are dropped from the boss files in ConfigureMaps, and under the global
    /// boss chance they keep their own pattern chance.
    /// </summary>
    private const string BossNameBoarSniper = "bossboarsniper";

    private readonly DatabaseServer _databaseServer;
    private readonly ConfigServer _configServer;
    private readonly ISptLogger<SwagSpawnService> _logger;
    private readonly SwagConfigStore _configStore;
    private readonly SeasonalEventService _seasonalEventService;
    private readonly WeatherHelper _weatherHelper;
    private readonly ProfileHelper _profileHelper;
    /// <summary>
    /// Case-insensitive so spawn file keys match SwagBossPattern properties regardless of their
    /// casing in JSON.
    /// </summary>
    private readonly JsonSerializerOptions _jsonOptions = new() { PropertyNameCaseInsensitive = true };
    /// <summary>
    /// Set after the first EnsureSpawnConfigsLoaded call, even when every file failed to parse, so
    /// parsing happens only once per instance.
    /// </summary>
    private bool _spawnConfigsLoaded;
    /// <summary>
    /// Each list entry is one parsed file, mapping a config map key to the patterns listed for that
    /// map.
    /// </summary>
    private List<Dictionary<string, List<SwagBossPattern>>> _bossSpawnFiles = [];
    private List<Dictionary<string, List<SwagBossPattern>>> _otherSpawnFiles = [];
    private List<Dictionary<string, List<SwagBossPattern>>> _customSpawnFiles = [];
    /// <summary>
    /// Snapshot of each map's default waves, boss spawns, open zones and list property types, taken
    /// the first time ClearDefaultSpawns sees that map and never overwritten afterwards.
    /// </summary>
    private readonly Dictionary<string, LocationBackupData> _savedLocationData =
            new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Concrete element type of BossLocationSpawn, used to create fresh spawn objects when a map
    /// has no existing entry to copy the type from.
    /// </summary>
    private Type? _cachedBossLocationType;

    public SwagSpawnService(
            DatabaseServer databaseServer,
            ConfigServer configServer,
            ISptLogger<SwagSpawnService> logger,
            SwagConfigStore configStore,
            SeasonalEventService seasonalEventService,
            WeatherHelper weatherHelper,
            ProfileHelper profileHelper)
    {
        _databaseServer = databaseServer;
        _configServer = configServer;
        _logger = logger;
        _configStore = configStore;
        _seasonalEventService = seasonalEventService;
        _weatherHelper = weatherHelper;
        _profileHelper = profileHelper;
    }

    /// <summary>
    /// Clearing must run before ConfigureMaps: it resets each map to its snapshot, so waves
    /// appended by an earlier call are discarded instead of stacking up.
    /// </summary>
    public void ApplyLocationOverrides(MongoId sessionId)
    {
        if (!EnsureConfigLoaded())
            return;

        ClearDefaultSpawns();
        ConfigureMaps(sessionId);
    }

    /// <summary>
    /// If any UseDefaultSpawns category is switched off, every map is moved to the old spawn flags;
    /// the LocationConfig features are turned off in every case.
    /// </summary>
    public void ApplyClientItems()
    {
        if (!EnsureConfigLoaded())
            return;

        JsonElement config = _configStore.Config?.RootElement ?? default;
        // Each flag is read with a third argument of true, and one false flag is enough to disable
        // the spawn systems.
        bool disableDefaultSpawns = !SwagJson.GetBool(config, "UseDefaultSpawns.Waves", true)
                || !SwagJson.GetBool(config, "UseDefaultSpawns.Bosses", true)
                || !SwagJson.GetBool(config, "UseDefaultSpawns.TriggeredWaves", true);

        if (disableDefaultSpawns)
            DisableSpawnSystems();

        try
        {
            LocationConfig locationConfig = _configServer.GetConfig<LocationConfig>();
            // These dotted paths reach into nested LocationConfig objects; an exception from any
            // of them ends the block and is logged as a warning, leaving later settings untouched.
            SwagReflection.TrySetNestedPropertyValue(locationConfig, "SplitWaveIntoSingleSpawnsSettings.Enabled", false);
            SwagReflection.TrySetNestedPropertyValue(locationConfig, "RogueLighthouseSpawnTimeSettings.Enabled", false);
            SwagReflection.TrySetNestedPropertyValue(locationConfig, "AddOpenZonesToAllMaps", false);
            SwagReflection.TrySetNestedPropertyValue(locationConfig, "AddCustomBotWavesToMaps", false);
            SwagReflection.TrySetNestedPropertyValue(locationConfig, "EnableBotTypeLimits", false);
        }
        catch (Exception ex)
        {
            _logger.Warning("SWAG: Failed to update LocationConfig settings: " + ex.Message);
        }
    }

    /// <summary>
    /// PMC conversion is disabled before the bot caps are written; both read from config only after
    /// EnsureConfigLoaded succeeds.
    /// </summary>
    public void ApplyRaidConfiguration(SwagRaidConfigurationRequest request)
    {
        if (!EnsureConfigLoaded())
            return;

        DisablePmcConversion();
        ApplyBotCaps(request);
    }

    /// <summary>
    /// All three parts must be present; the public entry points return without changes otherwise,
    /// and a warning is logged on each such call.
    /// </summary>
    private bool EnsureConfigLoaded()
    {
        if (_configStore.IsLoaded && _configStore.Config != null && _configStore.BossConfig != null)
            return true;

        _logger.Warning("SWAG: config store not loaded or missing config files.");
        return false;
    }

    /// <summary>
    /// Parses the boss, other and custom spawn documents into pattern maps the first time
    /// ConfigureMaps needs them.
    /// </summary>
    private void EnsureSpawnConfigsLoaded()
    {
        if (_spawnConfigsLoaded)
            return;

        _bossSpawnFiles = LoadSpawnConfigFiles(_configStore.Bosses);
        _otherSpawnFiles = LoadSpawnConfigFiles(_configStore.OtherSpawns);
        _customSpawnFiles = LoadSpawnConfigFiles(_configStore.CustomSpawns);
        _spawnConfigsLoaded = true;
    }

    /// <summary>
    /// Deserializes each document's root object into map key to pattern list; a document that
    /// parses to null is left out, and one that throws is logged by its key and skipped, so one bad
    /// file does not stop the rest.
    /// </summary>
    private List<Dictionary<string, List<SwagBossPattern>>> LoadSpawnConfigFiles(
            IReadOnlyDictionary<string, JsonDocument> documents)
    {
        List<Dictionary<string, List<SwagBossPattern>>> configs = [];

        foreach (KeyValuePair<string, JsonDocument> pair in documents)
        {
            try
            {
                Dictionary<string, List<SwagBossPattern>>? parsed =
                        JsonSerializer.Deserialize<Dictionary<string, List<SwagBossPattern>>>(
                                pair.Value.RootElement.GetRawText(),
                                _jsonOptions);

                if (parsed != null)
                    configs.Add(parsed);
            }
            catch (Exception ex)
            {
                _logger.Warning($"SWAG: Failed to parse spawn config '{pair.Key}': {ex.Message}");
            }
        }

        return configs;
    }

    /// <summary>
    /// Sets NewSpawn and OfflineNewSpawn false and OldSpawn and OfflineOldSpawn true on every
    /// location base it can reach; entries with an empty key, a null value or no Base are skipped.
    /// </summary>
    private void DisableSpawnSystems()
    {
        DatabaseTables tables = _databaseServer.GetTables();
        object? locations = SwagReflection.GetPropertyValue(tables, "Locations", "locations");

        foreach ((string key, object? value) in SwagReflection.EnumerateDictionary(locations))
        {
            if (string.IsNullOrEmpty(key) || value == null)
                continue;

            object? locationBase = SwagReflection.GetPropertyValue(value, "Base", "base");
            if (locationBase == null)
                continue;

            SwagReflection.TrySetPropertyValue(locationBase, "NewSpawn", false);
            SwagReflection.TrySetPropertyValue(locationBase, "OfflineNewSpawn", false);
            SwagReflection.TrySetPropertyValue(locationBase, "OldSpawn", true);
            SwagReflection.TrySetPropertyValue(locationBase, "OfflineOldSpawn", true);
        }

        _logger.Info("SWAG: Spawn systems disabled");
    }

    /// <summary>
    /// For each map, takes a one-time snapshot, forces PMC hostility, restores the snapshot, then
    /// removes the default categories the config disables.
    /// </summary>
    private void ClearDefaultSpawns()
    {
        JsonElement config = _configStore.Config?.RootElement ?? default;
        bool debugOutput = SwagJson.GetBool(config, "DebugOutput");
        bool useDefaultWaves = SwagJson.GetBool(config, "UseDefaultSpawns.Waves", true);
        bool useDefaultBosses = SwagJson.GetBool(config, "UseDefaultSpawns.Bosses", true);
        bool useDefaultTriggeredWaves = SwagJson.GetBool(config, "UseDefaultSpawns.TriggeredWaves", true);
        DatabaseTables tables = _databaseServer.GetTables();
        object? locations = SwagReflection.GetPropertyValue(tables, "Locations", "locations");

        if (debugOutput)
        {
            _logger.Warning("SWAG: ClearDefaultSpawns() called");
            _logger.Warning($"SWAG: tables={tables != null}, locations={locations != null}, locationsType={locations?.GetType().Name}");
        }

        // The base and hideout entries are skipped because they are not raid maps with wave and
        // boss lists.
        foreach ((string key, object? value) in SwagReflection.EnumerateDictionary(locations))
        {
            if (string.IsNullOrEmpty(key)
                || string.Equals(key, "base", StringComparison.OrdinalIgnoreCase)
                || string.Equals(key, "hideout", StringComparison.OrdinalIgnoreCase)
                || value == null)
            {
                continue;
            }

            object? locationBase = SwagReflection.GetPropertyValue(value, "Base", "base");
            if (locationBase == null)
                continue;

            IList? wavesList = SwagReflection.GetListProperty(locationBase, "Waves", "waves");
            IList? bossList = SwagReflection.GetListProperty(locationBase, "BossLocationSpawn", "bossLocationSpawn");

            if (debugOutput)
            {
                _logger.Warning($"SWAG: Map {key}: wavesList={wavesList != null}, bossList={bossList != null}, bossCount={bossList?.Count ?? -1}");
            }

            // A map must expose both lists to be snapshotted and filtered; otherwise it is left as
            // it is.
            if (wavesList == null || bossList == null)
                continue;

            // Cache the concrete boss type from a location that HAS boss spawns while we can.
            // We cache the TYPE, not the instance, so we always create fresh instances.
            if (_cachedBossLocationType == null)
            {
                if (bossList.Count > 0)
                {
                    _cachedBossLocationType = bossList[0]?.GetType();
                    if (debugOutput)
                    {
                        _logger.Warning("SWAG: Cached BossLocationType = " + _cachedBossLocationType?.FullName);
                    }
                }
                else if (debugOutput)
                {
                    _logger.Warning($"SWAG: bossList.Count = {bossList.Count} for map {key}, cannot cache type");
                }
            }

            // Capture list types before we clear.
            PropertyInfo? wavesProp = locationBase.GetType().GetProperty(
                    "Waves",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            PropertyInfo? bossProp = locationBase.GetType().GetProperty(
                    "BossLocationSpawn",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);

            // The snapshot is taken only once per key, so later calls restore the true defaults
            // rather than a list that already holds SWAG waves.
            if (!_savedLocationData.ContainsKey(key))
            {
                // Open zones are captured here so ResolveSpawnZone can fall back to them when a
                // spawn pattern names no zone.
                List<string> openZones = GetOpenZones(key, locationBase);
                _savedLocationData[key] = new LocationBackupData(
                        SwagReflection.CloneList(wavesList),
                        SwagReflection.CloneList(bossList),
                        openZones,
                        wavesProp?.PropertyType ?? wavesList.GetType(),
                        bossProp?.PropertyType ?? bossList.GetType());
            }

            ApplyPmcHostilityOverrides(locationBase);

            // Writing clones of the backup back onto the map undoes anything appended earlier
            // while keeping the backup lists themselves unchanged.
            if (_savedLocationData.TryGetValue(key, out LocationBackupData? backup))
            {
                SetListProperty(locationBase, "Waves", backup.WavesListType, backup.Waves);
                SetListProperty(locationBase, "BossLocationSpawn", backup.BossListType, backup.BossLocationSpawn);
            }

            // With default waves off, the wave list is replaced by an empty list of the property's
            // type.
            if (!useDefaultWaves)
            {
                SetListProperty(locationBase, "Waves", wavesProp?.PropertyType, Array.Empty<object>());
            }

            // Re-read after the restore because SetListProperty installed a new list object, and
            // removals must hit the list the map now holds.
            IList? currentBossList = SwagReflection.GetListProperty(locationBase, "BossLocationSpawn", "bossLocationSpawn");
            if (currentBossList != null)
            {
                // Both categories off empties the boss list; otherwise at most one category is
                // filtered out by TriggerName.
                if (!useDefaultBosses && !useDefaultTriggeredWaves)
                {
                    SetListProperty(
                            locationBase,
                            "BossLocationSpawn",
                            bossProp?.PropertyType,
                            Array.Empty<object>());
                }
                else
                {
                    if (!useDefaultBosses)
                        RemoveBossWavesByTriggerName(currentBossList, true);
                    if (!useDefaultTriggeredWaves)
                        RemoveBossWavesByTriggerName(currentBossList, false);
                }
            }
        }
    }

    /// <summary>
    /// Rewrites the additional hostility entries whose BotRole is pmcUSEC or pmcBEAR, in any case;
    /// entries for other roles and null entries are left as they are.
    /// </summary>
    private void ApplyPmcHostilityOverrides(object locationBase)
    {
        object? botLocationModifier = SwagReflection.GetPropertyValue(locationBase, "BotLocationModifier", "botLocationModifier");
        if (botLocationModifier == null)
            return;

        IList? settings = SwagReflection.GetListProperty(botLocationModifier, "AdditionalHostilitySettings", "additionalHostilitySettings");
        if (settings == null)
            return;

        for (int i = settings.Count - 1; i >= 0; i--)
        {
            object? setting = settings[i];
            if (setting == null)
                continue;

            string? role = SwagReflection.GetPropertyValue(setting, "BotRole", "botRole")?.ToString();
            if (!string.Equals(role, "pmcUSEC", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(role, "pmcBEAR", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            ApplyHostilitySettings(setting, role);
        }
    }

    /// <summary>
    /// Makes the given PMC side hostile to every listed role and to all player sides at 100
    /// percent, friendly to the listed Zryachiy-related roles and gifter, and clears the chanced,
    /// neutral and warn lists.
    /// </summary>
    private void ApplyHostilitySettings(object setting, string botRole)
    {
        string[] alwaysEnemies =
        [
                "arenaFighter",
                "arenaFighterEvent",
                "assault",
                "assaultGroup",
                "bossBoar",
                "bossBoarSniper",
                "bossBully",
                "bossGluhar",
                "bossKilla",
                "bossKnight",
                "bossKojaniy",
                "bossKolontay",
                "bossPartisan",
                "bossSanitar",
                "bossTagilla",
                "crazyAssaultEvent",
                "cursedAssault",
                "exUsec",
                "followerBigPipe",
                "followerBirdEye",
                "followerBoar",
                "followerBoarClose1",
                "followerBoarClose2",
                "followerGluharAssault",
                "followerGluharScout",
                "followerGluharSecurity",
                "followerGluharSnipe",
                "followerKojaniy",
                "followerKolontayAssault",
                "followerKolontaySecurity",
                "followerSanitar",
                "followerTagilla",
                "marksman",
                "peacemaker",
                "pmcBEAR",
                "pmcBot",
                "pmcUSEC",
                "sectactPriestEvent",
                "sectantPriest",
                "sectantWarrior",
                "skier",
                "spiritSpring",
                "spiritWinter"
        ];

        string[] alwaysFriends =
        [
                "bossZryachiy",
                "followerZryachiy",
                BossNameGifter,
                "peacefullZryachiyEvent",
                "ravangeZryachiyEvent"
        ];

        SwagReflection.TrySetPropertyValue(setting, "AlwaysEnemies", alwaysEnemies);
        SwagReflection.TrySetPropertyValue(setting, "AlwaysFriends", alwaysFriends);
        SwagReflection.TrySetPropertyValue(setting, "BearEnemyChance", 100);
        SwagReflection.TrySetPropertyValue(setting, "BearPlayerBehaviour", "AlwaysEnemies");
        // BotRole is written back with the role string found on the entry, so its casing stays as
        // read.
        SwagReflection.TrySetPropertyValue(setting, "BotRole", botRole);
        SwagReflection.TrySetPropertyValue(setting, "ChancedEnemies", Array.Empty<string>());
        SwagReflection.TrySetPropertyValue(setting, "Neutral", Array.Empty<string>());
        SwagReflection.TrySetPropertyValue(setting, "SavagePlayerBehaviour", "AlwaysEnemies");
        SwagReflection.TrySetPropertyValue(setting, "UsecEnemyChance", 100);
        SwagReflection.TrySetPropertyValue(setting, "UsecPlayerBehaviour", "AlwaysEnemies");
        SwagReflection.TrySetPropertyValue(setting, "Warn", Array.Empty<string>());
    }

    /// <summary>
    /// Spawns with a non-empty TriggerName count as triggered. With keepTriggered true only
    /// triggered waves survive, which removes plain boss spawns; with false only untriggered ones
    /// survive. Example: entries with TriggerName "", "x" and null under keepTriggered true leave
    /// just the "x" entry.
    /// </summary>
    private void RemoveBossWavesByTriggerName(IList bossLocationSpawn, bool keepTriggered)
    {
        // Walking backwards lets RemoveAt run without shifting entries that are still to be
        // visited.
        for (int i = bossLocationSpawn.Count - 1; i >= 0; i--)
        {
            object? wave = bossLocationSpawn[i];
            if (wave == null)
                continue;

            string triggerName = SwagReflection.GetPropertyValue(wave, "TriggerName", "triggerName")
                    ?.ToString() ?? string.Empty;
            bool triggered = !string.IsNullOrEmpty(triggerName);

            if (keepTriggered && !triggered)
                bossLocationSpawn.RemoveAt(i);

            if (!keepTriggered && triggered)
                bossLocationSpawn.RemoveAt(i);
        }
    }

    /// <summary>
    /// Collects spawn patterns that pass the config filters into three per-map groups, shuffles
    /// each group, then builds and appends a boss-location spawn for each surviving pattern on
    /// every valid map.
    /// </summary>
    private void ConfigureMaps(MongoId sessionId)
    {
        EnsureSpawnConfigsLoaded();
        JsonElement configRoot = _configStore.Config!.RootElement;
        JsonElement bossConfigRoot = _configStore.BossConfig!.RootElement;
        bool debugOutput = SwagJson.GetBool(configRoot, "DebugOutput");

        Dictionary<string, List<SwagBossPattern>> bossesToSpawn =
                new(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, List<SwagBossPattern>> otherChangesToSpawn =
                new(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, List<SwagBossPattern>> customBossesToSpawn =
                new(StringComparer.OrdinalIgnoreCase);

        // Turning off all bosses skips the whole boss file group, while other spawn types are
        // disabled one by one below.
        bool allBossesDisabled = SwagJson.GetBool(configRoot, "disableAllSpawns.bosses");
        bool useGlobalBossSpawnChance = SwagJson.GetBool(bossConfigRoot, "Bosses.useGlobalBossSpawnChance");
        bool useGlobalSpawnChance = SwagJson.GetBool(configRoot, "Spawns.useGlobalSpawnChance");

        foreach (Dictionary<string, List<SwagBossPattern>> configs in _bossSpawnFiles)
        {
            foreach ((string mapKey, List<SwagBossPattern> patterns) in configs)
            {
                // A TotalBossesPerMap of 0 drops every boss pattern for that map before any chance
                // check.
                if (GetTotalBossesPerMap(bossConfigRoot, mapKey) == 0 || allBossesDisabled)
                    continue;

                foreach (SwagBossPattern pattern in patterns)
                {
                    // Patterns with no name, the boar sniper, or a missing or zero chance never
                    // reach the spawn list.
                    if (string.IsNullOrWhiteSpace(pattern.BossName)
                            || pattern.BossName.Equals(BossNameBoarSniper, StringComparison.OrdinalIgnoreCase)
                            || (pattern.BossChance ?? 0) == 0)
                    {
                        continue;
                    }

                    // Under the global boss chance, a boss whose mapped type has chance 0 on this
                    // map is dropped; names with no reverse mapping pass through.
                    if (useGlobalBossSpawnChance
                            && TryGetReverseBossName(pattern.BossName, out string bossType)
                            && GetBossSpawnChance(bossConfigRoot, bossType, mapKey) == 0)
                    {
                        continue;
                    }

                    AddSpawnConfig(bossesToSpawn, mapKey, pattern);
                }
            }
        }

        foreach (Dictionary<string, List<SwagBossPattern>> configs in _otherSpawnFiles)
        {
            foreach ((string mapKey, List<SwagBossPattern> patterns) in configs)
            {
                foreach (SwagBossPattern pattern in patterns)
                {
                    if (string.IsNullOrWhiteSpace(pattern.BossName))
                        continue;

                    // Other spawns need a reverse name mapping because both the disable flag and
                    // the global chance are keyed by that type.
                    if (!TryGetReverseBossName(pattern.BossName, out string spawnType))
                        continue;

                    if (SwagJson.GetBool(configRoot, $"disableAllSpawns.{spawnType}"))
                        continue;

                    if ((pattern.BossChance ?? 0) == 0)
                        continue;

                    if (useGlobalSpawnChance
                            && GetSpawnChance(configRoot, spawnType, mapKey) == 0)
                    {
                        continue;
                    }

                    AddSpawnConfig(otherChangesToSpawn, mapKey, pattern);
                }
            }
        }

        foreach (Dictionary<string, List<SwagBossPattern>> configs in _customSpawnFiles)
        {
            foreach ((string mapKey, List<SwagBossPattern> patterns) in configs)
            {
                foreach (SwagBossPattern pattern in patterns)
                {
                    if (string.IsNullOrWhiteSpace(pattern.BossName))
                        continue;

                    // Gifter needs santa enabled and either the Christmas event running or the
                    // force-outside-event override.
                    if (pattern.BossName.Equals(BossNameGifter, StringComparison.OrdinalIgnoreCase)
                            && (!IsSantaEnabled(bossConfigRoot) || !IsChristmasEventEnabled(bossConfigRoot)))
                    {
                        continue;
                    }

                    if (!TryGetReverseBossName(pattern.BossName, out string customBossType))
                        continue;

                    if ((pattern.BossChance ?? 0) == 0)
                        continue;

                    if (!IsCustomBossEnabled(bossConfigRoot, customBossType))
                        continue;

                    // Custom bosses always use the per-map chance from CustomBosses, and a zero
                    // there removes the pattern.
                    if (GetCustomBossSpawnChance(bossConfigRoot, customBossType, mapKey) == 0)
                        continue;

                    AddSpawnConfig(customBossesToSpawn, mapKey, pattern);
                }
            }
        }

        // Shuffling decides which bosses win when TotalBossesPerMap caps the count, since only the
        // first patterns in list order are attempted.
        ShuffleAll(bossesToSpawn);
        ShuffleAll(otherChangesToSpawn);
        ShuffleAll(customBossesToSpawn);

        // Iterates the game's map names and converts each to its config key; a map with no reverse
        // name gets no SWAG spawns.
        foreach (string globalMap in SwagConstants.ValidMaps)
        {
            if (!SwagConstants.ReverseMapNames.TryGetValue(globalMap, out string? configMapKey))
                continue;

            int bossCount = 0;

            if (bossesToSpawn.TryGetValue(configMapKey, out List<SwagBossPattern>? bosses))
            {
                foreach (SwagBossPattern boss in bosses)
                {
                    // bossCount rises once per pattern tried, whether or not a wave was added.
                    // Example: with a cap of 2 and five shuffled patterns, only the first two get
                    // a spawn attempt.
                    _ = SpawnBoss(boss, globalMap, configMapKey, ref bossCount, sessionId, bossConfigRoot, debugOutput);
                    bossCount++;
                }
            }

            // Other and custom spawns are appended after bosses and are not counted against the
            // boss cap.
            if (otherChangesToSpawn.TryGetValue(configMapKey, out List<SwagBossPattern>? others))
            {
                foreach (SwagBossPattern other in others)
                {
                    SpawnNonBoss(other, globalMap, sessionId, bossConfigRoot, configRoot, debugOutput);
                }
            }

            if (customBossesToSpawn.TryGetValue(configMapKey, out List<SwagBossPattern>? customs))
            {
                foreach (SwagBossPattern custom in customs)
                {
                    SpawnNonBoss(custom, globalMap, sessionId, bossConfigRoot, configRoot, debugOutput);
                }
            }
        }
    }

    /// <summary>
    /// Rechecks the per-map boss cap against the count passed in, then builds the wave and appends
    /// it; returns false when capped or when no wave could be built or placed.
    /// </summary>
    private bool SpawnBoss(
            SwagBossPattern boss,
            string globalMap,
            string configMapKey,
            ref int bossCount,
            MongoId sessionId,
            JsonElement bossConfigRoot,
            bool debugOutput)
    {
        int totalBosses = GetTotalBossesPerMap(bossConfigRoot, configMapKey);
        if (totalBosses == 0)
        {
            if (debugOutput)
                _logger.Info("SWAG: TotalBosses set to 0 for this map, skipping boss spawn");
            return false;
        }

        // -1 from GetTotalBossesPerMap means no cap, so only a non-negative cap limits spawns.
        if (totalBosses != -1 && bossCount >= totalBosses)
        {
            if (debugOutput)
                _logger.Info("SWAG: Skipping boss spawn as total boss count has been met already");
            return false;
        }

        object? wave = ConfigureBossWave(boss, globalMap, sessionId, bossConfigRoot, _configStore.Config!.RootElement, debugOutput);
        if (wave == null)
            return false;

        return AddBossWaveToLocation(globalMap, wave);
    }

    /// <summary>
    /// Same as SpawnBoss without any cap check, used for the other and custom groups.
    /// </summary>
    private void SpawnNonBoss(
            SwagBossPattern boss,
            string globalMap,
            MongoId sessionId,
            JsonElement bossConfigRoot,
            JsonElement configRoot,
            bool debugOutput)
    {
        object? wave = ConfigureBossWave(boss, globalMap, sessionId, bossConfigRoot, configRoot, debugOutput);
        if (wave == null)
            return;

        AddBossWaveToLocation(globalMap, wave);
    }

    /// <summary>
    /// Finds the map by case-insensitive key and appends the wave to its BossLocationSpawn list;
    /// returns false when no key matches or the map has no Base.
    /// </summary>
    private bool AddBossWaveToLocation(string globalMap, object wave)
    {
        DatabaseTables tables = _databaseServer.GetTables();
        object? locations = SwagReflection.GetPropertyValue(tables, "Locations", "locations");

        foreach ((string key, object? value) in SwagReflection.EnumerateDictionary(locations))
        {
            if (!string.Equals(key, globalMap, StringComparison.OrdinalIgnoreCase) || value == null)
                continue;

            object? locationBase = SwagReflection.GetPropertyValue(value, "Base", "base");
            if (locationBase == null)
                return false;

            IList? bossList = SwagReflection.GetListProperty(locationBase, "BossLocationSpawn", "bossLocationSpawn");

            // If the map had no boss spawns, the property returns null.
            // Create a new list and set it before adding.
            if (bossList == null)
            {
                PropertyInfo? bossProp = locationBase.GetType().GetProperty(
                        "BossLocationSpawn",
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                Type? listType = bossProp?.PropertyType ?? typeof(List<object>);
                // A list of the property's declared type is built so the property accepts it; the
                // wave is added first and the list is then cloned into place by SetListProperty.
                IList newList = SwagReflection.CreateListInstance(listType);
                newList.Add(wave);
                SetListProperty(locationBase, "BossLocationSpawn", bossProp?.PropertyType, newList);
                return true;
            }

            bossList.Add(wave);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds one boss-location spawn object from a pattern: fixes name casing, resolves
    /// difficulties, spawn chance and zone, and fills every field by reflection. Returns null for a
    /// nameless pattern or when no spawn type can be created.
    /// </summary>
    private object? ConfigureBossWave(
            SwagBossPattern boss,
            string globalMap,
            MongoId sessionId,
            JsonElement bossConfigRoot,
            JsonElement configRoot,
            bool debugOutput)
    {
        if (string.IsNullOrWhiteSpace(boss.BossName))
            return null;

        int bossChance = 0;
        string bossNameLower = boss.BossName.ToLowerInvariant();
        string bossNameFinal = SwagConstants.RoleCase.TryGetValue(bossNameLower, out string? properCase)
                ? properCase
                : boss.BossName;

        // Pattern values win over the config defaults, and "normal" is used when both are missing.
        string configDifficulty = boss.BossDifficult
                ?? SwagJson.GetString(configRoot, "BossDifficulty") ?? "normal";

        string configEscortDifficulty = boss.BossEscortDifficult
                ?? SwagJson.GetString(configRoot, "BossEscortDifficulty") ?? "normal";

        string bossDifficulty = ResolveDifficulty(configDifficulty);
        string escortDifficulty = ResolveDifficulty(configEscortDifficulty);
        List<SwagBossSupport>? normalizedSupports = NormalizeSupports(boss.Supports, escortDifficulty);

        // Names starting with "boss" take their chance from AdjustBossSpawnChance; others use the
        // global per-map spawn chance when enabled and mapped, or else the pattern's own chance.
        if (bossNameLower.StartsWith("boss", StringComparison.OrdinalIgnoreCase))
        {
            bossChance = AdjustBossSpawnChance(boss, globalMap, sessionId, bossConfigRoot);
        }
        else
        {
            bool useGlobal = SwagJson.GetBool(configRoot, "Spawns.useGlobalSpawnChance");
            if (useGlobal && TryGetReverseBossName(boss.BossName, out string spawnType))
            {
                bossChance = GetSpawnChance(configRoot, spawnType, GetConfigMapKey(globalMap));
            }
            else
            {
                bossChance = boss.BossChance ?? 0;
            }
        }

        string? spawnZone = ResolveSpawnZone(boss.BossZone, globalMap);

        // A fresh object each time, so waves added to different maps never share one instance.
        object? wave = CreateBossLocationSpawn();
        if (wave == null)
        {
            _logger.Warning("SWAG: Boss location spawn type could not be created");
            return null;
        }

        SwagReflection.TrySetPropertyValue(wave, "BossChance", (double)bossChance);
        SwagReflection.TrySetPropertyValue(wave, "BossDifficulty", bossDifficulty);
        SwagReflection.TrySetPropertyValue(wave, "BossName", bossNameFinal);
        SwagReflection.TrySetPropertyValue(wave, "IsBossPlayer", false);
        // The escort amount is passed on as the pattern's string, with "0" when missing.
        SwagReflection.TrySetPropertyValue(wave, "BossEscortAmount", boss.BossEscortAmount ?? "0");
        SwagReflection.TrySetPropertyValue(wave, "BossEscortDifficulty", escortDifficulty);
        SwagReflection.TrySetPropertyValue(wave, "BossEscortType", ResolveEscortType(boss.BossEscortType));

        if (string.IsNullOrEmpty(spawnZone) && debugOutput)
            _logger.Warning("SWAG: No valid spawn zone resolved for " + globalMap + "; using empty zone.");

        SwagReflection.TrySetPropertyValue(wave, "BossZone", spawnZone ?? string.Empty);
        SwagReflection.TrySetPropertyValue(wave, "ForceSpawn", boss.ForceSpawn ?? false);
        // IgnoreMaxBots is always true, so these waves are written with the bot limit flag turned
        // off.
        SwagReflection.TrySetPropertyValue(wave, "IgnoreMaxBots", true);
        SwagReflection.TrySetPropertyValue(wave, "IsRandomTimeSpawn", boss.RandomTimeSpawn ?? false);
        SwagReflection.TrySetPropertyValue(
                wave,
                "SpawnMode",
                new HashSet<string> { "pve", "regular" });
        SwagReflection.TrySetPropertyValue(
                wave,
                "Supports",
                BuildSupportList(wave, normalizedSupports, escortDifficulty, debugOutput));
        // A missing Time is stored as -1.
        SwagReflection.TrySetPropertyValue(wave, "Time", (double)(boss.Time ?? -1));
        SwagReflection.TrySetPropertyValue(wave, "TriggerId", boss.TriggerId ?? string.Empty);
        SwagReflection.TrySetPropertyValue(wave, "TriggerName", boss.TriggerName ?? string.Empty);
        SwagReflection.TrySetPropertyValue(wave, "ShowOnTarkovMap", false);
        SwagReflection.TrySetPropertyValue(wave, "ShowOnTarkovMapPvE", false);

        // Timing and karma defaults.
        SwagReflection.TrySetPropertyValue(wave, "Delay", 0.0);
        SwagReflection.TrySetPropertyValue(wave, "DependKarma", false);
        SwagReflection.TrySetPropertyValue(wave, "DependKarmaPVE", false);

        // Each wave gets a new GUID string as its SptId, so no two generated waves share an id.
        SwagReflection.TrySetPropertyValue(wave, "SptId", Guid.NewGuid().ToString());

        if (bossChance != 0 && debugOutput)
            _logger.Warning($"SWAG: Configured Boss Wave for {globalMap}: {bossNameFinal} ({bossChance}%)");

        if (debugOutput)
        {
            _logger.Warning($"SWAG: Boss wave created - BossName={bossNameFinal}, BossEscortType={ResolveEscortType(boss.BossEscortType)}, Difficulty={bossDifficulty}");
            foreach (PropertyInfo prop in wave.GetType().GetProperties())
            {
                object? val = prop.GetValue(wave);
                if (val == null)
                    _logger.Warning($"SWAG: Wave property {prop.Name} is NULL");
            }
        }

        return wave;
    }

    /// <summary>
    /// Converts the normalized supports into a list of the wave's own Supports property type;
    /// without such a property the input list, or an empty one, is returned instead.
    /// </summary>
    private object? BuildSupportList(
            object? wave,
            List<SwagBossSupport>? supports,
            string escortDifficulty,
            bool debugOutput)
    {
        PropertyInfo? supportsProp = wave!.GetType().GetProperty(
                "Supports",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);

        if (supportsProp == null)
            return supports ?? [];

        Type listType = supportsProp.PropertyType;
        IList result = SwagReflection.CreateListInstance(listType);

        if (supports == null || supports.Count == 0)
            return result;

        // The element type is the list's first generic argument, falling back to object for
        // non-generic list types.
        Type elementType = listType.IsGenericType
                ? listType.GetGenericArguments().FirstOrDefault() ?? typeof(object)
                : typeof(object);

        foreach (SwagBossSupport supportConfig in supports)
        {
            object element = Activator.CreateInstance(elementType) ?? supportConfig;

            // An amount that fails to parse becomes 0, since int.TryParse sets its output to 0 on
            // failure; for example "abc" gives 0 and "3" gives 3.
            _ = int.TryParse(supportConfig.BossEscortAmount ?? "0", out int escortAmount);
            SwagReflection.TrySetPropertyValue(element, "BossEscortAmount", escortAmount);
            SwagReflection.TrySetPropertyValue(element, "BossEscortType", ResolveEscortType(supportConfig.BossEscortType));
            // The escort difficulty goes in as a one-element string array, matching the array
            // NormalizeSupports builds.
            SwagReflection.TrySetPropertyValue(element, "BossEscortDifficulty", new[] { escortDifficulty });

            object? diffVal = element.GetType().GetProperty("BossEscortDifficulty")?.GetValue(element);
            if (debugOutput)
                _logger.Warning($"SWAG: Support BossEscortDifficulty set = {diffVal != null}, type = {diffVal?.GetType().Name ?? "null"}");

            result.Add(element);
        }

        return result;
    }

    /// <summary>
    /// Copies each non-null support with its difficulty replaced by a single-element array of the
    /// resolved escort difficulty and its type recased through RoleCase; null or empty input is
    /// returned unchanged.
    /// </summary>
    private static List<SwagBossSupport>? NormalizeSupports(
            List<SwagBossSupport>? supports,
            string escortDifficulty)
    {
        if (supports == null || supports.Count == 0)
            return supports;

        List<SwagBossSupport> normalized = new(supports.Count);
        foreach (SwagBossSupport? support in supports)
        {
            if (support == null)
                continue;

            SwagBossSupport normalizedSupport = new SwagBossSupport
            {
                BossEscortAmount = support.BossEscortAmount,
                BossEscortType = support.BossEscortType,
                BossEscortDifficult = new[] { escortDifficulty }
            };

            if (!string.IsNullOrEmpty(normalizedSupport.BossEscortType)
                    && SwagConstants.RoleCase.TryGetValue(normalizedSupport.BossEscortType, out string? properCase))
            {
                normalizedSupport.BossEscortType = properCase;
            }

            normalized.Add(normalizedSupport);
        }

        return normalized;
    }

    /// <summary>
    /// Returns a new spawn object of the cached type, or finds one by scanning the maps and caches
    /// it for later calls. Returns null when no map yields a usable type.
    /// </summary>
    private object? CreateBossLocationSpawn()
    {
        // Return a new instance of the cached type every time, never a shared instance.
        if (_cachedBossLocationType != null)
            return Activator.CreateInstance(_cachedBossLocationType);

        // Fallback: look through existing locations.
        DatabaseTables tables = _databaseServer.GetTables();
        object? locations = SwagReflection.GetPropertyValue(tables, "Locations", "locations");

        foreach ((_, object? value) in SwagReflection.EnumerateDictionary(locations))
        {
            if (value == null)
                continue;

            object? locationBase = SwagReflection.GetPropertyValue(value, "Base", "base");
            if (locationBase == null)
                continue;

            IList? existingBossList = SwagReflection.GetListProperty(locationBase, "BossLocationSpawn", "bossLocationSpawn");
            // When a map's list is empty its element type comes from the list's own type; a null
            // list gives a null type and the scan moves on.
            if (existingBossList == null || existingBossList.Count == 0)
            {
                Type? listType = GetListElementType(existingBossList?.GetType());
                if (listType != null)
                {
                    _cachedBossLocationType = listType;
                    return Activator.CreateInstance(listType);
                }

                continue;
            }

            Type? type = existingBossList[0]?.GetType();
            if (type != null)
            {
                _cachedBossLocationType = type;
                return Activator.CreateInstance(type);
            }
        }

        return null;
    }

    /// <summary>
    /// Gives the element type of an array or the first generic argument of a generic type, and null
    /// for anything else.
    /// </summary>
    private static Type? GetListElementType(Type? listType)
    {
        if (listType == null)
            return null;

        if (listType.IsArray)
            return listType.GetElementType();

        if (listType.IsGenericType)
            return listType.GetGenericArguments().FirstOrDefault();

        return null;
    }

    /// <summary>
    /// "asonline" in any casing picks one of easy, normal, hard or impossible at random on each
    /// call; other keys are mapped through DiffProper, and unknown keys pass through unchanged.
    /// </summary>
    private string ResolveDifficulty(string difficultyKey)
    {
        if (difficultyKey.Equals("asonline", StringComparison.OrdinalIgnoreCase))
        {
            string[] options = { "easy", "normal", "hard", "impossible" };
            return options[Random.Shared.Next(options.Length)];
        }

        if (SwagConstants.DiffProper.TryGetValue(difficultyKey, out string? diff))
            return diff;

        return difficultyKey;
    }

    /// <summary>
    /// An empty or missing escort type becomes followerBully; known roles are recased through
    /// RoleCase.
    /// </summary>
    private string ResolveEscortType(string? escortType)
    {
        if (string.IsNullOrEmpty(escortType))
            return "followerBully";

        if (SwagConstants.RoleCase.TryGetValue(escortType, out string? properCase))
            return properCase;

        return escortType;
    }

    /// <summary>
    /// Picks one of the pattern's zones at random, else one of the map's saved open zones, else
    /// null. Example: zones ["A","B","C"] choose index 0 to 2; no zones and a snapshot with
    /// ["X","Y"] choose X or Y.
    /// </summary>
    private string? ResolveSpawnZone(string[]? spawnZones, string globalMap)
    {
        if (spawnZones != null && spawnZones.Length > 0)
        {
            return spawnZones.Length == 1
                    ? spawnZones[0]
                    : spawnZones[Random.Shared.Next(spawnZones.Length)];
        }

        // Fall back to open zones from the location.
        if (_savedLocationData.TryGetValue(globalMap, out LocationBackupData? backup)
                && backup.OpenZones.Count > 0)
        {
            return backup.OpenZones[Random.Shared.Next(backup.OpenZones.Count)];
        }

        return null;
    }

    /// <summary>
    /// For punisher and legion, reads progress JSON files from other mods' folders
    /// to compute a dynamic chance. For other bosses, uses either the global boss
    /// chance or the per-boss-per-map chance from config.
    /// </summary>
    private int AdjustBossSpawnChance(
            SwagBossPattern boss,
            string globalMap,
            MongoId sessionId,
            JsonElement bossConfigRoot)
    {
        if (boss.BossName == null)
            return 0;

        string bossNameLower = boss.BossName.ToLowerInvariant();
        string mapKey = GetConfigMapKey(globalMap);

        // Punisher returns 0 if disabled, the per-map CustomBosses chance if progress is off, or
        // otherwise a chance read from that profile's progress file, 1 if the file is absent.
        if (bossNameLower.Equals(BossNamePunisher, StringComparison.OrdinalIgnoreCase))
        {
            if (!IsCustomBossEnabled(bossConfigRoot, "punisher"))
                return 0;

            bool useProgress = SwagJson.GetBool(
                    bossConfigRoot,
                    "CustomBosses.punisher.useProgressSpawnChance",
                    true);

            if (!useProgress)
                return GetCustomBossSpawnChance(bossConfigRoot, "punisher", mapKey);

            string? profileId = ResolveProfileId(sessionId);
            string progressPath = Path.Combine(
                    GetModsRoot(),
                    "WTT-RogueJustice",
                    "profiles",
                    profileId ?? string.Empty,
                    "progress.json");

            return ReadProgressChance(
                    progressPath,
                    "actualPunisherChance",
                    1);
        }

        // Legion follows the same pattern, reading a shared config file with 15 as its fallback.
        if (bossNameLower.Equals(BossNameLegion, StringComparison.OrdinalIgnoreCase))
        {
            if (!IsCustomBossEnabled(bossConfigRoot, "legion"))
                return 0;

            bool useProgress = SwagJson.GetBool(
                    bossConfigRoot,
                    "CustomBosses.legion.useProgressSpawnChance",
                    true);

            if (!useProgress)
                return GetCustomBossSpawnChance(bossConfigRoot, "legion", mapKey);

            string progressPath = Path.Combine(
                    GetModsRoot(),
                    "RaidOverhaul",
                    "config",
                    "LegionChance.json");

            return ReadProgressChance(
                    progressPath,
                    "legionChance",
                    15);
        }

        // Other boss types
        if (SwagJson.GetBool(bossConfigRoot, "Bosses.useGlobalBossSpawnChance"))
        {
            // Under the global chance the boar sniper keeps its pattern chance, and mapped names
            // use Bosses.<type>.<map>; unmapped names fall through to the pattern chance below.
            if (bossNameLower.Equals(BossNameBoarSniper, StringComparison.OrdinalIgnoreCase))
                return boss.BossChance ?? 0;

            if (TryGetReverseBossName(bossNameLower, out string bossType))
                return GetBossSpawnChance(bossConfigRoot, bossType, mapKey);
        }

        return boss.BossChance ?? 0;
    }

    /// <summary>
    /// Reads the profile ID for the current session. Returns null on failure.
    /// </summary>
    private string? ResolveProfileId(MongoId sessionId)
    {
        try
        {
            PmcData pmc = _profileHelper.GetPmcProfile(sessionId);
            // The profile is searched for the first of these property names that yields a value;
            // any exception, including one from GetPmcProfile, gives null.
            return SwagReflection.GetPropertyValue(pmc, "_id", "Id", "id", "ProfileId")?.ToString();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Reads a numeric value from a JSON progress file. Returns fallback if the
    /// file doesn't exist or the property is missing.
    /// </summary>
    private int ReadProgressChance(string path, string propertyName, int fallback)
    {
        if (!File.Exists(path))
            return fallback;

        try
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
            // A value that is present but not an Int32, such as 12.5 or a string, also falls back;
            // parse and read errors are logged before falling back.
            if (SwagJson.TryGetPropertyCaseInsensitive(doc.RootElement, propertyName, out JsonElement chanceEl)
                    && chanceEl.TryGetInt32(out int chance))
            {
                return chance;
            }
        }
        catch (Exception ex)
        {
            _logger.Warning("SWAG: Failed reading progress file '" + path + "': " + ex.Message);
        }

        return fallback;
    }

    private string GetModsRoot()
    {
        // Mods are siblings of our mod, so we need the parent directory.
        return Directory.GetParent(_configStore.ModPath)?.FullName ?? _configStore.ModPath;
    }

    /// <summary>
    /// Reads TotalBossesPerMap.&lt;map&gt; from the boss config with -1 passed as the fallback,
    /// which SpawnBoss treats as no limit.
    /// </summary>
    private int GetTotalBossesPerMap(JsonElement bossConfigRoot, string mapKey)
    {
        return SwagJson.GetInt(bossConfigRoot, "TotalBossesPerMap." + mapKey, -1);
    }

    /// <summary>
    /// Paths follow Bosses.&lt;type&gt;.&lt;map&gt;; for type t and map m the key read is
    /// "Bosses.t.m", with 0 passed as the fallback.
    /// </summary>
    private int GetBossSpawnChance(JsonElement bossConfigRoot, string bossType, string mapKey)
    {
        return SwagJson.GetInt(bossConfigRoot, "Bosses." + bossType + "." + mapKey, 0);
    }

    /// <summary>
    /// Same shape under Spawns in the main config rather than the boss config.
    /// </summary>
    private int GetSpawnChance(JsonElement configRoot, string spawnType, string mapKey)
    {
        return SwagJson.GetInt(configRoot, "Spawns." + spawnType + "." + mapKey, 0);
    }

    /// <summary>
    /// Same shape under CustomBosses in the boss config.
    /// </summary>
    private int GetCustomBossSpawnChance(JsonElement bossConfigRoot, string bossType, string mapKey)
    {
        return SwagJson.GetInt(bossConfigRoot, "CustomBosses." + bossType + "." + mapKey, 0);
    }

    private bool IsCustomBossEnabled(JsonElement bossConfigRoot, string bossType)
    {
        return SwagJson.GetBool(bossConfigRoot, $"CustomBosses.{bossType}.enabled");
    }

    private bool IsSantaEnabled(JsonElement bossConfigRoot)
    {
        return SwagJson.GetBool(bossConfigRoot, "CustomBosses.santa.enabled");
    }

    private bool IsChristmasEventEnabled(JsonElement bossConfigRoot)
    {
        // Config override: force spawn regardless of date.
        if (SwagJson.GetBool(bossConfigRoot, "CustomBosses.santa.forceSpawnOutsideEvent"))
            return true;

        try
        {
            return _seasonalEventService.ChristmasEventEnabled();
        }
        catch (Exception ex)
        {
            _logger.Warning("SWAG: Failed checking Christmas event status: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Callers read bossType only when this returns true, so the null-forgiving output is never
    /// used on a miss.
    /// </summary>
    private static bool TryGetReverseBossName(string bossName, out string bossType)
    {
        return SwagConstants.ReverseBossNames.TryGetValue(bossName, out bossType!);
    }

    private static void ShuffleAll(Dictionary<string, List<SwagBossPattern>> configs)
    {
        foreach (List<SwagBossPattern> patterns in configs.Values)
        {
            Shuffle(patterns);
        }
    }

    /// <summary>
    /// Fisher-Yates shuffle in place. Example for three items: i=2 swaps with a random index 0 to
    /// 2, then i=1 swaps with 0 or 1, giving each order equal odds.
    /// </summary>
    private static void Shuffle(List<SwagBossPattern> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Shared.Next(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    /// <summary>
    /// Creates the map's list on first use, so only maps with at least one accepted pattern get an
    /// entry.
    /// </summary>
    private static void AddSpawnConfig(
            Dictionary<string, List<SwagBossPattern>> target,
            string mapKey,
            SwagBossPattern pattern)
    {
        if (!target.TryGetValue(mapKey, out List<SwagBossPattern>? patterns))
        {
            patterns = [];
            target[mapKey] = patterns;
        }

        patterns.Add(pattern);
    }

    /// <summary>
    /// Maps the game key to the config key, returning the game key unchanged when no mapping
    /// exists.
    /// </summary>
    private static string GetConfigMapKey(string globalMap)
    {
        if (SwagConstants.ReverseMapNames.TryGetValue(globalMap, out string? mapKey))
            return mapKey;

        return globalMap;
    }

    /// <summary>
    /// Gathers zone names from the comma-separated OpenZones string and from each spawn point's
    /// BotZoneName, dropping any containing "Snipe" and duplicates in any casing. Example: "ZoneA,
    /// ZoneSnipe,zonea" gives just ZoneA.
    /// </summary>
    private List<string> GetOpenZones(string mapKey, object? locationBase)
    {
        HashSet<string> zones = new(StringComparer.OrdinalIgnoreCase);

        object? openZonesVal = SwagReflection.GetPropertyValue(locationBase!, "OpenZones", "openZones");
        if (openZonesVal is string openZonesStr)
        {
            foreach (string zone in openZonesStr.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (!zone.Contains("Snipe", StringComparison.OrdinalIgnoreCase))
                    zones.Add(zone);
            }
        }

        IList? spawnParams = SwagReflection.GetListProperty(locationBase!, "SpawnPointParams", "spawnPointParams");
        if (spawnParams != null)
        {
            foreach (object? point in spawnParams)
            {
                string? zoneName = SwagReflection.GetPropertyValue(point, "BotZoneName", "botZoneName")?.ToString();
                if (!string.IsNullOrWhiteSpace(zoneName)
                        && !zoneName.Contains("Snipe", StringComparison.OrdinalIgnoreCase)
                        && !zones.Contains(zoneName))
                {
                    zones.Add(zoneName);
                }
            }
        }

        return zones.ToList();
    }

    /// <summary>
    /// Always clones the source into the target type before setting it, so the backup lists are
    /// never handed to the map, and later appends leave the snapshot intact.
    /// </summary>
    private void SetListProperty(object target, string propertyName, Type? propertyType, IList source)
    {
        Type finalType = propertyType ?? source.GetType();
        IList cloned = SwagReflection.CloneList(source, finalType);
        SwagReflection.TrySetPropertyValue(target, propertyName, cloned);
    }

    /// <summary>
    /// Picks NightMaxBotCap or MaxBotCap from config and writes each entry into the bot config's
    /// MaxBotCap only when that object is a dictionary; keys not in the config keep their current
    /// caps.
    /// </summary>
    private void ApplyBotCaps(SwagRaidConfigurationRequest request)
    {
        JsonElement configRoot = _configStore.Config!.RootElement;
        BotConfig botConfig = _configServer.GetConfig<BotConfig>();

        object? maxBotCapObj = SwagReflection.GetPropertyValue(botConfig, "MaxBotCap", "maxBotCap");
        if (maxBotCapObj == null)
            return;

        bool isNight = IsNightRaid(request);
        Dictionary<string, int> overrides = ReadIntMap(configRoot, isNight ? "NightMaxBotCap" : "MaxBotCap");

        if (maxBotCapObj is IDictionary dict)
        {
            foreach ((string key, int value) in overrides)
                dict[key] = value;
        }
    }

    /// <summary>
    /// Fixed maps decide first: night factory is night, day factory and laboratory are day.
    /// Otherwise the hour comes from UTC now, replaced by in-raid time when no Time is given, or by
    /// a parsed Time.
    /// </summary>
    private bool IsNightRaid(SwagRaidConfigurationRequest request)
    {
        if (!string.IsNullOrEmpty(request.Location))
        {
            if (request.Location.Equals("factory4_night", StringComparison.OrdinalIgnoreCase))
                return true;
            if (request.Location.Equals("factory4_day", StringComparison.OrdinalIgnoreCase)
                    || request.Location.Equals("laboratory", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        // Either the weather helper or the parsed Time normally replaces this hour; it stays only
        // when the helper throws or Time is present but does not parse.
        int hour = DateTime.UtcNow.Hour;
        if (string.IsNullOrEmpty(request.Time))
        {
            try
            {
                hour = _weatherHelper.GetInRaidTime().Hour;
            }
            catch
            {
            }
        }

        if (!string.IsNullOrEmpty(request.Time) && TimeSpan.TryParse(request.Time, out TimeSpan parsedTime))
            hour = parsedTime.Hours;

        // PAST or PASS shifts the hour by twelve. Example: hour 14 gives (14 - 12 + 24) % 24 = 2,
        // and hour 3 gives 15.
        if (!string.IsNullOrEmpty(request.TimeVariant)
                && (request.TimeVariant.Equals("PAST", StringComparison.OrdinalIgnoreCase)
                        || request.TimeVariant.Equals("PASS", StringComparison.OrdinalIgnoreCase)))
        {
            hour = (hour - 12 + 24) % 24;
        }

        try
        {
            return _weatherHelper.IsHourAtNightTime(hour);
        }
        catch
        {
            // If the weather helper throws, hours 0 to 4 and 22 to 23 count as night.
            return hour < 5 || hour >= 22;
        }
    }

    /// <summary>
    /// Walks the nested ConvertIntoPmcChance dictionaries and sets Min and Max to 0 on every entry,
    /// so each conversion range becomes zero; any exception is logged and stops the walk.
    /// </summary>
    private void DisablePmcConversion()
    {
        try
        {
            PmcConfig pmcConfig = _configServer.GetConfig<PmcConfig>();
            object? convertDict = SwagReflection.GetPropertyValue(pmcConfig, "ConvertIntoPmcChance", "convertIntoPmcChance");

            foreach ((string _, object? inner) in SwagReflection.EnumerateDictionary(convertDict))
            {
                if (inner == null)
                    continue;

                foreach ((string _, object? chanceObj) in SwagReflection.EnumerateDictionary(inner))
                {
                    if (chanceObj == null)
                        continue;

                    SwagReflection.TrySetPropertyValue(chanceObj, "Min", 0);
                    SwagReflection.TrySetPropertyValue(chanceObj, "Max", 0);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.Warning("SWAG: Failed to disable PMC conversion: " + ex.Message);
        }
    }

    /// <summary>
    /// Keeps only properties holding Int32 numbers. Example: {"a": 10, "b": "x", "c": 2.5} gives
    /// just a = 10; a missing path or a non-object value gives an empty map.
    /// </summary>
    private Dictionary<string, int> ReadIntMap(JsonElement root, string path)
    {
        Dictionary<string, int> map = new(StringComparer.OrdinalIgnoreCase);

        JsonElement? element = SwagJson.GetElement(root, path);
        if (element == null || element.Value.ValueKind != JsonValueKind.Object)
            return map;

        foreach (JsonProperty prop in element.Value.EnumerateObject())
        {
            if (prop.Value.ValueKind == JsonValueKind.Number && prop.Value.TryGetInt32(out int intValue))
                map[prop.Name] = intValue;
        }

        return map;
    }

    /// <summary>
    /// Per-map snapshot: the original wave and boss lists as clones, the open zones, and the
    /// declared list types used when cloning the lists back onto the map.
    /// </summary>
    private sealed record LocationBackupData(
            IList Waves,
            IList BossLocationSpawn,
            List<string> OpenZones,
            Type WavesListType,
            Type BossListType);
}
