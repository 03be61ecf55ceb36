// Stand-in for the database behind EF6: the rows of every entity type, kept in the server's memory
// and shared by every context of the same model. The model's keys and associations come from its
// conceptual model (CSDL), embedded in the application and named by the connection string's
// metadata, as EF reads it.
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Data.Entity
{
    class InMemoryStore
    {
        /// <summary>
        /// Rows live only in this process's memory, with one store for each metadata string, so
        /// they start empty each time the server starts and are lost when it stops, unlike a
        /// database.
        /// </summary>
        static readonly Dictionary<string, InMemoryStore> stores = new Dictionary<string, InMemoryStore>();

        readonly Dictionary<string, string> keys = new Dictionary<string, string>();
        readonly List<Navigation> navigations = new List<Navigation>();
        readonly Dictionary<Type, List<object>> rows = new Dictionary<Type, List<object>>();
        readonly Dictionary<Type, int> lastKeys = new Dictionary<Type, int>();

        class Navigation
        {
            public string Entity, Property, Target, ForeignKey, Key;
            public bool FromDependent;
        }

        public static InMemoryStore For(string nameOrConnectionString)
        {
            string connection = nameOrConnectionString;
            var name = Regex.Match(nameOrConnectionString, @"^name=(.+)$");
            if (name.Success)
                connection = ConfigurationManager.ConnectionStrings[name.Groups[1].Value].ConnectionString;
            string metadata = Regex.Match(connection, "metadata=([^;\"]*)").Groups[1].Value;
            lock (stores)
            {
                if (!stores.TryGetValue(metadata, out var store))
                    stores[metadata] = store = new InMemoryStore(metadata);
                return store;
            }
        }

        InMemoryStore(string metadata)
        {
            foreach (string resource in metadata.Split('|').Where(r => r.EndsWith(".csdl")))
                Read(XDocument.Load(Open(resource.Substring("res://*/".Length))));
        }

        static Stream Open(string resourceName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                var stream = assembly.GetManifestResourceStream(resourceName);
                if (stream != null)
                    return stream;
            }
            throw new InvalidOperationException("Unable to load the specified metadata resource: " + resourceName);
        }

        void Read(XDocument csdl)
        {
            XNamespace edm = csdl.Root.Name.Namespace;
            string Local(string qualified) => qualified.Substring(qualified.LastIndexOf('.') + 1);
            foreach (var type in csdl.Root.Elements(edm + "EntityType"))
                keys[(string)type.Attribute("Name")] = (string)type.Element(edm + "Key").Element(edm + "PropertyRef").Attribute("Name");
            foreach (var type in csdl.Root.Elements(edm + "EntityType"))
            {
                foreach (var property in type.Elements(edm + "NavigationProperty"))
                {
                    var association = csdl.Root.Elements(edm + "Association").First(a => (string)a.Attribute("Name") == Local((string)property.Attribute("Relationship")));
                    var constraint = association.Element(edm + "ReferentialConstraint");
                    var dependent = constraint.Element(edm + "Dependent");
                    string RoleType(string role) => Local((string)association.Elements(edm + "End").First(e => (string)e.Attribute("Role") == role).Attribute("Type"));
                    navigations.Add(new Navigation
                    {
                        Entity = (string)type.Attribute("Name"),
                        Property = (string)property.Attribute("Name"),
                        Target = RoleType((string)property.Attribute("ToRole")),
                        FromDependent = (string)dependent.Attribute("Role") == (string)property.Attribute("FromRole"),
                        ForeignKey = (string)dependent.Element(edm + "PropertyRef").Attribute("Name"),
                        Key = (string)constraint.Element(edm + "Principal").Element(edm + "PropertyRef").Attribute("Name")
                    });
                }
            }
        }

        List<object> Table(Type type)
        {
            if (!rows.TryGetValue(type, out var table))
                rows[type] = table = new List<object>();
            return table;
        }

        public List<object> Rows(Type type)
        {
            lock (rows)
                return Table(type).ToList();
        }

        public void Save(Type type, IEnumerable added, IEnumerable removed)
        {
            lock (rows)
            {
                var table = Table(type);
                var key = type.GetProperty(keys[type.Name]);
                foreach (var row in removed)
                    table.Remove(row);
                // Every key is an identity column: the database gives each new row the next one.
                foreach (var row in added)
                {
                    lastKeys.TryGetValue(type, out int last);
                    // The CSDL's StoreGeneratedPattern is not read, so a key the application sets
                    // itself is replaced too, where EF would send that key to the database.
                    key.SetValue(row, lastKeys[type] = last + 1);
                    table.Add(row);
                }
            }
        }

        /// <summary>
        /// Fills each navigation property from the foreign keys: a reference from the dependent
        /// to its principal, a collection from the principal to its dependents.
        /// </summary>
        public void Relate()
        {
            lock (rows)
            {
                foreach (var navigation in navigations)
                {
                    var entityType = rows.Keys.FirstOrDefault(t => t.Name == navigation.Entity);
                    var targetType = rows.Keys.FirstOrDefault(t => t.Name == navigation.Target);
                    if (entityType == null)
                        continue;
                    var property = entityType.GetProperty(navigation.Property);
                    var targets = targetType == null ? new List<object>() : Table(targetType);
                    foreach (var row in Table(entityType))
                    {
                        if (navigation.FromDependent)
                        {
                            object foreignKey = entityType.GetProperty(navigation.ForeignKey).GetValue(row);
                            property.SetValue(row, targets.FirstOrDefault(t => Equals(targetType.GetProperty(navigation.Key).GetValue(t), foreignKey)));
                        }
                        else
                        {
                            object key = entityType.GetProperty(navigation.Key).GetValue(row);
                            var related = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(property.PropertyType.GetGenericArguments()[0]));
                            foreach (var target in targets.Where(t => Equals(targetType.GetProperty(navigation.ForeignKey).GetValue(t), key)))
                                related.Add(target);
                            property.SetValue(row, related);
                        }
                    }
                }
            }
        }
    }
}
