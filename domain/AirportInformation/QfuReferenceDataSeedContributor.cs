using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;

namespace IxbeRio.AirportManagement.AirportInformation;

/// <summary>Stores the runway designators 01..36, each bare and with L, C and R (QfuRefCode 1..144), when there are none.</summary>
public class QfuReferenceDataSeedContributor(IRepository<QfuReference, Guid> repository, IGuidGenerator guidGenerator)
    : IDataSeedContributor, ITransientDependency
{
    public virtual async Task SeedAsync(DataSeedContext context)
    {
        if (await repository.GetCountAsync() > 0) return;
        string[] suffixes = ["", "L", "C", "R"];
        await repository.InsertManyAsync(Enumerable.Range(0, 36 * 4)
            .Select(i => new QfuReference(guidGenerator.Create(), i + 1, $"{i / 4 + 1:00}{suffixes[i % 4]}")).ToList());
    }
}
