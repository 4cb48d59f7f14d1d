using System;
using System.Runtime.InteropServices;

namespace NAudio.Utils
{
    /// <summary>
    /// Generic Marshalling helpers
    /// </summary>
    public static class MarshalHelpers
    {
        /// <summary>
        /// Gets the size of a structure
        /// </summary>
        /// <typeparam name="T">Structure type</typeparam>
        public static int SizeOf<T>()
        {
            // Marshalled size, which can differ from the managed layout of T.
            return Marshal.SizeOf(typeof(T));
        }

        /// <summary>
        /// Gets the offset of a field in a structure
        /// </summary>
        public static IntPtr OffsetOf<T>(string fieldName)
        {
            // The name must match a field declared in T exactly, or Marshal throws.
            return Marshal.OffsetOf(typeof(T), fieldName);
        }

        /// <summary>
        /// PtrToStructure helper
        /// </summary>
        public static T PtrToStructure<T>(IntPtr pointer)
        {
            // Copies the unmanaged memory into a new T; the pointer must address a block laid out
            // like T.
            return (T)Marshal.PtrToStructure(pointer, typeof(T));
        }
    }
}
