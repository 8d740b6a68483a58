using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Melmedex.Prireza.CoreDotNet;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Class to implement product LayerMap in SiWave System
    /// </summary>
    public class LayerMap : ObjBase, ILayerMapReadOnly
    {
        #region API methods

        /// <summary>
        /// Function for Create
        /// </summary>
        /// <param name="uniqueDirection">defined in dll</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayerMap_Create(UniqueDirection uniqueDirection);

        /// <summary>
        /// Function for Delete
        /// </summary>
        /// <param name="hdl">defined in dll</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayerMap_Delete(IntPtr hdl);

        /// <summary>
        /// Function for Clear
        /// </summary>
        /// <param name="hdl">defined in dll</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayerMap_Clear(IntPtr hdl);

        /// <summary>
        /// Function for SetMapping
        /// </summary>
        /// <param name="hdl">defined in dll</param>
        /// <param name="fromLayerId">defined in dll</param>
        /// <param name="toLayerId">defined in dll</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayerMap_SetMapping(IntPtr hdl, int fromLayerId, int toLayerId);

        /// <summary>
        /// Function for GetMappingsForward
        /// </summary>
        /// <param name="hdl">defined in dll</param>
        /// <param name="fromLayerId">defined in dll</param>
        /// <param name="lvecRetFunc">defined in dll</param>
        /// <returns>bool</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayerMap_GetMappingsForward(IntPtr hdl, int fromLayerId,
            ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

        /// <summary>
        /// Function for GetMappingsBackward
        /// </summary>
        /// <param name="hdl">defined in dll</param>
        /// <param name="toLayerId">defined in dll</param>
        /// <param name="lvecRetFunc">defined in dll</param>
        /// <returns>bool</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayerMap_GetMappingsBackward(IntPtr hdl, int toLayerId,
            ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

        #endregion

        /// <summary>
        /// Construct a LayerMap class object
        /// </summary>
        internal LayerMap(IntPtr hdl) : base(hdl)
        {
            // Borrowed handle. The finalizer skips deleting it because the native object belongs
            // elsewhere.
            this.IsOwner = false;
            HandleErrors();
        }

        /// <summary>
        /// Create a LayerMap
        /// </summary>
        /// <param name="uniqueDirection">the direction in which mappings are unique</param>
        public LayerMap(UniqueDirection uniqueDirection)
        {
            // The uniqueDirection value is fixed at creation. It decides whether SetMapping keeps
            // mappings unique forward or backward, so it cannot be changed afterwards.
            this.EDBHandle = EDBLayerMap_Create(uniqueDirection);
            this.IsOwner = true;
            HandleErrors();
        }

        /// <summary>
        /// The native map is freed only through this finalizer, and only when this wrapper created
        /// it.
        /// </summary>
        ~LayerMap()
        {
            if (this.IsOwner)
            {
                EDBLayerMap_Delete(this.EDBHandle);
            }
        }

        /// <summary>
        /// Clears the mapping
        /// </summary>
        private void Clear()
        {
            // Read-only maps reject Clear before any native call, so the native state is left
            // untouched.
            ThrowIfRO();
            EDBLayerMap_Clear(this.EDBHandle);
            HandleErrors();
        }

        /// <summary>
        /// Maps layer from fromLayerId to toLayerId
        /// </summary>
        /// <param name="fromLayerId">from layer id</param>
        /// <param name="toLayerId">to layer id</param>
        /// <returns>true if the mapping was set successfully, otherwise false</returns>
        public bool SetMapping(int fromLayerId, int toLayerId)
        {
            // The read-only check comes before the native call. A rejected mapping on a read-only
            // map throws instead of returning false.
            ThrowIfRO();
            return HandleErrors(EDBLayerMap_SetMapping(this.EDBHandle, fromLayerId, toLayerId));
        }

        /// <summary>
        /// Returns all the to layer ids mapped from given from layer id
        /// </summary>
        /// <param name="fromLayerId">from layer id</param>
        /// <returns>list of to layer ids</returns>
        public IList<int> GetMappingsForward(int fromLayerId)
        {
            // An empty list is returned when the native lookup fails or finds nothing. Callers
            // cannot tell those two cases apart.
            List<int> retVal = new List<int>();
            var retfunc = new NonNullReturnValueCapturer();
            // The native side reports results through the callback into retfunc. Results are read
            // only after the call returns true.
            if (EDBLayerMap_GetMappingsForward(this.EDBHandle, fromLayerId, retfunc.SetLongVector))
            {
                foreach (object lay_id in retfunc.LongVectorAsObjectList)
                {
                    // Native ids arrive as a long vector and are narrowed to int here.
                    // Convert.ToInt32 throws OverflowException for an id outside the int range.
                    retVal.Add(System.Convert.ToInt32(lay_id));
                }
            }
            return HandleErrors(retVal);
        }

        /// <summary>
        /// Returns all the from layer ids mapped from given to layer id
        /// </summary>
        /// <param name="toLayerId">to layer id</param>
        /// <returns>list of from layer ids</returns>
        public IList<int> GetMappingsBackward(int toLayerId)
        {
            // Same contract as the forward lookup, keyed by the target layer. Several source
            // layers may map to one target.
            List<int> retVal = new List<int>();
            var retfunc = new NonNullReturnValueCapturer();
            // Results come back through the callback and are read only when the native call
            // reports success.
            if (EDBLayerMap_GetMappingsBackward(this.EDBHandle, toLayerId, retfunc.SetLongVector))
            {
                foreach (object lay_id in retfunc.LongVectorAsObjectList)
                {
                    retVal.Add(System.Convert.ToInt32(lay_id));
                }
            }
            return HandleErrors(retVal);
        }
    }
}
