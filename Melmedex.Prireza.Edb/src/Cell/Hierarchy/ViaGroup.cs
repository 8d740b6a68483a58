using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Geometry;
using static Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass;
using static Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.Edb.Cell;

namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    /// <summary>
    /// Represents a group of vias in a layout. This class extends the Group class,
    /// providing specific functionality for managing and manipulating groups of vias
    /// on PCB layouts. It encapsulates native method invocations for via group operations,
    /// leveraging interop services to interface with the underlying native library.
    /// </summary>
    public class ViaGroup : Group
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBViaGroup_Create(IntPtr lyt, IntPtr[] primitivePtrs, int size, bool viasArePersistent, 
            CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBViaGroup_FindByName(IntPtr lyt, [MarshalAs(UnmanagedType.LPStr)] string n);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBViaGroup_GetOutline(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern void EDBViaGroup_GetConductorPercentage(IntPtr lyr, ref double tk);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBViaGroup_IsPersistent(IntPtr hdl);

        /// <summary>
        /// Every construction checks for a pending native error. A failed lookup such as FindByName
        /// is therefore reported when the wrapper is built.
        /// </summary>
        internal ViaGroup(IntPtr hdl) : base(hdl)
        {
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Creates a new collection of ViaGroup instances by interfacing with an external native method.
        /// This method processes the provided primitives, converting them to their handles, and then
        /// invokes the native method to create via groups. It collects the results in a managed list,
        /// each element being a ViaGroup instance, which represents the created groups in the source layout.
        /// </summary>
        /// <param name="layout">The layout in which the via groups are created. It provides the context for the group creation.</param>
        /// <param name="primitives">A list of primitives from which the via groups are derived. These primitives are converted to their native handles for the operation.</param>
        /// <param name="persistent">Indicates whether the created via groups should be persistent.</param>
        /// <returns>A list of ViaGroup objects, each representing a group of vias created from the provided primitives.</returns>
        public static IList<ViaGroup> Create(Layout layout,
            IList<Primitive.Primitive> primitives, bool persistent)
        {
            var viaGroups = new List<ViaGroup>();
            var lvecRet = new NonNullReturnValueCapturer();
            // The delegate is kept in a local so it stays alive for the whole native call that
            // invokes it.
            var lvecRetFunc = new CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue(lvecRet.SetLongVector);

            // Handles are copied in list order. An empty list passes a zero-length array and size
            // 0.
            var prims = new IntPtr[primitives.Count()];
            int i = 0;
            foreach (var prim in primitives)
            { 
                prims[i++] = prim.EDBHandle;
            }
            // Created group handles come back through the callback into lvecRet, not as a return
            // value. They are valid to read only after this call returns.
            EDBViaGroup_Create(layout.EDBHandle, prims, prims.Count(), persistent, lvecRetFunc);
            var viagroupHdls = lvecRet.LongVectorAsObjectList;
            foreach (var It in viagroupHdls)
            {
                // Each handle arrives as a long and is turned back into an IntPtr. This gives one
                // wrapper per returned handle, or an empty list when none are returned.
                viaGroups.Add(new ViaGroup(new IntPtr((long)It)));
            }
            return EDBExceptionThrowingClass.HandleErrors(viaGroups);
        }

        /// <summary>
        /// Retrieves a ViaGroup instance by searching for the specified name within a given layout.
        /// This method invokes a native method from an external library to find a via group by name 
        /// and wraps the result in a managed ViaGroup object. It handles errors that might occur during
        /// the native method invocation as part of its operation flow.
        /// </summary>
        /// <param name="layout">The layout in which to search for the via group. It must not be null.</param>
        /// <param name="name">The unique name of the via group to find within the layout. It should uniquely identify the via group.</param>
        /// <returns>A ViaGroup instance wrapping the handle returned for the specified name in the layout.</returns>
        public static ViaGroup FindByName(Layout layout, string name)
        {
            var viaGroup = new ViaGroup(EDBViaGroup_FindByName(layout.EDBHandle, name));
            return EDBExceptionThrowingClass.HandleErrors(viaGroup);
        }

        /// <summary>
        /// Retrieves the outline of the via group as a PolygonData object.
        /// This method interacts with an external library through P/Invoke to obtain
        /// the geometric outline of the via group. The outline represents the boundary
        /// of the via group and is returned as a managed representation encapsulating
        /// the polygon data necessary for geometric operations and analysis.
        /// </summary>
        /// <returns>A PolygonData object that defines the outline of the via group.</returns>
        public PolygonData GetOutline()
        {
            var polyDat = new PolygonData(EDBViaGroup_GetOutline(EDBHandle));
            return EDBExceptionThrowingClass.HandleErrors(polyDat);
        }

        /// <summary>
        /// Retrieves the conductor percentage of the via group from an external library.
        /// This operation interacts with the native method EDBViaGroup_GetConductorPercentage, passing a handle and retrieving the value via a reference parameter, which is updated by the native code.
        /// If the method call causes an error, the operation will handle errors as specified by the EDBExceptionThrowingClass.HandleErrors method.
        /// </summary>
        /// <returns>A double representing the conductor percentage within the via group, or -1 if the native code did not set it.</returns>
        public double GetConductorPercentage()
        {
            // Starts at -1 so that a value left unset by the native call is returned as -1.
            double cp = -1d;
            EDBViaGroup_GetConductorPercentage(EDBHandle, ref cp);
            return EDBExceptionThrowingClass.HandleErrors(cp);
        }

        /// <summary>
        /// Determines whether the via group is persistent.
        /// This method interfaces with the native library to query the persistent status of the via group.
        /// </summary>
        /// <returns>True if the via group is persistent; otherwise, false.</returns>
        public bool IsPersistent()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBViaGroup_IsPersistent(EDBHandle));
        }
    }
}
