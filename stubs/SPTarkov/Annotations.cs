// Stand-in for the SPT server: the DI attribute that marks the classes the server creates.
namespace SPTarkov.DI.Annotations;

public enum InjectionType
{
    Singleton,
    Scoped,
    Transient
}

[AttributeUsage(AttributeTargets.Class)]
public class Injectable : Attribute
{
    public Injectable(InjectionType injectionType = InjectionType.Singleton, Type? typeOverride = null, int typePriority = int.MaxValue)
    {
        InjectionType = injectionType;
    }

    public InjectionType InjectionType { get; }
}
