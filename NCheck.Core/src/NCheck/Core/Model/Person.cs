/*
 * Defines the person record, stored in the "person" table and exchanged as JSON through Newtonsoft
 * attributes. The database assigns the numeric key on insert. Members marked NotMapped are held
 * only in memory, and members marked JsonIgnore never appear in JSON. Two read-only properties
 * build display strings from the stored name and address fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    [Serializable]
    [Table("person")]
    public class Person
    {
       
        /// <summary>
        /// The database generates this identity value on insert, so a new, unsaved person carries
        /// its default until it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonProperty("personId")]
        public long PersonID { get; set; }
        /// <summary>
        /// Email and employeeCode are left out of the JSON when null, while properties such as rfid
        /// and barCode are written as null.
        /// </summary>
        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string EMail { get; set; }
        [JsonProperty("employeeCode", NullValueHandling = NullValueHandling.Ignore)]
        public string EmployeeCode { get; set; }
        [JsonProperty("rfid")]
        public string RFIDCode { get; set; }
        [JsonProperty("barCode")]
        public string Barcode { get; set; }
        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        [JsonProperty("lastName")]
        public string LastName { get; set; }
        [JsonProperty("systemId")]
        public string SystemId { get; set; }

        [JsonProperty("customer")]
        public Customer Customer { get; set; }

        /// <summary>
        /// These IDs have no JsonProperty, so Newtonsoft serializes them under their own member
        /// names; being nullable, they let a person exist without a customer or OAuth2 user.
        /// </summary>
        public Nullable<long> CustomerID { get; set; }
        public Nullable<long> OAuth2UserID { get; set; }

        [JsonProperty("user")]
        public OAuth2User OAuth2User { get; set; }

        [JsonProperty("isAdmin")]
        public Boolean IsAdmin { get; set; }

        public virtual List<AuthenticationData> AuthenticationData { get; set; }

        [JsonProperty("restrictedLocations")]
        public virtual List<RestrictedLocation> RestrictedLocations { get; set; }
        [JsonProperty("userGroupPeople")]
        public virtual List<UserGroupPerson> UserGroupPeople { get; set; }


        /// <summary>
        /// JsonIgnore keeps pass assignments out of JSON in both directions, even though a JSON
        /// name is also given.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("PassAssignments")]
        public List<PassAssignment> PassAssignments { get; set; }

        /// <summary>
        /// Newtonsoft writes this byte array as a base64 string under the name "thumbnail".
        /// </summary>
        public byte[] thumbnail { get; set; }
        [JsonProperty("deleted")]
        public Boolean IsDeleted { get; set; }
        [JsonProperty("blocked")]
        public Boolean Blocked { get; set; }
        
        /// <summary>
        /// The date is read and written through JsonDateTimeConverter rather than Newtonsoft's
        /// default date handling.
        /// </summary>
        [JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime CreatedAt { get; set; }
        
        [JsonProperty("modifiedAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime ModifiedAt { get; set; }

        [JsonProperty("primaryTelephone")]
        public string Telephone { get; set; }
        [JsonProperty("address1")]
        public string Address1 { get; set; }
        [JsonProperty("address2")]
        public string Address2 { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("stateProvinceRegion")]
        public string State { get; set; }
        [JsonProperty("zipOrPostalCode")]
        public string ZipCode { get; set; }

        [JsonProperty("syncStatus")]
        public SyncStatus SyncStatus { get; set; }

        /// <summary>
        /// Not stored and not serialized, so it only holds a value set at runtime.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public AuthenticationData DefaultAthuenticationData { get; set; }
        /// <summary>
        /// Sent in JSON as "customData" but never persisted, so its value is lost on reload from
        /// the database.
        /// </summary>
        [NotMapped]
        [JsonProperty("customData")]
        public object CustomData { get; set; }


        [NotMapped]
        [JsonIgnore]
        public String FullName { get { return FirstName + " " + LastName; } }
        /// <summary>
        /// Not stored and not serialized; ZipCode and Telephone are not part of this string.
        /// </summary>
        [JsonIgnore]
        [NotMapped]
        public string Address {
            get
            {
                // Non-empty parts are joined in order Address1, Address2, City, State, Country;
                // for example, a null Address1 with City "Lyon" and Country "France" yields "Lyon,
                // France", and all-empty fields yield "".
                string address = "";
                if (!string.IsNullOrEmpty(Address1))
                {
                    address += Address1;
                }
                if (!string.IsNullOrEmpty(Address2))
                {
                    // Checking whether anything was added yet keeps a leading ", " out when
                    // earlier parts are empty.
                    if (string.IsNullOrEmpty(address))
                    {
                        address += Address2;
                    }
                    else
                    {
                        address += ", " + Address2;
                    }
                }
                if (!string.IsNullOrEmpty(City))
                {
                    if (string.IsNullOrEmpty(address))
                    {
                        address += City;
                    }
                    else
                    {
                        address += ", " + City;
                    }
                }
                if (!string.IsNullOrEmpty(State))
                {
                    if (string.IsNullOrEmpty(address))
                    {
                        address += State;
                    }
                    else
                    {
                        address += ", " + State;
                    }
                }
                if (!string.IsNullOrEmpty(Country))
                {
                    if (string.IsNullOrEmpty(address))
                    {
                        address += Country;
                    }
                    else
                    {
                        address += ", " + Country;
                    }
                }
                return address;

            }
        }
    }
}
