/*
 * Reads the mod's JSON configuration from its config folder on Load and keeps the parsed documents
 * for the rest of the process: two single files, plus three folders of spawn files keyed by file
 * name. Load assigns the properties in order and sets IsLoaded only when every read succeeds. A
 * missing main file or bad JSON is logged as a warning and leaves IsLoaded false, while documents
 * read before the failure stay assigned. Callers should check IsLoaded before using the documents.
 */
using System.Text.Json;
using SPTarkov.DI.Annotations;
using SPTarkov.Server.Core.Models.Utils;

namespace Swag.Server;

[Injectable(InjectionType.Singleton)]
public class SwagConfigStore
{
    private readonly ISptLogger<SwagConfigStore> _logger;

    public SwagConfigStore(ISptLogger<SwagConfigStore> logger)
    {
        _logger = logger;
    }

    public bool IsLoaded { get; private set; }
    public string ModPath { get; private set; } = string.Empty;
    public JsonDocument? Config { get; private set; }
    public JsonDocument? BossConfig { get; private set; }
    public IReadOnlyDictionary<string, JsonDocument> Bosses { get; private set; } = new Dictionary<string, JsonDocument>();
    public IReadOnlyDictionary<string, JsonDocument> OtherSpawns { get; private set; } = new Dictionary<string, JsonDocument>();
    public IReadOnlyDictionary<string, JsonDocument> CustomSpawns { get; private set; } = new Dictionary<string, JsonDocument>();

    public void Load(string modPath)
    {
        ModPath = modPath;
        string configPath = Path.Combine(modPath, "config");

        try
        {
            Config = ReadDocument(Path.Combine(configPath, "config.json"));
            BossConfig = ReadDocument(Path.Combine(configPath, "bossConfig.json"));
            Bosses = ReadFolder(Path.Combine(configPath, "bosses"));
            OtherSpawns = ReadFolder(Path.Combine(configPath, "other"));
            CustomSpawns = ReadFolder(Path.Combine(configPath, "custom"));
            IsLoaded = true;
            _logger.Info($"SWAG: config loaded from {configPath} ({Bosses.Count} boss, {OtherSpawns.Count} other, {CustomSpawns.Count} custom spawn files)");
        }
        catch (Exception ex)
        {
            IsLoaded = false;
            _logger.Warning("SWAG: failed to load config from " + configPath + ": " + ex.Message);
        }
    }

    private static JsonDocument ReadDocument(string path)
    {
        return JsonDocument.Parse(File.ReadAllText(path));
    }

    private static Dictionary<string, JsonDocument> ReadFolder(string folder)
    {
        // Keys are bare file names such as "customs.json" and match without regard to case.
        Dictionary<string, JsonDocument> documents = new(StringComparer.OrdinalIgnoreCase);
        // A missing folder is not an error and yields an empty map, unlike a missing config.json,
        // which throws.
        if (!Directory.Exists(folder))
            return documents;

        // Sorting the paths makes the read order the same on every platform; if two names differ
        // only in case, the later one overwrites the earlier.
        foreach (string file in Directory.GetFiles(folder, "*.json").Order())
            documents[Path.GetFileName(file)] = ReadDocument(file);

        return documents;
    }
}
