/*
 * Wraps a native layout handle and forwards each operation to an export of the EDBCWrapper library
 * through P/Invoke with the Cdecl convention. Getters wrap the handles that come back in managed
 * objects such as Cell, LayerCollection, PolygonData or Primitive. The collection properties start
 * a native walk over one LayoutObjType through a shared helper. Methods that take lists copy each
 * element's EDBHandle into an IntPtr array first. Methods that return many objects hand native
 * code a capturer callback, which fills a vector of long handles that are then wrapped one by one.
 */
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Cell.Terminal;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.LayoutInstance;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell
{
    public class Layout : ObjBase
    {
        /// <summary>
        /// Only code inside this assembly can wrap a raw handle as a Layout; the handle is stored
        /// by ObjBase and read back as EDBHandle.
        /// </summary>
        internal Layout(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Runs when the garbage collector finalizes the wrapper, and releases the native layout
        /// only when UseEDBCppImpl is true; otherwise the handle is left untouched.
        /// </summary>
        ~Layout()
        {
            if (UseEDBCppImpl)
                EDBLayout_Cleanup(EDBHandle);
        }   

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr EDBLayout_GetCell(IntPtr hdl);
        public Cell GetCell()
        {
            return HandleErrors(new Cell(EDBLayout_GetCell(EDBHandle)));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr EDBLayout_GetLayoutInstance(IntPtr hdl);
        public LayoutInstance.LayoutInstance GetLayoutInstance()
        {
            // The instance wrapper is given both this layout's handle and the instance handle
            // returned for it.
            return HandleErrors<LayoutInstance.LayoutInstance>(new LayoutInstance.LayoutInstance(EDBHandle, EDBLayout_GetLayoutInstance(EDBHandle)));
        }

        /// <summary>
        /// U1 marshals the native bool as a single byte rather than the four-byte Win32 BOOL that
        /// .NET assumes for bool by default.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBLayout_SetLayerCollection(IntPtr lythdl, IntPtr lchdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr EDBLayout_GetLayerCollection(IntPtr lythdl);
        public ILayerCollectionReadOnly GetLayerCollection()
        {
            // Callers only get a read-only view through RO; to change layers they build a
            // LayerCollection and pass it to SetLayerCollection.
            return HandleErrors(RO((LayerCollection)new LayerCollection(EDBLayout_GetLayerCollection(EDBHandle))));
        }
        public bool SetLayerCollection(LayerCollection layerCollection)
        {
            // The collection object is passed to HandleErrors in a list together with the native
            // result.
            return HandleErrors(EDBLayout_SetLayerCollection(EDBHandle, layerCollection.EDBHandle), new List<object>() { layerCollection });
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr EDBLayout_BeginItem(IntPtr lythdl, LayoutObjType type);

        /// <summary>
        /// Shared by every collection property below: it asks native code for the first item of the
        /// requested type and lets LayoutObj.GetEnumerator produce T wrappers from there, so T must
        /// match iterationItemType.
        /// </summary>
        private IEnumerable<T> GetLayoutObjEnumerator<T>(LayoutObjType iterationItemType) where T : LayoutObj
        {
            return HandleErrors<IEnumerable<T>>(LayoutObj.GetEnumerator<T>(EDBLayout_BeginItem(EDBHandle, iterationItemType), iterationItemType));
        }

        /// <summary>
        /// Each read of this or any sibling property calls EDBLayout_BeginItem anew, so every read
        /// starts a fresh native iteration.
        /// </summary>
        public IEnumerable<Primitive.Primitive> Primitives
        {
            get { return HandleErrors(GetLayoutObjEnumerator<Primitive.Primitive>(LayoutObjType.Primitive)); }
        }

        public IEnumerable<PadstackInstance> PadstackInstances
        {
            get { return HandleErrors(GetLayoutObjEnumerator<PadstackInstance>(LayoutObjType.PadstackInstance)); }
        }

        public IEnumerable<Terminal.Terminal> Terminals
        {
            get { return HandleErrors(GetLayoutObjEnumerator<Terminal.Terminal>(LayoutObjType.Terminal)); }
        }

        public IEnumerable<Hierarchy.CellInstance> CellInstances
        {
            get { return HandleErrors(GetLayoutObjEnumerator<Hierarchy.CellInstance>(LayoutObjType.CellInstance)); }
        }

        public IEnumerable<Group> Groups
        {
            get { return HandleErrors(GetLayoutObjEnumerator<Group>(LayoutObjType.Group)); }
        }

        public IEnumerable<Net> Nets
        {
            get { return HandleErrors(GetLayoutObjEnumerator<Net>(LayoutObjType.Net)); }
        }

        public IEnumerable<NetClass> NetClasses
        {
            get { return HandleErrors(GetLayoutObjEnumerator<NetClass>(LayoutObjType.NetClass)); }
        }

        public IEnumerable<DifferentialPair> DifferentialPairs
        {
            get { return HandleErrors(GetLayoutObjEnumerator<DifferentialPair>(LayoutObjType.DifferentialPair)); }
        }

        public IEnumerable<ExtendedNet> ExtendedNets
        {
            get { return HandleErrors(GetLayoutObjEnumerator<ExtendedNet>(LayoutObjType.ExtendedNet)); }
        }

        public IEnumerable<PinGroup> PinGroups
        {
            get { return HandleErrors(GetLayoutObjEnumerator<PinGroup>(LayoutObjType.PinGroup)); }
        }

        public IEnumerable<VoltageRegulator> VoltageRegulators
        {
            get { return HandleErrors(GetLayoutObjEnumerator<VoltageRegulator>(LayoutObjType.VoltageRegulator)); }
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayout_GetExpandedExtent(IntPtr lythdl, IntPtr[] netsHdl, int netscnt, ExtentType extentType, double expansionFactor, bool expansionFactorUnitLess, bool useRoundCorner, int numberOfIncrements);
        /// <summary>
        /// A null or empty net list skips the native call: HandleErrors is called with null and
        /// null is returned. Null entries inside the list are sent as IntPtr.Zero, so for three
        /// nets with a null in the middle the array is [h0, Zero, h2] with count 3.
        /// </summary>
        public PolygonData GetExpandedExtentFromNets(IList<Net> nets, ExtentType extentType, double expansionFactor, bool expansionFactorUnitLess, bool useRoundCorner, int numberOfIncrements)
        {
            IntPtr[] netsArray = null;
            if (nets != null && nets.Count() > 0)
            {
                // The array length and the count passed to native code both come from
                // nets.Count(), so they stay equal.
                netsArray = new IntPtr[nets.Count()];
                int index = 0;
                foreach (Net net in nets)
                {
                    netsArray[index] = (net == null) ? IntPtr.Zero : net.EDBHandle;
                    index++;
                }
            }
            if (netsArray == null)
            {
                HandleErrors((IList<object>)null);
                return null;
            }
            return HandleErrors(new PolygonData(EDBLayout_GetExpandedExtent(EDBHandle, netsArray, nets.Count(), extentType,
                expansionFactor, expansionFactorUnitLess, useRoundCorner, numberOfIncrements)));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private extern static bool EDBLayout_ConvertPrimitivestoPins(IntPtr lytHdl, IntPtr[] primsHdl, int primscnt, bool pins);

        /// <summary>
        /// Calls the native ConvertPrimitivestoPins export, forwarding is_pins as its pins flag. A
        /// null or empty list returns false without calling native code.
        /// </summary>
        public bool ConvertPrimitivestoVias(IList<Primitive.Primitive> primitives, bool is_pins = false)
        {
            IntPtr[] primArray = null;
            if (primitives == null || primitives.Count() <= 0)
            {
                HandleErrors((IList<object>)null);
                return false;
            }
            primArray = new IntPtr[primitives.Count()];
            int index = 0;
            foreach (Primitive.Primitive primitive in primitives)
            {
                // A null primitive is sent as IntPtr.Zero so that array positions still line up
                // with the input list.
                primArray[index] = (primitive == null) ? IntPtr.Zero : primitive.EDBHandle;
                index++;
            }
            return HandleErrors<bool>(EDBLayout_ConvertPrimitivestoPins(EDBHandle, primArray, primitives.Count(), is_pins));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBLayout_ArePortReferenceTerminalsConnected(IntPtr lythdl, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        /// <summary>
        /// Whatever errorports held is replaced, not appended to, by the list parsed from the XML
        /// string that native code passes back through the ASCII string callback. This happens
        /// whether the call returns true or false.
        /// </summary>
        public bool ArePortReferenceTerminalsConnected(ref IList<string> errorports)
        {
            NonNullReturnValueCapturer rtnValCapturer = new NonNullReturnValueCapturer();
            bool rtnval = HandleErrors(EDBLayout_ArePortReferenceTerminalsConnected(EDBHandle, rtnValCapturer.AsciiStringSetter()));
            errorports = XMLStringToNonNullList(rtnValCapturer.StringReturnValue);
            return rtnval;
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBLayout_IsSameAs(IntPtr hLayout, IntPtr hOtherLayout);
        public bool IsSameAs(Layout otherLayout)
        {
            return HandleErrors(EDBLayout_IsSameAs(EDBHandle, otherLayout.EDBHandle));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBLayout_GetZonePrimitives(IntPtr hLayout, SetLongVectorReturnValue lvecRetFunc);

        /// <summary>
        /// Converts each captured long into an IntPtr, wraps it with Primitive.Create and casts the
        /// result to T through object. Used for both zone primitives and board bend definitions; if
        /// nothing was captured, the list is empty.
        /// </summary>
        internal static IList<T> GetIListTFromPrimValueCapturer<T>(NonNullReturnValueCapturer valueCapturer)
        {
            List<T> primList = new List<T>();
            foreach (object primHdl in valueCapturer.LongVectorAsObjectList)
            {
                var primIntPtr = new IntPtr((long)primHdl);
                primList.Add((T)((object)Primitive.Primitive.Create(primIntPtr)));
            }
            return HandleErrors(primList);
        }

        public IList<Primitive.Primitive> GetZonePrimitives()
        {
            NonNullReturnValueCapturer valueCapturer = new NonNullReturnValueCapturer();
            SetLongVectorReturnValue captureReturn = new SetLongVectorReturnValue(valueCapturer.SetLongVector);
            // When the native call fails, no list is built and the result of HandleErrors on null
            // is returned instead.
            if (!EDBLayout_GetZonePrimitives(EDBHandle, captureReturn))
                return HandleErrors<IList<Primitive.Primitive>>(null, null);
            return GetIListTFromPrimValueCapturer<Primitive.Primitive>(valueCapturer);
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBLayout_SetFixedZonePrimitive(IntPtr hLayout, IntPtr hZonePrim);
        public bool SetFixedZonePrimitive(Primitive.Primitive zonePrim)
        {
            // zonePrim must not be null, since its EDBHandle is read before the call.
            return HandleErrors(EDBLayout_SetFixedZonePrimitive(EDBHandle, zonePrim.EDBHandle));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr EDBLayout_GetFixedZonePrimitive(IntPtr hLayout);
        public Primitive.Primitive GetFixedZonePrimitive()
        {
            // Primitive.Create builds the wrapper from whatever handle native code returns.
            return HandleErrors(Primitive.Primitive.Create(EDBLayout_GetFixedZonePrimitive(EDBHandle)));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBLayout_GetBoardBendDefs(IntPtr hLayout, SetLongVectorReturnValue lvecRetFunc);
        public IList<BoardBendDef> GetBoardBendDefs()
        {
            NonNullReturnValueCapturer valueCapturer = new NonNullReturnValueCapturer();
            SetLongVectorReturnValue captureReturn = new SetLongVectorReturnValue(valueCapturer.SetLongVector);
            // On failure HandleErrors is still called, but null is returned explicitly rather than
            // its result.
            if (!EDBLayout_GetBoardBendDefs(EDBHandle, captureReturn))
            {
                HandleErrors<IList<BoardBendDef>>(null, null);
                return null;
            }
            return GetIListTFromPrimValueCapturer<BoardBendDef>(valueCapturer);
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBLayout_FindBoardBendDefsByZonePrim(IntPtr hLayout, IntPtr zonePrimHdl, SetLongVectorReturnValue lvecRetFunc);
        public IList<BoardBendDef> FindBoardBendDefsByZonePrim(Primitive.Primitive zonePrimitive)
        {
            NonNullReturnValueCapturer valueCapturer = new NonNullReturnValueCapturer();
            SetLongVectorReturnValue captureReturn = new SetLongVectorReturnValue(valueCapturer.SetLongVector);
            // zonePrimitive must not be null, since its handle is read; the matching definitions
            // come back through the same long-vector callback.
            if (!EDBLayout_FindBoardBendDefsByZonePrim(EDBHandle, zonePrimitive.EDBHandle, captureReturn))
            {
                HandleErrors<IList<BoardBendDef>>(null, null);
                return null;
            }
            return GetIListTFromPrimValueCapturer<BoardBendDef>(valueCapturer);
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBLayout_SynchronizeBendManager(IntPtr hPrm);
        public bool SynchronizeBendManager()
        {
            return HandleErrors(EDBLayout_SynchronizeBendManager(EDBHandle));
        }

        /// <summary>
        /// Used only by the finalizer above.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern private void EDBLayout_Cleanup(IntPtr lytHdl);
    }
}
