/*
 * Holds one boss spawn entry for System.Text.Json; nullable numbers and flags stay null when
 * absent, and BossZone takes a single string or an array through the custom converter, while
 * SpawnMode has no converter and must be an array.
 */
using System.Text.Json.Serialization;

namespace Swag.Server.Models;

public sealed class SwagBossPattern
{
  public int? BossChance { get; set; }
  public string BossEscortAmount { get; set; }
  public string BossEscortType { get; set; }
  public string BossName { get; set; }
  [JsonConverter(typeof(StringArrayOrStringConverter))]
  public string[] BossZone { get; set; }
  public List<SwagBossSupport> Supports { get; set; }
  public int? Time { get; set; }
  public bool? RandomTimeSpawn { get; set; }
  public bool? ForceSpawn { get; set; }
  public string BossDifficult { get; set; }
  public string BossEscortDifficult { get; set; }
  public string TriggerId { get; set; }
  public string TriggerName { get; set; }
  public string[] SpawnMode { get; set; }
  public bool? OnlySpawnOnce { get; set; }
}
