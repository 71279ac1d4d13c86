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

    [NotMapped]
    public DateTime RosterItemWorkStartTime => RosterDate.AddSeconds(Task?.StartTimeSeconds ?? 0);

    [NotMapped]
    public DateTime RosterItemWorkEndTime => RosterDate.AddSeconds(Task?.EndTimeSeconds ?? 0);

    [NotMapped]
    public string JobLocationCode => JobLocation?.LocationCode;

    [NotMapped]
    public IdentificationPersonType PersonTypes { get; set; }

    [NotMapped]
    public DateTime? Item => RosterItemWorkStartTime;

    [NotMapped]
    public EventLog EventLog { get; set; }
  }
}
