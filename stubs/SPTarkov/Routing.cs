// Stand-in for the SPT server: static routes and the start-up hook that mods implement.
using SPTarkov.Server.Core.Models.Common;
using SPTarkov.Server.Core.Models.Utils;
using SPTarkov.Server.Core.Utils;

namespace SPTarkov.Server.Core.DI;

public interface IOnLoad
{
    Task OnLoad();
}

public abstract class RouteAction
{
    protected RouteAction(string url, Type bodyType)
    {
        Url = url;
        BodyType = bodyType;
    }

    public string Url { get; }

    public Type BodyType { get; }

    public abstract ValueTask<string> Run(string url, IRequestData info, MongoId sessionId, string output);
}

public class RouteAction<T> : RouteAction where T : IRequestData
{
    private readonly Func<string, T, MongoId, string, ValueTask<string>> _action;

    public RouteAction(string url, Func<string, T, MongoId, string, ValueTask<string>> action)
        : base(url, typeof(T))
    {
        _action = action;
    }

    public override ValueTask<string> Run(string url, IRequestData info, MongoId sessionId, string output)
    {
        return _action(url, (T)info, sessionId, output);
    }
}

public abstract class StaticRouter
{
    private readonly JsonUtil _jsonUtil;
    private readonly List<RouteAction> _routes;

    protected StaticRouter(JsonUtil jsonUtil, List<RouteAction> routes)
    {
        _jsonUtil = jsonUtil;
        _routes = routes;
    }

    public bool CanHandle(string url)
    {
        return _routes.Any(route => route.Url == url);
    }

    public ValueTask<string> HandleStatic(string url, string body, MongoId sessionId, string output)
    {
        RouteAction route = _routes.First(route => route.Url == url);
        IRequestData info = (IRequestData)_jsonUtil.Deserialize(body, route.BodyType)!;
        return route.Run(url, info, sessionId, output);
    }
}
