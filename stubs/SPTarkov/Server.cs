// Stand-in for the SPT server: the services SWAG calls, working on the tables and configs the host loads.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using SPTarkov.Server.Core.Models.Common;
using SPTarkov.Server.Core.Models.Eft.Common;
using SPTarkov.Server.Core.Models.Spt.Server;
using SPTarkov.Server.Core.Servers;
using SPTarkov.Server.Core.Utils;

namespace SPTarkov.Server.Core.Utils
{
    public class JsonUtil
    {
        private readonly JsonSerializerOptions _options = new()
        {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        public string Serialize<T>(T value)
        {
            return JsonSerializer.Serialize(value, _options);
        }

        public T? Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, _options);
        }

        public object? Deserialize(string json, Type type)
        {
            return JsonSerializer.Deserialize(json, type, _options);
        }
    }

    public record GetBodyResponseData<T>(
        [property: JsonPropertyName("err")] int Err,
        [property: JsonPropertyName("errmsg"), JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? Errmsg,
        [property: JsonPropertyName("data"), JsonIgnore(Condition = JsonIgnoreCondition.Never)] T? Data);

    public class HttpResponseUtil
    {
        private readonly JsonUtil _jsonUtil;

        public HttpResponseUtil(JsonUtil jsonUtil)
        {
            _jsonUtil = jsonUtil;
        }

        public string GetBody<T>(T data)
        {
            return _jsonUtil.Serialize(new GetBodyResponseData<T>(0, null, data));
        }

        public string NullResponse()
        {
            return GetBody<object?>(null);
        }
    }
}

namespace SPTarkov.Server.Core.Servers
{
    public class DatabaseServer
    {
        private readonly DatabaseTables _tables;

        public DatabaseServer(DatabaseTables tables)
        {
            _tables = tables;
        }

        public DatabaseTables GetTables()
        {
            return _tables;
        }
    }

    public class ConfigServer
    {
        private readonly JsonUtil _jsonUtil;
        private readonly string _configFolder;
        private readonly Dictionary<Type, object> _configs = [];

        public ConfigServer(JsonUtil jsonUtil, string configFolder)
        {
            _jsonUtil = jsonUtil;
            _configFolder = configFolder;
        }

        public T GetConfig<T>() where T : class
        {
            if (!_configs.TryGetValue(typeof(T), out object? config))
            {
                // Reads a config file only on first request and names it from the type, so
                // CoreConfig gives core.json, whereas SPT loads its configs when it starts.
                string fileName = typeof(T).Name[..^"Config".Length].ToLowerInvariant() + ".json";
                config = _jsonUtil.Deserialize<T>(File.ReadAllText(Path.Combine(_configFolder, fileName)))!;
                _configs[typeof(T)] = config;
            }

            return (T)config;
        }
    }
}

namespace SPTarkov.Server.Core.Callbacks
{
    public class LocationCallbacks
    {
        private readonly HttpResponseUtil _httpResponseUtil;
        private readonly DatabaseServer _databaseServer;

        public LocationCallbacks(HttpResponseUtil httpResponseUtil, DatabaseServer databaseServer)
        {
            _httpResponseUtil = httpResponseUtil;
            _databaseServer = databaseServer;
        }

        public ValueTask<string> GetLocationData(string url, EmptyRequestData info, MongoId sessionId)
        {
            Locations locations = _databaseServer.GetTables().Locations!;
            Dictionary<string, LocationBase?> bases = [];
            foreach (PropertyInfo property in typeof(Locations).GetProperties())
            {
                if (property.GetValue(locations) is Location location)
                    bases[property.GetCustomAttribute<JsonPropertyNameAttribute>()!.Name] = location.Base;
            }

            return new ValueTask<string>(_httpResponseUtil.GetBody(new { locations = bases }));
        }
    }
}

namespace SPTarkov.Server.Core.Helpers
{
    public class WeatherHelper
    {
        public DateTime GetInRaidTime()
        {
            DateTime now = DateTime.UtcNow;
            long tarkovTicks = (now.TimeOfDay.Ticks * 7 + TimeSpan.TicksPerHour * 3) % TimeSpan.TicksPerDay;
            return now.Date.AddTicks(tarkovTicks);
        }

        public bool IsHourAtNightTime(int hour)
        {
            return hour > 21 || hour <= 5;
        }
    }

    public class ProfileHelper
    {
        public PmcData GetPmcProfile(MongoId sessionId)
        {
            // Builds a new profile holding only the session id, whereas SPT looks up the stored
            // profile for that session.
            return new PmcData { Id = sessionId };
        }
    }
}

namespace SPTarkov.Server.Core.Services
{
    public class SeasonalEventService
    {
        private readonly DateTime _today;

        public SeasonalEventService(DateTime today)
        {
            _today = today;
        }

        public bool ChristmasEventEnabled()
        {
            // True for all of December, judged only by the injected date, whereas SPT decides from
            // its seasonal event settings.
            return _today.Month == 12;
        }
    }
}
