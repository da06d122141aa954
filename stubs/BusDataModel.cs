// Stand-in for the outside bus data model assemblies (TorneTec.Hbc.Data and torneTec.Bus.Common.*): both models
// made small. An object has a kind, values by field name, parents, children and named references, and knows its
// model; both models load from one plain JSON file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;

namespace TorneTec.Hbc.Data
{
    /// <summary>
    /// Handle of one element of a data model.
    /// </summary>
    public interface IObjectBase
    {
    }
}

// Namespaces the generator imports and uses nothing from; a namespace exists in an assembly only with a type in it.
namespace TorneTec.Hbc.Interfacing { internal class NamespacePlaceholder { } }
namespace torneTec.Common.Foundation.BasicDataStructureInterfaces { internal class NamespacePlaceholder { } }
namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.Common { internal class NamespacePlaceholder { } }
namespace torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.SLAccess { internal class NamespacePlaceholder { } }

namespace torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common
{
    /// <summary>
    /// Reads one field of an object; null when the object has no value of that name.
    /// </summary>
    public interface IDataAccessor<T>
    {
        T GetValue(IObjectBase obj);
    }

    /// <summary>
    /// Follows one relation of an object; never null.
    /// </summary>
    public interface IRelationAccessor
    {
        IEnumerable<IObjectBase> Children(IObjectBase obj);
    }

    /// <summary>
    /// The objects of one kind of a model.
    /// </summary>
    public interface IAbstractBusEntity
    {
        IEnumerable<IObjectBase> TopNodes { get; }

        bool CanHandleEntity(IObjectBase obj);
    }
}

namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel
{
    public interface IBusCfgData
    {
        BusCfgEntities Entities { get; }
    }

    public interface IKMatrixData
    {
        KMatrixEntities Entities { get; }
    }

    /// <summary>
    /// One element of a model.
    /// </summary>
    internal class BusObject : IObjectBase
    {
        public BusObject(BusModel model, string kind, Dictionary<string, JsonElement> values)
        {
            Model = model;
            Kind = kind;
            Values = values;
        }

        public BusModel Model { get; }
        public string Kind { get; }
        public Dictionary<string, JsonElement> Values { get; }
        public List<BusObject> Parents { get; } = new List<BusObject>();
        public List<BusObject> ChildObjects { get; } = new List<BusObject>();
        public Dictionary<string, List<BusObject>> References { get; } = new Dictionary<string, List<BusObject>>();

        /// <summary>
        /// True when an object of this model and kind is one of the wanted entity; ports and tasks count as
        /// their abstract kind, every kind as Element.
        /// </summary>
        public bool Is(string modelName, string kind)
        {
            return Model.Name == modelName
                && (Kind == kind || kind == "Element"
                    || (kind == "AbstractPort" && (Kind == "InPort" || Kind == "OutPort"))
                    || (kind == "AbstractTask" && Kind.EndsWith("Task")));
        }
    }

    /// <summary>
    /// The objects of one model, in file order.
    /// </summary>
    public class BusModel
    {
        internal BusModel(string name)
        {
            Name = name;
        }

        internal string Name { get; }
        internal List<BusObject> Objects { get; } = new List<BusObject>();
    }

    public class BusCfgData : BusModel, IBusCfgData
    {
        internal BusCfgData() : base("BusCfg")
        {
            Entities = new BusCfgEntities(this);
        }

        public BusCfgEntities Entities { get; }
    }

    public class KMatrixData : BusModel, IKMatrixData
    {
        internal KMatrixData() : base("KMatrix")
        {
            Entities = new KMatrixEntities(this);
        }

        public KMatrixEntities Entities { get; }
    }

    /// <summary>
    /// Both models read from one JSON file: {"kMatrix": [...], "busCfg": [...]}, each object
    /// {"id", "kind", "values": {field: value}, "parents": [ids], "references": {name: [ids]}}; ids are unique
    /// across the file, so references may lead into the other model.
    /// </summary>
    public class ModelFile
    {
        public KMatrixData KMatrix { get; } = new KMatrixData();
        public BusCfgData BusCfg { get; } = new BusCfgData();

        public static ModelFile Load(string path)
        {
            var file = new ModelFile();
            using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path));
            var byId = new Dictionary<string, BusObject>();
            var entries = new List<(BusObject Object, JsonElement Json)>();
            foreach ((BusModel model, string section) in new (BusModel, string)[] { (file.KMatrix, "kMatrix"), (file.BusCfg, "busCfg") })
            {
                foreach (JsonElement json in document.RootElement.GetProperty(section).EnumerateArray())
                {
                    string id = json.GetProperty("id").GetString();
                    var values = new Dictionary<string, JsonElement>();
                    if (json.TryGetProperty("values", out JsonElement jsonValues))
                        foreach (JsonProperty value in jsonValues.EnumerateObject())
                            values[value.Name] = value.Value.Clone();
                    if (!values.ContainsKey("Id"))
                        values["Id"] = JsonSerializer.SerializeToElement(id);
                    var obj = new BusObject(model, json.GetProperty("kind").GetString(), values);
                    byId.Add(id, obj);
                    model.Objects.Add(obj);
                    entries.Add((obj, json));
                }
            }
            foreach ((BusObject obj, JsonElement json) in entries)
            {
                if (json.TryGetProperty("parents", out JsonElement parents))
                    foreach (JsonElement parentId in parents.EnumerateArray())
                    {
                        BusObject parent = byId[parentId.GetString()];
                        obj.Parents.Add(parent);
                        parent.ChildObjects.Add(obj);
                    }
                if (json.TryGetProperty("references", out JsonElement references))
                    foreach (JsonProperty reference in references.EnumerateObject())
                        obj.References[reference.Name] = reference.Value.EnumerateArray().Select(r => byId[r.GetString()]).ToList();
            }
            return file;
        }
    }

    /// <summary>
    /// Hands out the entity of the property's name.
    /// </summary>
    public class EntitySet
    {
        private readonly BusModel m_Model;

        internal EntitySet(BusModel model)
        {
            m_Model = model;
        }

        internal BusEntity Entity([CallerMemberName] string kind = null)
        {
            return new BusEntity(m_Model, kind);
        }
    }

    internal partial class BusEntity
    {
        private readonly BusModel m_Model;
        private readonly string m_Kind;

        public BusEntity(BusModel model, string kind)
        {
            m_Model = model;
            m_Kind = kind;
        }

        public IEnumerable<IObjectBase> TopNodes
        {
            get { return m_Model.Objects.Where(o => o.Is(m_Model.Name, m_Kind)).ToList(); }
        }

        public bool CanHandleEntity(IObjectBase obj)
        {
            return obj is BusObject busObject && busObject.Is(m_Model.Name, m_Kind);
        }
    }

    /// <summary>
    /// Hands out the data accessor of the property's name.
    /// </summary>
    public class EntityData
    {
        protected IDataAccessor<T> Field<T>([CallerMemberName] string name = null)
        {
            return new DataAccessor<T>(name);
        }
    }

    /// <summary>
    /// Hands out the relation accessor of the property's name.
    /// </summary>
    public class EntityRelations
    {
        protected IRelationAccessor Relation([CallerMemberName] string name = null)
        {
            return new RelationAccessor(name);
        }
    }

    internal class DataAccessor<T> : IDataAccessor<T>
    {
        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
        private readonly string m_Name;

        public DataAccessor(string name)
        {
            m_Name = name;
        }

        public T GetValue(IObjectBase obj)
        {
            if (!(obj is BusObject busObject) || !busObject.Values.TryGetValue(m_Name, out JsonElement value)
                || value.ValueKind == JsonValueKind.Null)
                return default(T);
            if (typeof(T) == typeof(object))
                return (T)ToPlainValue(value);
            return value.Deserialize<T>(s_Options);
        }

        /// <summary>
        /// A value of a field typed object: whole numbers as long, other numbers as double.
        /// </summary>
        private static object ToPlainValue(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.Number:
                    return value.TryGetInt64(out long whole) ? whole : value.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                default:
                    return value.GetString();
            }
        }
    }

    /// <summary>
    /// IsParentOf&lt;Model&gt;&lt;Kind&gt; gives the children of that kind, IsChildOf&lt;Model&gt;&lt;Kind&gt; the
    /// parents of that kind; any other name is a named reference.
    /// </summary>
    internal class RelationAccessor : IRelationAccessor
    {
        private readonly string m_Name;

        public RelationAccessor(string name)
        {
            m_Name = name;
        }

        public IEnumerable<IObjectBase> Children(IObjectBase obj)
        {
            if (!(obj is BusObject busObject))
                return new List<IObjectBase>();
            if (m_Name.StartsWith("IsParentOf"))
                return Linked(busObject.ChildObjects, m_Name.Substring("IsParentOf".Length));
            if (m_Name.StartsWith("IsChildOf"))
                return Linked(busObject.Parents, m_Name.Substring("IsChildOf".Length));
            return busObject.References.TryGetValue(m_Name, out List<BusObject> referenced)
                ? referenced.Cast<IObjectBase>().ToList() : new List<IObjectBase>();
        }

        private static IEnumerable<IObjectBase> Linked(List<BusObject> objects, string modelAndKind)
        {
            string modelName = modelAndKind.StartsWith("BusCfg") ? "BusCfg" : "KMatrix";
            string kind = modelAndKind.Substring(modelName.Length);
            return objects.Where(o => o.Is(modelName, kind)).Cast<IObjectBase>().ToList();
        }
    }
}
