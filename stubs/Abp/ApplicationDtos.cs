// Stand-in for Volo.Abp.Ddd.Application.Contracts (ABP): the DTO base classes that the contracts use.
namespace Volo.Abp.Application.Dtos;

public interface IEntityDto<TKey>
{
    TKey Id { get; set; }
}

[Serializable]
public abstract class EntityDto<TKey> : IEntityDto<TKey>
{
    public TKey Id { get; set; } = default!;
}

[Serializable]
public abstract class CreationAuditedEntityDto<TKey> : EntityDto<TKey>
{
    public DateTime CreationTime { get; set; }
    public Guid? CreatorId { get; set; }
}

[Serializable]
public abstract class AuditedEntityDto<TKey> : CreationAuditedEntityDto<TKey>
{
    public DateTime? LastModificationTime { get; set; }
    public Guid? LastModifierId { get; set; }
}

[Serializable]
public abstract class FullAuditedEntityDto<TKey> : AuditedEntityDto<TKey>
{
    public bool IsDeleted { get; set; }
    public Guid? DeleterId { get; set; }
    public DateTime? DeletionTime { get; set; }
}

[Serializable]
public class ListResultDto<T>
{
    public IReadOnlyList<T> Items { get; set; } = new List<T>();

    public ListResultDto()
    {
    }

    public ListResultDto(IReadOnlyList<T> items)
    {
        Items = items;
    }
}

[Serializable]
public class PagedResultDto<T> : ListResultDto<T>
{
    public long TotalCount { get; set; }

    public PagedResultDto()
    {
    }

    public PagedResultDto(long totalCount, IReadOnlyList<T> items)
        : base(items)
    {
        TotalCount = totalCount;
    }
}

[Serializable]
public class LimitedResultRequestDto
{
    /// <summary>
    /// This stub has no range check, while ABP's class rejects a MaxResultCount below 1 or above
    /// its MaxMaxResultCount limit when the request is validated.
    /// </summary>
    public virtual int MaxResultCount { get; set; } = 10;
}

[Serializable]
public class PagedResultRequestDto : LimitedResultRequestDto
{
    public virtual int SkipCount { get; set; }
}

[Serializable]
public class PagedAndSortedResultRequestDto : PagedResultRequestDto
{
    public virtual string? Sorting { get; set; }
}
