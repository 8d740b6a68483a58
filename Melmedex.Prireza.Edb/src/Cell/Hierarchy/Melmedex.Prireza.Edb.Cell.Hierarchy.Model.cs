/*
 * Wraps native model objects from the EDBCWrapper library in managed classes: an abstract base
 * plus netlist, RLC pin-pair, S-parameter and SPICE model kinds. Each wrapper holds a native
 * handle (EDBHandle, from ObjBase). Public constructors create a fresh native object and set
 * IsOwner, while internal constructors only wrap a handle they are given. Create reads a handle's
 * native type, clones the native object and wraps the clone in the matching subclass, and Clone is
 * built on it. Every native call's result is passed through EDBExceptionThrowingClass.HandleErrors
 * before it is returned, and the string getters hand a NonNullReturnValueCapturer callback to
 * native code to receive their text.
 */
namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    /// <summary>
    /// Base for the four model kinds; it exposes only type queries and cloning, and subclasses add
    /// the native calls specific to their kind.
    /// </summary>
    public abstract class Model : Melmedex.Prireza.Edb.Utility.ObjBase, Melmedex.Prireza.Edb.Cell.Hierarchy.IModelReadOnly
    {
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBModel_New")]
        private static extern System.IntPtr EDBModel_New();
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBModel_GetType")]
        private static extern Melmedex.Prireza.Edb.Cell.Hierarchy.ModelType EDBModel_GetType(System.IntPtr hdl);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBModel_Clone")]
        private static extern System.IntPtr EDBModel_Clone(System.IntPtr hdl);
        /// <summary>
        /// Wraps an existing native handle without setting IsOwner, unlike the public constructors
        /// and Create, which both set it to true.
        /// </summary>
        internal Model(System.IntPtr hdl) : base(hdl) { }
        /// <summary>
        /// Creates a generic native model through EDBModel_New before the body runs, then marks
        /// this wrapper as owning that handle. HandleErrors(null) runs right after the native
        /// allocation.
        /// </summary>
        protected Model() : base(EDBModel_New())
        {
            IsOwner = true;
            Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(null);
        }
        /// <summary>
        /// Maps a native handle to a typed wrapper. The handle's type chooses the subclass, but the
        /// wrapper is built around EDBModel_Clone(handle) rather than the handle itself, so the
        /// result owns a separate native copy and the caller's handle is left as it was. For
        /// example, a handle whose type is SPICEModel yields a new SPICEModel over a cloned handle,
        /// with IsOwner set to true.
        /// </summary>
        internal static Melmedex.Prireza.Edb.Cell.Hierarchy.Model Create(System.IntPtr handle)
        {
            // The native type query goes through HandleErrors before it is switched on, so errors
            // from the query are handled before a branch is chosen.
            switch (Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBModel_GetType(handle), null))
            {
                case Melmedex.Prireza.Edb.Cell.Hierarchy.ModelType.PinPairModel:
                    return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(new Melmedex.Prireza.Edb.Cell.Hierarchy.PinPairModel(EDBModel_Clone(handle)) { IsOwner = true }, null);
                case Melmedex.Prireza.Edb.Cell.Hierarchy.ModelType.NetlistModel:
                    return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(new Melmedex.Prireza.Edb.Cell.Hierarchy.NetlistModel(EDBModel_Clone(handle)) { IsOwner = true }, null);
                case Melmedex.Prireza.Edb.Cell.Hierarchy.ModelType.SParameterModel:
                    return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(new Melmedex.Prireza.Edb.Cell.Hierarchy.SParameterModel(EDBModel_Clone(handle)) { IsOwner = true }, null);
                case Melmedex.Prireza.Edb.Cell.Hierarchy.ModelType.SPICEModel:
                    return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(new Melmedex.Prireza.Edb.Cell.Hierarchy.SPICEModel(EDBModel_Clone(handle)) { IsOwner = true }, null);
                // A type outside the four handled kinds produces no wrapper: errors are handled
                // and null is returned, so callers of Create and Clone must allow for null.
                default:
                    Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(null);
                    return null;
            }
        }
        /// <summary>
        /// Asks native code for this object's current type on each call rather than caching it.
        /// </summary>
        public Melmedex.Prireza.Edb.Cell.Hierarchy.ModelType GetModelType()
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBModel_GetType(EDBHandle), null);
        }
        /// <summary>
        /// Produces an independent copy by sending this object's own handle through Create, so the
        /// copy owns its own native object, is typed by its native kind, and is null for an
        /// unhandled type.
        /// </summary>
        public Melmedex.Prireza.Edb.Cell.Hierarchy.Model Clone()
        {
            return Create(EDBHandle);
        }
    }
    /// <summary>
    /// Model that holds a netlist as a single string, read and written through native calls.
    /// </summary>
    public class NetlistModel : Melmedex.Prireza.Edb.Cell.Hierarchy.Model
    {
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBNetlistModel_New")]
        private static extern System.IntPtr EDBNetlistModel_New();
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBNetlistModel_GetNetList")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBNetlistModel_GetNetList(System.IntPtr hdl, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBNetlistModel_SetNetList")]
        private static extern bool EDBNetlistModel_SetNetList(System.IntPtr hdl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string netlist);
        internal NetlistModel(System.IntPtr hdl) : base(hdl) { }
        /// <summary>
        /// Allocates a native netlist model and takes ownership of it, in the same way as the base
        /// constructor.
        /// </summary>
        public NetlistModel() : base(EDBNetlistModel_New())
        {
            IsOwner = true;
            Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(null);
        }
        /// <summary>
        /// The capturer's setter is passed as a callback that native code calls with the netlist
        /// text. If the native call reports false, an empty string is returned instead of the
        /// capturer's value, so the method does not return null from this path.
        /// </summary>
        public string GetNetlist()
        {
            Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer capturer = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
            if (EDBNetlistModel_GetNetList(EDBHandle, capturer.AsciiStringSetter()))
            {
                return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue, null);
            }
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors("", null);
        }
        /// <summary>
        /// Sends the netlist string to native code as an ANSI C string (LPStr) and returns the
        /// native success flag.
        /// </summary>
        public bool SetNetlist(string netlist)
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBNetlistModel_SetNetList(EDBHandle, netlist), null);
        }
    }
    /// <summary>
    /// Model that maps pairs of pins to RLC entries stored in native code, with enumeration,
    /// lookup, update and removal keyed by the pin pair.
    /// </summary>
    public class PinPairModel : Melmedex.Prireza.Edb.Cell.Hierarchy.Model
    {
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_New")]
        private static extern System.IntPtr EDBRLCPinPairModel_New();
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_GetRLC")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBRLCPinPairModel_GetRLC(System.IntPtr mm, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string p2, out System.IntPtr r, out bool re, out System.IntPtr l, out bool le, out System.IntPtr c, out bool ce, out bool ispar);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_SetRLC")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBRLCPinPairModel_SetRLC(System.IntPtr mm, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string p2, System.IntPtr r, bool re, System.IntPtr l, bool le, System.IntPtr c, bool ce, bool ispar);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_DelRLC")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBRLCPinPairModel_DelRLC(System.IntPtr mm, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string p2);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_BeginPinPairToRLCIterator")]
        private static extern System.IntPtr EDBRLCPinPairModel_BeginPinPairToRLCIterator(System.IntPtr modelHandle, out System.IntPtr endIteratorHandle);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_PinPairToRLCIteratorAtEnd")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBRLCPinPairModel_PinPairToRLCIteratorAtEnd(System.IntPtr iterationHandle, System.IntPtr endIteratorHandle);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_MoveNextPinPairToRLCIterator")]
        private static extern System.IntPtr EDBRLCPinPairModel_MoveNextPinPairToRLCIterator(System.IntPtr iteratorHandle);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_GetPinPairFromPinPairToRLCIterator")]
        private static extern bool EDBRLCPinPairModel_GetPinPairFromPinPairToRLCIterator(System.IntPtr iteratorHandle, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue p1, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue p2);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_DeletePinPairToRLCIterator")]
        private static extern void EDBRLCPinPairModel_DeletePinPairToRLCIterator(System.IntPtr iteratorHandle, System.IntPtr endIteratorHandle);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBRLCPinPairModel_Clone")]
        private static extern System.IntPtr EDBRLCPinPairModel_Clone(System.IntPtr hdl);
        internal PinPairModel(System.IntPtr hdl) : base(hdl) { }
        /// <summary>
        /// Allocates a native RLC pin-pair model and takes ownership of it.
        /// </summary>
        public PinPairModel() : base(EDBRLCPinPairModel_New())
        {
            IsOwner = true;
            Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(null);
        }
        /// <summary>
        /// Lazy iterator over the pin pairs in the native map. Because it is an iterator block, no
        /// native iterator exists until enumeration starts. The loop runs until the current handle
        /// matches the end handle, reads both pin names through two fresh capturers, yields a
        /// PinPair, and then advances.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Melmedex.Prireza.Edb.Utility.PinPair> PinPairs
        {
            get
            {
                System.IntPtr endHandle = System.IntPtr.Zero;
                // Begin returns the starting position and, through the out parameter, the end
                // position that every AtEnd check compares against.
                System.IntPtr iteratorHandle = EDBRLCPinPairModel_BeginPinPairToRLCIterator(EDBHandle, out endHandle);
                try
                {
                    while (!EDBRLCPinPairModel_PinPairToRLCIteratorAtEnd(iteratorHandle, endHandle))
                    {
                        Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer firstPin = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
                        Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer secondPin = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
                        // Both pin names come back through separate string callbacks. New
                        // capturers are made on each pass so values from an earlier pair are not
                        // reused.
                        EDBRLCPinPairModel_GetPinPairFromPinPairToRLCIterator(iteratorHandle, firstPin.AsciiStringSetter(), secondPin.AsciiStringSetter());
                        yield return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(new Melmedex.Prireza.Edb.Utility.PinPair(firstPin.StringReturnValue, secondPin.StringReturnValue), null);
                        // The move call returns a new handle that replaces the current one. The
                        // finally block therefore releases whichever handle is current when
                        // enumeration stops.
                        iteratorHandle = EDBRLCPinPairModel_MoveNextPinPairToRLCIterator(iteratorHandle);
                    }
                }
                finally
                {
                    EDBRLCPinPairModel_DeletePinPairToRLCIterator(iteratorHandle, endHandle);
                    Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(null);
                }
            }
        }
        /// <summary>
        /// Looks up the RLC entry for one pin pair. Native code returns three value handles and
        /// four flags. Each handle is wrapped in a Value, and the result is assembled in R, L, C
        /// order with each part's enabled flag, followed by the parallel flag. If native code
        /// reports false, errors are handled and null is returned.
        /// </summary>
        public Melmedex.Prireza.Edb.Utility.Rlc GetPinPairRlc(Melmedex.Prireza.Edb.Utility.PinPair pinPair)
        {
            System.IntPtr resistance, inductance, capacitance;
            bool rEnabled, lEnabled, cEnabled, isParallel;
            if (EDBRLCPinPairModel_GetRLC(EDBHandle, pinPair.FirstPin, pinPair.SecondPin, out resistance, out rEnabled, out inductance, out lEnabled, out capacitance, out cEnabled, out isParallel))
            {
                return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(new Melmedex.Prireza.Edb.Utility.Rlc(new Melmedex.Prireza.Edb.Utility.Value(resistance), rEnabled, new Melmedex.Prireza.Edb.Utility.Value(inductance), lEnabled, new Melmedex.Prireza.Edb.Utility.Value(capacitance), cEnabled, isParallel), null);
            }
            Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(null);
            return null;
        }
        /// <summary>
        /// Checks ThrowIfRO before any native call, so a read-only wrapper is rejected without
        /// touching native state. Each of R, L and C is passed as the handle from
        /// GetValueHandle(null), together with its enabled flag, and the rlc argument is also
        /// placed in the list given to HandleErrors.
        /// </summary>
        public bool SetPinPairRlc(Melmedex.Prireza.Edb.Utility.PinPair pinPair, Melmedex.Prireza.Edb.Utility.Rlc rlc)
        {
            ThrowIfRO();
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBRLCPinPairModel_SetRLC(EDBHandle, pinPair.FirstPin, pinPair.SecondPin, rlc.R.GetValueHandle(null), rlc.REnabled, rlc.L.GetValueHandle(null), rlc.LEnabled, rlc.C.GetValueHandle(null), rlc.CEnabled, rlc.IsParallel), new System.Collections.Generic.List<object> { rlc });
        }
        /// <summary>
        /// Removes the entry for the given pin pair in native code after the same read-only check,
        /// and returns the native success flag.
        /// </summary>
        public bool DeletePinPairRlc(Melmedex.Prireza.Edb.Utility.PinPair pinPair)
        {
            ThrowIfRO();
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBRLCPinPairModel_DelRLC(EDBHandle, pinPair.FirstPin, pinPair.SecondPin), null);
        }
    }
    /// <summary>
    /// Model that stores a component model name and a reference net name in native code.
    /// </summary>
    public class SParameterModel : Melmedex.Prireza.Edb.Cell.Hierarchy.Model
    {
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSParameterModel_New")]
        private static extern System.IntPtr EDBSParameterModel_New();
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSParameterModel_GetComponentModelName")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBSParameterModel_GetComponentModelName(System.IntPtr hdl, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSParameterModel_SetComponentModelName")]
        private static extern bool EDBSParameterModel_SetComponentModelName(System.IntPtr hdl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string compModelName);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSParameterModel_GetReferenceNet")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBSParameterModel_GetReferenceNet(System.IntPtr hdl, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSParameterModel_SetReferenceNet")]
        private static extern bool EDBSParameterModel_SetReferenceNet(System.IntPtr hdl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string refNetName);
        internal SParameterModel(System.IntPtr hdl) : base(hdl) { }
        /// <summary>
        /// Allocates a native S-parameter model and takes ownership of it.
        /// </summary>
        public SParameterModel() : base(EDBSParameterModel_New())
        {
            IsOwner = true;
            Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(null);
        }
        /// <summary>
        /// Reads the component model name through the capturer callback, and returns an empty
        /// string when the native call reports false.
        /// </summary>
        public string GetComponentModelName()
        {
            Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer capturer = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
            if (EDBSParameterModel_GetComponentModelName(EDBHandle, capturer.AsciiStringSetter()))
            {
                return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue, null);
            }
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors("", null);
        }
        /// <summary>
        /// Passes the name to native code as an ANSI C string and returns the native success flag.
        /// </summary>
        public bool SetComponentModelName(string compModelName)
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBSParameterModel_SetComponentModelName(EDBHandle, compModelName), null);
        }
        /// <summary>
        /// Reads the reference net name in the same way as the component model name, with an empty
        /// string on native failure.
        /// </summary>
        public string GetReferenceNet()
        {
            Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer capturer = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
            if (EDBSParameterModel_GetReferenceNet(EDBHandle, capturer.AsciiStringSetter()))
            {
                return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue, null);
            }
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors("", null);
        }
        /// <summary>
        /// Passes the reference net name to native code as an ANSI C string and returns the native
        /// success flag.
        /// </summary>
        public bool SetReferenceNet(string referenceNetName)
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBSParameterModel_SetReferenceNet(EDBHandle, referenceNetName), null);
        }
    }
    /// <summary>
    /// Model that records a SPICE file path, a model name, a subcircuit, and a set of
    /// terminal-to-pin pairs in native code.
    /// </summary>
    public class SPICEModel : Melmedex.Prireza.Edb.Cell.Hierarchy.Model
    {
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSPICEModel_New")]
        private static extern System.IntPtr EDBSPICEModel_New();
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSPICEModel_AddTerminalPinPair")]
        private static extern bool EDBSPICEModel_AddTerminalPinPair(System.IntPtr hdl, string terminalName, string pinNumber);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSPICEModel_RemoveTerminalPinPair")]
        private static extern bool EDBSPICEModel_RemoveTerminalPinPair(System.IntPtr hdl, string terminalName);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSPICEModel_GetModelPath")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBSPICEModel_GetModelPath(System.IntPtr hdl, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSPICEModel_GetModelName")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBSPICEModel_GetModelName(System.IntPtr hdl, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSPICEModel_SetModelName")]
        private static extern bool EDBSPICEModel_SetModelName(System.IntPtr hdl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string refNetName);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSPICEModel_SetModelPath")]
        private static extern bool EDBSPICEModel_SetModelPath(System.IntPtr hdl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string refNetName);
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint="EDBSPICEModel_SetSubCkt")]
        private static extern bool EDBSPICEModel_SetSubCkt(System.IntPtr hdl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string subckt);
        internal SPICEModel(System.IntPtr hdl) : base(hdl) { }
        /// <summary>
        /// Allocates a native SPICE model and takes ownership of it.
        /// </summary>
        public SPICEModel() : base(EDBSPICEModel_New())
        {
            IsOwner = true;
            Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(null);
        }
        /// <summary>
        /// Adds a pairing of a terminal name and a pin number in the native model, and returns the
        /// native success flag.
        /// </summary>
        public bool AddTerminalPinPair(string terminalName, string pinNumber)
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBSPICEModel_AddTerminalPinPair(EDBHandle, terminalName, pinNumber), null);
        }
        /// <summary>
        /// Returns the value that native code stores as the model path. An empty string is returned
        /// when the native call reports false.
        /// </summary>
        public string GetSPICEFilePath()
        {
            Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer capturer = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
            if (EDBSPICEModel_GetModelPath(EDBHandle, capturer.AsciiStringSetter()))
            {
                return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue, null);
            }
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors("", null);
        }
        /// <summary>
        /// Returns the native model name, or an empty string when the native call reports false.
        /// </summary>
        public string GetSPICEName()
        {
            Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer capturer = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
            if (EDBSPICEModel_GetModelName(EDBHandle, capturer.AsciiStringSetter()))
            {
                return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue, null);
            }
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors("", null);
        }
        /// <summary>
        /// Removes a pairing by terminal name alone. The pin number is not needed to identify the
        /// pair.
        /// </summary>
        public bool RemoveTerminalPinPair(string terminalName)
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBSPICEModel_RemoveTerminalPinPair(EDBHandle, terminalName), null);
        }
        /// <summary>
        /// Passes the model name to native code as an ANSI C string, and GetSPICEName reads this
        /// value back.
        /// </summary>
        public bool SetModelName(string modelName)
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBSPICEModel_SetModelName(EDBHandle, modelName), null);
        }
        /// <summary>
        /// Passes the path to native code as an ANSI C string, and GetSPICEFilePath reads this
        /// value back.
        /// </summary>
        public bool SetModelPath(string modelPath)
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBSPICEModel_SetModelPath(EDBHandle, modelPath), null);
        }
        /// <summary>
        /// Passes the subcircuit string to native code as an ANSI C string and returns the native
        /// success flag. No getter for it is shown.
        /// </summary>
        public bool SetSubCkt(string subckt)
        {
            return Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass.HandleErrors(EDBSPICEModel_SetSubCkt(EDBHandle, subckt), null);
        }
    }
}
