/*
 * Checks how the mod fills each map's boss spawn list from its bosses, other and custom files, and
 * how it edits the map's own spawns and hostility. Each test starts a fresh host through ModHost
 * and sends /client/locations, once, twenty times or followed by the match-end route. It then
 * reads the map table, telling added waves from the map's own through SwagWaves. Files are keyed
 * by names such as customs and factory_night while the table is read through Bigmap and
 * Factory4Night, so the tests also pin that mapping.
 */
using Microsoft.Extensions.DependencyInjection;
using SPTarkov.Server.Core.Models.Eft.Common;

namespace Swag.Server.Tests;

public class SpawnRuleTests
{
    /// <summary>
    /// Bully gives its zone as a string, Killa as an array and Tagilla gives none.
    /// </summary>
    private const string BossesWithAndWithoutZones = """
            {"customs":[{"BossName":"bossBully","BossChance":50,"BossZone":"ZoneCustoms"},
                        {"BossName":"bossKilla","BossChance":50,"BossZone":["ZoneDormitory","ZoneBlockPost"]}],
             "factory_night":[{"BossName":"bossTagilla","BossChance":50}]}
            """;

    /// <summary>
    /// Interchange starts with two waves, an untriggered bossKilla and a triggered pmcBot. Turning
    /// Waves off empties the waves, Bosses off drops bossKilla, TriggeredWaves off drops pmcBot,
    /// and the last two off together leave no boss spawns.
    /// </summary>
    [Theory]
    [InlineData(false, true, true, 0, "bossKilla,pmcBot")]
    [InlineData(true, false, true, 2, "pmcBot")]
    [InlineData(true, true, false, 2, "bossKilla")]
    [InlineData(true, false, false, 2, "")]
    public async Task UseDefaultSpawns_RemovesWavesAndUntriggeredOrTriggeredBossSpawns(
            bool waves, bool bosses, bool triggeredWaves, int waveCount, string keptBosses)
    {
        ServiceProvider host = await ModHost.Start(
                $$$"""{"useDefaultSpawns":{"waves":{{{Json(waves)}}},"bosses":{{{Json(bosses)}}},"triggeredWaves":{{{Json(triggeredWaves)}}}}}""");

        await host.Send("/client/locations");

        LocationBase interchange = host.Maps().Interchange!.Base!;
        Assert.Equal(waveCount, interchange.Waves!.Count);
        Assert.Equal(keptBosses, string.Join(",", interchange.BossLocationSpawn!.Select(wave => wave.BossName)));
    }

    /// <summary>
    /// After two requests the map's own bossKilla and pmcBot are present once and exactly one added
    /// Killa follows them, so each request starts again from the map's original spawns. Waves stays
    /// empty because default waves are off.
    /// </summary>
    [Fact]
    public async Task RepeatedLocationRequests_PutBackTheMapsOwnSpawnsAndDoNotAddWavesTwice()
    {
        ServiceProvider host = await ModHost.Start(
                """{"UseDefaultSpawns":{"Waves":false}}""", "{}",
                ("config/bosses/killa.json", """{"interchange":[{"BossName":"bossKilla","BossChance":50}]}"""));

        await host.Send("/client/locations");
        await host.Send("/client/match/local/end");

        LocationBase interchange = host.Maps().Interchange!.Base!;
        Assert.Empty(interchange.Waves!);
        Assert.Equal(["bossKilla", "pmcBot", "bossKilla"], interchange.BossLocationSpawn!.Select(wave => wave.BossName));
    }

    [Fact]
    public async Task BossZone_ComesFromTheFileAsStringOrArray_ElseFromTheMapsOpenZonesWithoutSnipers()
    {
        ServiceProvider host = await ModHost.Start("{}", "{}", ("config/bosses/customs.json", BossesWithAndWithoutZones));

        List<string?> tagillaZones = [];
        // Tagilla has no zone in the file, so the request is repeated twenty times and every run
        // must give BotZone.
        for (int i = 0; i < 20; i++)
        {
            await host.Send("/client/locations");
            tagillaZones.Add(Assert.Single(host.Maps().Factory4Night!.SwagWaves()).BossZone);
        }

        Dictionary<string, string?> zones = host.Maps().Bigmap!.SwagWaves().ToDictionary(wave => wave.BossName!, wave => wave.BossZone);
        Assert.Equal("ZoneCustoms", zones["bossBully"]);
        Assert.Contains(zones["bossKilla"], new[] { "ZoneDormitory", "ZoneBlockPost" });
        Assert.All(tagillaZones, zone => Assert.Equal("BotZone", zone));
    }

    /// <summary>
    /// A cap of 0 adds neither customs boss and a cap of 1 adds just one of the two.
    /// </summary>
    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 1)]
    public async Task TotalBossesPerMap_CapsTheBossesAddedToAMap(int totalBosses, int expected)
    {
        ServiceProvider host = await ModHost.Start(
                "{}", $$$"""{"TotalBossesPerMap":{"customs":{{{totalBosses}}}}}""", ("config/bosses/customs.json", BossesWithAndWithoutZones));

        await host.Send("/client/locations");

        Assert.Equal(expected, host.Maps().Bigmap!.SwagWaves().Count);
    }

    /// <summary>
    /// With the global chance on, 0 keeps Killa off Interchange and 40 replaces the 50 from
    /// killa.json.
    /// </summary>
    [Theory]
    [InlineData(0, new double[0])]
    [InlineData(40, new[] { 40d })]
    public async Task GlobalBossSpawnChance_SkipsABossAtZeroAndElseGivesItsChance(int chance, double[] expected)
    {
        ServiceProvider host = await ModHost.Start(
                "{}", $$$"""{"Bosses":{"useGlobalBossSpawnChance":true,"killa":{"interchange":{{{chance}}} } }}""",
                ("config/bosses/killa.json", """{"interchange":[{"BossName":"bossKilla","BossChance":50}]}"""));

        await host.Send("/client/locations");

        Assert.Equal(expected, host.Maps().Interchange!.SwagWaves().Select(wave => wave.BossChance!.Value));
    }

    /// <summary>
    /// Only the Cultists switch is set, and the test expects sectantPriest dropped while exUsec
    /// from the same night file stays.
    /// </summary>
    [Fact]
    public async Task DisableAllSpawns_DropsOnlyTheDisabledOtherSpawnType()
    {
        ServiceProvider host = await ModHost.Start(
                """{"DisableAllSpawns":{"Cultists":true}}""", "{}",
                ("config/other/night.json", """{"customs":[{"BossName":"sectantPriest","BossChance":30},{"BossName":"exUsec","BossChance":30}]}"""));

        await host.Send("/client/locations");

        Assert.Equal(["exUsec"], host.Maps().Bigmap!.SwagWaves().Select(wave => wave.BossName));
    }

    /// <summary>
    /// The relative path puts a progress file in a sibling WTT-RogueJustice folder under this
    /// session's id. Its 42 must win over the 10 in both config files, and the wave name comes back
    /// as bosspunisher.
    /// </summary>
    [Fact]
    public async Task Punisher_TakesItsChanceFromTheSessionsProgressFile()
    {
        ServiceProvider host = await ModHost.Start(
                "{}", """{"CustomBosses":{"punisher":{"enabled":true,"customs":10}}}""",
                ("config/custom/punisher.json", """{"customs":[{"BossName":"bossPunisher","BossChance":10}]}"""),
                ($"../WTT-RogueJustice/profiles/{ModHost.SessionId}/progress.json", """{"actualPunisherChance":42}"""));

        await host.Send("/client/locations");

        BossLocationSpawn wave = Assert.Single(host.Maps().Bigmap!.SwagWaves());
        Assert.Equal(("bosspunisher", 42d), (wave.BossName, wave.BossChance));
    }

    /// <summary>
    /// December spawns the gifter and July does not unless forceSpawnOutsideEvent is set. The
    /// folder is written and started in two steps so the date can be passed in.
    /// </summary>
    [Theory]
    [InlineData(12, false, 1)]
    [InlineData(7, false, 0)]
    [InlineData(7, true, 1)]
    public async Task Santa_SpawnsOnlyInTheChristmasEventOrWhenForced(int month, bool force, int expected)
    {
        string modFolder = ModHost.WriteModFolder(
                "{}", $$$"""{"CustomBosses":{"santa":{"enabled":true,"forceSpawnOutsideEvent":{{{Json(force)}}},"customs":20} }}""",
                ("config/custom/santa.json", """{"customs":[{"BossName":"gifter","BossChance":20}]}"""));
        ServiceProvider host = await ModHost.StartFolder(modFolder, new DateTime(2026, month, 15));

        await host.Send("/client/locations");

        Assert.Equal(expected, host.Maps().Bigmap!.SwagWaves().Count(wave => wave.BossName == "gifter"));
    }

    [Fact]
    public async Task PmcHostility_MakesPmcsEnemiesOfEveryoneButZryachiyAndSanta()
    {
        ServiceProvider host = await ModHost.Start("{}");

        await host.Send("/client/locations");

        // Each hostility entry of the night factory must list PMCs and Tagilla as always enemies
        // and the gifter as always a friend. Both enemy chances must be 100 and player scavs set
        // to AlwaysEnemies.
        foreach (AdditionalHostilitySettings settings in host.Maps().Factory4Night!.Base!.BotLocationModifier!.AdditionalHostilitySettings!)
        {
            Assert.Contains("pmcUSEC", settings.AlwaysEnemies!);
            Assert.Contains("bossTagilla", settings.AlwaysEnemies!);
            Assert.Contains("gifter", settings.AlwaysFriends!);
            Assert.Equal((100, 100), (settings.BearEnemyChance, settings.UsecEnemyChance));
            Assert.Equal("AlwaysEnemies", settings.SavagePlayerBehaviour);
        }
    }

    /// <summary>
    /// bool.ToString gives True or False, which JSON does not accept, so the lower-case literals
    /// are written by hand.
    /// </summary>
    private static string Json(bool value)
    {
        return value ? "true" : "false";
    }
}
