/*
 * Holds a numbered reference entry. The id constructor sets QfuRefCode and Designation together;
 * the parameterless one leaves them unset.
 */
using Volo.Abp.Domain.Entities.Auditing;

namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuReference : FullAuditedAggregateRoot<Guid>
{
    public virtual int QfuRefCode { get; set; }

    public virtual string Designation { get; set; }

    public QfuReference()
    {
    }

    public QfuReference(Guid id, int qfuRefCode, string designation)
        : base(id)
    {
        QfuRefCode = qfuRefCode;
        Designation = designation;
    }
}
