/*
 * Declares the mod's identity, its own version and the range of SPT server versions it accepts;
 * the host reads the name, version and author when it loads the mod.
 */
using SPTarkov.Server.Core.Models.Spt.Mod;

namespace Swag.Server;

public record ModMetadata : AbstractModMetadata
{
    public override string ModGuid { get; init; } = "com.swag.server";
    public override string Name { get; init; } = "SWAG";
    public override string Author { get; init; } = "nooky";
    public override List<string>? Contributors { get; init; }
    public override SemanticVersioning.Version Version { get; init; } = new("4.0.0");
    /// <summary>
    /// A tilde range accepts any 4.0.x server, so 4.0.5 matches but 4.1.0 does not.
    /// </summary>
    public override SemanticVersioning.Range SptVersion { get; init; } = new("~4.0.0");
    public override List<string>? Incompatibilities { get; init; }
    public override Dictionary<string, SemanticVersioning.Range>? ModDependencies { get; init; }
    public override string? Url { get; init; }
    public override bool? IsBundleMod { get; init; } = false;
    public override string License { get; init; } = "MIT";
}
