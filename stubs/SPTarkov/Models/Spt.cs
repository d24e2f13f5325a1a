// Stand-in for the SPT server: its database tables, the configs SWAG changes and the mod metadata record.
using System.Text.Json.Serialization;
using SPTarkov.Server.Core.Models.Common;
using SPTarkov.Server.Core.Models.Eft.Common;

namespace SPTarkov.Server.Core.Models.Spt.Server
{
  public record DatabaseTables
  {
    public Locations? Locations { get; set; }
  }

  public record Locations
  {
    [JsonPropertyName("bigmap")]
    public Location? Bigmap { get; set; }
    [JsonPropertyName("factory4_day")]
    public Location? Factory4Day { get; set; }
    [JsonPropertyName("factory4_night")]
    public Location? Factory4Night { get; set; }
    [JsonPropertyName("interchange")]
    public Location? Interchange { get; set; }
    [JsonPropertyName("laboratory")]
    public Location? Laboratory { get; set; }
    [JsonPropertyName("lighthouse")]
    public Location? Lighthouse { get; set; }
    [JsonPropertyName("rezervbase")]
    public Location? RezervBase { get; set; }
    [JsonPropertyName("shoreline")]
    public Location? Shoreline { get; set; }
    [JsonPropertyName("tarkovstreets")]
    public Location? TarkovStreets { get; set; }
    [JsonPropertyName("woods")]
    public Location? Woods { get; set; }
    [JsonPropertyName("sandbox")]
    public Location? Sandbox { get; set; }
    [JsonPropertyName("sandbox_high")]
    public Location? SandboxHigh { get; set; }
  }
}

namespace SPTarkov.Server.Core.Models.Spt.Config
{
  public record LocationConfig
  {
    public SplitWaveSettings? SplitWaveIntoSingleSpawnsSettings { get; set; }
    public RogueLighthouseSpawnTimeSettings? RogueLighthouseSpawnTimeSettings { get; set; }
    public bool AddOpenZonesToAllMaps { get; set; }
    public bool AddCustomBotWavesToMaps { get; set; }
    public bool EnableBotTypeLimits { get; set; }
  }

  public record SplitWaveSettings
  {
    public bool Enabled { get; set; }
  }

  public record RogueLighthouseSpawnTimeSettings
  {
    public bool Enabled { get; set; }
  }

  public record BotConfig
  {
    public Dictionary<string, int> MaxBotCap { get; set; } = [];
  }

  public record PmcConfig
  {
    public Dictionary<string, Dictionary<string, MinMax<double>>> ConvertIntoPmcChance { get; set; } = [];
  }
}

namespace SPTarkov.Server.Core.Models.Spt.Mod
{
  public abstract record AbstractModMetadata
  {
    public abstract string ModGuid { get; init; }
    public abstract string Name { get; init; }
    public abstract string Author { get; init; }
    public abstract List<string>? Contributors { get; init; }
    public abstract SemanticVersioning.Version Version { get; init; }
    public abstract SemanticVersioning.Range SptVersion { get; init; }
    public abstract List<string>? Incompatibilities { get; init; }
    public abstract Dictionary<string, SemanticVersioning.Range>? ModDependencies { get; init; }
    public abstract string? Url { get; init; }
    public abstract bool? IsBundleMod { get; init; }
    public abstract string License { get; init; }
  }
}
