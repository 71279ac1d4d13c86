
/*
 * Describes one device as an entity that is carried in JSON under the listed keys and mapped for
 * database storage through data-annotation attributes. Every property but one keeps its value in a
 * private field with no checks or side effects. Related records appear as nested objects that
 * travel in JSON. For the person, group, location and default configuration there is also a
 * nullable id marked JsonIgnore, so JSON reading never sets those ids and they are filled only by
 * other code. Only IdentifyPersonTypes has logic: its getter turns Default into VISITOR and
 * EMPLOYEE together, and it is excluded from database mapping.
 */
namespace NCheck.Core.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.ComponentModel.DataAnnotations;
    using System.Configuration;
    using Newtonsoft.Json;
    using NCheck.Core.Util;
    using Prism.Mvvm;
    using System.Windows.Threading;

    /// <summary>
    /// Serializable allows binary serialization. SettingsSerializeAs tells the application-settings
    /// system to store a Device as XML rather than as a string.
    /// </summary>
    [Serializable]
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class Device : BindableBase
    {
        /// <summary>
        /// Sets nothing, so every reference member starts null and every id starts at 0.
        /// XmlSerializer, which XML settings storage relies on, needs this public parameterless
        /// constructor.
        /// </summary>
        public Device()
        {
        }

        private long _deviceID;

        /// <summary>
        /// Key marks DeviceID as the primary key. Identity marks it as a value the database assigns
        /// on insert, so a Device that has not yet been saved usually still holds 0.
        /// </summary>
        [JsonProperty("deviceId")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public long DeviceID
        {
            get => _deviceID;
            set
            {
                _deviceID = value;
            }
        }

        private string _deviceCode;

        [JsonProperty("deviceCode")]
        public string DeviceCode
        {
            get => _deviceCode;
            set
            {
                _deviceCode = value;
            }
        }

        private string _description;

        [JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
            }
        }

        private string _hardwareId;

        [JsonProperty("hardwareId")]
        public string HardwareId
        {
            get => _hardwareId;
            set
            {
                _hardwareId = value;
            }
        }

        private string _os;

        [JsonProperty("operatingSystem")]
        public string OperatingSystem
        {
            get => _os;
            set
            {
                _os = value;
            }
        }

        private string _osVersion;

        [JsonProperty("osVersion")]
        public string OsVersion
        {
            get => _osVersion;
            set
            {
                _osVersion = value;
            }
        }

        private string _networkId;

        /// <summary>
        /// The JSON key is written all in lower case, unlike the camel-case keys around it.
        /// </summary>
        [JsonProperty("networkid")]
        public string NetworkId
        {
            get => _networkId;
            set
            {
                _networkId = value;
            }
        }

        private DeviceStatus _status;

        [JsonProperty("status")]
        public DeviceStatus Status
        {
            get => _status;
            set
            {
                _status = value;
            }
        }

        private bool _blocked;

        [JsonProperty("blocked")]
        public bool Blocked
        {
            get => _blocked;
            set
            {
                _blocked = value;
            }
        }

        private Customer _customer;

        [JsonProperty("customer")]
        public Customer Customer
        {
            get => _customer;
            set
            {
                _customer = value;
            }
        }

        /// <summary>
        /// Unlike the other related ids, this one is not nullable and is read from JSON. A payload
        /// without customerId leaves it at 0 rather than null.
        /// </summary>
        private long _customerID;

        [JsonProperty("customerId")]
        public long CustomerID
        {
            get => _customerID;
            set
            {
                _customerID = value;
            }
        }

        private string _userName;

        [JsonProperty("deviceUserName")]
        public string DeviceUserName
        {
            get => _userName;
            set
            {
                _userName = value;
            }
        }

        private string _password;

        [JsonProperty("devicePassword")]
        public string DevicePassword
        {
            get => _password;
            set
            {
                _password = value;
            }
        }

        private string _deviceMode;

        [JsonProperty("deviceMode")]
        public string DeviceMode
        {
            get => _deviceMode;
            set
            {
                _deviceMode = value;
            }
        }

        private OAuth2User _oauth2User;

        [JsonProperty("deviceUser")]
        public OAuth2User OAuth2User
        {
            get => _oauth2User;
            set
            {
                _oauth2User = value;
            }
        }

        /// <summary>
        /// Nullable and present in JSON as deviceUserId, next to the nested deviceUser object.
        /// Nothing in this class keeps the two in agreement when only one of them is sent.
        /// </summary>
        private long? _userID;

        [JsonProperty("deviceUserId")]
        public long? OAuth2UserID
        {
            get => _userID;
            set
            {
                _userID = value;
            }
        }

        private Person _assignedUser;

        [JsonProperty("assignedUser")]
        public Person Person
        {
            get => _assignedUser;
            set
            {
                _assignedUser = value;
            }
        }

        private long? _personID;

        /// <summary>
        /// JsonIgnore keeps PersonID out of both reading and writing. After deserialization it
        /// stays null even when assignedUser arrives, because only the nested Person object carries
        /// that link in JSON.
        /// </summary>
        [JsonIgnore]
        public long? PersonID
        {
            get => _personID;
            set
            {
                _personID = value;
            }
        }

        private UserGroup _assignedGroup;

        [JsonProperty("assignedGroup")]
        public UserGroup UserGroup
        {
            get => _assignedGroup;
            set
            {
                _assignedGroup = value;
            }
        }

        private long? _groupID;

        [JsonIgnore]
        public long? UserGroupID
        {
            get => _groupID;
            set
            {
                _groupID = value;
            }
        }

        private PhysicalLocation _location;

        [JsonProperty("location")]
        public PhysicalLocation Location
        {
            get => _location;
            set
            {
                _location = value;
            }
        }

        private long? _locationID;

        [JsonIgnore]
        public long? LocationID
        {
            get => _locationID;
            set
            {
                _locationID = value;
            }
        }

        /// <summary>
        /// Not created by the constructor, so it stays null until a payload or caller sets it. Code
        /// that iterates it must allow for null.
        /// </summary>
        private List<Peripheral> _peripherals;

        [JsonProperty("peripherals")]
        public List<Peripheral> Peripherals
        {
            get => _peripherals;
            set
            {
                _peripherals = value;
            }
        }

        private string _application;

        [JsonProperty("application")]
        public string Application
        {
            get => _application;
            set
            {
                _application = value;
            }
        }

        private string _appVersion;

        [JsonProperty("appVersion")]
        public string AppVersion
        {
            get => _appVersion;
            set
            {
                _appVersion = value;
            }
        }

        private PeripheralConfiguration _defaultConfiguration;

        [JsonProperty("defaultConfiguration")]
        public PeripheralConfiguration DefaultConfiguration
        {
            get => _defaultConfiguration;
            set
            {
                _defaultConfiguration = value;
            }
        }

        private long? _peripheralConfigurationID;

        /// <summary>
        /// Pairs with DefaultConfiguration and, like the other nullable ids, is skipped by JSON.
        /// </summary>
        [JsonIgnore]
        public long? peripheralConfigurationID
        {
            get => _peripheralConfigurationID;
            set
            {
                _peripheralConfigurationID = value;
            }
        }

        private IdentificationPersonType _identifyPersonTypes;

        /// <summary>
        /// NotMapped keeps this property out of the database schema, so the value lives only in
        /// memory and JSON.
        /// </summary>
        [JsonProperty("identifyPersonTypes", NullValueHandling = NullValueHandling.Ignore)]
        [NotMapped]
        public IdentificationPersonType IdentifyPersonTypes
        {
            // Default is never returned. A stored Default reads back as VISITOR | EMPLOYEE, and
            // any other stored value, such as EMPLOYEE alone, is returned unchanged. JSON writing
            // goes through this getter, so a device left at Default is sent with both flags set.
            get =>
                (this._identifyPersonTypes == IdentificationPersonType.Default) ?
                    IdentificationPersonType.VISITOR | IdentificationPersonType.EMPLOYEE :
                    this._identifyPersonTypes;
            set => this._identifyPersonTypes = value;
        }
    }
}
