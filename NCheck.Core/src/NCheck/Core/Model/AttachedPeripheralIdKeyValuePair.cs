/*
 * Serializable pairing of a string id with a Peripheral, laid out like a dictionary entry.
 */
namespace NCheck.Core.Model
{
    using System;

    [Serializable]
    public class AttachedPeripheralIdKeyValuePair
    {
        public string Id { get; set; }

        public Peripheral Peripheral { get; set; }
    }
}
