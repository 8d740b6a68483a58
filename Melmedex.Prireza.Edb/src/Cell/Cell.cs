/*
 * Wraps a native cell handle from the EDBCWrapper library in a managed Cell. Static factories
 * create or look up cells in a Database, and instance methods pass the inherited EDBHandle to
 * Cdecl P/Invoke entry points. Each public member sends its result, or nothing for void calls,
 * through EDBExceptionThrowingClass.HandleErrors before returning. Strings and integer vectors
 * come back through setter delegates from a NonNullReturnValueCapturer, which is read after the
 * native call. Simulation setups are read by walking a native iterator that is released once the
 * walk ends, and HFSS extent and temperature settings cross the boundary as long by-ref argument
 * lists whose Value fields are converted with the cell's variable server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.Edb.Geometry;

namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Instances are built only from a raw native handle through the internal constructor, so
    /// callers get cells from Create, FindByName, FindById, CutOut or other wrappers in the same
    /// assembly. All state lives on the native side behind the handle kept by ObjBase.
    /// </summary>
    public class Cell : ObjBase
    {
        #region Marshaled Functions

        /// <summary>
        /// The cell type crosses as a 4-byte integer (I4) and the name as an ANSI LPStr, so names
        /// are limited to what the ANSI code page can represent. The native side returns a raw cell
        /// handle.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBCell_Create(IntPtr hdb, [MarshalAs(UnmanagedType.I4)] CellType ct, 
                [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBCell_FindByName(IntPtr hdb, [MarshalAs(UnmanagedType.I4)] CellType ct, 
                [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBCell_FindById(IntPtr hdb, [MarshalAs(UnmanagedType.I4)] CellType ct, int cellID);

        /// <summary>
        /// Each bool return and bool argument in this region is marshaled as one byte (I1). Without
        /// this, the default P/Invoke bool marshaling would read a 4-byte Win32 BOOL and could
        /// misread the native value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_Delete(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBCell_GetVariableServer(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBCell_GetLayout(IntPtr hcell,
                [MarshalAs(UnmanagedType.I1)] bool flattened);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBCell_GetDatabase(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_IsFootprint(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_IsBlackBox(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_SetBlackBox(IntPtr hcell, [MarshalAs(UnmanagedType.I1)] bool isBlackBox);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GetSuppressPads(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_SetSuppressPads(IntPtr hcell, [MarshalAs(UnmanagedType.I1)] bool suppress);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GetAntiPadsAlwaysOn(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_SetAntiPadsAlwaysOn(IntPtr hcell, [MarshalAs(UnmanagedType.I1)] bool on);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_IsSymFootprint(IntPtr hcell);

        /// <summary>
        /// The name is not returned as a pointer. The native side hands it to the supplied
        /// delegate, and the bool reports whether the call succeeded.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GetName(IntPtr hcell, MarshalUtil.SetAsciiStringReturnValue name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_SetName(IntPtr hcell, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GetProductProperty(IntPtr hcell, ProductId productId, 
                int attributeId, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_SetProductProperty(IntPtr hcell, ProductId productId,
                int attributeId, [MarshalAs(UnmanagedType.LPStr)] string property);

        /// <summary>
        /// The IDs arrive through a delegate that receives a vector of long values. These are
        /// converted to int in GetProductPropertyIds.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GetProductPropertyIds(IntPtr hcell, ProductId productId, SetLongVectorReturnValue lvecRetFunc);

        /// <summary>
        /// Both net arrays go with explicit counts, because a managed array marshaled as IntPtr[]
        /// carries no length to the native side. A null array goes with a count of 0.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBCell_CutOut(IntPtr hcell, IntPtr[] netsInc, int netsIncCnt, IntPtr[] netsClip,
                int netsClipCnt, IntPtr polydataHdl, [MarshalAs(UnmanagedType.I1)]bool cleanClipping);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_AddSimulationSetup(IntPtr hcell, [MarshalAs(UnmanagedType.LPStr)] string simSetupName,
                SimulationSetupType type, [MarshalAs(UnmanagedType.LPStr)] string simSetupInfo);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_DeleteSimulationSetup(IntPtr hcell, [MarshalAs(UnmanagedType.LPStr)] string simSetupName);

        /// <summary>
        /// Together with the next three imports, this forms an iterator protocol. Begin returns an
        /// iterator handle, Get reads the current setup and returns false when none is left, Next
        /// advances, and DeleteSimulationSetupItr releases the handle.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBCell_BeginSimulationSetup(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBCell_NextSimulationSetup(IntPtr hcell, IntPtr itr);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GetSimulationSetup(IntPtr hcell, IntPtr itr, MarshalUtil.SetAsciiStringReturnValue name, 
                ref SimulationSetupType type, MarshalUtil.SetAsciiStringReturnValue data);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBCell_DeleteSimulationSetupItr(IntPtr itr);

        /// <summary>
        /// All 21 outputs are positional by-ref arguments. The order must match the native
        /// signature and the Set counterpart exactly, or values land in the wrong fields. Polygons
        /// and the operating frequency come back as raw handles, and the managed caller wraps them.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GetHfssExtentInfo(IntPtr hCell, [MarshalAs(UnmanagedType.I1)] ref bool useRad,
            ref HFSSExtentInfoType extType, ref OpenRegionType opType, ref IntPtr poly, ref HFSSExtentInfoType dielExtType,
            ref IntPtr dielPoly, ref double dielExtSize, [MarshalAs(UnmanagedType.I1)] ref bool dielExtPer, [MarshalAs(UnmanagedType.I1)] ref bool useUserDiel, [MarshalAs(UnmanagedType.I1)] ref bool truncateAtGnd,
            ref double abHorExtSize, [MarshalAs(UnmanagedType.I1)] ref bool abHorExtSizePer, ref double abPosZExtSize, [MarshalAs(UnmanagedType.I1)] ref bool abPosZExtSizePer,
            ref double abNegZExtSize, [MarshalAs(UnmanagedType.I1)] ref bool abNegZExtSizePer, [MarshalAs(UnmanagedType.I1)] ref bool SyncAbZ, [MarshalAs(UnmanagedType.I1)] ref bool useXYDataExtentForVerticalExpansion, [MarshalAs(UnmanagedType.I1)] ref bool isPMLVisible, ref IntPtr opFreq, ref double radLevel);

        /// <summary>
        /// The argument order mirrors EDBCell_GetHfssExtentInfo, so the values read by
        /// GetHFSSExtentInfo can be written back field for field.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_SetHfssExtentInfo(IntPtr hCell, [MarshalAs(UnmanagedType.I1)] bool useRad,
            HFSSExtentInfoType extType, OpenRegionType orType, IntPtr poly, HFSSExtentInfoType dielExtType,
            IntPtr dielPoly, double dielExtSize, [MarshalAs(UnmanagedType.I1)] bool dielExtPer, [MarshalAs(UnmanagedType.I1)] bool useUserDiel, [MarshalAs(UnmanagedType.I1)] bool truncateAtGnd,
            double abHorExtSize, [MarshalAs(UnmanagedType.I1)] bool abHorExtSizePer, double abPosZExtSize, [MarshalAs(UnmanagedType.I1)] bool abPosZExtSizePer,
            double abNegZExtSize, [MarshalAs(UnmanagedType.I1)] bool abNegZExtSizePer, [MarshalAs(UnmanagedType.I1)] bool SyncAbZ, [MarshalAs(UnmanagedType.I1)] bool useXYDataExtentForVerticalExpansion, [MarshalAs(UnmanagedType.I1)] bool isPMLVisible, IntPtr opFreq, double radLevel);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GetTemperatureSettings(IntPtr hCell, [MarshalAs(UnmanagedType.I1)] ref bool includeTemp,
            [MarshalAs(UnmanagedType.I1)] ref bool eenableFeedback, ref IntPtr temperature);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_SetTemperatureSettings(IntPtr hCell, [MarshalAs(UnmanagedType.I1)] bool includeTemp,
            [MarshalAs(UnmanagedType.I1)] bool eenableFeedback, IntPtr temperature);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_Validate(IntPtr hcell, [MarshalAs(UnmanagedType.LPStr)] string simulationSetupName);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBCell_GenerateAutoHFSSRegions(IntPtr hCell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBCell_GenerateViaSmartBox(IntPtr hCell, [MarshalAs(UnmanagedType.LPStr)] string netName, SetLongVectorReturnValue strRetFunc);

        /// <summary>
        /// The design mode crosses as a plain int with no enum mapping. SetDesignMode passes any
        /// int straight through.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBCell_GetDesignMode(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern void EDBCell_SetDesignMode(IntPtr hcell, int mode);

        #endregion

        #region Constructors
        /// <summary>
        /// The handle is stored without a zero check. Callers decide how an IntPtr.Zero from a
        /// failed lookup is handled.
        /// </summary>
        internal Cell(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// The native handle is wrapped as returned, and the new Cell, not the raw handle, is what
        /// HandleErrors receives and returns.
        /// </summary>
        public static Cell Create(Database database, CellType cellType, string cellName) =>
            EDBExceptionThrowingClass.HandleErrors(new Cell(EDBCell_Create(database.EDBHandle, cellType, cellName)));

        /// <summary>
        /// This follows the same pattern as Create. The lookup is scoped by cell type as well as by
        /// name, so a name that exists under a different CellType is not matched.
        /// </summary>
        public static Cell FindByName(Database database, CellType cellType, string cellName) =>
            EDBExceptionThrowingClass.HandleErrors(new Cell(EDBCell_FindByName(database.EDBHandle, cellType, cellName)));

        public static Cell FindById(Database database, CellType cellType, int id) =>
            EDBExceptionThrowingClass.HandleErrors(new Cell(EDBCell_FindById(database.EDBHandle, cellType, id)));
        #endregion

        public bool Delete() => EDBExceptionThrowingClass.HandleErrors(EDBCell_Delete(EDBHandle));

        /// <summary>
        /// This passes false for the flattened flag. GetFlattenedLayout below is the same call with
        /// true.
        /// </summary>
        public Layout GetLayout() => EDBExceptionThrowingClass.HandleErrors(new Layout(EDBCell_GetLayout(EDBHandle, false)));

        public Layout GetFlattenedLayout() => EDBExceptionThrowingClass.HandleErrors(new Layout(EDBCell_GetLayout(EDBHandle, true)));

        public Database GetDatabase() => EDBExceptionThrowingClass.HandleErrors(new Database(EDBCell_GetDatabase(EDBHandle)));

        public bool IsFootprint() => EDBExceptionThrowingClass.HandleErrors(EDBCell_IsFootprint(EDBHandle)); 

        public bool IsBlackBox() => EDBExceptionThrowingClass.HandleErrors(EDBCell_IsBlackBox(EDBHandle));

        public bool SetBlackBox(bool isBlackBox) => EDBExceptionThrowingClass.HandleErrors(EDBCell_SetBlackBox(EDBHandle, isBlackBox));

        public bool GetSuppressPads() => EDBExceptionThrowingClass.HandleErrors(EDBCell_GetSuppressPads(EDBHandle));

        public bool SetSuppressPads(bool suppress) => EDBExceptionThrowingClass.HandleErrors(EDBCell_SetSuppressPads(EDBHandle, suppress));

        public bool SetAntiPadsAlwaysOn(bool on) => EDBExceptionThrowingClass.HandleErrors(EDBCell_SetAntiPadsAlwaysOn(EDBHandle, on));

        public bool GetAntiPadsAlwaysOn() => EDBExceptionThrowingClass.HandleErrors(EDBCell_GetAntiPadsAlwaysOn(EDBHandle));

        public bool IsSymbolicFootprint() => EDBExceptionThrowingClass.HandleErrors(EDBCell_IsSymFootprint(EDBHandle));

        /// <summary>
        /// The capturer supplies a setter delegate. The native call fills it, and the string is
        /// read back only after the call returns.
        /// </summary>
        public string GetName()
        {
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            EDBCell_GetName(EDBHandle, capturer.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue);
        }

        public bool SetName(string name) => EDBExceptionThrowingClass.HandleErrors(EDBCell_SetName(EDBHandle, name));

        /// <summary>
        /// The native setter returns nothing, so the parameterless HandleErrors overload runs after
        /// the call in place of wrapping a result.
        /// </summary>
        public void SetDesignMode(int mode) 
        { 
            EDBCell_SetDesignMode(EDBHandle, mode);
            EDBExceptionThrowingClass.HandleErrors(); 
        }

        public int GetDesignMode()
        {
            // The mode is stored before HandleErrors runs, so the returned value is the one the
            // native call produced.
            int designMode = EDBCell_GetDesignMode(EDBHandle);

            EDBExceptionThrowingClass.HandleErrors(); 
            return designMode;
        }
        public VariableServer GetVariableServer() => 
            EDBExceptionThrowingClass.HandleErrors(new VariableServer(EDBCell_GetVariableServer(EDBHandle)));

        /// <summary>
        /// Converts both net lists to handle arrays, calls the native cut-out, and wraps the
        /// returned handle as a new Cell. A null or empty list becomes a null array with count 0,
        /// and a null clipping polygon becomes IntPtr.Zero. cleanClipping defaults to true.
        /// </summary>
        public Cell CutOut(IList<Net> netsToInclude, IList<Net> netsToClip, PolygonData clippingPolygon, bool cleanClipping = true)
        {
            IntPtr[] netInclArr = null;
            if (netsToInclude != null && netsToInclude.Count() > 0)
            {
                netInclArr = new IntPtr[netsToInclude.Count()];
                int i = 0;
                foreach (Net net in netsToInclude)
                {
                    // A null entry becomes IntPtr.Zero in its own slot, so positions and the count
                    // are kept. For example, [netA, null, netB] becomes [hA, 0, hB] with count 3.
                    netInclArr[i] = net == null ? IntPtr.Zero : net.EDBHandle;
                    i++;
                }
            }

            IntPtr[] netClipArr = null;
            if (netsToClip != null && netsToClip.Count() > 0)
            {
                netClipArr = new IntPtr[netsToClip.Count()];
                int i = 0;
                foreach (Net net in netsToClip)
                {
                    netClipArr[i] = net == null ? IntPtr.Zero : net.EDBHandle;
                    i++;
                }
            }

            // Each count comes from the array that was actually built, so a null array always
            // pairs with 0 and never with the original list's count.
            IntPtr hCell = EDBCell_CutOut(EDBHandle, netInclArr, netInclArr == null ? 0 : netInclArr.Count(), netClipArr,
                netClipArr == null ? 0 : netClipArr.Count(), clippingPolygon == null ? IntPtr.Zero : clippingPolygon.EDBHandle, cleanClipping);

            // The clipping polygon goes to HandleErrors in a list alongside the new Cell. A null
            // polygon is still placed in that list as a null element.
            return EDBExceptionThrowingClass.HandleErrors(new Cell(hCell), new List<object>{clippingPolygon});
        }

        /// <summary>
        /// The out string is assigned from the capturer whether or not the native call succeeds.
        /// Callers should check the returned bool before trusting property.
        /// </summary>
        public bool GetProductProperty(ProductId productId, int attributeId, out string property)
        {
            NonNullReturnValueCapturer returnValueCapturer = new NonNullReturnValueCapturer();
            bool retval = EDBCell_GetProductProperty(EDBHandle, productId, attributeId, returnValueCapturer.AsciiStringSetter());
            property = returnValueCapturer.StringReturnValue;

            return EDBExceptionThrowingClass.HandleErrors(retval);
        }

        public bool SetProductProperty(ProductId productId, int attributeId, string property) => 
            EDBExceptionThrowingClass.HandleErrors(EDBCell_SetProductProperty(EDBHandle, productId, attributeId, property));

        /// <summary>
        /// The native side fills a long vector through the capturer's SetLongVector delegate. Each
        /// boxed element is converted with Convert.ToInt32, which throws OverflowException for a
        /// value outside the int range. If the native call returns false, an empty list is
        /// returned.
        /// </summary>
        public IEnumerable<int> GetProductPropertyIds(ProductId productId)
        {
            List<int> propIdsAtInt = new List<int>();
            NonNullReturnValueCapturer returnValueCapturer = new NonNullReturnValueCapturer();
            SetLongVectorReturnValue setLongVectorReturnValue = returnValueCapturer.SetLongVector;

            if (EDBCell_GetProductPropertyIds(EDBHandle, productId, setLongVectorReturnValue))
            {
                foreach (object o in returnValueCapturer.LongVectorAsObjectList)
                    propIdsAtInt.Add(Convert.ToInt32(o));
            }

            return EDBExceptionThrowingClass.HandleErrors(propIdsAtInt);
        }

        /// <summary>
        /// Sends the setup to the native side as its name, its setup type and an XML serialization
        /// from ToXML.
        /// </summary>
        public bool AddSimulationSetup(SimulationSetup simulationSetup)
        {
            // When IsNull reports true, no native call is made and false goes through
            // HandleErrors.
            if (simulationSetup.IsNull())
                return EDBExceptionThrowingClass.HandleErrors(false);

            return EDBExceptionThrowingClass.HandleErrors(EDBCell_AddSimulationSetup(EDBHandle, simulationSetup.GetName(), simulationSetup.GetType(), simulationSetup.ToXML()));
        }

        public bool DeleteSimulationSetup(string name) => EDBExceptionThrowingClass.HandleErrors(EDBCell_DeleteSimulationSetup(EDBHandle, name));

        /// <summary>
        /// Every read of this property walks the native iterator from the start and returns a fresh
        /// list. Later native changes do not show up in a list already returned.
        /// </summary>
        public IEnumerable<SimulationSetup> SimulationSetups
        {
            get
            {
                List<SimulationSetup> retVal = new List<SimulationSetup>();
                IntPtr itr = EDBCell_BeginSimulationSetup(EDBHandle);
                while (true)
                {
                    // C# requires ref arguments to be definitely assigned, so kHFSS is only an
                    // initial value that the native call overwrites.
                    SimulationSetupType simType = SimulationSetupType.kHFSS;
                    // New capturers are created on each pass so a string from the previous setup
                    // cannot carry over into this one.
                    NonNullReturnValueCapturer simNameHandle = new NonNullReturnValueCapturer();
                    NonNullReturnValueCapturer simSetupHandle = new NonNullReturnValueCapturer();
                    // A false return ends the walk. For a cell with no setups, this happens on the
                    // first pass and the list stays empty.
                    if (!EDBCell_GetSimulationSetup(EDBHandle, itr, simNameHandle.AsciiStringSetter(), ref simType, simSetupHandle.AsciiStringSetter()))
                        break;
                    retVal.Add(SimulationSetup.Create(simNameHandle.StringReturnValue, simType, simSetupHandle.StringReturnValue));
                    // Advancing happens only after a successful read, so each setup is added once.
                    EDBCell_NextSimulationSetup(EDBHandle, itr);
                }
                // The iterator handle is released after the loop exits through the false return
                // from EDBCell_GetSimulationSetup.
                EDBCell_DeleteSimulationSetupItr(itr);

                return EDBExceptionThrowingClass.HandleErrors(retVal);
            }
        }

        /// <summary>
        /// The locals below exist because ref arguments must be definitely assigned. Their starting
        /// values never reach the result on failure: if the native call returns false, the freshly
        /// constructed HFSSExtentInfo is returned with its own defaults.
        /// </summary>
        public HFSSExtentInfo GetHFSSExtentInfo()
        {
            bool useOpenRegion = true;
            HFSSExtentInfoType extentType = HFSSExtentInfoType.BoundingBox;
            OpenRegionType openRegionType = OpenRegionType.Radiation;
            IntPtr basePolygon = IntPtr.Zero;
            HFSSExtentInfoType dielExtentType = HFSSExtentInfoType.BoundingBox;
            IntPtr dielBasePoly = IntPtr.Zero;
            double dielExtSize = 0;
            bool dielExtSizePer = true;
            bool useUserDiel = true;
            bool truncAtGnd = true;
            double abHExtSize = 0;
            bool abHExtSizePer = true;
            double abZPExtSize = 0;
            bool abZPExtSizePer = true;
            double abZNExtSize = 0;
            bool abZNExtSizePer = true;
            bool syncAbz = true;
            bool useVerticalExpansion = false;
            bool pmlVis = false;
            IntPtr opFreq = IntPtr.Zero;
            double radLevel = 10;

            // Creating the object before the call means a result exists on both paths, filled or
            // unfilled.
            HFSSExtentInfo info = new HFSSExtentInfo();

            if (EDBCell_GetHfssExtentInfo(EDBHandle, ref useOpenRegion, ref extentType, ref openRegionType, ref basePolygon, 
                ref dielExtentType, ref dielBasePoly, ref dielExtSize, ref dielExtSizePer, ref useUserDiel,
                ref truncAtGnd, ref abHExtSize, ref abHExtSizePer, ref abZPExtSize, ref abZPExtSizePer,
                ref abZNExtSize, ref abZNExtSizePer, ref syncAbz, ref useVerticalExpansion, ref pmlVis, ref opFreq, ref radLevel))
            {
                info.UseOpenRegion = useOpenRegion;
                info.ExtentType = extentType;
                info.OpenRegionType = openRegionType;
                // The raw polygon handle, IntPtr.Zero included, goes to Primitive.Primitive.Create
                // as is. The same applies to the dielectric polygon below.
                info.BasePolygon = Primitive.Primitive.Create(basePolygon);
                info.DielectricExtentType = dielExtentType;
                info.DielectricBasePolygon = Primitive.Primitive.Create(dielBasePoly);
                // Each size is paired in a Tuple with the bool flag the native side returns next
                // to it: Item1 is the number and Item2 is the flag. SetHFSSExtentInfo unpacks them
                // in that order.
                info.DielectricExtentSize = new Tuple<double, bool>(dielExtSize, dielExtSizePer);
                info.HonorUserDielectric = useUserDiel;
                info.TruncateAirBoxAtGround = truncAtGnd;
                info.AirBoxHorizontalExtent = new Tuple<double, bool>(abHExtSize, abHExtSizePer);
                info.AirBoxPositiveVerticalExtent = new Tuple<double, bool>(abZPExtSize, abZPExtSizePer);
                info.AirBoxNegativeVerticalExtent = new Tuple<double, bool>(abZNExtSize, abZNExtSizePer);
                info.SyncAirBoxVerticalExtent = syncAbz;
                info.IsPMLVisible = pmlVis;
                // The frequency comes back as a native value handle and is wrapped in a Value. The
                // radiation level is a plain double converted to a Value by explicit cast.
                info.OperatingFreq = new Value(opFreq);
                info.RadiationLevel = (Value)radLevel;
                info.UseXYDataExtentForVerticalExpansion = useVerticalExpansion;
            }

            return EDBExceptionThrowingClass.HandleErrors(info);
        }

        /// <summary>
        /// Writes every field of info back through the native setter. The tuples and OperatingFreq
        /// are dereferenced with no null checks, so they must be set, or a NullReferenceException
        /// is thrown before the native call. Null polygons become IntPtr.Zero.
        /// </summary>
        public void SetHFSSExtentInfo(HFSSExtentInfo info)
        {
            // The variable server is reached through the layout's cell.
            // OperatingFreq.GetValueHandle uses it to turn the managed Value into a native value
            // handle.
            VariableServer vs = GetLayout().GetCell().GetVariableServer();
            EDBCell_SetHfssExtentInfo(EDBHandle, info.UseOpenRegion, info.ExtentType, info.OpenRegionType, info.BasePolygon == null ? IntPtr.Zero : info.BasePolygon.EDBHandle, info.DielectricExtentType,
                 info.DielectricBasePolygon == null ? IntPtr.Zero : info.DielectricBasePolygon.EDBHandle,
                 info.DielectricExtentSize.Item1, info.DielectricExtentSize.Item2, info.HonorUserDielectric, info.TruncateAirBoxAtGround,
                 info.AirBoxHorizontalExtent.Item1, info.AirBoxHorizontalExtent.Item2, info.AirBoxPositiveVerticalExtent.Item1, info.AirBoxPositiveVerticalExtent.Item2,
                 info.AirBoxNegativeVerticalExtent.Item1, info.AirBoxNegativeVerticalExtent.Item2, info.SyncAirBoxVerticalExtent, info.UseXYDataExtentForVerticalExpansion,
                 info.IsPMLVisible, info.OperatingFreq.GetValueHandle(vs), (double)info.RadiationLevel);

            // The native setter's bool result is not passed on. This method returns nothing and
            // calls the parameterless HandleErrors after the call.
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Follows the same pattern as GetHFSSExtentInfo. On a false return, the new
        /// TemperatureSettings is returned with its own defaults, not these locals.
        /// </summary>
        public TemperatureSettings GetTemperatureSettings()
        {
            bool includeTemp = true;
            bool enableFeedBack = true;
            IntPtr tempPtr = IntPtr.Zero;
            TemperatureSettings retVal = new TemperatureSettings();

            if (EDBCell_GetTemperatureSettings(EDBHandle, ref includeTemp, ref enableFeedBack, ref tempPtr))
            {
                retVal.IncludeTempDependence = includeTemp;
                retVal.EnableThermalFeedback = enableFeedBack;
                // The temperature comes back as a native value handle and is wrapped in a Value,
                // as the operating frequency is.
                retVal.Temperature = new Value(tempPtr);
            }

            return EDBExceptionThrowingClass.HandleErrors(retVal);
        }

        /// <summary>
        /// settings.Temperature must be non-null. It is converted to a native value handle with the
        /// variable server reached through the layout's cell, as in SetHFSSExtentInfo.
        /// </summary>
        public void SetTemperatureSettings(TemperatureSettings settings)
        {
            VariableServer vs = GetLayout().GetCell().GetVariableServer();
            EDBCell_SetTemperatureSettings(EDBHandle, settings.IncludeTempDependence, settings.EnableThermalFeedback, settings.Temperature.GetValueHandle(vs));

            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// The setup is named by string, so it must match a name already added through
        /// AddSimulationSetup.
        /// </summary>
        public bool Validate(string simulationSetupName) => EDBExceptionThrowingClass.HandleErrors(EDBCell_Validate(EDBHandle, simulationSetupName));

        public bool GenerateAutoHFSSRegions() => EDBExceptionThrowingClass.HandleErrors(EDBCell_GenerateAutoHFSSRegions(EDBHandle));

        /// <summary>
        /// The native side returns a vector of longs, each treated as a polygon handle and wrapped
        /// in a new PolygonData. The cast (long)o unboxes, so each element must be a boxed long. An
        /// empty vector yields an empty list.
        /// </summary>
        public IList<PolygonData> GenerateViaSmartBox(string netName)
        {
            List<PolygonData> polydataList = new List<PolygonData>();

            NonNullReturnValueCapturer returnValueCapturer = new NonNullReturnValueCapturer();
            SetLongVectorReturnValue setLongVectorReturnValue = returnValueCapturer.SetLongVector;
            // This native call returns void, so there is no success flag, and the result is
            // whatever the capturer received.
            EDBCell_GenerateViaSmartBox(EDBHandle, netName, setLongVectorReturnValue);
            
            foreach (object o in returnValueCapturer.LongVectorAsObjectList)
            {
                polydataList.Add(new PolygonData(new IntPtr((long)o)));
            }


            return EDBExceptionThrowingClass.HandleErrors(polydataList);
        }
    }
}
