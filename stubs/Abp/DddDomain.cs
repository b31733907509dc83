// Stand-in for Volo.Abp.Ddd.Domain, Volo.Abp.Guids and Volo.Abp.Uow (ABP): repository contracts, DomainService, GUID generator, async queryable executer,
// unit of work (the interceptor around the methods of IUnitOfWorkEnabled services, which puts the in-memory store back when the outermost call throws).
using System.Linq.Expressions;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EventBus;
using Volo.Abp.Guids;
using Volo.Abp.Caching;
using Volo.Abp.Data;
using Volo.Abp.DynamicProxy;
using Volo.Abp.Linq;
using Volo.Abp.MemoryDb;
using Volo.Abp.Modularity;
using Volo.Abp.Uow;

namespace Volo.Abp.Domain
{
    [DependsOn(typeof(AbpDataModule), typeof(AbpEventBusModule), typeof(AbpUnitOfWorkModule), typeof(AbpCachingModule))]
    public class AbpDddDomainModule : AbpModule;
}

namespace Volo.Abp.Domain.Services
{
    public interface IDomainService : ITransientDependency;

    public abstract class DomainService : IDomainService
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;
        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetService<IGuidGenerator>(SequentialGuidGenerator.Instance);
        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository;

    public interface IReadOnlyRepository<TEntity> : IRepository where TEntity : class, IEntity
    {
        Task<IQueryable<TEntity>> GetQueryableAsync();
        Task<IQueryable<TEntity>> WithDetailsAsync();
        Task<IQueryable<TEntity>> WithDetailsAsync(params Expression<Func<TEntity, object>>[] propertySelectors);
        Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default);
        Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default);
        Task<long> GetCountAsync(CancellationToken cancellationToken = default);
        Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default);
        Task<TEntity> GetAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default);
    }

    public interface IReadOnlyRepository<TEntity, TKey> : IReadOnlyRepository<TEntity> where TEntity : class, IEntity<TKey>
    {
        Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);
        Task<TEntity?> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);
    }

    public interface IRepository<TEntity, TKey> : IReadOnlyRepository<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteAsync(Expression<Func<TEntity, bool>> predicate, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteManyAsync(IEnumerable<TKey> ids, bool autoSave = false, CancellationToken cancellationToken = default);
    }

    public static class RepositoryAsyncExtensions
    {
        public static async Task<List<T>> ToListAsync<T>(this IReadOnlyRepository<T> repository, CancellationToken cancellationToken = default) where T : class, IEntity
            => (await repository.GetQueryableAsync()).ToList();
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator { Guid Create(); }

    public class SequentialGuidGenerator : IGuidGenerator, ITransientDependency
    {
        public static SequentialGuidGenerator Instance { get; } = new();
        /// <summary>
        /// This gives a version 7 GUID, while ABP's generator builds its own sequential layout
        /// chosen through AbpSequentialGuidGeneratorOptions.
        /// </summary>
        public Guid Create() => Guid.CreateVersion7();
    }
}

namespace Volo.Abp.Linq
{
    public interface IAsyncQueryableExecuter
    {
        Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
    }

    public class AsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        /// <summary>
        /// This runs synchronously and ignores the token, while ABP's executer hands the query to a
        /// registered provider, such as EF Core's, when one accepts it.
        /// </summary>
        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) => Task.FromResult(queryable.ToList());
    }
}

namespace Volo.Abp.Uow
{
    // The in-memory store writes at once, so a unit of work has nothing left to save; a refused call's writes are undone by the interceptor.
    public interface IUnitOfWork
    {
        Task SaveChangesAsync(CancellationToken cancellationToken = default);
    }

    public interface IUnitOfWorkManager { IUnitOfWork? Current { get; } }

    public class UnitOfWork : IUnitOfWork
    {
        public Task SaveChangesAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
    }

    public class UnitOfWorkManager : IUnitOfWorkManager, ISingletonDependency
    {
        /// <summary>
        /// Current is one fixed UnitOfWork shared by every caller and is never null, while ABP's
        /// manager gives null when no unit of work is active and a new one for each begun scope.
        /// </summary>
        public IUnitOfWork? Current { get; } = new UnitOfWork();
    }

    public interface IUnitOfWorkEnabled;

    // The outermost intercepted call begins the unit of work and an inner call joins it; when the outermost call throws,
    // the store is put back as it was when that call began and the exception goes on. Began, set in this async method,
    // goes back to false for the caller when the method returns.
    public class UnitOfWorkInterceptor(IMemoryDatabase database) : AbpInterceptor, ITransientDependency
    {
        private static readonly AsyncLocal<bool> Began = new();

        /// <summary>
        /// Every intercepted method is handled alike and nothing is committed when a call ends,
        /// while ABP's interceptor also honours [UnitOfWork] settings and completes the unit of
        /// work on success.
        /// </summary>
        public override async Task InterceptAsync(IAbpMethodInvocation invocation)
        {
            if (Began.Value)
            {
                await invocation.ProceedAsync();
                return;
            }
            var restore = database.Snapshot();
            Began.Value = true;
            try
            {
                await invocation.ProceedAsync();
            }
            catch
            {
                restore();
                throw;
            }
        }
    }

    public class AbpUnitOfWorkModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.OnRegistered(c =>
            {
                // Only IUnitOfWorkEnabled types get the interceptor here, while ABP's registrar
                // also adds it for a class that carries [UnitOfWork] on itself or on a method.
                if (typeof(IUnitOfWorkEnabled).IsAssignableFrom(c.ImplementationType)) c.Interceptors.TryAdd<UnitOfWorkInterceptor>();
            });
        }
    }
}
