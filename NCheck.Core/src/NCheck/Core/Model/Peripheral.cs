using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO.Ports;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace NCheck.Core.Model
{
    [Serializable]
    public class Peripheral : BindableBase
    {
        /// <summary>
        /// Peripheral unique identification code.
        /// </summary>
        [JsonProperty(PropertyName = "peripheralId")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [System.ComponentModel.DataAnnotations.Key]
        public long PeripheralID { get; set; }
        /// <summary>
        /// Foreign key to Device.
        /// </summary>
        public long DeviceID { get; set; }
        /// <summary>
        /// Device assoctiated with the peripheral.
        /// </summary>
        [JsonProperty(PropertyName = "device")]
        [XmlIgnore]
        [JsonIgnore]
        public Device Device { get; set; }
        /// <summary>
        /// Custom operator defined code for easier identification.
        /// </summary>
        [JsonProperty(PropertyName = "peripheralCode")]
        public string PeripheralCode { get; set; }
        /// <summary>
        /// Name of the peripheral.
        /// </summary>
        [JsonProperty(PropertyName = "peripheralName")]
        public string PeripheralName { get; set; }
        /// <summary>
        /// Type of the peripheral.
        /// </summary>
        [JsonProperty(PropertyName = "peripheralType")]
        public PeripheralType PeripheralType { get; set; }
        /// <summary>
        /// Status of the peripheral.
        /// </summary>
        [JsonProperty(PropertyName = "blocked")]
        public PeripheralStatus Status { get; set; }
        /// <summary>
        /// Indicates if peripheral is connected or not.
        /// </summary>
        [JsonProperty(PropertyName = "connected")]
        public bool IsConnected { get; set; }
        /// <summary>
        /// Embedded class holding peripheral settings.
        /// </summary>
        [JsonProperty(PropertyName = "peripheralConfiguration")]
        public PeripheralConfiguration PeripheralConfiguration { get; set; }
        /// <summary>
        /// Signifies if peripheral type can be changed.
        /// </summary>
        [JsonProperty(PropertyName = "peripheralTypeEditable")]
        public bool PeripheralTypeEditable { get; set; }
        /// <summary>
        /// Current communication protocol for peripheral.
        /// </summary>
        public CommunicationType CommInterface { get; set; }
        /// <summary>
        /// Serial->current Baudrate
        /// </summary>
        public long BaudRate { get; set; }
        /// <summary>
        /// Serial->current Parity.
        /// </summary>
        public Parity Parity { get; set; }
        /// <summary>
        /// Serial->current DataBits
        /// </summary>
        public long DataBits { get; set; }
        /// <summary>
        /// Serial->current StopBits
        /// </summary>
        public StopBits StopBits { get; set; }
        /// <summary>
        /// Media/display->current media format id.
        /// </summary>
        public long CurrentMediaFormatId { get; set; }
    }
}
