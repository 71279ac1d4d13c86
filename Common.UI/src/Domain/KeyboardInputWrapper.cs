/*
 * Pairs a Peripheral with a string value.
 */
using NCheck.Core.Model;

namespace Common.UI.Domain
{
    public class KeyboardInputWrapper
    {
        public Peripheral Peripheral { get; set; }

        public string Value { get; set; }
    }
}
