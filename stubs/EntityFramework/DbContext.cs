// Stand-in for EF6's DbContext: a context over the in-memory database (InMemoryStore) named by its
// connection string; its DbSet properties are filled as EF fills them.
using System.Data.Entity.Infrastructure;

namespace System.Data.Entity
{
    public class DbContext : IDisposable
    {
        readonly InMemoryStore store;

        protected DbContext(string nameOrConnectionString)
        {
            store = InMemoryStore.For(nameOrConnectionString);
            foreach (var property in GetType().GetProperties())
            {
                var type = property.PropertyType;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DbSet<>))
                {
                    var set = (IDbSetChanges)Activator.CreateInstance(type, true);
                    set.Attach(store);
                    property.SetValue(this, set);
                }
            }
        }

        /// <summary>
        /// Code First only; a context built from a conceptual model never calls it.
        /// </summary>
        protected virtual void OnModelCreating(DbModelBuilder modelBuilder)
        {
        }

        /// <summary>
        /// Writes the rows added and removed through this context's sets, gives new rows their
        /// keys and fills every navigation property from the foreign keys.
        /// </summary>
        public virtual int SaveChanges()
        {
            int changes = 0;
            foreach (var property in GetType().GetProperties())
            {
                if (property.GetValue(this) is IDbSetChanges set)
                    changes += set.SaveChanges();
            }
            store.Relate();
            return changes;
        }

        public void Dispose()
        {
        }
    }

    public class DbModelBuilder
    {
    }
}

namespace System.Data.Entity.Infrastructure
{
    public class UnintentionalCodeFirstException : InvalidOperationException
    {
        public UnintentionalCodeFirstException()
            : base("The context is being used in Code First mode with code that was generated from a model for Database First development.")
        {
        }
    }

    interface IDbSetChanges
    {
        void Attach(InMemoryStore store);

        int SaveChanges();
    }
}
