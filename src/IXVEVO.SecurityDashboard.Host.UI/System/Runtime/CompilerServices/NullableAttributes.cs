/*
 * Defines two internal attributes, hidden from editor browsing, that hold nullable-annotation
 * flags as bytes. NullableAttribute stores per-position flags for a single member.
 * NullableContextAttribute stores one flag for a whole type, method or delegate.
 */
#pragma warning disable

using System;
using System.ComponentModel;

namespace System.Runtime.CompilerServices {
    [global::Microsoft.CodeAnalysis.Embedded, EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    sealed class NullableAttribute : Attribute {
        public readonly byte[] NullableFlags;
    
        /// <summary>
        /// A single flag is wrapped in a one-element array, so readers always see NullableFlags as
        /// an array.
        /// </summary>
        public NullableAttribute(byte flag) {
            NullableFlags = new byte[] {flag};
        }

        /// <summary>
        /// Keeps the caller's array reference as it is.
        /// </summary>
        public NullableAttribute(byte[] flags) {
            NullableFlags = flags;
        }
    }

    [global::Microsoft.CodeAnalysis.Embedded, EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(
        AttributeTargets.Class |  
        AttributeTargets.Struct |
        AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    sealed class NullableContextAttribute : Attribute {
        /// <summary>
        /// A single default flag, with no per-position array.
        /// </summary>
        public readonly byte Flag;
    
        public NullableContextAttribute(byte flag) {
            Flag = flag;
        }
    }
}
