/*
 * Gathers the client request paths as compile-time constants, so each path is spelled in one
 * place.
 */
namespace Swag.Server;

public static class SwagRoutes
{
  public const string ClientLocations = "/client/locations";
  public const string ClientMatchLocalEnd = "/client/match/local/end";
  public const string ClientItems = "/client/items";
  public const string ClientRaidConfiguration = "/client/raid/configuration";
}
