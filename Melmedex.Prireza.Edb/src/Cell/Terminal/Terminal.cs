/*
 * Wraps a native layout terminal from the EDBCWrapper library behind a managed class. Most methods
 * pass the stored EDBHandle to a Cdecl P/Invoke entry point and pass the result through
 * HandleErrors, sometimes along with the argument objects. Create asks the native side for the
 * terminal's type and builds the matching subclass around the same handle, and FindByName and
 * GetReferenceTerminal both return terminals through it. String results come back through a
 * NonNullReturnValueCapturer setter instead of a return value. Value-typed properties cross the
 * boundary as value handles, wrapped in Value on the way out and obtained with GetValueHandle on
 * the way in.
 */
using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell.Terminal
{    
    /// <summary>
    /// Managed handle wrapper for a native terminal, derived from Connectable. The constructor is
    /// internal, so code outside the assembly gets instances through lookups such as FindByName
    /// rather than by constructing them.
    /// </summary>
    public class Terminal : Connectable
    {
        /// <summary>
        /// Hands the native handle to the base class without checking it, so a zero handle is
        /// accepted here.
        /// </summary>
        internal Terminal(IntPtr hdl) : base(hdl) { }

        #region p/invokes

        /// <summary>
        /// Every entry point with a bool result marshals it as a single byte (I1), and every string
        /// argument is passed as an LPStr. Results that are objects come back as raw IntPtr
        /// handles, which the public methods wrap.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern TerminalType EDBTerm_GetType(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr EDBTerm_FindByName(IntPtr hLayout, [MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr EDBTerm_GetReferenceTerminal(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetReferenceTerminal(IntPtr hTerm, IntPtr hReferenceTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr EDBTerm_GetReferenceLayer(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetReferenceLayer(IntPtr hTerm, IntPtr hLayer);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetReferenceLayer2(IntPtr hTerm, [MarshalAs(UnmanagedType.LPStr)] string layer, [MarshalAs(UnmanagedType.LPStr)] string context);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_IsReferenceTerminal(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr EDBTerm_GetBundleTerminal(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetUseReferenceFromHierarchy(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetUseReferenceFromHierarchy(IntPtr hTerm, bool useReferenceFromHierarchy);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetIsAutoPort(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetIsAutoPort(IntPtr hTerm, bool enable);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetIsCircuitPort(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetIsCircuitPort(IntPtr hTerm, bool enable);
        /// <summary>
        /// The name is not returned directly: the native side receives a setter built by
        /// NonNullReturnValueCapturer.AsciiStringSetter, and the string reaches managed code
        /// through that setter.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetName(IntPtr hTerm, MarshalUtil.SetAsciiStringReturnValue name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetName(IntPtr hTerm, [MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern BoundaryType EDBTerm_GetBoundaryType(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetBoundaryType(IntPtr hTerm, BoundaryType boundaryType);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr EDBTerm_GetImpedance(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetImpedance(IntPtr hTerm, IntPtr impd);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr EDBTerm_GetSourceAmplitude(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetSourcePhase(IntPtr hTerm, IntPtr phase);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr EDBTerm_GetSourcePhase(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern SourceTermToGround EDBTerm_GetTerminalToGround(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetTerminalToGround(IntPtr hTerm, SourceTermToGround termToGround);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetSourceAmplitude(IntPtr hTerm, IntPtr amp);
        /// <summary>
        /// R, L and C come back as separate value handles, each with its own enabled flag, followed
        /// by one flag for the parallel arrangement.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetRLC(IntPtr hTerm, out IntPtr r, out bool re, out IntPtr l, out bool le, out IntPtr c, out bool ce, out bool ispar);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetRLC(IntPtr hTerm, IntPtr r, bool re, IntPtr l, bool le, IntPtr c, bool ce, bool ispar);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetProductSolverOption(IntPtr hTerm, ProductId prodId, [MarshalAs(UnmanagedType.LPStr)] string solverName, MarshalUtil.SetAsciiStringReturnValue solverOption);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetProductSolverOption(IntPtr hTerm, ProductId prodId, [MarshalAs(UnmanagedType.LPStr)] string solverName, [MarshalAs(UnmanagedType.LPStr)] string solverOption);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetProductSolverNames(IntPtr hTerm, ProductId prodId, MarshalUtil.SetAsciiStringReturnValue solverNames);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern HfssPIType EDBTerm_GetHfssPIType(IntPtr hTerm);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetHfssPIType(IntPtr hTerm, HfssPIType type);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetModel(IntPtr hTerm, [MarshalAs(UnmanagedType.LPStr)] string model);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetModel(IntPtr hTerm, MarshalUtil.SetAsciiStringReturnValue model);
        /// <summary>
        /// The parameters are passed by ref, so callers must assign all seven before the call (see
        /// GetPortPostProcessingProp).
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_GetPortPostProcessingProp(IntPtr hTerm, ref IntPtr vMag, ref IntPtr vPh, ref IntPtr dL, ref IntPtr rZ0, ref bool de, ref bool dr, ref bool dg);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool EDBTerm_SetPortPostProcessingProp(IntPtr hTerm, IntPtr vMag, IntPtr vPh, IntPtr dL, IntPtr rZ0, bool de, bool dr, bool dg);        
        #endregion

        /// <summary>
        /// Builds a throwaway base Terminal only to read the native type, then returns a fresh
        /// wrapper of the matching subclass around the same handle. For example, a handle whose
        /// native type is PadstackInstanceTerminal comes back as a PadstackInstanceTerminal, so
        /// callers can downcast the result.
        /// </summary>
        internal static Terminal Create(IntPtr handle)
        {
            var term = new Terminal(handle);
            // Read through the base class, so any subclass override of GetTerminalType plays no
            // part in choosing the branch.
            var termType = term.GetTerminalType();
            switch (termType)
            {
                // Each branch builds a new wrapper on the same handle; no branch returns the
                // temporary object.
                case TerminalType.EdgeTerminal: return new EdgeTerminal(handle).HandleErrors();
                case TerminalType.PointTerminal: return new PointTerminal(handle).HandleErrors();
                case TerminalType.TerminalInstanceTerminal: return new TerminalInstanceTerminal(handle).HandleErrors();
                case TerminalType.PadstackInstanceTerminal: return new PadstackInstanceTerminal(handle).HandleErrors();
                case TerminalType.BundleTerminal: return new BundleTerminal(handle).HandleErrors();
                case TerminalType.PinGroupTerminal: return new PinGroupTerminal(handle).HandleErrors();
                // Reached for any type not listed above. HandleErrors is called on a null object
                // list, and the method returns a base Terminal on IntPtr.Zero rather than on the
                // handle it was given.
                default: ((IList<object>)null).HandleErrors(); return new Terminal(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Get Object Type
        /// </summary>
        /// <returns><see cref="LayoutObjType"/></returns>
        public override LayoutObjType GetObjType()
        {
            // A fixed answer with no native call; the more specific kind comes from
            // GetTerminalType.
            return LayoutObjType.Terminal;
        }

        /// <summary>
        /// Get Terminal Type
        /// </summary>
        /// <returns><see cref="TerminalType"/></returns>
        public virtual TerminalType GetTerminalType()
        {
            // Queries the native object each time; the result is not cached.
            return EDBTerm_GetType(EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Find by name
        /// </summary>
        /// <returns><see cref="Terminal"/></returns>
        public static Terminal FindByName(Layout layout, string name)
        {
            // The native lookup is scoped to the layout's handle, and the raw result goes through
            // Create, so the caller gets the matching subclass.
            return Create(EDBTerm_FindByName(layout.EDBHandle, name)).HandleErrors();
        }

        /// <summary>
        /// Get Reference Terminal
        /// </summary>
        /// <returns><see cref="Terminal"/></returns>
        public Terminal GetReferenceTerminal()
        {
            // Like FindByName, this goes through Create, so the reference comes back as its
            // concrete subclass.
            return Create(EDBTerm_GetReferenceTerminal(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Set Reference Terminal
        /// </summary>
        /// <param name="terminal"><see cref="Terminal"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetReferenceTerminal(Terminal terminal)
        {
            // The argument's EDBHandle is read directly, so a null terminal throws
            // NullReferenceException before the native call.
            return EDBTerm_SetReferenceTerminal(EDBHandle, terminal.EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Get Reference Layer
        /// </summary>
        /// <returns><see cref="ILayerReadOnly"/></returns>
        public ILayerReadOnly GetReferenceLayer()
        {
            // The returned handle is always wrapped as a StackupLayer, whatever kind of layer it
            // is, and handed out only as a read-only view through RO<StackupLayer>().
            return new StackupLayer(EDBTerm_GetReferenceLayer(EDBHandle)).RO<StackupLayer>().HandleErrors();
        }

        /// <summary>
        /// Set Reference Layer
        /// </summary>
        /// <param name="layer"><see cref="ILayerReadOnly"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetReferenceLayer(ILayerReadOnly layer)
        {
            // The read-only interface is cast back to Layer to reach its handle, so an
            // ILayerReadOnly that is not a Layer throws InvalidCastException. The layer itself is
            // passed to HandleErrors through ToList.
            return EDBTerm_SetReferenceLayer(EDBHandle, ((Layer)layer).EDBHandle).HandleErrors(layer.ToList());
        }

        /// <summary>
        /// Set Reference Layer
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool SetReferenceLayer(string layer, IList<string> context)
        {
            // Stays null when context is null or empty, and the native call then receives a null
            // pointer for the context.
            string ctx = null;
            if (context != null && context.Count() > 0) {
                // A non-empty context is flattened into one string with ToCBlockString; a list
                // with a single entry still goes through this conversion.
                ctx = context.ToCBlockString();
            }
            return EDBTerm_SetReferenceLayer2(EDBHandle, layer, ctx).HandleErrors();
        }

        /// <summary>
        /// Is Interface terminal
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool IsInterfaceTerminal()
        {
            // Needs two native calls. A terminal counts as an interface terminal only when its
            // boundary is PortBoundary and it is not a reference terminal, so a port-boundary
            // terminal that is also a reference returns false.
            return (GetBoundaryType() == BoundaryType.PortBoundary 
                && !IsReferenceTerminal()).HandleErrors();
        }

        /// <summary>
        /// Is reference terminal
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool IsReferenceTerminal()
        {
            return EDBTerm_IsReferenceTerminal(EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Get Bundle Terminal
        /// </summary>
        /// <returns><see cref="BundleTerminal"/></returns>
        public BundleTerminal GetBundleTerminal()
        {
            // Wraps the handle directly as BundleTerminal instead of going through Create, so the
            // native type is not checked here.
            return new BundleTerminal(EDBTerm_GetBundleTerminal(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Get Reference Terminal from hierarchy
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool GetUseReferenceFromHierarchy()
        {
            // Reports the native flag as is; this method does not look up or resolve any reference
            // terminal.
            return EDBTerm_GetUseReferenceFromHierarchy(EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Set Reference Terminal from hierarchy
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool SetUseReferenceFromHierarchy(bool useReferenceFromHierarchy)
        {
            return EDBTerm_SetUseReferenceFromHierarchy(EDBHandle, useReferenceFromHierarchy).HandleErrors();
        }

        /// <summary>
        /// Get whether Is Auto Port.
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool GetIsAutoPort() {
            // Reads the native auto-port flag on every call; nothing is stored in the wrapper.
            return EDBTerm_GetIsAutoPort(EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Set whether Is Auto Port.
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool SetIsAutoPort(bool enable) {
            // The bool returned is the native call's result, passed through HandleErrors.
            return EDBTerm_SetIsAutoPort(EDBHandle, enable).HandleErrors();
        }

        /// <summary>
        /// Get whether is a Circuit Port
        /// </summary>
        /// <returns></returns>
        public bool GetIsCircuitPort() {
            // Same pattern as GetIsAutoPort, for the circuit-port flag.
            return EDBTerm_GetIsCircuitPort(EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Set whether is a Circuit Port
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool SetIsCircuitPort(bool enable) {
            // The enable flag goes to the native side unchanged.
            return EDBTerm_SetIsCircuitPort(EDBHandle, enable).HandleErrors();
        }

        /// <summary>
        /// Get Name
        /// </summary>
        /// <returns><see cref="string"/></returns>
        public string GetName()
        {
            // The capturer collects the string that the native call delivers through its setter.
            var ret = new NonNullReturnValueCapturer();
            // The native bool result is discarded; the returned name is whatever the capturer
            // holds afterwards.
            EDBTerm_GetName(EDBHandle, ret.AsciiStringSetter());
            return ret.StringReturnValue.HandleErrors();
        }

        /// <summary>
        /// Set Name
        /// </summary>
        /// <param name="name"><see cref="string"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetName(string name)
        {
            // The new name is sent as an LPStr; this wrapper does not validate it.
            return EDBTerm_SetName(EDBHandle, name).HandleErrors();
        }

        /// <summary>
        /// Get Boundary Type
        /// </summary>
        /// <returns><see cref="BoundaryType"/></returns>
        public BoundaryType GetBoundaryType()
        {
            // The result is compared against PortBoundary by IsInterfaceTerminal.
            return EDBTerm_GetBoundaryType(EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Set Boundary Type
        /// </summary>
        /// <param name="boundaryType"><see cref="BoundaryType"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetBoundaryType(BoundaryType boundaryType)
        {
            // The boundary type enum is passed through to the native side unchanged.
            return EDBTerm_SetBoundaryType(EDBHandle, boundaryType).HandleErrors();
        }

        /// <summary>
        /// Get Impedance
        /// </summary>
        /// <returns><see cref="Value"/></returns>
        public Value GetImpedance()
        {
            // Wraps the native value handle in a new Value; the Value keeps no link back to this
            // terminal.
            return new Value(EDBTerm_GetImpedance(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Set Impedance
        /// </summary>
        /// <param name="impedance"><see cref="Value"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetImpedance(Value impedance)
        {
            // The value handle is resolved against the variable server of the owning cell, reached
            // through GetLayout().GetCell(). The RLC and post-processing setters further down call
            // GetValueHandle without a server.
            var svr = GetLayout().GetCell().GetVariableServer();
            return EDBTerm_SetImpedance(EDBHandle, impedance.GetValueHandle(svr)).HandleErrors(impedance.ToList());
        }

        /// <summary>
        /// Get Source Amplitude
        /// </summary>
        /// <returns><see cref="Value"/></returns>
        public Value GetSourceAmplitude()
        {
            // Same wrapping as GetImpedance, for the source amplitude handle.
            return new Value(EDBTerm_GetSourceAmplitude(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Set Source Amplitude
        /// </summary>
        /// <param name="amplitude"><see cref="Value"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetSourceAmplitude(Value amplitude)
        {
            // Resolves the amplitude through the cell's variable server, as SetImpedance does, and
            // passes the amplitude to HandleErrors.
            var svr = GetLayout().GetCell().GetVariableServer();
            return EDBTerm_SetSourceAmplitude(EDBHandle, amplitude.GetValueHandle(svr)).HandleErrors(amplitude.ToList());
        }

        /// <summary>
        /// Get Source Phase
        /// </summary>
        /// <returns><see cref="Value"/></returns>
        public Value GetSourcePhase()
        {
            // Same wrapping as GetImpedance, for the source phase handle.
            return new Value(EDBTerm_GetSourcePhase(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Set Source Phase
        /// </summary>
        /// <param name="phase"><see cref="Value"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetSourcePhase(Value phase)
        {
            // Same variable-server resolution as SetImpedance, applied to the phase.
            var svr = GetLayout().GetCell().GetVariableServer();
            return EDBTerm_SetSourcePhase(EDBHandle, phase.GetValueHandle(svr)).HandleErrors(phase.ToList());
        }

        /// <summary>
        /// Get Terminal to Ground
        /// </summary>
        /// <returns><see cref="SourceTermToGround"/></returns>
        public SourceTermToGround GetTerminalToGround()
        {
            // Returns the SourceTermToGround enum read directly from the native side.
            return EDBTerm_GetTerminalToGround(EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Set Terminal to Ground
        /// </summary>
        /// <param name="terminalToGround"><see cref="SourceTermToGround"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetTerminalToGround(SourceTermToGround terminalToGround)
        {
            // The enum is passed through to the native side unchanged.
            return EDBTerm_SetTerminalToGround(EDBHandle, terminalToGround).HandleErrors();
        }

        /// <summary>
        /// Get Hfss Pi Type
        /// </summary>
        /// <returns><see cref="HfssPIType"/></returns>
        public HfssPIType GetHfssPIType()
        {
            // Returns the HfssPIType enum read directly from the native side.
            return EDBTerm_GetHfssPIType(EDBHandle).HandleErrors();
        }

        /// <summary>
        /// Set Hfss Pi Type
        /// </summary>
        /// <param name="type"><see cref="HfssPIType"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetHfssPIType(HfssPIType type)
        {
            // The type is passed through to the native side unchanged.
            return EDBTerm_SetHfssPIType(EDBHandle, type).HandleErrors();
        }

        /// <summary>
        /// Set Model
        /// </summary>
        /// <param name="model"><see cref="string"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetModel(string model)
        {
            // The model is sent as an LPStr string; its contents are not checked here.
            return EDBTerm_SetModel(EDBHandle, model).HandleErrors();
        }

        /// <summary>
        /// Get Model
        /// </summary>
        /// <returns><see cref="string"/></returns>
        public string GetModel()
        {
            // Follows the same capturer pattern as GetName, and the native bool result is likewise
            // discarded.
            var ret = new NonNullReturnValueCapturer();
            EDBTerm_GetModel(EDBHandle, ret.AsciiStringSetter());
            return ret.StringReturnValue.HandleErrors();
        }

        /// <summary>
        /// Get Rlc Boundary Parameters
        /// </summary>
        /// <returns><see cref="Rlc"/></returns>
        public Rlc GetRlcBoundaryParameters()
        {
            // The initial flag values are overwritten because every parameter is an out parameter.
            IntPtr r, l, c;
            bool enabledR=false, enabledL=false, enabledC=false, isparallel=true;

            // The native bool result is ignored, so the Rlc is built from whatever the out
            // parameters hold.
            EDBTerm_GetRLC(EDBHandle, out r, out enabledR, out l, out enabledL, out c, out enabledC, out isparallel);
            // Each of the three handles is wrapped in its own Value and paired with its enabled
            // flag, in the order R, L, C, followed by the parallel flag.
            return new Rlc(new Value(r), enabledR, new Value(l), enabledL, new Value(c), enabledC, isparallel).HandleErrors();
        }

        /// <summary>
        /// Set RLC boundary Parameters
        /// </summary>
        /// <param name="rlc"><see cref="Rlc"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetRlcBoundaryParameters(Rlc rlc)
        {
            // Value handles are taken with GetValueHandle() and no variable server, unlike
            // SetImpedance. The whole Rlc is passed to HandleErrors through ToList.
            return EDBTerm_SetRLC(EDBHandle, rlc.R.GetValueHandle(), rlc.REnabled, rlc.L.GetValueHandle(), rlc.LEnabled, rlc.C.GetValueHandle(), rlc.CEnabled, rlc.IsParallel)
              .HandleErrors(rlc.ToList());
        }
        /// <summary>
        /// Get ProductSolverOption
        /// </summary>
        /// <returns><see cref="string"/></returns>
        public string GetProductSolverOption(ProductId productId, string solverName)
        {
            // The option is keyed by both product and solver name; the native bool result is
            // discarded as in GetName.
            var ret = new NonNullReturnValueCapturer();
            EDBTerm_GetProductSolverOption(EDBHandle, productId, solverName, ret.AsciiStringSetter());
            return ret.StringReturnValue.HandleErrors();
        }

        /// <summary>
        /// Set Product Solver Option
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="solverName"></param>
        /// <param name="solverOption"><see cref="string"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetProductSolverOption(ProductId productId, string solverName, string solverOption)
        {
            // Product, solver name and option go to the native side unchanged.
            return EDBTerm_SetProductSolverOption(EDBHandle, productId, solverName, solverOption)
              .HandleErrors();
        }

        /// <summary>
        /// Get Product Solver Names
        /// </summary>
        /// <returns><see cref="IList{String}"/></returns>
        public IList<String> GetProductSolverNames(ProductId productId)
        {
            var ret = new NonNullReturnValueCapturer();
            EDBTerm_GetProductSolverNames(EDBHandle, productId, ret.AsciiStringSetter());
            // The native side returns all names as one string, which XMLStringToNonNullList turns
            // into a list.
            return ret.StringReturnValue.XMLStringToNonNullList().HandleErrors();
        }

        /// <summary>
        /// Get Port Post Processing Prop
        /// </summary>
        /// <returns><see cref="PortPostProcessingProp"/></returns>
        public PortPostProcessingProp GetPortPostProcessingProp()
        {
            // The handles start at IntPtr.Zero and the flags at false because ref arguments must
            // be definitely assigned before the call.
            IntPtr vMag = IntPtr.Zero;
            IntPtr vPh = IntPtr.Zero;
            IntPtr dL = IntPtr.Zero;
            IntPtr rZ0 = IntPtr.Zero;
            var de = false;
            var dr = false;
            var dg = false;

            // The result is built only when the native call reports success.
            if (EDBTerm_GetPortPostProcessingProp(EDBHandle, ref vMag, ref vPh, ref dL, ref rZ0, ref de, ref dr, ref dg))
            {
                // Constructor order differs from the native order, with the flags interleaved:
                // magnitude, phase, de, deembed length, dr, renormalization Z0, dg.
                return new PortPostProcessingProp(
                    new Value(vMag),
                    new Value(vPh),
                    de,
                    new Value(dL),
                    dr,
                    new Value(rZ0),
                    dg).HandleErrors();
            }
            else
            {
                ((IList<object>)null).HandleErrors();
                // On failure HandleErrors is called on a null object list and null is returned, so
                // callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Set Port Post Processing Prop
        /// </summary>
        /// <param name="prop"><see cref="PortPostProcessingProp"/></param>
        /// <returns><see cref="bool"/></returns>
        public bool SetPortPostProcessingProp(PortPostProcessingProp prop)
        {
            // Runs before the native call, so a read-only wrapper never reaches the native setter.
            // In this class only this setter calls ThrowIfRO.
            ThrowIfRO();
            // Each property maps to one native parameter in this order: ExcitationVoltageMag,
            // ExcitationVoltagePhase, DeembedLength, RenormalizionZ0, then the three flags
            // DoDeembed, DoRenormalize and DoDeembedGapL. Value handles are taken without a
            // variable server.
            return EDBTerm_SetPortPostProcessingProp(
                EDBHandle,
                prop.ExcitationVoltageMag.GetValueHandle(),
                prop.ExcitationVoltagePhase.GetValueHandle(),
                prop.DeembedLength.GetValueHandle(),
                prop.RenormalizionZ0.GetValueHandle(),
                prop.DoDeembed,
                prop.DoRenormalize,
                prop.DoDeembedGapL)
              .HandleErrors(prop.ToList());
        }
    }
}
