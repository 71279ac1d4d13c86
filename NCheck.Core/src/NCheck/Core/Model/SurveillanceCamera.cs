/*
 * Holds a camera's URL, name, generated hardware id and update time. Url, Name and UpdatedAt go
 * through Prism's SetProperty, which raises change notifications for bound views.
 */
using System;
using Prism.Mvvm;

namespace NCheck.Core.Model
{
    [Serializable]
    public class SurveillanceCamera : BindableBase
    {
        private string _url;
        public string Url { get => _url; set => SetProperty(ref _url, value); }

        private string _name;
        public string Name { get => _name; set => SetProperty(ref _name, value); }

        private string _hardwareId;
        /// <summary>
        /// The setter assigns the field directly, so unlike the other properties, changing
        /// HardwareId raises no change notification.
        /// </summary>
        public string HardwareId { get => _hardwareId; set => _hardwareId = value; }

        private DateTime _updatedAt;
        public DateTime UpdatedAt { get => _updatedAt; set => SetProperty(ref _updatedAt, value); }

        public SurveillanceCamera()
        {
            // Next(1000, 10000) yields 1000 through 9999, giving ids such as CAMERA_4821.
            this._hardwareId = "CAMERA_" + new Random().Next(1000, 10000).ToString().PadLeft(4, '0');
        }
    }
}
