/*
 * Wraps a native differential pair, a net class whose nets are one positive and one negative net.
 * Pairs are created or found by name in a layout through native calls, and the two nets are
 * assigned together with SetDifferentialPair. AddNet and RemoveNet are overridden to do nothing
 * and report false, so membership changes only through SetDifferentialPair, and IsPowerGround is
 * always false.
 */
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell
{
    public class DifferentialPair : NetClass
    {
  
        #region API CALL

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern System.IntPtr EDBDifferentialPair_Create(System.IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)]string name);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern System.IntPtr EDBDifferentialPair_FindByName(System.IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)] string name);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDifferentialPair_SetDifferentialPair(IntPtr diffpairhdl, IntPtr pnethdl, IntPtr nnethdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr EDBDifferentialPair_GetPositiveNet(System.IntPtr diffpairhdl);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr EDBDifferentialPair_GetNegativeNet(System.IntPtr diffpairhdl);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDifferentialPair_IsSameAs(IntPtr hDifferentialPair, IntPtr hOtherDifferentialPair);
        
        #endregion
        internal DifferentialPair(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Wraps an existing handle without a native call or HandleErrors, unlike the public Create
        /// overloads.
        /// </summary>
        internal static LayoutObj Create(System.IntPtr handle)
        {
            return new DifferentialPair(handle);
        }
        
        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.DifferentialPair;
        }

        /// <summary>
        /// Creates a new pair with the given name in the layout; it has no nets until
        /// SetDifferentialPair is called.
        /// </summary>
        public static DifferentialPair Create(Layout layout, string name)
        {
            return new DifferentialPair(EDBDifferentialPair_Create(layout.EDBHandle, name)).HandleErrors();
        }
        /// <summary>
        /// Creates the pair first, then assigns both nets; the bool returned by SetDifferentialPair
        /// is not checked here, so the pair is returned even if the assignment reports false.
        /// </summary>
        public static DifferentialPair Create(Layout layout, string name, Net positiveNet, Net negativeNet)
        {
            DifferentialPair p =  Create(layout, name);
            p.SetDifferentialPair(positiveNet, negativeNet);
            return p.HandleErrors();
        }

        public static DifferentialPair FindByName(Layout layout, string name)
        {
            return new DifferentialPair(EDBDifferentialPair_FindByName(layout.EDBHandle, name)).HandleErrors();
        }

        /// <summary>
        /// A differential pair is never classed as power or ground.
        /// </summary>
        public override bool IsPowerGround() 
        {
            return false;
        }

        /// <summary>
        /// Both nets are set in one native call, the first as positive and the second as negative.
        /// </summary>
        public bool SetDifferentialPair(Net positiveNet, Net negativeNet)
        {
            return EDBDifferentialPair_SetDifferentialPair(this.EDBHandle, positiveNet.EDBHandle, negativeNet.EDBHandle).HandleErrors();
        }

        public Net GetPositiveNet()
        {
            return new Net(EDBDifferentialPair_GetPositiveNet(this.EDBHandle)).HandleErrors();
        }
        
        public Net GetNegativeNet()
        {
            return new Net(EDBDifferentialPair_GetNegativeNet(this.EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Always returns false without touching the native object, because a pair's nets are set
        /// only as a positive and negative couple.
        /// </summary>
        public override bool AddNet(Net net)
        {
            return false;
        }
        public override bool RemoveNet(Net net)
        {
            return false;
        }

        public override IEnumerable<Net> Nets
        { 
                get
                {
                    // The pair's nets are its positive and negative net.
                    return base.Nets;
                }
        }

        /// <summary>
        /// Compares the two native handles through the library rather than comparing the managed
        /// wrapper objects.
        /// </summary>
        public bool IsSameAs(DifferentialPair otherDifferentialPair)
        {
            return EDBDifferentialPair_IsSameAs(this.EDBHandle, otherDifferentialPair.EDBHandle).HandleErrors();
        }
    }
}
