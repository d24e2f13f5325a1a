using SPTarkov.DI.Annotations;
using SPTarkov.Server.Core.DI;
using SPTarkov.Server.Core.Models.Eft.Common;
using SPTarkov.Server.Core.Utils;

namespace Swag.Server;

/// <summary>
/// Defines static routes where the available endpoints are known at build time and does not change at runtime.
/// </summary>
[Injectable(InjectionType.Scoped, null, int.MaxValue)]
public class SwagStaticRouter(JsonUtil jsonUtil, SwagRouterCallbacks callbacks)
  : StaticRouter(
    jsonUtil,
    [
      new RouteAction<EmptyRequestData>(SwagRoutes.ClientMatchLocalEnd,
        async (url, info, sessionId, output) => await callbacks.HandleClientMatchLocalEnd(url, info, sessionId, output)),
      new RouteAction<EmptyRequestData>(SwagRoutes.ClientLocations,
        async (url, info, sessionId, output) => await callbacks.HandleClientLocations(url, info, sessionId, output)),
      new RouteAction<EmptyRequestData>(SwagRoutes.ClientItems,
        async (url, info, sessionId, output) => await callbacks.HandleClientItems(url, info, sessionId, output)),
      new RouteAction<SwagRaidConfigurationRequest>(SwagRoutes.ClientRaidConfiguration,
        async (url, info, sessionId, output) => await callbacks.HandleClientRaidConfiguration(url, info, sessionId, output))
    ]
  );
