using System;
using System.Runtime.CompilerServices;


namespace Microsoft.CodeAnalysis
{
#pragma warning disable CS0436
    internal sealed class EmbeddedAttribute : Attribute { }
#pragma warning restore CS0436
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// dodane by uniknąć błędów Xamarin związanych z tym że nie zawiera pewnych bibliotek skompilowanych w nowszych wersjach .net 
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;
        /// <summary>
        /// A single byte describes the whole type; the array form gives one flag per nested type
        /// part.
        /// </summary>
        public NullableAttribute(byte e) { NullableFlags = new byte[] { e }; }
        public NullableAttribute(byte[] e) { NullableFlags = e; }
    }

    /// <summary>
    /// dodane by uniknąć błędów Xamarin związanych z tym że nie zawiera pewnych bibliotek skompilowanych w nowszych wersjach .net 
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;
        /// <summary>
        /// Sets the default nullability for a whole scope, so members need no own
        /// NullableAttribute.
        /// </summary>
        public NullableContextAttribute(byte e) { Flag = e; }
    }
}
