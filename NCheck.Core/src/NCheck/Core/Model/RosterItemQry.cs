using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
  public class RosterItemQry
  {
    public long RosterItemID { get; set; }

    public Roster Roster { get; set; }

    public long RosterID { get; set; }

    public Shift Task { get; set; }

    public PhysicalLocation JobLocation { get; set; }
    public long? JobLocationID { get; set; }

    public long ShiftID { get; set; }

    public UserGroup UserGroup { get; set; }

    public long? UserGroupID { get; set; }

    public Person Person { get; set; }

    public long? PersonID { get; set; }

    public int DayNumber { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime? ModifiedAt { get; set; }

    public DateTime? DeletedDate { get; set; }
    public DateTime RosterDate { get; set; }

    // As the offline service's roster filters read them: the last and the first moment of the roster day. Until the
    // last, an event is filed under this item's shift and the shift's check-in stays open for its check-out.
    [NotMapped]
    public DateTime RosterItemWorkStartTime => RosterDate.AddDays(1).AddSeconds(-1);

    [NotMapped]
    public DateTime RosterItemWorkEndTime => RosterDate;

    [NotMapped]
    public string JobLocationCode => JobLocation?.LocationCode;

    [NotMapped]
    public IdentificationPersonType PersonTypes { get; set; }

    [NotMapped]
    public DateTime? Item => RosterDate.AddSeconds(Task?.StartTimeSeconds ?? 0);

    [NotMapped]
    public EventLog EventLog { get; set; }
  }
}
