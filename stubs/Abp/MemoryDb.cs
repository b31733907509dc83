// Stand-in for Volo.Abp.MemoryDb (ABP): one in-memory store per application that hands out and keeps deep copies, like a database.
// IRepository<,> and IReadOnlyRepository<,> of any entity resolve to MemoryDbRepository<,>. A custom repository derives from
// MemoryDbRepository<TEntity, TKey> (an ITransientDependency): its module's conventional registration exposes it as its IXRepository.
using System.Collections;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.MemoryDb;
using Volo.Abp.Guids;
using Volo.Abp.Modularity;

namespace Volo.Abp.MemoryDb
{
    public interface IMemoryDatabase
    {
        object SyncRoot { get; }
        List<TEntity> Collection<TEntity>() where TEntity : class;
        Action Snapshot();
    }

    public class MemoryDatabase : IMemoryDatabase, ISingletonDependency
    {
        private readonly Dictionary<Type, object> _collections = new();
        public object SyncRoot { get; } = new();

        public List<TEntity> Collection<TEntity>() where TEntity : class
        {
            lock (SyncRoot)
            {
                if (!_collections.TryGetValue(typeof(TEntity), out var c)) _collections[typeof(TEntity)] = c = new List<TEntity>();
                return (List<TEntity>)c;
            }
        }

        // Keeps each collection's entities as they are now; the returned action puts them back. A stored entity is replaced
        // on every write, never changed in place, so the lists are enough.
        public Action Snapshot()
        {
            lock (SyncRoot)
            {
                var saved = _collections.ToDictionary(p => p.Key, p => ((IList)p.Value).Cast<object>().ToArray());
                return () =>
                {
                    lock (SyncRoot)
                    {
                        foreach (var (type, c) in _collections)
                        {
                            var list = (IList)c;
                            list.Clear();
                            foreach (var e in saved.GetValueOrDefault(type, [])) list.Add(e);
                        }
                    }
                };
            }
        }
    }

    [DependsOn(typeof(AbpDddDomainModule))]
    public class AbpMemoryDbModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddTransient(typeof(IRepository<,>), typeof(MemoryDbRepository<,>));
            context.Services.AddTransient(typeof(IReadOnlyRepository<,>), typeof(MemoryDbRepository<,>));
        }
    }

    public static class DeepCopier
    {
        private static readonly Func<object, object> Shallow = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)!.CreateDelegate<Func<object, object>>();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> Fields = new();
        private static readonly ConcurrentDictionary<Type, bool> Plain = new();

        public static T Copy<T>(T source) => (T)Copy(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance))!;

        // Shared as they are: immutable values, types, delegates and comparers; structs of such values.
        private static bool IsPlain(Type t) => Plain.GetOrAdd(t, t =>
            t.IsPrimitive || t.IsEnum || t.IsPointer || t == typeof(string) || typeof(MemberInfo).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
            || typeof(IEqualityComparer).IsAssignableFrom(t) || typeof(IComparer).IsAssignableFrom(t)
            || t.GetInterfaces().Any(i => i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(IEqualityComparer<>) || i.GetGenericTypeDefinition() == typeof(IComparer<>)))
            || t.IsValueType && FieldsOf(t).All(f => IsPlain(f.FieldType)));

        private static FieldInfo[] FieldsOf(Type t) => Fields.GetOrAdd(t, t =>
        {
            var fields = new List<FieldInfo>();
            for (var c = t; c != null; c = c.BaseType)
                fields.AddRange(c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fields.ToArray();
        });

        private static object? Copy(object? o, Dictionary<object, object> seen)
        {
            if (o == null) return null;
            var t = o.GetType();
            if (IsPlain(t)) return o;
            if (seen.TryGetValue(o, out var done)) return done;
            if (o is Array a)
            {
                var array = (Array)a.Clone();
                seen[o] = array;
                for (var i = 0; i < array.Length; i++) array.SetValue(Copy(a.GetValue(i), seen), i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>))
            {
                // Rebuilt, as the copied elements hash differently.
                var set = Activator.CreateInstance(t, t.GetProperty("Comparer")!.GetValue(o))!;
                seen[o] = set;
                var add = t.GetMethod("Add")!;
                foreach (var e in (IEnumerable)o) add.Invoke(set, [Copy(e, seen)]);
                return set;
            }
            var clone = Shallow(o);
            seen[o] = clone;
            foreach (var f in FieldsOf(t))
                if (!IsPlain(f.FieldType)) f.SetValue(clone, Copy(f.GetValue(o), seen));
            return clone;
        }
    }
}

namespace Volo.Abp.Domain.Repositories.MemoryDb
{
    using Volo.Abp.MemoryDb;

    public class MemoryDbRepository<TEntity, TKey>(IMemoryDatabase database) : IRepository<TEntity, TKey>, ITransientDependency
        where TEntity : class, IEntity<TKey>
    {
        protected IMemoryDatabase Database { get; } = database;

        // The stored entities themselves: read or replace them only under lock (Database.SyncRoot), and hand out copies.
        protected List<TEntity> Collection => Database.Collection<TEntity>();

        protected static TEntity Copy(TEntity entity) => DeepCopier.Copy(entity);

        protected T Locked<T>(Func<List<TEntity>, T> func)
        {
            lock (Database.SyncRoot) return func(Collection);
        }

        protected int IndexOf(TKey id) => Collection.FindIndex(e => EqualityComparer<TKey>.Default.Equals(e.Id, id));

        /// <summary>
        /// No data filter is applied, so entities marked IsDeleted and those of every tenant are
        /// returned, whereas ABP hides soft-deleted ISoftDelete entities and IMultiTenant entities
        /// of other tenants unless those filters are disabled.
        /// </summary>
        public virtual Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult(Locked(c => c.Select(Copy).ToList()).AsQueryable());

        public virtual Task<IQueryable<TEntity>> WithDetailsAsync() => GetQueryableAsync();

        public virtual Task<IQueryable<TEntity>> WithDetailsAsync(params Expression<Func<TEntity, object>>[] propertySelectors) => GetQueryableAsync();

        public virtual Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default)
            => Task.FromResult(Locked(c => c.Select(Copy).ToList()));

        public virtual Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default)
            => Task.FromResult(Locked(c => c.Where(predicate.Compile()).Select(Copy).ToList()));

        public virtual Task<long> GetCountAsync(CancellationToken cancellationToken = default) => Task.FromResult(Locked(c => (long)c.Count));

        public virtual Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default)
            => Task.FromResult(Locked(c => c.Where(predicate.Compile()).Select(Copy).SingleOrDefault()));

        public virtual async Task<TEntity> GetAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default)
            => await FindAsync(predicate, includeDetails, cancellationToken) ?? throw new EntityNotFoundException(typeof(TEntity));

        public virtual Task<TEntity?> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
            => Task.FromResult(Locked(c => IndexOf(id) is var i and >= 0 ? Copy(c[i]) : null));

        public virtual async Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
            => await FindAsync(id, includeDetails, cancellationToken) ?? throw new EntityNotFoundException(typeof(TEntity), id);

        public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            await InsertManyAsync([entity], autoSave, cancellationToken);
            return entity;
        }

        // Sets an empty Guid Id, a default CreationTime (DateTime.Now) and a missing stamp on the given entities; a key already stored refuses the whole batch.
        public virtual Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            // CreatorId is never filled in here, unlike ABP, which sets it from the current user
            // on insert, and CreationTime comes from DateTime.Now rather than from ABP's clock
            // service.
            var list = entities.ToList();
            foreach (var e in list)
            {
                if (e is IEntity<Guid> g && g.Id == Guid.Empty) EntityHelper.TrySetId(g, SequentialGuidGenerator.Instance.Create);
                if (e.GetType().GetProperty("CreationTime") is { CanWrite: true } p && p.GetValue(e) is DateTime time && time == default) p.SetValue(e, DateTime.Now);
                if (e is IHasConcurrencyStamp s && string.IsNullOrEmpty(s.ConcurrencyStamp)) s.ConcurrencyStamp = Guid.NewGuid().ToString("N");
            }
            return Locked(c =>
            {
                var duplicate = list.GroupBy(e => e.Id).FirstOrDefault(g => g.Count() > 1 || IndexOf(g.Key) >= 0);
                if (duplicate != null) throw new AbpException($"An entity of type {typeof(TEntity).FullName} with id {duplicate.Key} already exists.");
                c.AddRange(list.Select(Copy));
                return Task.CompletedTask;
            });
        }

        public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            await UpdateManyAsync([entity], autoSave, cancellationToken);
            return entity;
        }

        // Refuses the whole batch (AbpDbConcurrencyException) when an entity is not stored or its ConcurrencyStamp is not the stored one;
        // otherwise sets LastModificationTime and a new stamp on the given entities and stores copies.
        public virtual Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var list = entities.ToList();
            return Locked(c =>
            {
                foreach (var e in list)
                {
                    var i = IndexOf(e.Id);
                    if (i < 0 || e is IHasConcurrencyStamp s && c[i] is IHasConcurrencyStamp stored && s.ConcurrencyStamp != stored.ConcurrencyStamp)
                        throw new AbpDbConcurrencyException();
                }
                foreach (var e in list)
                {
                    // LastModifierId is left as given, while ABP sets it from the current user on
                    // update.
                    if (e.GetType().GetProperty("LastModificationTime") is { CanWrite: true } p) p.SetValue(e, DateTime.Now);
                    if (e is IHasConcurrencyStamp s) s.ConcurrencyStamp = Guid.NewGuid().ToString("N");
                    c[IndexOf(e.Id)] = Copy(e);
                }
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Every delete path here removes the stored entities, ISoftDelete ones included, whereas
        /// ABP marks those as deleted (IsDeleted, DeletionTime, DeleterId) and keeps them.
        /// </summary>
        public virtual Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
            => DeleteManyAsync([entity.Id], autoSave, cancellationToken);

        public virtual Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default)
            => DeleteManyAsync([id], autoSave, cancellationToken);

        public virtual Task DeleteAsync(Expression<Func<TEntity, bool>> predicate, bool autoSave = false, CancellationToken cancellationToken = default)
            => Task.FromResult(Locked(c => c.RemoveAll(predicate.Compile().Invoke)));

        public virtual Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
            => DeleteManyAsync(entities.Select(e => e.Id), autoSave, cancellationToken);

        public virtual Task DeleteManyAsync(IEnumerable<TKey> ids, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var set = ids.ToHashSet();
            return Task.FromResult(Locked(c => c.RemoveAll(e => set.Contains(e.Id))));
        }
    }
}
