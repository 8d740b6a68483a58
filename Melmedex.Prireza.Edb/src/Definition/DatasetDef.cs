using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Dataset definition class
    /// </summary>
    public class DatasetDef : DefinitionObj
    {
        /// <summary>
        /// The handle comes straight from the native create or find call and may be zero when
        /// nothing was created or found; HandleErrors decides whether the wrapper is returned.
        /// </summary>
        internal DatasetDef(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        /// The native object is released only when UseEDBCppImpl is set; otherwise the finalizer
        /// leaves the handle alone.
        /// </summary>
        ~DatasetDef()
        {
            if (UseEDBCppImpl)
            {
                EDBDatasetDef_Cleanup(EDBHandle);
            }
        }

        /// <inheritdoc cref="DefinitionObj.GetDefinitionObjType"/>
        public override DefinitionObjType GetDefinitionObjType()
        {
            return DefinitionObjType.DatasetDef;
        }

        /// <summary>
        /// Delete the dataset definition
        /// </summary>
        /// <returns>true if deleted successfully, false otherwise</returns>
        /// <remarks>Please use the facade method <see cref="Database.RemoveDatasetDef(string)"/> in Database instead.</remarks>
        private bool Delete()
        {
            // Private: removal goes through the Database facade, which keeps its own bookkeeping
            // in step with the native delete.
            return HandleErrors(EDBDatasetDef_Delete(EDBHandle));
        }

        #region API

        /// <summary>
        /// Create a dataset definition with given name
        /// </summary>
        /// <param name="database">database to create the dataset definition</param>
        /// <param name="name">name of the definition</param>
        /// <returns>dataset definition if created successfully or found a dataset definition with same name, null otherwise</returns>
        /// <remarks>Please use the facade method <see cref="Database.AddDatasetDef(string)"/> in Database instead.</remarks>
        public static DatasetDef Create(Database database, String name)
        {
            // A wrapper is built around whatever handle comes back, so a failed native create
            // still yields an object until HandleErrors screens it.
            return HandleErrors<DatasetDef>(new DatasetDef(EDBDatasetDef_Create(database.EDBHandle, name)));
        }

        /// <summary>
        /// Find dataset definition with given name in the database
        /// </summary>
        /// <param name="database">database to find the dataset definition</param>
        /// <param name="name">dataset name</param>
        /// <returns>dataset definition with given name, null if no match found</returns>
        /// <remarks>Please use the facade method <see cref="Database.FindDatasetDef(string)"/> in Database instead.</remarks>
        public static DatasetDef FindByName(Database database, String name)
        {
            // A name with no match still produces a wrapper over the returned handle; HandleErrors
            // is what turns that case into the documented null.
            return HandleErrors<DatasetDef>(new DatasetDef(EDBDatasetDef_FindByName(database.EDBHandle, name)));
        }

        /// <inheritdoc cref="DefinitionObj.GetName"/>
        public override string GetName()
        {
            // The capturer receives the string through a callback during the native call, so it
            // must stay alive until the call returns.
            NonNullReturnValueCapturer str = new NonNullReturnValueCapturer();
            EDBDatasetDef_GetName(EDBHandle, str.AsciiStringSetter());

            return HandleErrors<String>(str.StringReturnValue);
        }

        /// <summary>
        /// Set the name of the dataset definition
        /// </summary>
        /// <param name="name">new name</param>
        /// <returns>true if setting value is successful, false otherwise</returns>
        private bool SetName(String name)
        {
            return HandleErrors(EDBDatasetDef_SetName(EDBHandle, name));
        }

        /// <summary>
        /// Get the data points of dataset
        /// </summary>
        /// <returns>data points</returns>
        /// <remarks>Please use the facade method <see cref="GEDatasetDef.DataPoints"/> in GEDatasetDef instead.</remarks>
        public IList<PointData> GetData()
        {
            // Each capturer is filled by its callback during EDBDatasetDef_GetData; the vectors
            // are read only after the call has returned.
            NonNullReturnValueCapturer xs = new NonNullReturnValueCapturer();
            NonNullReturnValueCapturer ys = new NonNullReturnValueCapturer();
            int count = 0;
            List<PointData> res = new List<PointData>();

            // If the native call fails, the list stays empty, but it is still passed through
            // HandleErrors so the failure is reported.
            if(EDBDatasetDef_GetData(EDBHandle, xs.SetDoubleVector, ys.SetDoubleVector, ref count))
            {
                // The loop trusts count from the native side and assumes both captured vectors
                // hold at least that many entries; with 3 points, count is 3 and indices 0 to 2
                // are read.
                for(int i = 0; i < count; i++)
                {
                    res.Add(new PointData(new Value(xs.DoubleVectorReturnValue[i]), new Value(ys.DoubleVectorReturnValue[i])));
                }
            }
            return HandleErrors<List<PointData>>(res);
        }

        /// <summary>
        /// Set the data points of dataset
        /// </summary>
        /// <param name="dataPoints">data points</param>
        /// <returns>true if setting value is successful, false otherwise</returns>
        /// <remarks>Please use the facade method <see cref="GEDatasetDef.DataPoints"/> in GEDatasetDef instead.</remarks>
        public bool SetData(IList<PointData> dataPoints)
        {
            // An empty list is refused before anything reaches the native layer, so an existing
            // dataset can never be cleared this way.
            if(dataPoints.Count() <= 0)
            {
                return HandleErrors(false);
            }

            double[] xs = new double[dataPoints.Count()];
            double[] ys = new double[dataPoints.Count()];
            int validCnt = 0;
            // Only points whose X and Y both resolve to plain doubles are copied, packed in order
            // from index zero.
            foreach(var point in dataPoints)
            {
                if(point.X.IsDouble() && point.Y.IsDouble())
                {
                    xs[validCnt] = point.X.ToDouble();
                    ys[validCnt] = point.Y.ToDouble();
                    ++validCnt;
                }
            }
            // One unresolvable point rejects the whole set, so the dataset is never partly
            // written. With 4 points and 1 bad, validCnt is 3 and false is returned.
            if(validCnt < dataPoints.Count())
            {
                return HandleErrors(false);
            }
            // This is reached only when every point is valid, so validCnt equals the count and
            // both arrays are completely filled.
            return HandleErrors<bool>(EDBDatasetDef_SetData(EDBHandle, xs, ys, dataPoints.Count()));
        }

        /// <summary>
        /// Whether current dataset definition has the same value as other's.
        /// </summary>
        /// <param name="otherDatasetDef">other dataset definition</param>
        /// <returns>true if they have same value, false otherwise</returns>
        public bool IsSameAs(DatasetDef otherDatasetDef)
        {
            // Values are compared natively, not by handle identity; otherDatasetDef must not be
            // null.
            return HandleErrors(EDBDatasetDef_IsSameAs(EDBHandle, otherDatasetDef.EDBHandle));
        }

        #endregion

        #region DLL APIs

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_Create")]
        private static extern IntPtr EDBDatasetDef_Create(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] String name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_FindByName")]
        private static extern IntPtr EDBDatasetDef_FindByName(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] String name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_Delete")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBDatasetDef_Delete(IntPtr hDatasetDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_GetName")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBDatasetDef_GetName(IntPtr hDatasetDef, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_SetName")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBDatasetDef_SetName(IntPtr hDatasetDef, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_GetData")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDatasetDef_GetData(IntPtr hDatasetDef, Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetDoubleVectorReturnValue x, Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetDoubleVectorReturnValue y, ref int cnt);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_SetData")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDatasetDef_SetData(IntPtr hDatasetDef, double[] xs, double[] ys, int size);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_Cleanup")]
        private static extern void EDBDatasetDef_Cleanup(IntPtr hDatasetDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDatasetDef_IsSameAs")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBDatasetDef_IsSameAs(IntPtr hDatasetDef, IntPtr hOtherDatasetDef);
        #endregion
    }
}
