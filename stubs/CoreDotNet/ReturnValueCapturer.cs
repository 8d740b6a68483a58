// Stand-in for the maker's helper assembly Melmedex.Prireza.CoreDotNet (see README.md): the return-value
// capturer that the native stand-in stubs/EDBCWrapper calls back during a call. Written from its callers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Melmedex.Prireza.CoreDotNet.Util;

namespace Melmedex.Prireza.CoreDotNet
{
    /// <summary>
    /// Receives results that native code hands back through callbacks. SetLongVector and
    /// SetDoubleVector copy count elements from the pointer into new managed arrays, which are
    /// empty when the count is zero. The string setters return a delegate that stores the text in
    /// StringReturnValue, or null for a null pointer. Each setter handed out is kept in m_Setter so
    /// that the garbage collector cannot reclaim it while native code may still call it, and a new
    /// setter replaces the last one. LongVectorAsObjectList boxes the stored longs into a new list
    /// on each read, and is null before any long vector arrives.
    /// </summary>
    public class ReturnValueCapturer
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetLongVectorReturnValue(IntPtr values, int count);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetDoubleVectorReturnValue(IntPtr values, int count);

        private long[] m_Longs;
        // Keeps the last setter handed out alive for as long as the capturer is used.
        private MarshalUtil.SetAsciiStringReturnValue m_Setter;

        public double[] DoubleVectorReturnValue { get; private set; }

        public byte[] Int8VectorReturnValue { get; private set; }

        public string StringReturnValue { get; private set; }

        public IList<object> LongVectorAsObjectList
        {
            get
            {
                if (m_Longs == null)
                    return null;
                var list = new List<object>(m_Longs.Length);
                foreach (long l in m_Longs)
                    list.Add(l);
                return list;
            }
        }

        public void SetLongVector(IntPtr values, int count)
        {
            m_Longs = new long[count];
            if (count > 0)
                Marshal.Copy(values, m_Longs, 0, count);
        }

        public void SetDoubleVector(IntPtr values, int count)
        {
            var result = new double[count];
            if (count > 0)
                Marshal.Copy(values, result, 0, count);
            DoubleVectorReturnValue = result;
        }

        public MarshalUtil.SetAsciiStringReturnValue AsciiStringSetter()
        {
            m_Setter = ptr => StringReturnValue = ptr == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(ptr);
            return m_Setter;
        }

        public MarshalUtil.SetAsciiStringReturnValue UTF8StringSetter()
        {
            m_Setter = ptr => StringReturnValue = ptr == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(ptr);
            return m_Setter;
        }
    }
}
