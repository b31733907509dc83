/*
 * Creates and updates obstacle types through a shared Set, which rejects a null or whitespace name
 * with an exception and accepts any abbreviation.
 */
using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation;

public class ObstacleTypeManager : AirportManagementDomainService
{
    /// <summary>
    /// The code is fetched from NextCodeAsync inside the initializer, before Set checks the name.
    /// </summary>
    public virtual async Task<ObstacleType> CreateAsync(string name, string abbreviation)
        => await Repo<ObstacleType>().InsertAsync(Set(new ObstacleType(GuidGenerator.Create())
        {
            ObstacleTypeCode = await NextCodeAsync<ObstacleType>(x => x.ObstacleTypeCode)
        }, name, abbreviation));

    public virtual async Task<ObstacleType> UpdateAsync(Guid id, string name, string abbreviation)
        => await Repo<ObstacleType>().UpdateAsync(Set(await Repo<ObstacleType>().GetAsync(id), name, abbreviation));

    private static ObstacleType Set(ObstacleType t, string name, string abbreviation)
    {
        t.Name = Check.NotNullOrWhiteSpace(name, nameof(name));
        t.Abbreviation = abbreviation;
        return t;
    }
}
