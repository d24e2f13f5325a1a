// Stand-in for the SPT server: the logger and request-body types mods receive.
namespace SPTarkov.Server.Core.Models.Utils;

public interface IRequestData;

public interface ISptLogger<T>
{
  void Info(string data);
  void Warning(string data);
}
