/*
 * Holds two flat query-result shapes that repeat the same person fields, with Json.NET names on
 * most of them. One adds a work day and an hours total, the other a shift start and a timed event.
 * Neither class has logic or a shared base, so the copied person members must be kept in step by
 * hand when either changes.
 */
namespace NCheck.Core.Model
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using Newtonsoft.Json;

    #region WorkhourItemQry

    /// <summary>
    /// Person fields paired with one WorkDay and a TotalWorkhours figure for it; members without
    /// JsonProperty keep their C# names under Json.NET's default naming.
    /// </summary>
    public class WorkHourItemQry
    {
        [JsonProperty("personId")]
        public long PersonID { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null EMail or EmployeeCode is left out of the
        /// serialized JSON rather than written as null, while the other attributed members are
        /// written even when null.
        /// </summary>
        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string EMail { get; set; }

        [JsonProperty("employeeCode", NullValueHandling = NullValueHandling.Ignore)]
        public string EmployeeCode { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("customer")]
        public Customer Customer { get; set; }
        /// <summary>
        /// Both the Customer object and its CustomerID are carried; nothing here keeps them
        /// consistent, so setting one does not update the other.
        /// </summary>
        public Nullable<long> CustomerID { get; set; }
        public Nullable<long> OAuth2UserID { get; set; }

        [JsonProperty("user")]
        public OAuth2User OAuth2User { get; set; }

        [JsonProperty("isAdmin")]
        public bool IsAdmin { get; set; }

        public virtual List<AuthenticationData> AuthenticationData { get; set; }

        [JsonProperty("restrictedLocations")]
        public List<RestrictedLocation> RestrictedLocations { get; set; }

        [JsonProperty("userGroupPeople")]
        public List<UserGroupPerson> UserGroupPeople { get; set; }
        public byte[] thumbnail { get; set; }
        public bool IsDeleted { get; set; }
        public bool Blocked { get; set; }
        public System.DateTime WorkDay { get; set; }
        public double TotalWorkhours { get; set; }
    }

    #endregion WorkhourItemQry

    #region AttendanceItemQry

    /// <summary>
    /// Copies every person member of WorkHourItemQry rather than inheriting them, and adds the
    /// shift start plus one event's time, zone value and type.
    /// </summary>
    public class AttendanceItemQry
    {
        [JsonProperty("personId")]
        public long PersonID { get; set; }

        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string EMail { get; set; }

        [JsonProperty("employeeCode", NullValueHandling = NullValueHandling.Ignore)]
        public string EmployeeCode { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("customer")]
        public Customer Customer { get; set; }
        public Nullable<long> CustomerID { get; set; }
        public Nullable<long> OAuth2UserID { get; set; }

        [JsonProperty("user")]
        public OAuth2User OAuth2User { get; set; }

        [JsonProperty("isAdmin")]
        public bool IsAdmin { get; set; }

        public virtual List<AuthenticationData> AuthenticationData { get; set; }

        [JsonProperty("restrictedLocations")]
        public List<RestrictedLocation> RestrictedLocations { get; set; }

        [JsonProperty("userGroupPeople")]
        public List<UserGroupPerson> UserGroupPeople { get; set; }
        public byte[] thumbnail { get; set; }
        public bool IsDeleted { get; set; }
        public bool Blocked { get; set; }
        public System.DateTime ShiftStart { get; set; }
        public System.DateTime EventTime { get; set; }
        /// <summary>
        /// The zone is stored apart from EventTime as a long, so the DateTime alone does not carry
        /// it.
        /// </summary>
        public long EventTimeZone { get; set; }
        public EventType EventType { get; set; }
    }

    #endregion AttendanceItemQry
}
