// Stand-in for the SPT server: common value types.
namespace SPTarkov.Server.Core.Models.Common;

public readonly struct MongoId
{
  private readonly string _id;

  public MongoId(string id)
  {
    _id = id;
  }

  public override string ToString()
  {
    return _id;
  }
}

public record MinMax<T>
{
  public T? Min { get; set; }
  public T? Max { get; set; }
}
