/*
 * Describes one escort group: its amount, type and allowed difficulties.
 */
namespace Swag.Server.Models;

public sealed class SwagBossSupport
{
  public string BossEscortAmount { get; set; }
  public string BossEscortType { get; set; }
  public string[] BossEscortDifficult { get; set; }
}
