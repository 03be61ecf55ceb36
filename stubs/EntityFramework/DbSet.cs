// Stand-in for EF6's DbSet<T>: queries read the rows the in-memory database holds now; Add and
// Remove wait for SaveChanges.
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;

namespace System.Data.Entity
{
    public class DbSet<TEntity> : IQueryable<TEntity>, IDbSetChanges where TEntity : class
    {
        readonly List<TEntity> added = new List<TEntity>();
        readonly List<TEntity> removed = new List<TEntity>();
        InMemoryStore store;

        internal DbSet()
        {
        }

        public TEntity Add(TEntity entity)
        {
            added.Add(entity);
            return entity;
        }

        public TEntity Remove(TEntity entity)
        {
            removed.Add(entity);
            return entity;
        }

        void IDbSetChanges.Attach(InMemoryStore target) => store = target;

        int IDbSetChanges.SaveChanges()
        {
            int changes = added.Count + removed.Count;
            store.Save(typeof(TEntity), added, removed);
            added.Clear();
            removed.Clear();
            return changes;
        }

        /// <summary>
        /// The rows as they stand now; a query runs over the snapshot taken when it is built.
        /// </summary>
        IQueryable<TEntity> Snapshot() => store.Rows(typeof(TEntity)).Cast<TEntity>().ToList().AsQueryable();

        public IEnumerator<TEntity> GetEnumerator() => Snapshot().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public Type ElementType => typeof(TEntity);

        public Expression Expression => Snapshot().Expression;

        public IQueryProvider Provider => Snapshot().Provider;
    }
}
