/*
 * Serializable pairing of a string key with capture settings.
 */
namespace NCheck.Core.Model
{
    using System;

    [Serializable]
    public class CameraSettingsKeyValuePair
    {
        public string Key { get; set; }

        public CaptureSettings Value { get; set; }
    }
}
