/*
 * Runs once when the server loads mods and points the config store at the folder holding this
 * assembly, so config is read from beside the DLL.
 */
using System.Reflection;
using SPTarkov.DI.Annotations;
using SPTarkov.Server.Core.DI;

namespace Swag.Server;

[Injectable(InjectionType.Singleton)]
public class SwagMod : IOnLoad
{
    private readonly SwagConfigStore _configStore;

    public SwagMod(SwagConfigStore configStore)
    {
        _configStore = configStore;
    }

    public Task OnLoad()
    {
        string modPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!;
        _configStore.Load(modPath);
        return Task.CompletedTask;
    }
}
