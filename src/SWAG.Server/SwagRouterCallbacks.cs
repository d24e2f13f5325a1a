/*
 * Hooks four client routes so that each one first refreshes server-side state through the spawn
 * service and then returns a response. Every handler logs a warning if the configuration store has
 * not loaded yet, but it still proceeds. The two location handlers apply location overrides for
 * the session before asking LocationCallbacks for location data, so the response reflects those
 * overrides. The items handler passes the incoming output through. The raid configuration handler
 * hands the deserialized request body to the spawn service and always answers with a null
 * response.
 */
using System.Threading.Tasks;
using SPTarkov.DI.Annotations;
using SPTarkov.Server.Core.Callbacks;
using SPTarkov.Server.Core.Models.Common;
using SPTarkov.Server.Core.Models.Eft.Common;
using SPTarkov.Server.Core.Models.Utils;
using SPTarkov.Server.Core.Utils;

namespace Swag.Server;

/// <summary>
/// Request body bound from JSON by lowercase property names. All fields are optional strings and
/// are passed unchanged to ApplyRaidConfiguration.
/// </summary>
public record SwagRaidConfigurationRequest : IRequestData
{
    [System.Text.Json.Serialization.JsonPropertyName("location")]
    public string? Location { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("timeVariant")]
    public string? TimeVariant { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("time")]
    public string? Time { get; init; }
}

[Injectable(InjectionType.Scoped, null, int.MaxValue)]
public class SwagRouterCallbacks
{
    private readonly ISptLogger<SwagRouterCallbacks> _logger;
    private readonly HttpResponseUtil _httpResponseUtil;
    private readonly SwagConfigStore _configStore;
    private readonly SwagSpawnService _spawnService;
    private readonly LocationCallbacks _locationCallbacks;

    public SwagRouterCallbacks(
        ISptLogger<SwagRouterCallbacks> logger,
        HttpResponseUtil httpResponseUtil,
        SwagConfigStore configStore,
        SwagSpawnService spawnService,
        LocationCallbacks locationCallbacks)
    {
        _logger = logger;
        _httpResponseUtil = httpResponseUtil;
        _configStore = configStore;
        _spawnService = spawnService;
        _locationCallbacks = locationCallbacks;
    }

    public async ValueTask<string> HandleClientMatchLocalEnd(string url, EmptyRequestData info, MongoId sessionId, string output)
    {
        WarnIfConfigNotLoaded();
        // The overrides are applied before the location data is built, so the data returned for
        // this call already includes them.
        _spawnService.ApplyLocationOverrides(sessionId);
        _logger.Info("SWAG: /client/match/local/end hook");
        return await GetLocationDataResponse(url, info, sessionId, output);
    }

    public async ValueTask<string> HandleClientLocations(string url, EmptyRequestData info, MongoId sessionId, string output)
    {
        WarnIfConfigNotLoaded();
        _spawnService.ApplyLocationOverrides(sessionId);
        _logger.Info("SWAG: /client/locations hook");
        return await GetLocationDataResponse(url, info, sessionId, output);
    }

    public ValueTask<string> HandleClientItems(string url, EmptyRequestData info, MongoId sessionId, string output)
    {
        WarnIfConfigNotLoaded();
        _spawnService.ApplyClientItems();
        _logger.Info("SWAG: /client/items hook");
        // The existing response is returned unless it is blank, in which case a null response is
        // produced instead.
        return new ValueTask<string>(PassThroughOrNull(output));
    }

    public ValueTask<string> HandleClientRaidConfiguration(string url, SwagRaidConfigurationRequest info, MongoId sessionId, string output)
    {
        WarnIfConfigNotLoaded();
        _spawnService.ApplyRaidConfiguration(info);
        _logger.Info("SWAG: /client/raid/configuration hook");
        return new ValueTask<string>(_httpResponseUtil.NullResponse());
    }

    private void WarnIfConfigNotLoaded()
    {
        if (_configStore.IsLoaded)
        {
            return;
        }

        _logger.Warning("SWAG: config store is not loaded yet");
    }

    private string PassThroughOrNull(string output)
    {
        if (!string.IsNullOrWhiteSpace(output))
        {
            return output;
        }

        return _httpResponseUtil.NullResponse();
    }

    /// <summary>
    /// The result is handled as an object, so a synchronous string, a ValueTask&lt;string&gt; or a
    /// Task&lt;string&gt; are all accepted. Any other result falls back to the incoming output, or
    /// to a null response if that output is blank.
    /// </summary>
    private async ValueTask<string> GetLocationDataResponse(string url, EmptyRequestData info, MongoId sessionId, string output)
    {
        object result = _locationCallbacks.GetLocationData(url, info, sessionId);
        if (result is string textOutput)
        {
            return textOutput;
        }

        if (result is ValueTask<string> valueTask)
        {
            return await valueTask;
        }

        if (result is Task<string> task)
        {
            return await task;
        }

        return PassThroughOrNull(output);
    }
}
