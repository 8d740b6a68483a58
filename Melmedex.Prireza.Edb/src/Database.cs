/*
 * Wraps a native database from the EDBCWrapper library around a handle held in EDBHandle, which
 * comes from ObjBase. Static members open, create, find, attach or fetch the active database and
 * wrap the returned handle in a new Database. Instance members pass that handle to the native
 * side. Strings go out as null-terminated UTF-8 bytes and come back through
 * NonNullReturnValueCapturer callbacks. Vectors of cell handles come back the same way and are
 * wrapped as Cell objects. Definition objects are streamed lazily from a native iterator that is
 * freed in a finally block, and most results pass through HandleErrors before they reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;

namespace Melmedex.Prireza.Edb
{
    using Definition;
    using Cell;
    using CoreDotNet;
    using Utility;
    /// <summary>
    /// An Edb Database.
    /// </summary>
    public class Database : ObjBase
    {
        #region Native Methods
        /// <summary>
        /// Every entry point below uses the Cdecl convention. Each byte[] text argument is built by
        /// NullTerminatedUtf8, because the native side gets no length. Where a return is marked U1,
        /// the bool is read as a single byte.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDB_SetIsStandalone", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDB_SetIsStandalone(bool runAsStandAlone);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_SetActiveDatabase", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDB_SetActiveDatabase(IntPtr activeDb);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetActiveDatabase", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDB_GetActiveDatabase();
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Open", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDB_Open(byte[] edbpath, bool ro);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_OpenWithLytComp", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDB_OpenWithLytComp(byte[] edbpath, bool ro, byte[] lytCompNames, byte[] lytCompPasswords, byte[] lytCompEditPasswords);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_New", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDB_New(byte[] edbpath);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Find", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDB_Find(int edbid);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Attach", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr EDB_Attach(IntPtr hdb);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Unlock", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDB_Unlock(int pass);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Delete", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_Delete(byte[] edbpath);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Save", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_Save(IntPtr hdb);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Close", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_Close(IntPtr hdb);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetVariableServer", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDB_GetVariableServer(IntPtr hdb);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetDatasetManager", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDB_GetDatasetManager(IntPtr hdb);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_IsReadOnly", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_IsReadOnly(IntPtr hdb);
        /// <summary>
        /// The native side delivers the cell handles through the hCells callback rather than as a
        /// return value. The bool it returns only reports the outcome.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetCells", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_GetCells(IntPtr hdb, CellType type, bool toponly, ReturnValueCapturer.SetLongVectorReturnValue hCells);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetProductProperty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_GetProductProperty(IntPtr hdb, ProductId productId, int attributeId, CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_SetProductProperty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_SetProductProperty(IntPtr hdb, ProductId productId, int attributeId, byte[] property);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetDirectory", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDB_GetDirectory(IntPtr hdb, CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetProductPropertyIds", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_GetProductPropertyIds(IntPtr hdb, ProductId productId, ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_ImportMaterialFromControlFile", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDB_ImportMaterialFromControlFile(IntPtr hdb, byte[] file, byte[] schemaPath, bool append);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetVersion", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDB_GetVersion(IntPtr hdb, out int major, out int minor);
        /// <summary>
        /// These four calls form one protocol, driven by GetDefinitionObjEnumerator. Begin yields
        /// an iterator handle, GetItem reads the current element (zero when exhausted), MoveNext
        /// advances, and Delete frees the iterator. The same type and subType must be passed to all
        /// four.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDB_DefinitionObjIteratorDelete", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EDB_DefinitionObjIteratorDelete(IntPtr itr, DefinitionObjType type, int subType);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_DefinitionObjIteratorGetItem", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr EDB_DefinitionObjIteratorGetItem(IntPtr hdb, IntPtr itr, DefinitionObjType type, int subType);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_DefinitionObjIteratorMoveNext", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EDB_DefinitionObjIteratorMoveNext(IntPtr hdb, IntPtr itr, DefinitionObjType type, int subType);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_DefinitionObjIteratorBegin", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr EDB_DefinitionObjIteratorBegin(IntPtr hdb, DefinitionObjType type, int subType);
        /// <summary>
        /// The copied cells come back as a vector of handles through lvecRetFunc. The cnt argument
        /// tells the native side how many entries of the cells array to read.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDB_CopyCells", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool EDB_CopyCells(IntPtr hdb, IntPtr[] cells, int cnt, ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Scale", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool EDB_Scale(IntPtr hdb, double scaleFactor);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetSource", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool EDB_GetSource(IntPtr hdb, CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_SetSource", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool EDB_SetSource(IntPtr hdb, byte[] src);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetSourceVersion", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool EDB_GetSourceVersion(IntPtr hdb, CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_SetSourceVersion", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool EDB_SetSourceVersion(IntPtr hdb, byte[] srcVer);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_SaveAs", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool EDB_SaveAs(IntPtr hdb, byte[] newdbloc, byte[] version);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetVersionByRelease", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool EDB_GetVersionByRelease(byte[] srcVer, CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_GetId", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int EDB_GetId(IntPtr hdl);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_Cleanup", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EDB_Cleanup(IntPtr hdb);
        [DllImport("EDBCWrapper", EntryPoint = "EDB_IsSameAs", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool EDB_IsSameAs(IntPtr hDatabase, IntPtr hOtherDatabase);
        #endregion

        #region Constructors

        /// <summary>
        /// The handle is stored as given, with no zero check. A failed native open or find
        /// therefore still yields a Database, which is handed to HandleErrors by the static
        /// factories below.
        /// </summary>
        internal Database(IntPtr hdb) : base(hdb) { }

        #endregion

        #region Destructor
        /// <summary>
        /// Runs on garbage collection rather than on Close. Native cleanup happens only when the
        /// base-class UseEDBCppImpl flag is set, and it uses whatever EDBHandle holds at that time.
        /// </summary>
        ~Database()
        {
            if (UseEDBCppImpl)
            {
                EDB_Cleanup(EDBHandle);
            }
        }
        #endregion

        #region Shared Methods
        /// <summary>
        /// The text as UTF-8 bytes with the terminating zero that the native side reads up to, as
        /// it gets no length. A null text throws ArgumentNullException from GetBytes.
        /// </summary>
        internal static byte[] NullTerminatedUtf8(string text) { return Encoding.UTF8.GetBytes(text).Concat(new byte[] { 0 }).ToArray(); }
        /// <summary>
        /// The ro flag is forwarded unchanged to the native open, and IsReadOnly later reports the
        /// state the native side keeps.
        /// </summary>
        public static Database Open(string edbpath, bool ro) { return EDBExceptionThrowingClass.HandleErrors<Database>(new Database(EDB_Open(NullTerminatedUtf8(edbpath), ro))); }
        public static Database Create(string edbpath) { return EDBExceptionThrowingClass.HandleErrors<Database>(new Database(EDB_New(NullTerminatedUtf8(edbpath)))); }
        /// <summary>
        /// Looks a database up by the integer id that GetId returns, rather than by path.
        /// </summary>
        public static Database FindById(int id) { return EDBExceptionThrowingClass.HandleErrors<Database>(new Database(EDB_Find(id))); }
        /// <summary>
        /// The unsigned value is cast to long without a check, so a value above long.MaxValue wraps
        /// to a negative number before it becomes an IntPtr. In a 32-bit process, the IntPtr(long)
        /// constructor throws OverflowException for values that do not fit in 32 bits.
        /// </summary>
        public static Database Attach(UInt64 hdb) { return EDBExceptionThrowingClass.HandleErrors<Database>(new Database(EDB_Attach(new IntPtr((long)hdb)))); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private static void Unlock(int pass)
        {
            // The native call returns nothing, so HandleErrors is given a fixed true to check
            // after it.
            EDB_Unlock(pass);
            EDBExceptionThrowingClass.HandleErrors(true);
        }
        public static bool Delete(string edbpath) { return EDBExceptionThrowingClass.HandleErrors<bool>(EDB_Delete(NullTerminatedUtf8(edbpath))); }
        #endregion

        #region Methods
        public bool Save() { return EDBExceptionThrowingClass.HandleErrors<bool>(EDB_Save(EDBHandle)); }
        /// <summary>
        /// The default empty version is sent as an empty string.
        /// </summary>
        public bool SaveAs(string newdbLoc, string version = "") { return EDBExceptionThrowingClass.HandleErrors<bool>(EDB_SaveAs(EDBHandle, NullTerminatedUtf8(newdbLoc), NullTerminatedUtf8(version))); }
        /// <summary>
        /// Static, because the native lookup needs no open database. The release name is sent and
        /// the matching version string is captured as UTF-8.
        /// </summary>
        public static string GetVersionByRelease(string releaseName)
        {
            var capturer = new NonNullReturnValueCapturer();
            EDB_GetVersionByRelease(NullTerminatedUtf8(releaseName), capturer.UTF8StringSetter());
            return EDBExceptionThrowingClass.HandleErrors<string>(capturer.StringReturnValue);
        }
        public bool Close()
        {
            // EDBHandle is zeroed only when the native close succeeds. After a failed close, the
            // object keeps its handle and can be used or closed again.
            if (EDB_Close(EDBHandle))
            {
                EDBHandle = IntPtr.Zero;
                return EDBExceptionThrowingClass.HandleErrors<bool>(true);
            }
            return EDBExceptionThrowingClass.HandleErrors<bool>(false);
        }
        public string GetDirectory()
        {
            var capturer = new NonNullReturnValueCapturer();
            EDB_GetDirectory(EDBHandle, capturer.UTF8StringSetter());
            return EDBExceptionThrowingClass.HandleErrors<string>(capturer.StringReturnValue);
        }
        /// <summary>
        /// Being an iterator method, none of this body runs until the first MoveNext on the
        /// returned sequence. Each new enumeration starts a fresh native iterator. The subtype
        /// defaults to -1 for the kinds that are not split into subtypes.
        /// </summary>
        private IEnumerable<T> GetDefinitionObjEnumerator<T>(DefinitionObjType iterationItemType, int iterationItemSubType = -1) where T : DefinitionObj
        {
            IntPtr iteratorHandle = EDB_DefinitionObjIteratorBegin(EDBHandle, iterationItemType, iterationItemSubType);
            try
            {
                while (true)
                {
                    IntPtr innerObjHandle = EDB_DefinitionObjIteratorGetItem(EDBHandle, iteratorHandle, iterationItemType, iterationItemSubType);
                    // A zero item handle is the only end-of-sequence signal, so the loop has no
                    // count and depends on the native iterator returning zero.
                    if (innerObjHandle == IntPtr.Zero)
                    {
                        break;
                    }
                    // The binding flags let Activator reach T's non-public instance constructor
                    // that takes an IntPtr. A T without such a constructor makes CreateInstance
                    // throw MissingMethodException.
                    T definitionObj = (T)Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { innerObjHandle }, null);
                    // Return the current element and then on next function call
                    // resume from next element rather than starting all over again;
                    yield return EDBExceptionThrowingClass.HandleErrors<T>(definitionObj);
                    // Advancing happens only after the consumer asks for the next element. A
                    // consumer that stops after the first item never triggers a second native
                    // read.
                    EDB_DefinitionObjIteratorMoveNext(EDBHandle, iteratorHandle, iterationItemType, iterationItemSubType);
                }
            }
            finally
            {
                // The finally runs when the loop ends on a zero handle, when a native or
                // HandleErrors exception escapes, or when the consumer disposes the enumerator
                // early, as a foreach with break does. If enumeration never began, no iterator was
                // created and this does not run.
                EDB_DefinitionObjIteratorDelete(iteratorHandle, iterationItemType, iterationItemSubType);
                EDBExceptionThrowingClass.HandleErrors();
            }
        }

        /// <summary>
        /// All three bondwire properties share DefinitionObjType.BondwireDef. The subtype picks
        /// which kind is listed: 0 here, 1 for Jedec4 and 2 for Jedec5. HandleErrors receives the
        /// lazy sequence itself, so the native calls happen later, during enumeration.
        /// </summary>
        public IEnumerable<ApdBondwireDef> APDBondwireDefs
        {
            get { return EDBExceptionThrowingClass.HandleErrors<IEnumerable<ApdBondwireDef>>(this.GetDefinitionObjEnumerator<ApdBondwireDef>(DefinitionObjType.BondwireDef, 0)); }
        }
        public IEnumerable<Jedec4BondwireDef> Jedec4BondwireDefs
        {
            get { return EDBExceptionThrowingClass.HandleErrors<IEnumerable<Jedec4BondwireDef>>(this.GetDefinitionObjEnumerator<Jedec4BondwireDef>(DefinitionObjType.BondwireDef, 1)); }
        }
        public IEnumerable<Jedec5BondwireDef> Jedec5BondwireDefs
        {
            get { return EDBExceptionThrowingClass.HandleErrors<IEnumerable<Jedec5BondwireDef>>(this.GetDefinitionObjEnumerator<Jedec5BondwireDef>(DefinitionObjType.BondwireDef, 2)); }
        }
        public IEnumerable<PadstackDef> PadstackDefs
        {
            get { return EDBExceptionThrowingClass.HandleErrors<IEnumerable<PadstackDef>>(this.GetDefinitionObjEnumerator<PadstackDef>(DefinitionObjType.PadstackDef)); }
        }
        public IEnumerable<ComponentDef> ComponentDefs
        {
            get { return EDBExceptionThrowingClass.HandleErrors<IEnumerable<ComponentDef>>(this.GetDefinitionObjEnumerator<ComponentDef>(DefinitionObjType.ComponentDef)); }
        }

        public IEnumerable<MaterialDef> MaterialDefs
        {
            get { return EDBExceptionThrowingClass.HandleErrors<IEnumerable<MaterialDef>>(this.GetDefinitionObjEnumerator<MaterialDef>(DefinitionObjType.MaterialDef)); }
        }
        public IEnumerable<PackageDef> PackageDefs
        {
            get { return EDBExceptionThrowingClass.HandleErrors<IEnumerable<PackageDef>>(this.GetDefinitionObjEnumerator<PackageDef>(DefinitionObjType.PackageDef)); }
        }
        public IEnumerable<DatasetDef> DatasetDefs
        {
            get { return EDBExceptionThrowingClass.HandleErrors<IEnumerable<DatasetDef>>(this.GetDefinitionObjEnumerator<DatasetDef>(DefinitionObjType.DatasetDef)); }
        }
        /// <summary>
        /// Unlike the definition iterator, this fetches every cell handle in one native call and
        /// wraps them all before returning. Each boxed long from the capturer becomes an IntPtr, so
        /// an empty native vector gives an empty enumerator.
        /// </summary>
        private IEnumerator<Cell.Cell> GetCellEnumerator(CellType type, bool toponly)
        {
            List<Cell.Cell> celllist = new List<Cell.Cell>();
            var capturer = new NonNullReturnValueCapturer();
            var retFunc = new ReturnValueCapturer.SetLongVectorReturnValue(capturer.SetLongVector);
            EDB_GetCells(EDBHandle, type, toponly, retFunc);
            foreach (var hcellAsObject in capturer.LongVectorAsObjectList)
            {
                var hcell = new IntPtr((long)hcellAsObject);
                celllist.Add(new Cell.Cell(hcell));
            }
            return EDBExceptionThrowingClass.HandleErrors<List<Cell.Cell>.Enumerator>(celllist.GetEnumerator());
        }
        /// <summary>
        /// The getter is itself an iterator, so GetCellEnumerator and its native query run on the
        /// first MoveNext. Each new enumeration re-reads the cell list. This property passes
        /// toponly as false, while TopCircuitCells passes true.
        /// </summary>
        public IEnumerable<Cell.Cell> CircuitCells
        {
            get
            {
                var cells = GetCellEnumerator(CellType.CircuitCell, false);
                while (cells.MoveNext())
                {
                    yield return EDBExceptionThrowingClass.HandleErrors<Cell.Cell>(cells.Current);
                }
            }
        }

        public IEnumerable<Cell.Cell> TopCircuitCells
        {
            get
            {
                var cells = GetCellEnumerator(CellType.CircuitCell, true);
                while (cells.MoveNext())
                {
                    yield return EDBExceptionThrowingClass.HandleErrors<Cell.Cell>(cells.Current);
                }
            }
        }

        /// <summary>
        /// Footprint cells are always requested with toponly set to true. No property here lists
        /// them with false.
        /// </summary>
        public IEnumerable<Cell.Cell> FootprintCells
        {
            get
            {
                var cells = GetCellEnumerator(CellType.FootprintCell, true);
                while (cells.MoveNext())
                {
                    yield return EDBExceptionThrowingClass.HandleErrors<Cell.Cell>(cells.Current);
                }
            }
        }
        #endregion

        public VariableServer GetVariableServer() { return EDBExceptionThrowingClass.HandleErrors<VariableServer>(new VariableServer(EDB_GetVariableServer(EDBHandle))); }
        public bool IsReadOnly() { return EDBExceptionThrowingClass.HandleErrors<bool>(EDB_IsReadOnly(EDBHandle)); }

        /// <summary>
        /// The handle is read before the native call, so a null database throws
        /// NullReferenceException and never reaches the native side.
        /// </summary>
        public static void SetActiveDatabase(Database database)
        {
            EDB_SetActiveDatabase(database.EDBHandle);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Wraps whatever handle the native side reports as active, which may come from another
        /// Database object or from SetActiveDatabase.
        /// </summary>
        public static Database GetActiveDatabase() { return EDBExceptionThrowingClass.HandleErrors<Database>(new Database(EDB_GetActiveDatabase())); }

        /// <summary>
        /// The out parameter is filled from the capturer whether or not the native call succeeds.
        /// The string is read through the ASCII setter, while the string getters elsewhere in this
        /// class use the UTF-8 setter.
        /// </summary>
        public bool GetProductProperty(ProductId productId, int attributeId, out string property)
        {
            var capturer = new NonNullReturnValueCapturer();
            var success = EDB_GetProductProperty(EDBHandle, productId, attributeId, capturer.AsciiStringSetter());
            property = capturer.StringReturnValue;
            return EDBExceptionThrowingClass.HandleErrors<bool>(success);
        }

        public bool SetProductProperty(ProductId productId, int attributeId, string property)
        {
            // The property text is sent as null-terminated UTF-8 bytes, and the native bool is
            // passed through as the result.
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDB_SetProductProperty(EDBHandle, productId, attributeId, NullTerminatedUtf8(property)));
        }

        /// <summary>
        /// When the native call returns false, the captured vector is ignored and an empty list is
        /// returned. Each id is narrowed with Convert.ToInt32, which throws OverflowException for a
        /// value outside the int range.
        /// </summary>
        public IEnumerable<int> GetProductPropertyIds(ProductId productId)
        {
            List<int> propIdList = new List<int>();
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue retFunc = new CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue(capturer.SetLongVector);
            if (EDB_GetProductPropertyIds(EDBHandle, productId, retFunc))
            {
                foreach (var v in capturer.LongVectorAsObjectList) propIdList.Add(Convert.ToInt32(v));
            }
            return EDBExceptionThrowingClass.HandleErrors<List<int>>(propIdList);
        }

        /// <summary>
        /// Static and global: it sets a native-wide mode through EDB_SetIsStandalone and involves
        /// no particular database.
        /// </summary>
        public static void SetRunAsStandAlone(bool runAsStandAlone)
        {
            EDB_SetIsStandalone(runAsStandAlone);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// The append flag defaults to true. Both the control file and the schema path are sent as
        /// null-terminated UTF-8.
        /// </summary>
        public bool ImportMaterialFromControlFile(string controlFile, string schemaPath, bool append = true)
        {
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDB_ImportMaterialFromControlFile(EDBHandle, NullTerminatedUtf8(controlFile), NullTerminatedUtf8(schemaPath), append));
        }

        public void GetVersion(out int major, out int minor)
        {
            // Both out values come straight from the native call, and the error check follows it
            // because the call returns nothing.
            EDB_GetVersion(EDBHandle, out major, out minor);
            Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors();
        }
        /// <summary>
        /// Make a copy of existing cells.  Technically speaking, a copy of cells = cells.Select(x=>x.Clone())
        /// However, the Clone() function here clones all layout objects or other definition objects that are
        /// referenced by this set of cells to clone and creates a self-consistent set of cells that depend on
        /// each-other within the same database.
        /// </summary>
        /// <param name="cellsToCopy">cells to copy</param>
        /// <returns>list of cells that are self-consistent in cell references</returns>
        public IList<Melmedex.Prireza.Edb.Cell.Cell> CopyCells(IList<Melmedex.Prireza.Edb.Cell.Cell> cellsToCopy)
        {
            // Returns null, not an empty list, for both a null and an empty input, and it does so
            // before any native call or HandleErrors check. Callers must test for null.
            if (cellsToCopy == null || cellsToCopy.Count() == 0)
            {
                return null;
            }
            // Handles are packed in the input list's order. The array length is passed as cnt, so
            // three input cells send cnt = 3.
            var cellsToCopyHDLs = new IntPtr[cellsToCopy.Count()];
            int i = 0;
            foreach (var cell in cellsToCopy)
            {
                cellsToCopyHDLs[i++] = cell.EDBHandle;
            }
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue retFunc = new CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue(capturer.SetLongVector);
            // The result list is built only from the captured handle vector. Its length and order
            // are whatever the native copy reports, not necessarily one for each input.
            Melmedex.Prireza.Edb.Database.EDB_CopyCells(EDBHandle, cellsToCopyHDLs, cellsToCopyHDLs.Count(), retFunc);
            var cellList = new List<Melmedex.Prireza.Edb.Cell.Cell>();
            foreach (var hcellAsObject in capturer.LongVectorAsObjectList)
            {
                var hcell = new IntPtr((long)hcellAsObject);
                cellList.Add(new Melmedex.Prireza.Edb.Cell.Cell(hcell));
            }

            return EDBExceptionThrowingClass.HandleErrors(cellList);
        }

        /// <summary>
        /// The native result is returned directly, without passing it through HandleErrors.
        /// </summary>
        public bool Scale(double scaleFactor)
        {
            return EDB_Scale(EDBHandle, scaleFactor);
        }

        public string GetSource()
        {
            var capturer = new NonNullReturnValueCapturer();
            EDB_GetSource(EDBHandle, capturer.UTF8StringSetter());
            return EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue);
        }
        /// <summary>
        /// The native bool from EDB_SetSource is not used. The result is whatever HandleErrors
        /// returns for a fixed true. SetSourceVersion below follows the same pattern.
        /// </summary>
        public bool SetSource(string src)
        {
            EDB_SetSource(EDBHandle, NullTerminatedUtf8(src));
            return EDBExceptionThrowingClass.HandleErrors(true);
        }
        public string GetSourceVersion()
        {
            var capturer = new NonNullReturnValueCapturer();
            EDB_GetSourceVersion(EDBHandle, capturer.UTF8StringSetter());
            return EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue);
        }
        public bool SetSourceVersion(string srcVer)
        {
            EDB_SetSourceVersion(EDBHandle, NullTerminatedUtf8(srcVer));
            return EDBExceptionThrowingClass.HandleErrors(true);
        }


        /// <summary>
        /// The id is the one FindById accepts to look this database up again.
        /// </summary>
        public int GetId()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDB_GetId(EDBHandle));
        }

        /// <summary>
        /// Compares on the native side by handle. A null otherDatabase throws
        /// NullReferenceException when its EDBHandle is read.
        /// </summary>
        public bool IsSameAs(Database otherDatabase)
        {
            return EDBExceptionThrowingClass.HandleErrors(Database.EDB_IsSameAs(EDBHandle, otherDatabase.EDBHandle));
        }
    }
}
