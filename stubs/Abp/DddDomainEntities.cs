// Stand-in for Volo.Abp.Ddd.Domain, Volo.Abp.Auditing.Contracts, Volo.Abp.MultiTenancy.Abstractions and Volo.Abp.Data (ABP): entity bases, audit members, extra properties, data exceptions.
using Volo.Abp.Auditing;
using Volo.Abp.Data;

namespace Volo.Abp.Domain.Entities
{
    public interface IEntity { object?[] GetKeys(); }

    public interface IEntity<TKey> : IEntity { TKey Id { get; } }

    public interface IAggregateRoot : IEntity;

    public interface IAggregateRoot<TKey> : IEntity<TKey>, IAggregateRoot;

    public interface IHasConcurrencyStamp { string ConcurrencyStamp { get; set; } }

    /// <summary>
    /// Entity does not override ToString here, so an entity prints as its type name; ABP's
    /// Entity.ToString lists the type name and the keys.
    /// </summary>
    [Serializable]
    public abstract class Entity : IEntity
    {
        public abstract object?[] GetKeys();
    }

    [Serializable]
    public abstract class Entity<TKey> : Entity, IEntity<TKey>
    {
        public virtual TKey Id { get; protected set; } = default!;
        protected Entity() { }
        protected Entity(TKey id) => Id = id;
        public override object?[] GetKeys() => [Id];
    }

    [Serializable]
    public abstract class BasicAggregateRoot<TKey> : Entity<TKey>, IAggregateRoot<TKey>
    {
        protected BasicAggregateRoot() { }
        protected BasicAggregateRoot(TKey id) : base(id) { }
    }

    [Serializable]
    public abstract class AggregateRoot<TKey> : BasicAggregateRoot<TKey>, IHasExtraProperties, IHasConcurrencyStamp
    {
        public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();
        public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");
        protected AggregateRoot() { }
        protected AggregateRoot(TKey id) : base(id) { }
    }

    /// <summary>
    /// TrySetId ignores checkForDisableIdGenerationAttribute, whereas ABP, when it is true, leaves
    /// an Id property marked with DisableIdGenerationAttribute unset.
    /// </summary>
    public static class EntityHelper
    {
        // As ABP: sets Id through its (possibly non-public) setter, whatever its current value.
        public static void TrySetId<TKey>(IEntity<TKey> entity, Func<TKey> idFactory, bool checkForDisableIdGenerationAttribute = false)
            => entity.GetType().GetProperty(nameof(entity.Id))?.GetSetMethod(true)?.Invoke(entity, [idFactory()]);
    }

    public class EntityNotFoundException : AbpException
    {
        public Type? EntityType { get; set; }
        public object? Id { get; set; }

        public EntityNotFoundException(Type entityType, object? id = null)
            : base(id == null
                ? $"There is no such an entity given id. Entity type: {entityType.FullName}"
                : $"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
        {
            EntityType = entityType;
            Id = id;
        }

        public EntityNotFoundException(string message) : base(message) { }
    }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    [Serializable]
    public abstract class CreationAuditedAggregateRoot<TKey> : AggregateRoot<TKey>, IHasCreationTime
    {
        /// <summary>
        /// CreationTime and CreatorId have public setters here, while ABP declares both with
        /// protected setters.
        /// </summary>
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        protected CreationAuditedAggregateRoot() { }
        protected CreationAuditedAggregateRoot(TKey id) : base(id) { }
    }

    [Serializable]
    public abstract class AuditedAggregateRoot<TKey> : CreationAuditedAggregateRoot<TKey>, IHasModificationTime
    {
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
        protected AuditedAggregateRoot() { }
        protected AuditedAggregateRoot(TKey id) : base(id) { }
    }

    [Serializable]
    public abstract class FullAuditedAggregateRoot<TKey> : AuditedAggregateRoot<TKey>, IHasDeletionTime
    {
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
        protected FullAuditedAggregateRoot() { }
        protected FullAuditedAggregateRoot(TKey id) : base(id) { }
    }
}

namespace Volo.Abp.Auditing
{
    public interface IHasCreationTime { DateTime CreationTime { get; } }

    public interface IHasModificationTime { DateTime? LastModificationTime { get; } }

    public interface IHasDeletionTime : ISoftDelete { DateTime? DeletionTime { get; } }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant { Guid? TenantId { get; } }
}

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationException(string? message = null, string? code = null) : AbpException(message)
    {
        public string? Code { get; set; } = code;
    }
}
