// Stand-in for the biometric SDK's component model: the named parameters a device plugin takes
// to connect to a device, and the property bag they are handed over in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Neurotec.ComponentModel
{
    public sealed class NParameterDescriptor
    {
        internal NParameterDescriptor(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public sealed class NPropertyBag
    {
        private readonly Dictionary<string, object> _values;

        internal NPropertyBag(Dictionary<string, object> values)
        {
            _values = values;
        }

        internal string GetString(string name)
        {
            return _values.TryGetValue(name, out var value) ? value?.ToString() : null;
        }
    }

    public sealed class NParameterBag
    {
        private readonly NParameterDescriptor[] _descriptors;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public NParameterBag(NParameterDescriptor[] descriptors)
        {
            _descriptors = descriptors;
        }

        public void SetProperty(string name, object value)
        {
            if (!_descriptors.Any(x => x.Name == name))
            {
                throw new ArgumentException("Unknown parameter: " + name, nameof(name));
            }
            _values[name] = value;
        }

        public NPropertyBag ToPropertyBag()
        {
            return new NPropertyBag(new Dictionary<string, object>(_values));
        }
    }
}
