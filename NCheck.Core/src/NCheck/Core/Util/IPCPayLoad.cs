/*
 * A serializable carrier for one message between processes: a label, a flag for redirecting to the
 * application and an untyped data object, each behind a plain get/set property.
 */
using System.Runtime.CompilerServices;
namespace NCheck.Core.Util
{
    using System;

    /// <summary>
    /// BinaryFormatter needs this attribute to write and read the private fields, and any object
    /// stored in Data must be serializable as well for the payload to round-trip.
    /// </summary>
    [Serializable]
    public class IPCPayLoad
    {
        private string label;
        private bool redirectToApp;
        private object data;

        public string Label
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return label; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { label = value; }
        }

        public bool RedirectToApp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return redirectToApp; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { redirectToApp = value; }
        }

        public object Data
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return data; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { data = value; }
        }

        /// <summary>   Initializes a new instance of the <see cref="IPCPayLoad"/> class. </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPCPayLoad()
        {
        }
    }
}
