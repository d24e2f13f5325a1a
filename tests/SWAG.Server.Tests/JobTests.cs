/*
 * Checks, through ModHost, what the SWAG mod does to the SPT database and configs when client
 * routes arrive. Each test writes a fresh mod folder with a config and boss files, starts a host
 * and sends one or more URLs. It then reads the maps or the BotConfig, LocationConfig and
 * PmcConfig back from the service provider, and each inline data row pairs an input with the
 * outcome it must give.
 */
using Microsoft.Extensions.DependencyInjection;
using SPTarkov.Server.Core.Models.Eft.Common;
using SPTarkov.Server.Core.Models.Spt.Config;
using SPTarkov.Server.Core.Servers;

namespace Swag.Server.Tests;

public class JobTests
{
    /// <summary>
    /// The boss name is in lower case here, yet the location-route test expects the added wave as
    /// bossKilla, so the mod must give the name that casing.
    /// </summary>
    private const string KillaOnInterchange = """{"interchange":[{"BossName":"bosskilla","BossChance":50,"BossZone":"ZoneIDEA"}]}""";

    /// <summary>
    /// The null row writes no config.json at all. The second row's config would turn off default
    /// waves and raise the bigmap cap to 31, but its bossConfig is not valid JSON, and the test
    /// expects that to keep the whole config from being applied while every route still answers.
    /// </summary>
    [Theory]
    [InlineData(null, "{}")]
    [InlineData("""{"UseDefaultSpawns":{"Waves":false},"MaxBotCap":{"bigmap":31}}""", "{ broken")]
    public async Task Start_WithoutReadableConfig_LeavesEveryRouteAnsweringButChangingNothing(string? config, string bossConfig)
    {
        ServiceProvider host = await ModHost.Start(config, bossConfig, ("config/bosses/killa.json", KillaOnInterchange));

        Assert.Equal(ModHost.NullResponse, await host.Send("/client/items"));
        Assert.Equal(ModHost.NullResponse, await host.Send("/client/raid/configuration", """{"location":"bigmap"}"""));
        Assert.Contains("\"interchange\":{", await host.Send("/client/locations"));
        LocationBase interchange = host.Maps().Interchange!.Base!;
        // These are the untouched Interchange values: two waves, the map's own bossKilla and
        // pmcBot spawns, new spawns on and a BEAR enemy chance of 50.
        Assert.Equal(2, interchange.Waves!.Count);
        Assert.Equal(["bossKilla", "pmcBot"], interchange.BossLocationSpawn!.Select(wave => wave.BossName));
        Assert.True(interchange.NewSpawn);
        Assert.Equal(50, interchange.BotLocationModifier!.AdditionalHostilitySettings![0].BearEnemyChance);
        ConfigServer configs = host.GetRequiredService<ConfigServer>();
        // 20 is the bigmap cap before the mod runs, so it shows the 31 from the second row was
        // never set.
        Assert.Equal(20, configs.GetConfig<BotConfig>().MaxBotCap["bigmap"]);
        Assert.True(configs.GetConfig<LocationConfig>().EnableBotTypeLimits);
    }

    /// <summary>
    /// Turning off any one default switches the maps to old spawns; the first row sets only
    /// TriggeredWaves to false. Leaving all three on keeps new spawns, and both rows expect SPT's
    /// own wave features off either way. Keys here are PascalCase while SpawnRuleTests writes
    /// camelCase, so both spellings are expected to be read.
    /// </summary>
    [Theory]
    [InlineData("""{"UseDefaultSpawns":{"TriggeredWaves":false}}""", true)]
    [InlineData("""{"UseDefaultSpawns":{"Waves":true,"Bosses":true,"TriggeredWaves":true}}""", false)]
    public async Task ClientItems_SwitchesMapsToOldSpawnsOnlyWhenADefaultIsOff_AndTurnsOffSptWaves(string config, bool oldSpawns)
    {
        ServiceProvider host = await ModHost.Start(config);

        Assert.Equal(ModHost.NullResponse, await host.Send("/client/items"));

        foreach (Location map in new[] { host.Maps().Bigmap!, host.Maps().Factory4Night!, host.Maps().Interchange! })
        {
            Assert.Equal(!oldSpawns, map.Base!.NewSpawn);
            Assert.Equal(!oldSpawns, map.Base.OfflineNewSpawn);
            Assert.Equal(oldSpawns, map.Base.OldSpawn);
            Assert.Equal(oldSpawns, map.Base.OfflineOldSpawn);
        }

        LocationConfig locationConfig = host.GetRequiredService<ConfigServer>().GetConfig<LocationConfig>();
        Assert.False(locationConfig.SplitWaveIntoSingleSpawnsSettings!.Enabled);
        Assert.False(locationConfig.RogueLighthouseSpawnTimeSettings!.Enabled);
        Assert.False(locationConfig.AddOpenZonesToAllMaps || locationConfig.AddCustomBotWavesToMaps || locationConfig.EnableBotTypeLimits);
    }

    /// <summary>
    /// Traced through the rows: bigmap at 12:00 CURR gets the day cap 31 and at 23:00 CURR the
    /// night cap 13, but at 23:00 PAST it gets the day cap 31, so the variant changes which cap the
    /// same hour gives. factory4_night gets the night cap even at noon and factory4_day the day cap
    /// at 23:00, so those two go by the map, not the clock.
    /// </summary>
    [Theory]
    [InlineData("""{"location":"bigmap","timeVariant":"CURR","time":"12:00:00"}""", "bigmap", 31)]
    [InlineData("""{"location":"bigmap","timeVariant":"CURR","time":"23:00:00"}""", "bigmap", 13)]
    [InlineData("""{"location":"bigmap","timeVariant":"PAST","time":"23:00:00"}""", "bigmap", 31)]
    [InlineData("""{"location":"factory4_night","timeVariant":"CURR","time":"12:00:00"}""", "factory4_night", 13)]
    [InlineData("""{"location":"factory4_day","timeVariant":"CURR","time":"23:00:00"}""", "factory4_day", 31)]
    public async Task ClientRaidConfiguration_StopsPmcConversionAndSetsTheDayOrNightBotCap(string body, string location, int botCap)
    {
        ServiceProvider host = await ModHost.Start("""
                {"MaxBotCap":{"bigmap":31,"factory4_day":31,"factory4_night":31},
                 "NightMaxBotCap":{"bigmap":13,"factory4_day":13,"factory4_night":13}}
                """);

        Assert.Equal(ModHost.NullResponse, await host.Send("/client/raid/configuration", body));

        ConfigServer configs = host.GetRequiredService<ConfigServer>();
        Assert.Equal(botCap, configs.GetConfig<BotConfig>().MaxBotCap[location]);
        // Every role's conversion chance on every map must be 0 to 0 after a single raid
        // configuration request.
        Assert.All(
                configs.GetConfig<PmcConfig>().ConvertIntoPmcChance.Values.SelectMany(roles => roles.Values),
                chance => Assert.Equal((0d, 0d), (chance.Min, chance.Max)));
    }

    /// <summary>
    /// Both routes must add the Killa wave from bosses/killa.json to Interchange and answer with
    /// the updated table.
    /// </summary>
    [Theory]
    [InlineData("/client/locations")]
    [InlineData("/client/match/local/end")]
    public async Task LocationRoutes_AddTheSwagBossWaveAndAnswerWithIt(string url)
    {
        ServiceProvider host = await ModHost.Start("{}", "{}", ("config/bosses/killa.json", KillaOnInterchange));

        string answer = await host.Send(url);

        BossLocationSpawn wave = Assert.Single(host.Maps().Interchange!.SwagWaves());
        Assert.Equal(("bossKilla", "ZoneIDEA", 50d), (wave.BossName, wave.BossZone, wave.BossChance));
        // This checks the serialized text, so it pins the property names and order and that
        // BossPlayer is written as false on the added wave.
        Assert.Contains("\"BossName\":\"bossKilla\",\"BossPlayer\":false,\"BossZone\":\"ZoneIDEA\"", answer);
        Assert.Contains("\"bigmap\":{", answer);
        Assert.Contains("\"factory4_night\":{", answer);
    }
}
