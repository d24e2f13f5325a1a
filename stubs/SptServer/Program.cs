// Stand-in for the SPT server program: loads the game data, creates the mod's classes, runs its start and
// hands it request lines read from standard input, one answer a line on standard output.
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using SPTarkov.DI.Annotations;
using SPTarkov.Server.Core.Callbacks;
using SPTarkov.Server.Core.DI;
using SPTarkov.Server.Core.Helpers;
using SPTarkov.Server.Core.Models.Common;
using SPTarkov.Server.Core.Models.Spt.Mod;
using SPTarkov.Server.Core.Models.Spt.Server;
using SPTarkov.Server.Core.Models.Utils;
using SPTarkov.Server.Core.Servers;
using SPTarkov.Server.Core.Services;
using SPTarkov.Server.Core.Utils;

namespace SptServer;

public static class Program
{
    public static async Task Main(string[] args)
    {
        string dataFolder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "SPT_Data");
        MongoId sessionId = new(args.Length > 1 ? args[1] : "674d1a2b3c4d5e6f70819203");
        ServiceProvider provider = await Start(Path.Combine(AppContext.BaseDirectory, "SWAG.Server.dll"), dataFolder, DateTime.Today);

        string? line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(' ', 2);
            if (parts[0].Length > 0)
                Console.WriteLine(await Handle(provider, parts[0], parts.Length > 1 ? parts[1] : "{}", sessionId));
        }
    }

    public static async Task<ServiceProvider> Start(string modDll, string dataFolder, DateTime today)
    {
        JsonUtil jsonUtil = new();
        IServiceCollection services = new ServiceCollection();
        services.AddSingleton(jsonUtil);
        services.AddSingleton<HttpResponseUtil>();
        services.AddSingleton(new DatabaseServer(LoadTables(jsonUtil, dataFolder)));
        services.AddSingleton(new ConfigServer(jsonUtil, Path.Combine(dataFolder, "configs")));
        services.AddSingleton<LocationCallbacks>();
        services.AddSingleton<WeatherHelper>();
        services.AddSingleton<ProfileHelper>();
        services.AddSingleton(new SeasonalEventService(today));
        services.AddSingleton(typeof(ISptLogger<>), typeof(SptLogger<>));

        Assembly mod = new AssemblyLoadContext(modDll).LoadFromAssemblyPath(Path.GetFullPath(modDll));
        foreach (Type type in mod.GetTypes())
        {
            if (type.IsSubclassOf(typeof(AbstractModMetadata)))
            {
                AbstractModMetadata metadata = (AbstractModMetadata)Activator.CreateInstance(type)!;
                // Only prints the mod's name, version and author, whereas SPT also checks the
                // mod's SptVersion range against its own version before loading it.
                Console.Error.WriteLine($"SPT: loading mod {metadata.Name} {metadata.Version} by {metadata.Author}");
            }

            Injectable? injectable = type.GetCustomAttribute<Injectable>();
            if (injectable == null)
                continue;

            ServiceLifetime lifetime = Enum.Parse<ServiceLifetime>(injectable.InjectionType.ToString());
            services.Add(new ServiceDescriptor(type, type, lifetime));
            foreach (Type serviceType in new[] { typeof(StaticRouter), typeof(IOnLoad) }.Where(serviceType => serviceType.IsAssignableFrom(type)))
                services.Add(new ServiceDescriptor(serviceType, provider => provider.GetRequiredService(type), lifetime));
        }

        ServiceProvider provider = services.BuildServiceProvider();
        foreach (IOnLoad onLoad in provider.GetServices<IOnLoad>())
            await onLoad.OnLoad();

        return provider;
    }

    public static async Task<string> Handle(IServiceProvider provider, string url, string body, MongoId sessionId)
    {
        string output = string.Empty;
        foreach (StaticRouter router in provider.GetServices<StaticRouter>().Where(router => router.CanHandle(url)))
            output = await router.HandleStatic(url, body, sessionId, output);

        return output;
    }

    /// <summary>
    /// Loads only each location's base.json, keyed by folder name, whereas SPT loads the whole game
    /// database.
    /// </summary>
    private static DatabaseTables LoadTables(JsonUtil jsonUtil, string dataFolder)
    {
        JsonObject locations = new();
        foreach (string folder in Directory.GetDirectories(Path.Combine(dataFolder, "database", "locations")))
        {
            JsonNode? locationBase = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "base.json")));
            locations[Path.GetFileName(folder)] = new JsonObject { ["base"] = locationBase };
        }

        return new DatabaseTables { Locations = jsonUtil.Deserialize<Locations>(locations.ToJsonString()) };
    }
}

public class SptLogger<T> : ISptLogger<T>
{
    public void Info(string data)
    {
        Console.Error.WriteLine(data);
    }

    public void Warning(string data)
    {
        Console.Error.WriteLine("WARNING " + data);
    }
}
