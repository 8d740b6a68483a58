using System;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Primitive for placing text.
    /// </summary>
    public class Text : Primitive
    {
        #region Library Load

        /// <summary>
        /// The layer name is marshalled as a single-byte ANSI string.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBText_Create(IntPtr layouthdl,
            [MarshalAs(UnmanagedType.LPStr)] string layerName);

        /// <summary>
        /// textString has no MarshalAs, so it uses the default string marshalling for this
        /// signature rather than the explicit LPStr used for the layer name.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBText_SetData(IntPtr cirhdl, IntPtr x, IntPtr y, string textString);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBText_GetData(IntPtr cirhdl, out IntPtr centerX, out IntPtr centerY,
            MarshalUtil.SetAsciiStringReturnValue textString);

        #endregion

        #region Constructors

        internal Text(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        /// Create a text primitive.
        /// </summary>
        /// <param name="layout">Layout into which to place this primitive.</param>
        /// <param name="layerName">Layer upon which to place this primitive.</param>
        /// <param name="x">Text's x-coordinate.</param>
        /// <param name="y">Text's y-coordinate.</param>
        /// <param name="textString">Text string.</param>
        /// <returns></returns>
        public static Text Create(Layout layout, string layerName, Value x, Value y, string textString)
        {
            // Creation and data setting are separate native calls; the SetTextData result is not
            // checked before returning.
            Text text = new Text(EDBText_Create(layout.EDBHandle, layerName));
            text.SetTextData(x, y, textString);
            return text.HandleErrors();
        }

        #endregion
        
        #region APIs

        /// <summary>
        /// Set text data.
        /// </summary>
        /// <param name="centerX">Text's x-coordinate.</param>
        /// <param name="centerY">Text's y-coordinate.</param>
        /// <param name="textString">Text string.</param>
        /// <returns></returns>
        public bool SetTextData(Value centerX, Value centerY, string textString)
        {
            // Both coordinates are resolved through the same variable server of the owning cell.
            VariableServer varSvr = GetLayout().GetCell().GetVariableServer();
            return EDBText_SetData(EDBHandle, centerX.GetValueHandle(varSvr),
                centerY.GetValueHandle(varSvr), textString).HandleErrors();
        }

        /// <summary>
        /// Get the text data.
        /// </summary>
        /// <param name="centerX">Text's x-coordinate.</param>
        /// <param name="centerY">Text's y-coordinate.</param>
        /// <param name="textString">Text string.</param>
        /// <returns>True on success.</returns>
        public bool GetTextData(out Value centerX, out Value centerY, out string textString)
        {
            NonNullReturnValueCapturer retValueCapturer
                = new NonNullReturnValueCapturer();
            if (EDBText_GetData(EDBHandle, out IntPtr xHdl, out IntPtr yHdl,
                retValueCapturer.AsciiStringSetter()))
            {
                centerX = new Value(xHdl);
                centerY = new Value(yHdl);
                textString = retValueCapturer.StringReturnValue;
                return true.HandleErrors();
            }
            // On failure the out parameters must still be assigned; the coordinates become a zero
            // Value and the string takes the capturer's ToString, not the native text.
            centerX = centerY = (Value)0; textString = retValueCapturer.ToString();
            return false.HandleErrors();
        }

        #endregion
    }
}
