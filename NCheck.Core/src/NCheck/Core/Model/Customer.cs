/*
 * Holds one customer record as a plain data object. Each public property reads and writes its own
 * private field with no checks or conversion. The Table and Key attributes map the class onto the
 * customer table with a database-generated identity, and the JsonProperty attributes fix the names
 * used when it is written to or read from JSON. Nothing here keeps fields consistent with each
 * other; callers fill them through the data layer or deserialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    [Serializable]
    [Table("customer")]
    public class Customer
    {
        private long _iD;
        private string _code;
        private long _signupCustomerId;
        private string _name;
        private string _company;
        private string _comment;
        private string _password;
        private int _type;
        private string _address1;
        private string _address2;
        private string _city;
        private string _country;
        private string _state;
        private string _zipCode;
        private string _tel;
        private string _mobile;
        private string _verificationCode;
        private string _email;
        private byte[] _thumbnail;
        private DateTime _createdAt;
        private DateTime _modifiedAt;
        private List<UserGroup> _userGroups;
        private long _oAuth2UserID;
        private OAuth2User _indentityUser;

        /// <summary>
        /// The database assigns this value on insert, so a new instance holds 0 until it is saved;
        /// in JSON the key is customerId, not the property name.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonProperty("customerId")]
        public long CustomerID { get => _iD; set => _iD = value; }

        [JsonProperty("code")]
        public string Code { get => _code; set => _code = value; }

        [JsonProperty("signupCustomerId")]
        public long SignupCustomerId { get => _signupCustomerId; set => _signupCustomerId = value; }

        [JsonProperty("name")]
        public string Name { get => _name; set => _name = value; }

        [JsonProperty("company")]
        public string Company { get => _company; set => _company = value; }

        [JsonProperty("comment")]
        public string Comment { get => _comment; set => _comment = value; }

        [JsonProperty("password")]
        public string Password { get => _password; set => _password = value; }

        /// <summary>
        /// The value lives in the field _type and goes to JSON as customerType; the code places no
        /// range on the integer.
        /// </summary>
        [JsonProperty("customerType")]
        public int CustomerType { get => _type; set => _type = value; }
        [JsonProperty("address1")]
        public string Address1 { get => _address1; set => _address1 = value; }

        [JsonProperty("address2")]
        public string Address2 { get => _address2; set => _address2 = value; }

        [JsonProperty("city")]
        public string City { get => _city; set => _city = value; }

        [JsonProperty("country")]
        public string Country { get => _country; set => _country = value; }

        /// <summary>
        /// The backing field is _state while the JSON name is stateProvinceRegion, so renaming
        /// either one leaves the other unchanged.
        /// </summary>
        [JsonProperty("stateProvinceRegion")]
        public string StateProvinceRegion { get => _state; set => _state = value; }

        [JsonProperty("zipOrPostalCode")]
        public string ZipOrPostalCode { get => _zipCode; set => _zipCode = value; }

        [JsonProperty("phoneNo")]
        public string PhoneNo { get => _tel; set => _tel = value; }

        /// <summary>
        /// The JSON name mobileno is all lowercase, unlike the camel case used for the other keys;
        /// changing it changes the wire format that clients read.
        /// </summary>
        [JsonProperty("mobileno")]
        public string MobileNo { get => _mobile; set => _mobile = value; }

        [JsonProperty("verificationCode")]
        public string VerificationCode { get => _verificationCode; set => _verificationCode = value; }

        [JsonProperty("email")]
        public string Email { get => _email; set => _email = value; }

        /// <summary>
        /// Newtonsoft writes a byte array as a Base64 string, so the thumbnail travels as text in
        /// JSON.
        /// </summary>
        [JsonProperty("thumbnail")]

        public byte[] Thumbnail { get => _thumbnail; set => _thumbnail = value; }

        /// <summary>
        /// Both timestamps use JsonDateTimeConverter instead of default date handling, so that
        /// converter sets their JSON format; unassigned, they stay DateTime.MinValue.
        /// </summary>
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime CreatedAt { get => _createdAt; set => _createdAt = value; }

        [JsonProperty("modifiedAt")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime ModifiedAt { get => _modifiedAt; set => _modifiedAt = value; }
        /// <summary>
        /// With no JsonProperty, Newtonsoft uses the property names UserGroups and OAuth2UserID as
        /// the JSON keys.
        /// </summary>
        public List<UserGroup> UserGroups { get => _userGroups; set => _userGroups = value; }
        public long OAuth2UserID { get => _oAuth2UserID; set => _oAuth2UserID = value; }
        /// <summary>
        /// The JSON key is adminUser even though the property is named OAuth2User and the field is
        /// _indentityUser.
        /// </summary>
        [JsonProperty("adminUser")]
        public OAuth2User OAuth2User { get => _indentityUser; set => _indentityUser = value; }
        /// <summary>
        /// Leaves every field at its default, so UserGroups, OAuth2User and all strings are null
        /// until assigned.
        /// </summary>
        public Customer()
        {
        }
    }
}
