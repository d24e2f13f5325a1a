/*
 * Holds fixed lookup tables that translate the game's internal location ids and bot role names
 * into the short lower-case names the mod uses, plus a canonical spelling for each role and
 * difficulty. All these tables compare keys without regard to case, so input written in any case
 * finds its entry.
 */
namespace Swag.Server;

public static class SwagConstants
{
    /// <summary>
    /// Keys are the game's location ids and values are the mod's names; for example "bigmap" looks
    /// up "customs".
    /// </summary>
    public static readonly Dictionary<string, string> ReverseMapNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Bigmap"] = "customs",
        ["Factory4Day"] = "factory",
        ["Factory4Night"] = "factory_night",
        ["Interchange"] = "interchange",
        ["Laboratory"] = "laboratory",
        ["Lighthouse"] = "lighthouse",
        ["RezervBase"] = "reserve",
        ["Shoreline"] = "shoreline",
        ["TarkovStreets"] = "streets",
        ["Woods"] = "woods",
        ["Sandbox"] = "groundzero",
        ["SandboxHigh"] = "groundzero_high"
    };

    /// <summary>
    /// Built from the keys of ReverseMapNames when the type initialises, so a map counts as valid
    /// only when it has a name there. Static fields initialise in the order they are written, so
    /// ReverseMapNames must stay above this line.
    /// </summary>
    public static readonly HashSet<string> ValidMaps = new(ReverseMapNames.Keys, StringComparer.OrdinalIgnoreCase);

    public static readonly Dictionary<string, string> ReverseBossNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["bossBully"] = "reshala",
        ["bossKilla"] = "killa",
        ["bossKojaniy"] = "shturman",
        ["bossGluhar"] = "glukhar",
        ["bossSanitar"] = "sanitar",
        ["bossTagilla"] = "tagilla",
        ["bossKnight"] = "goons",
        ["bossZryachiy"] = "zryachiy",
        ["bossBoar"] = "kaban",
        ["bossKolontay"] = "kolontay",
        ["bossPartisan"] = "partisan",
        ["exUsec"] = "rogues",
        ["pmcBot"] = "raiders",
        ["sectantPriest"] = "cultists",
        ["marksman"] = "snipers",
        ["arenaFighterEvent"] = "bloodhounds",
        ["crazyAssaultEvent"] = "crazyscavs",
        ["bosspunisher"] = "punisher",
        ["bosslegion"] = "legion",
        ["gifter"] = "santa"
    };

    /// <summary>
    /// Maps each role written in lower case back to its original spelling, so "bossknight" or
    /// "BOSSKNIGHT" gives "bossKnight". ToDictionary throws during type initialisation if two
    /// entries lower-case to the same key.
    /// </summary>
    public static readonly Dictionary<string, string> RoleCase = new[]
    {
        "arenaFighter", "arenaFighterEvent", "assault", "assaultGroup", "bossBoar", "bossBoarSniper", "bossBully",
        "bossGluhar", "bossKilla", "bossKnight", "bossKojaniy", "bossKolontay", "bossPartisan", "bossSanitar",
        "bossTagilla", "bossZryachiy", "crazyAssaultEvent", "cursedAssault", "exUsec", "followerBigPipe",
        "followerBirdEye", "followerBoar", "followerBoarClose1", "followerBoarClose2", "followerBully",
        "followerGluharAssault", "followerGluharScout", "followerGluharSecurity", "followerGluharSnipe",
        "followerKojaniy", "followerKolontayAssault", "followerKolontaySecurity", "followerSanitar",
        "followerTagilla", "followerZryachiy", "gifter", "marksman", "peacefullZryachiyEvent", "peacemaker",
        "pmcBEAR", "pmcBot", "pmcUSEC", "ravangeZryachiyEvent", "sectactPriestEvent", "sectantPriest",
        "sectantWarrior", "skier", "spiritSpring", "spiritWinter", "bosspunisher", "bosslegion"
    }.ToDictionary(role => role.ToLowerInvariant(), StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Keys and values are the same words, so a lookup only normalises case: "Hard" gives "hard",
    /// and an unknown level such as "medium" is not found.
    /// </summary>
    public static readonly Dictionary<string, string> DiffProper = new(StringComparer.OrdinalIgnoreCase)
    {
        ["easy"] = "easy",
        ["normal"] = "normal",
        ["hard"] = "hard",
        ["impossible"] = "impossible"
    };
}
