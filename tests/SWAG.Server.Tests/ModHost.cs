/*
 * Gives every test a throwaway mod folder in the temp directory and a server program started on
 * it, with a fixed or given date. Extension methods then send routes for one fixed session and
 * read the map table and the mod's added waves back out of the host.
 */
using Microsoft.Extensions.DependencyInjection;
using SPTarkov.Server.Core.Models.Common;
using SPTarkov.Server.Core.Models.Eft.Common;
using SPTarkov.Server.Core.Models.Spt.Server;
using SPTarkov.Server.Core.Servers;
using SptServer;

namespace Swag.Server.Tests;

internal static class ModHost
{
    /// <summary>
    /// SpawnRuleTests builds a progress.json path from this id, so Send must use the same one.
    /// </summary>
    public const string SessionId = "674d1a2b3c4d5e6f70819203";
    public const string NullResponse = """{"err":0,"errmsg":null,"data":null}""";

    public static string WriteModFolder(string? config, string bossConfig, params (string Path, string Json)[] files)
    {
        // A new GUID level per call keeps tests apart. A path starting with ../ then lands beside
        // the SWAG folder inside that level.
        string modFolder = Path.Combine(Path.GetTempPath(), "swag-tests", Guid.NewGuid().ToString("N"), "SWAG");
        Directory.CreateDirectory(Path.Combine(modFolder, "config"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "SWAG.Server.dll"), Path.Combine(modFolder, "SWAG.Server.dll"));
        // A null config writes no config.json, which JobTests uses as an unreadable-config case.
        if (config != null)
            files = [.. files, ("config/config.json", config)];

        // bossConfig.json is written last, so an entry in files with that path would be
        // overwritten.
        foreach ((string path, string json) in files.Append(("config/bossConfig.json", bossConfig)))
        {
            string fullPath = Path.Combine(modFolder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath)!);
            File.WriteAllText(fullPath, json);
        }

        return modFolder;
    }

    /// <summary>
    /// Without a date the host gets 1 July 2026, which the Santa test shows lies outside the
    /// Christmas event.
    /// </summary>
    public static Task<ServiceProvider> StartFolder(string modFolder, DateTime? today = null)
    {
        return Program.Start(
                Path.Combine(modFolder, "SWAG.Server.dll"),
                Path.Combine(AppContext.BaseDirectory, "SPT_Data"),
                today ?? new DateTime(2026, 7, 1));
    }

    public static Task<ServiceProvider> Start(string? config, string bossConfig = "{}", params (string Path, string Json)[] files)
    {
        return StartFolder(WriteModFolder(config, bossConfig, files));
    }

    public static Task<string> Send(this ServiceProvider host, string url, string body = "{}")
    {
        return Program.Handle(host, url, body, new MongoId(SessionId));
    }

    public static Locations Maps(this ServiceProvider host)
    {
        return host.GetRequiredService<DatabaseServer>().GetTables().Locations!;
    }

    /// <summary>
    /// Waves with an SptId count as added by the mod; the map's own spawns are left out.
    /// </summary>
    public static List<BossLocationSpawn> SwagWaves(this Location location)
    {
        return location.Base!.BossLocationSpawn!.Where(wave => wave.SptId != null).ToList();
    }
}
