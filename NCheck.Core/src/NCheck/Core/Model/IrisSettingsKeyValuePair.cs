/*
 * Serializable pairing of a string key with an iris position held as text.
 */
namespace NCheck.Core.Model
{
    using System;

    [Serializable]
    public class IrisSettingsKeyValuePair
    {
        public string Key { get; set; }

        public string IrisPosition { get; set; }
    }
}
