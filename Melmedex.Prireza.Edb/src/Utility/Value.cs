/*
 * Represents a numeric, complex or text value, held either in managed fields or as a native value
 * handle. Plain numbers stay in doubleValue with no handle. Text, and complex numbers whose
 * imaginary part is nonzero, are stored as text and created natively right away. Implicit
 * conversions from int, double, string and tuples, and back to double, let plain numbers stand
 * wherever a Value is expected. GetValueHandle turns a plain number into a native value on demand,
 * and the array helpers convert whole lists in both directions.
 */
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Cell;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Utility
{
    public class Value:ObjBase
    {
        /// <summary>
        /// Holds the number for plain numeric values; set to 0 for text and handle-backed values.
        /// </summary>
        private double doubleValue;
        /// <summary>
        /// Holds the text given at construction, the formatted complex number, or text cached by
        /// ToString or GetValueHandle; any non-empty value makes IsDouble false.
        /// </summary>
        private string stringValue;

        #region DLL IMPORT

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBValue_CreateValue(
           [MarshalAs(UnmanagedType.LPStr)] string name, System.IntPtr vs);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBValue_GetComplex(System.IntPtr vhdl, out double r, out double i);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBValue_GetDouble(System.IntPtr vhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBValue_GetText(System.IntPtr vhdl,
            MarshalUtil.SetAsciiStringReturnValue str);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBValue_IsParametric(System.IntPtr vhdl);


        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBValue_Delete(System.IntPtr vhdl);

        #endregion
        /// <summary>
        /// Plain number: no native handle is created, and the integer is widened into doubleValue.
        /// </summary>
        public Value(int val) : base(IntPtr.Zero)
        {
            doubleValue = val;
            EDBExceptionThrowingClass.HandleErrors();
        }

        public Value(double val) : base(IntPtr.Zero)
        {
            doubleValue = val;
            EDBExceptionThrowingClass.HandleErrors();
        }
        public Value(Tuple<double,double>  complexNumber) : base(IntPtr.Zero)
        {
            // A zero imaginary part keeps the value a plain number. Otherwise the pair is
            // formatted as invariant round-trip text and a native value is created from it. For
            // example, (1.5, 2) gives "1.5+2j" and (1.5, -2) gives "1.5-2j", with the minus sign
            // coming from the number itself.
            if (complexNumber.Item2 == 0)
            {
                doubleValue = complexNumber.Item1;
            }
            else
            {
                stringValue = complexNumber.Item1.ToString("R", CultureInfo.InvariantCulture)
                    + (complexNumber.Item2 < 0 ? "" : "+")
                    + complexNumber.Item2.ToString("R", CultureInfo.InvariantCulture) + "j";
                doubleValue = 0;
                EDBHandle = EDBValue_CreateValue(stringValue, IntPtr.Zero);
            }
            EDBExceptionThrowingClass.HandleErrors();
        }

        public Value([NotNull] string val) : base(IntPtr.Zero)
        {
            stringValue = val;
            doubleValue = 0;
            // The text is kept and also sent to the native side at once, with no variable server.
            EDBHandle = EDBValue_CreateValue(val, IntPtr.Zero);
            EDBExceptionThrowingClass.HandleErrors();
        }

        public Value([NotNull] string val, VariableServer variableServer) : base(IntPtr.Zero)
        {
            stringValue = val;
            doubleValue = 0;
            // Works like the text constructor, but creates the native value against the given
            // variable server, whose handle is read, so it must not be null.
            EDBHandle = EDBValue_CreateValue(val, variableServer.EDBHandle);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Wraps an existing native value; no text is stored, so ToString fetches it from the
        /// native side on first use.
        /// </summary>
        internal Value(IntPtr hdl) : base(hdl)
        {
            doubleValue = 0;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Deletes the native value on finalization and clears the handle.
        /// </summary>
        ~Value()
        {
            EDBValue_Delete(EDBHandle);
            EDBHandle = IntPtr.Zero;
        }

        public static implicit operator Value(int number)
        {
            return EDBExceptionThrowingClass.HandleErrors(new Value(number));
        }

        public static implicit operator Value(double number)
        {
            return EDBExceptionThrowingClass.HandleErrors(new Value(number));
        }

        public static implicit operator Value(string str)
        {
            double number = 0;
            // Text that parses as an invariant-culture number becomes a plain number, so "3.5"
            // gives 3.5 with no handle; anything else, such as "w+1", becomes a native text value.
            if (double.TryParse(str, CultureInfo.InvariantCulture, out number))
            {
                return EDBExceptionThrowingClass.HandleErrors(new Value(number));
            }

            return EDBExceptionThrowingClass.HandleErrors(new Value(str));
        }
        public static implicit operator Value(Tuple<double,double>  complexNumber)
        {
            return EDBExceptionThrowingClass.HandleErrors(new Value(complexNumber));
        }

        public static implicit operator double(Value value)
        {
            return EDBExceptionThrowingClass.HandleErrors(value.ToDouble());
        }

        internal bool IsDouble()
        {
            return (string.IsNullOrEmpty(stringValue) && IsNull());
        }

        public double ToDouble()
        {
            if (IsDouble())
            {
                return EDBExceptionThrowingClass.HandleErrors(doubleValue);
            }

            // Text with no native handle is parsed with the invariant culture, and text that does
            // not parse yields 0.
            if (EDBHandle == IntPtr.Zero)
            {
                double number = 0;
                double.TryParse(stringValue, CultureInfo.InvariantCulture, out number);
                return EDBExceptionThrowingClass.HandleErrors(number);
            }

            return EDBExceptionThrowingClass.HandleErrors(EDBValue_GetDouble(EDBHandle));
        }

        public override string ToString()
        {
            // Plain numbers use the "R" format with the invariant culture; for example, 0.1 gives
            // "0.1".
            if (IsDouble())
            {
                return EDBExceptionThrowingClass.HandleErrors(doubleValue.ToString("R", CultureInfo.InvariantCulture));
            }

            // A handle-backed value with no stored text fetches it once from the native side and
            // caches it in stringValue; if the fetch returns false, stringValue keeps its old
            // content.
            if (string.IsNullOrEmpty(stringValue) && !IsNull())
            {
                NonNullReturnValueCapturer strCap = new NonNullReturnValueCapturer();
                if (EDBValue_GetText(EDBHandle, strCap.AsciiStringSetter()))
                {
                    stringValue = strCap.StringReturnValue;
                }
            }

            return EDBExceptionThrowingClass.HandleErrors(stringValue);
        }

        public Tuple<double,double>  ToComplex()
        {
            double _RealPart = 0;
            double _imaginaryPart = 0;
            // A plain number gives (value, 0), and a native value supplies both parts; text with
            // no handle falls through to (0, 0).
            if (IsDouble())
            {
                _RealPart = doubleValue;
            }
            else if(EDBHandle != IntPtr.Zero)
            {    
                EDBValue_GetComplex(EDBHandle, out _RealPart, out _imaginaryPart); ;
            }
            return EDBExceptionThrowingClass.HandleErrors(new Tuple<double, double>(_RealPart, _imaginaryPart));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IntPtr GetValueHandle(VariableServer variableServer = null)
        {
            // A plain number is first turned into its round-trip text, which is stored and created
            // natively; after that IsDouble is false because stringValue is set.
            if (IsDouble())
            {
                stringValue = ToString();
                EDBHandle = EDBValue_CreateValue(stringValue, IntPtr.Zero);
            }

            // If there is still no handle, one is created from the stored text, bound to the
            // variable server when one is given.
            if (EDBHandle == IntPtr.Zero)
            {
                EDBHandle = EDBValue_CreateValue(stringValue, variableServer == null ? IntPtr.Zero : variableServer.EDBHandle);
            }

            return EDBExceptionThrowingClass.HandleErrors(EDBHandle);
        }

        public static IList<Value> FromDoubleArray([NotNull] double[] doubleArray)
        {
            // An empty array returns null rather than an empty list, and each element goes through
            // the implicit double conversion.
            if (doubleArray.Length > 0)
            {
                List<Value> valueList = new List<Value>(doubleArray.Length);
                for (int i = 0; i < doubleArray.Length; i++)
                {
                    valueList.Add(doubleArray[i]);

                }

                return EDBExceptionThrowingClass.HandleErrors(valueList);
            }

            EDBExceptionThrowingClass.HandleErrors();
            return null;
        }

        public static double[] ToDoubleArray([NotNull] IList<Value> valueList)
        {
            var values = valueList.ToArray();
            // As with FromDoubleArray, an empty list returns null rather than an empty array.
            if (values.Length > 0)
            {
                double[] doubleArray = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    doubleArray[i] = values[i];
                }

                return EDBExceptionThrowingClass.HandleErrors(doubleArray);
            }

            EDBExceptionThrowingClass.HandleErrors();
            return null;
        }

        internal static IList<Value> FromIntPtrArray([NotNull] IntPtr[] intPtrArray)
        {
            if (intPtrArray.Length > 0)
            {
                List<Value> valueList = new List<Value>(intPtrArray.Length);
                for (int i = 0; i < intPtrArray.Length; i++)
                {
                    // Each handle is wrapped by the internal constructor, so every resulting Value
                    // deletes its handle when finalized.
                    valueList.Add(new Value(intPtrArray[i]));

                }

                return EDBExceptionThrowingClass.HandleErrors(valueList);
            }

            EDBExceptionThrowingClass.HandleErrors();
            return null;
        }

        internal static IntPtr[] ToIntPtrArray([NotNull] IList<Value> valueList)
        {
            var values = valueList.ToArray();
            if (values.Length > 0)
            {
                IntPtr[] intPtrArray = new IntPtr[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // GetValueHandle can create native values for plain numbers, so this call may
                    // change the listed Values themselves; null is passed as the variable server.
                    intPtrArray[i] = values[i].GetValueHandle(null);
                }

                return EDBExceptionThrowingClass.HandleErrors(intPtrArray);
            }

            EDBExceptionThrowingClass.HandleErrors();
            return null;
        }

        public bool IsEqual(Value value, double tolerance = 1e-9)
        {
            return EDBExceptionThrowingClass.HandleErrors(Math.Abs(ToDouble() - value.ToDouble()) <= tolerance);
        }

        public bool IsParametric()
        {
            // Reads the native handle directly, so a plain number with no handle is passed as a
            // zero handle.
            return EDBExceptionThrowingClass.HandleErrors(EDBValue_IsParametric(EDBHandle));
        }

       
    }


}
