// Stand-in for the SPT server: the game's location and profile models, with the members SWAG reads or sets.
using System.Text.Json;
using System.Text.Json.Serialization;
using SPTarkov.Server.Core.Models.Common;
using SPTarkov.Server.Core.Models.Utils;

namespace SPTarkov.Server.Core.Models.Eft.Common;

public record EmptyRequestData : IRequestData;

public record PmcData
{
  public MongoId? Id { get; set; }
}

public record Location
{
  public LocationBase? Base { get; set; }
}

public record LocationBase
{
  public List<Wave>? Waves { get; set; }
  public List<BossLocationSpawn>? BossLocationSpawn { get; set; }
  public string? OpenZones { get; set; }
  public List<SpawnPointParam>? SpawnPointParams { get; set; }
  public BotLocationModifier? BotLocationModifier { get; set; }
  public bool? NewSpawn { get; set; }
  public bool? OfflineNewSpawn { get; set; }
  public bool? OldSpawn { get; set; }
  public bool? OfflineOldSpawn { get; set; }
}

public record Wave
{
  /// <summary>
  /// Unlike the SPT Wave record, which declares typed wave fields, this stub keeps every property
  /// of a wave only as raw JSON in Data.
  /// </summary>
  [JsonExtensionData]
  public Dictionary<string, JsonElement>? Data { get; set; }
}

public record BossLocationSpawn
{
  public double? BossChance { get; set; }
  [JsonPropertyName("BossDifficult")]
  public string? BossDifficulty { get; set; }
  public string? BossEscortAmount { get; set; }
  [JsonPropertyName("BossEscortDifficult")]
  public string? BossEscortDifficulty { get; set; }
  public string? BossEscortType { get; set; }
  public string? BossName { get; set; }
  [JsonPropertyName("BossPlayer")]
  public bool? IsBossPlayer { get; set; }
  public string? BossZone { get; set; }
  public bool? ForceSpawn { get; set; }
  public bool? IgnoreMaxBots { get; set; }
  [JsonPropertyName("RandomTimeSpawn")]
  public bool? IsRandomTimeSpawn { get; set; }
  public IEnumerable<string>? SpawnMode { get; set; }
  public List<BossSupport>? Supports { get; set; }
  public double? Time { get; set; }
  public string? TriggerId { get; set; }
  public string? TriggerName { get; set; }
  public bool? ShowOnTarkovMap { get; set; }
  public bool? ShowOnTarkovMapPvE { get; set; }
  public double? Delay { get; set; }
  public bool? DependKarma { get; set; }
  public bool? DependKarmaPVE { get; set; }
  public string? SptId { get; set; }
}

public record BossSupport
{
  public string? BossEscortAmount { get; set; }
  [JsonPropertyName("BossEscortDifficult")]
  public List<string>? BossEscortDifficulty { get; set; }
  public string? BossEscortType { get; set; }
}

public record SpawnPointParam
{
  public string? BotZoneName { get; set; }
}

public record BotLocationModifier
{
  public List<AdditionalHostilitySettings>? AdditionalHostilitySettings { get; set; }
}

public record AdditionalHostilitySettings
{
  public string? BotRole { get; set; }
  public HashSet<string>? AlwaysEnemies { get; set; }
  public HashSet<string>? AlwaysFriends { get; set; }
  public int? BearEnemyChance { get; set; }
  public string? BearPlayerBehaviour { get; set; }
  public List<ChancedEnemy>? ChancedEnemies { get; set; }
  public HashSet<string>? Neutral { get; set; }
  public string? SavagePlayerBehaviour { get; set; }
  public int? UsecEnemyChance { get; set; }
  public string? UsecPlayerBehaviour { get; set; }
  public HashSet<string>? Warn { get; set; }
}

/// <summary>
/// Has no members here, unlike SPT's ChancedEnemy, which carries a role and a chance; any such
/// values in the data are dropped when read.
/// </summary>
public record ChancedEnemy;
