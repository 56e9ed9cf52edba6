// Stand-in for the Realm package (namespace Realms), which no registry here serves. It keeps
// objects by type and primary key in memory and saves them as JSON to the configuration's file,
// so the next run reads them back. Only the members the app calls are here.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Realms;

/// <summary>Base of every stored class; it adds no public member, so JSON of the objects is unchanged.</summary>
public abstract class RealmObject
{
}

[AttributeUsage(AttributeTargets.Property)]
public sealed class PrimaryKeyAttribute : Attribute
{
}

public class RealmConfiguration
{
    public static RealmConfiguration DefaultConfiguration { get; set; } = new RealmConfiguration();

    /// <summary>default.realm in the personal folder (HOME, the files folder on the phone), as Realm does.</summary>
    public string DatabasePath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "default.realm");

    public ulong SchemaVersion { get; set; }
}

public sealed class Realm
{
    private static readonly ConcurrentDictionary<string, Realm> OpenRealms = new();
    private readonly Dictionary<Type, List<object>> _rows = new();
    private readonly string _path;

    private Realm(string path)
    {
        _path = path;
        if (!File.Exists(path))
            return;
        foreach (var (typeName, rows) in JsonNode.Parse(File.ReadAllText(path))!.AsObject())
        {
            var type = Type.GetType(typeName);
            if (type != null)
                _rows[type] = rows!.AsArray().Select(row => FromJson(type, row!.AsObject())).ToList();
        }
    }

    public static Realm GetInstance() => OpenRealms.GetOrAdd(RealmConfiguration.DefaultConfiguration.DatabasePath, path => new Realm(path));

    public IQueryable<T> All<T>() where T : RealmObject
    {
        lock (_rows)
            return Rows(typeof(T)).Cast<T>().ToList().AsQueryable();
    }

    /// <summary>Runs the change and saves the store to its file.</summary>
    public void Write(Action action)
    {
        lock (_rows)
        {
            action();
            var json = new JsonObject();
            foreach (var (type, rows) in _rows)
                json[$"{type.FullName}, {type.Assembly.GetName().Name}"] = new JsonArray(rows.Select(r => (JsonNode)ToJson(r)).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllText(_path + ".tmp", json.ToJsonString());
            File.Move(_path + ".tmp", _path, true);
        }
    }

    /// <summary>Without update a primary key already stored is refused; with update it is replaced.</summary>
    public T Add<T>(T obj, bool update = false) where T : RealmObject
    {
        lock (_rows)
        {
            var rows = Rows(obj.GetType());
            var key = Stored(obj.GetType()).FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)));
            var index = key == null ? -1 : rows.FindIndex(r => Equals(key.GetValue(r), key.GetValue(obj)));
            if (index < 0)
                rows.Add(obj);
            else if (update || ReferenceEquals(rows[index], obj))
                rows[index] = obj;
            else
                throw new InvalidOperationException($"A {obj.GetType().Name} with primary key {key!.GetValue(obj)} is already stored.");
            return obj;
        }
    }

    public void Add<T>(IEnumerable<T> objs, bool update = false) where T : RealmObject
    {
        foreach (var obj in objs.ToList())
            Add(obj, update);
    }

    private List<object> Rows(Type type)
    {
        if (!_rows.TryGetValue(type, out var rows))
            _rows[type] = rows = new List<object>();
        return rows;
    }

    /// <summary>Every property with a getter and a setter, public or internal.</summary>
    private static IEnumerable<PropertyInfo> Stored(Type type) =>
        type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(p => p.CanRead && p.CanWrite);

    private static JsonObject ToJson(object obj)
    {
        var json = new JsonObject();
        foreach (var p in Stored(obj.GetType()))
            json[p.Name] = p.GetValue(obj) is RealmObject nested ? ToJson(nested) : JsonSerializer.SerializeToNode(p.GetValue(obj), p.PropertyType);
        return json;
    }

    private static object FromJson(Type type, JsonObject json)
    {
        var obj = Activator.CreateInstance(type, true)!;
        foreach (var p in Stored(type).Where(p => json.ContainsKey(p.Name)))
        {
            var node = json[p.Name];
            p.SetValue(obj, node == null ? null : typeof(RealmObject).IsAssignableFrom(p.PropertyType) ? FromJson(p.PropertyType, node.AsObject()) : node.Deserialize(p.PropertyType));
        }
        return obj;
    }
}
