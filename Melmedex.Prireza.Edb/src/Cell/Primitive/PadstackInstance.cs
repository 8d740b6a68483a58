/*
 * Wraps one native padstack instance inside a layout and exposes its creation, name, placement,
 * layer range, solder ball layer, layer map, hole override, back-drill settings, layout-pin flag,
 * terminal and pin group membership. Each public method passes the instance's EDBHandle to an
 * EDBCWrapper entry point and routes the outcome through EDBExceptionThrowingClass.HandleErrors
 * before returning it. Lengths and angles come in two forms: plain doubles, and Value objects that
 * may not be plain numbers. Setters send plain numbers to the double entry point and otherwise
 * fetch the owning cell's variable server to send value handles. Most getters preset their out
 * parameters to zero or null, so a failed native call leaves those defaults.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Cell.Terminal;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Geometry;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Holds no state of its own beyond the handle kept by Connectable; every query and change is a
    /// call into the native library, so the C# object can be recreated from the handle at any time
    /// without losing data.
    /// </summary>
    public class PadstackInstance : Connectable
    {
        #region functions

        /// <summary>
        /// Takes raw handles for layout, definition, net and the two range layers; Create maps each
        /// null argument to IntPtr.Zero before calling it.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackInst_Create(IntPtr hlyt, IntPtr hpsd,
            IntPtr hnet, IntPtr hfrlyr, IntPtr htolyr);

        /// <summary>
        /// The two layer handles are filled in place through ref; the one-byte boolean return
        /// reports whether the range was read.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetRange(IntPtr hpsi, ref IntPtr hfrlyr, ref IntPtr htolyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetRange(IntPtr hpsi, IntPtr hfrlyr, IntPtr htolyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackInst_GetSolderBallLayer(IntPtr hpsi);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetSolderBallLayer(IntPtr hpsi, IntPtr hsblyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackInst_GetLayerMapping(IntPtr hpsi);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetLayerMapping(IntPtr hpsi, IntPtr lyrmap);
        /// <summary>
        /// The name is not copied into a caller buffer; the native side hands it back through the
        /// supplied delegate, which stores it in the capturer.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetName(IntPtr hpsi, MarshalUtil.SetAsciiStringReturnValue namefunc);
        /// <summary>
        /// LPStr sends the name as a null-terminated single-byte string, matching the ASCII setter
        /// used by GetName.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetName(IntPtr hpsi,
            [MarshalAs(UnmanagedType.LPStr)] string name);
        //position and rotation-----------
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetPosRot(IntPtr hpsi,
            ref double x, ref double y, ref double rot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetPosRot(IntPtr hpsi,
            double x, double y, double rot);
        /// <summary>
        /// The Value variants exchange native value handles instead of doubles, so parameterised
        /// positions and sizes survive the round trip.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetPosRotValue(IntPtr hpsi, out IntPtr xfunc,
            out IntPtr yfunc, out IntPtr rotfunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetPosRotValue(IntPtr hpsi, IntPtr x, IntPtr y, IntPtr rot);
        //hole override
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetHoleOverrides(IntPtr hpsi, 
            [MarshalAs(UnmanagedType.U1)] out bool isOverride, out double ovrdia);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetHoleOverrides(IntPtr hpsi, bool isOverride, double ovrdia);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetHoleOverridesValue(IntPtr hpsi,
            [MarshalAs(UnmanagedType.U1)] out bool isOverride, out IntPtr ovrdiafunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetHoleOverridesValue(IntPtr hpsi, bool isOverride, IntPtr ovrdia);
        //others
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetIsLayoutPin(IntPtr hpsi);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetIsLayoutPin(IntPtr hpsi, bool isLytPin);
        //back drill
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetBackDrillByLayer(IntPtr hpsi,
            ref IntPtr lyrhdl, out double diameter, bool fromBot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetBackDrillByLayer(IntPtr hpsi,
            IntPtr lyrhdl, double diameter, bool fromBot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetBackDrillByLayerValue(IntPtr hpsi,
            ref IntPtr lyrhdl, out IntPtr diameterfunc, bool fromBot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetBackDrillByLayerValue(IntPtr hpsi,
            IntPtr lyrhdl, IntPtr diameter, bool fromBot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetBackDrillByDepth(IntPtr hpsi,
            out double depth, out double diameter, bool fromBot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetBackDrillByDepth(IntPtr hpsi,
            double depth, double diameter, bool fromBot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetBackDrillByDepthValue(IntPtr hpsi,
            out IntPtr dd, out IntPtr d, bool fromBot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_SetBackDrillByDepthValue(IntPtr hpsi,
            IntPtr dd, IntPtr d, bool fromBot);
        /// <summary>
        /// Returns the enum directly with no separate success flag, unlike the other getters.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern BackDrillType EDBPadstackInst_GetBackDrillType(IntPtr hpsi,
            bool fromBot);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackInst_GetPadstackDef(IntPtr hpsi);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackInst_GetPadstackInstanceTerminal(IntPtr hpsi);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_IsInPinGroup(IntPtr hpsi, IntPtr hpg);
        /// <summary>
        /// The handles of all pin groups holding this instance are delivered as a vector of longs
        /// through the callback rather than as a return value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackInst_GetPinGroups(IntPtr hpsi, 
            ReturnValueCapturer.SetLongVectorReturnValue pinGroups);
        #endregion
        //----------------------------------------------------------
        /*
            constructor
        */
        internal PadstackInstance(IntPtr hdl) : base(hdl)
        {
        }
        /// <summary>
        /// Hides the base factory with new so that wrapping a handle at this level yields the
        /// concrete PadstackInstance type.
        /// </summary>
        internal static new PadstackInstance Create(IntPtr handle)
        {
            return new PadstackInstance(handle);
        }

        /// <summary>
        /// Lets callers that hold only a base reference tell this primitive apart without a type
        /// test.
        /// </summary>
        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.PadstackInstance;
        }

        /// <summary>
        /// Builds a padstack instance and applies its optional settings in a fixed order;
        /// solderBallLayer and layerMap may be null, and the remaining references become
        /// IntPtr.Zero when null.
        /// </summary>
        public static PadstackInstance Create(Layout layout, Net net, string name, 
            PadstackDef padstackDefinition, PointData point, Value rotation,
            ILayerReadOnly fromLayer, ILayerReadOnly toLayer, ILayerReadOnly solderBallLayer,
            ILayerMapReadOnly layerMap)
        {
            // The native object must exist before any setter runs, because every later call uses
            // the new instance's handle.
            var primitive = new PadstackInstance
            (
                EDBPadstackInst_Create
                (
                    layout == null ? IntPtr.Zero : layout.EDBHandle,
                    padstackDefinition == null ? IntPtr.Zero : padstackDefinition.EDBHandle,
                    net == null ? IntPtr.Zero : net.EDBHandle,
                    fromLayer == null ? IntPtr.Zero : fromLayer.EDBHandle,
                    toLayer == null ? IntPtr.Zero : toLayer.EDBHandle
                )
            );
            // Name is applied immediately after creation, ahead of the optional layer settings.
            primitive.SetName(name);
            // A null solder ball layer leaves the native default untouched instead of clearing it.
            if (solderBallLayer != null)
            {
                primitive.SetSolderBallLayer(solderBallLayer);
            }
            // Only a LayerMap that wraps a live native map is applied; another ILayerMapReadOnly
            // implementation, or a LayerMap whose IsNull is true, is skipped.
            var layerMap2 = layerMap as LayerMap;
            if (layerMap2 != null && !layerMap2.IsNull())
            {
                primitive.SetLayerMap(layerMap);
            }
            // Placement comes last; when point or rotation is not a plain number,
            // SetPositionAndRotation reaches the variable server through GetLayout, which depends
            // on the instance created above.
            primitive.SetPositionAndRotation(point, rotation);
            // The fully configured instance is passed through HandleErrors, and its result is what
            // Create returns.
            return EDBExceptionThrowingClass.HandleErrors(primitive);
        }

        /*
            public method
        */
        public PadstackDef GetPadstackDef()
        {
            // The definition handle is wrapped as-is, so an instance with no definition still
            // yields a PadstackDef object around whatever handle the native call returned.
            var handle = EDBPadstackInst_GetPadstackDef(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(new PadstackDef(handle));
        }
        public string GetName()
        {
            // The capturer collects the string that the native call delivers through the setter
            // delegate; StringReturnValue is read only after the call returns.
            var returnValueCapturer = new NonNullReturnValueCapturer();
            EDBPadstackInst_GetName(EDBHandle, returnValueCapturer.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(returnValueCapturer.StringReturnValue);
        }
        public bool SetName(string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetName(EDBHandle, name));
        }
        /// <summary>
        /// Reads placement as plain doubles; on failure point is (0, 0) and rotation is 0, because
        /// both are preset before the call.
        /// </summary>
        public bool GetPositionAndRotation(out PointData point, out double rotation)
        {
            point = new PointData(0, 0);
            rotation = 0;
            double x = 0, y = 0;
            // rotation is passed by ref after being zeroed, so the native side overwrites it only
            // when it reports a value; for example x = 1.5 and y = 2 come back as point (1.5, 2).
            if (EDBPadstackInst_GetPosRot(EDBHandle, ref x, ref y, ref rotation))
            {
                point.X = x;
                point.Y = y;
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        /// <summary>
        /// Same as GetPositionAndRotation but wraps each native value handle in a Value, keeping
        /// any parameter expression instead of collapsing it to a number.
        /// </summary>
        public bool GetPositionAndRotationValue(out PointData point, out Value rotation)
        {
            point = new PointData(0, 0);
            if (EDBPadstackInst_GetPosRotValue(EDBHandle, out var x, out var y, out var r))
            {
                point.X = new Value(x);
                point.Y = new Value(y);
                rotation = new Value(r);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            // rotation is an out parameter that is not preset, so the failure branch must assign
            // it before returning.
            rotation = 0;
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        /// <summary>
        /// Chooses between the double entry point and the value-handle entry point from the kind of
        /// all three inputs together.
        /// </summary>
        public bool SetPositionAndRotation(PointData point, Value rotation)
        {
            // All three must be plain numbers for the double path; if only the rotation is
            // parameterised, the point is also sent as value handles.
            if (point.X.IsDouble() && point.Y.IsDouble() && rotation.IsDouble())
            {
                return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetPosRot(EDBHandle,
                    point.X.ToDouble(), point.Y.ToDouble(), rotation.ToDouble()));
            }
            // Value handles are resolved against the variable server of the cell owning this
            // instance's layout, so the instance must already belong to a layout.
            var variableServer = GetLayout().GetCell().GetVariableServer();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetPosRotValue(EDBHandle,
                point.X.GetValueHandle(variableServer), point.Y.GetValueHandle(variableServer),
                rotation.GetValueHandle(variableServer)), new List<object> { point, rotation});
        }
        /// <summary>
        /// Both out layers are null on failure; on success each returned handle is wrapped through
        /// Layer.Create.
        /// </summary>
        public bool GetLayerRange(out ILayerReadOnly fromLayer, out ILayerReadOnly toLayer)
        {
            fromLayer = toLayer = null;
            var fromLyrHdl = new IntPtr(0);
            var toLyrHdl = new IntPtr(0);
            if (EDBPadstackInst_GetRange(EDBHandle, ref fromLyrHdl, ref toLyrHdl))
            {
                fromLayer = Layer.Create(fromLyrHdl);
                toLayer = Layer.Create(toLyrHdl);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        public bool SetLayerRange(ILayerReadOnly fromLayer, ILayerReadOnly toLayer)
        {
            // Both layers are dereferenced for their handles, so neither may be null here, unlike
            // SetSolderBallLayer.
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetRange(EDBHandle, 
                fromLayer.EDBHandle, toLayer.EDBHandle), new List<object> { fromLayer, toLayer });
        }
        public ILayerReadOnly GetSolderBallLayer()
        {
            // The returned handle is wrapped without a check, so an instance with no solder ball
            // layer still yields whatever Layer.Create builds for that handle.
            return EDBExceptionThrowingClass.HandleErrors
                (Layer.Create(EDBPadstackInst_GetSolderBallLayer(EDBHandle)));
        }
        public bool SetSolderBallLayer(ILayerReadOnly layer)
        {
            // A null layer is sent as IntPtr.Zero, letting callers pass null as a layer.
            return EDBExceptionThrowingClass.HandleErrors
                (EDBPadstackInst_SetSolderBallLayer(EDBHandle, layer == null ? IntPtr.Zero : layer.EDBHandle), 
                new List<object> { layer });
        }
        public LayerMap GetLayerMap()
        {
            return EDBExceptionThrowingClass.HandleErrors
                (new LayerMap(EDBPadstackInst_GetLayerMapping(EDBHandle)));
        }
        public bool SetLayerMap(ILayerMapReadOnly layerMap)
        {
            // Only a LayerMap carries a native handle; any other ILayerMapReadOnly, or null, is
            // sent as IntPtr.Zero.
            var layerMap2 = layerMap as LayerMap;
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetLayerMapping(EDBHandle,
                layerMap2 == null ? IntPtr.Zero : layerMap2.EDBHandle), new List<object>{ layerMap });
        }
        /// <summary>
        /// The returned bool is the override flag, not call success, so false covers both a failed
        /// read and an instance with no hole override.
        /// </summary>
        public bool GetHoleOverride(out double holeOverride)
        {
            var isHoleOverride = false;
            // holeOverride is filled by the native out parameter, so unlike the Value overload it
            // has no C# default set here.
            if (EDBPadstackInst_GetHoleOverrides(EDBHandle, out isHoleOverride, out holeOverride))
            {
                return EDBExceptionThrowingClass.HandleErrors(isHoleOverride);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        public bool GetHoleOverrideValue(out Value holeOverride)
        {
            // Defaults the diameter to 0.0 so a failed read still returns a defined Value.
            holeOverride = 0.0;
            var isHoleOverride = false;
            if (EDBPadstackInst_GetHoleOverridesValue(EDBHandle, out isHoleOverride, out var ovrdia))
            {
                holeOverride = new Value(ovrdia);
                return EDBExceptionThrowingClass.HandleErrors(isHoleOverride);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        /// <summary>
        /// isHoleOverride and the diameter are sent together, so switching the override on or off
        /// always rewrites the diameter too.
        /// </summary>
        public bool SetHoleOverride(bool isHoleOverride, Value holeOverride)
        {
            // A plain number goes to the double entry point; anything else is turned into a value
            // handle through the owning cell's variable server.
            if (holeOverride.IsDouble())
            {
                return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetHoleOverrides(EDBHandle,
                    isHoleOverride, holeOverride.ToDouble()));
            }
            var variableServer = GetLayout().GetCell().GetVariableServer();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetHoleOverridesValue(EDBHandle,
                isHoleOverride, holeOverride.GetValueHandle(variableServer)), new List<object> { holeOverride });
        }
        public bool IsLayoutPin()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_GetIsLayoutPin(EDBHandle));
        }
        public bool SetIsLayoutPin(bool isLayoutPin)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetIsLayoutPin(EDBHandle, isLayoutPin));
        }
        /// <summary>
        /// fromBottom defaults to true, as it does for every back-drill method below.
        /// </summary>
        public BackDrillType GetBackDrillType(bool fromBottom = true)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_GetBackDrillType(EDBHandle, fromBottom));
        }

        /// <summary>
        /// Reads a layer-based back drill; drillToLayer is null when the read fails, while diameter
        /// comes from the native out parameter in either case.
        /// </summary>
        public bool GetBackDrillParametersLayer(out ILayerReadOnly drillToLayer, out double diameter, 
            bool fromBottom = true)
        {
            drillToLayer = null;
            var lyrHdl = new IntPtr(0);
            if (EDBPadstackInst_GetBackDrillByLayer(EDBHandle, ref lyrHdl, out diameter, fromBottom))
            {
                drillToLayer = Layer.Create(lyrHdl);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        /// <summary>
        /// Value form of the layer-based read; on failure drillToLayer is null and diameter is 0.
        /// </summary>
        public bool GetBackDrillParametersLayerValue(out ILayerReadOnly drillToLayer, out Value diameter,
            bool fromBottom = true)
        {
            drillToLayer = null;
            diameter = 0;
            var lyrHdl = new IntPtr(0);
            if (EDBPadstackInst_GetBackDrillByLayerValue(EDBHandle, ref lyrHdl, out var diafunc, fromBottom))
            {
                drillToLayer = Layer.Create(lyrHdl);
                diameter = new Value(diafunc);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        /// <summary>
        /// Sets a back drill that stops at a layer; a null layer is sent as IntPtr.Zero.
        /// </summary>
        public bool SetBackDrillParameters(ILayerReadOnly drillToLayer, Value diameter, bool fromBottom = true)
        {
            // The explicit double cast below is used only after IsDouble confirms the diameter is
            // a plain number.
            if (diameter.IsDouble())
            {
                return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetBackDrillByLayer(EDBHandle, 
                    drillToLayer == null?IntPtr.Zero: drillToLayer.EDBHandle, 
                    (double)diameter, fromBottom));
            }
            var variableServer = GetLayout().GetCell().GetVariableServer();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetBackDrillByLayerValue(EDBHandle,
                drillToLayer == null ? IntPtr.Zero : drillToLayer.EDBHandle, 
                diameter.GetValueHandle(variableServer), fromBottom),
                new List<object> { drillToLayer, diameter });
        }

        /// <summary>
        /// Depth-based read; the native call fills both out values directly, so no C# defaults are
        /// set.
        /// </summary>
        public bool GetBackDrillParameters(out double drillDepth, out double diameter, bool fromBottom = true)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_GetBackDrillByDepth(EDBHandle, 
                out drillDepth, out diameter, fromBottom));
        }
        /// <summary>
        /// On success both values wrap native value handles; on failure both become 0.
        /// </summary>
        public bool GetBackDrillParametersValue(out Value drillDepth, out Value diameter, bool fromBottom = true)
        {
            if (EDBPadstackInst_GetBackDrillByDepthValue(EDBHandle, out var drillDepthv, 
                out var diameterv, fromBottom))
            {
                drillDepth = new Value(drillDepthv);
                diameter = new Value(diameterv);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            drillDepth = diameter = 0;
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        /// <summary>
        /// Overloads the layer-based setter by parameter types: two Values select the depth-based
        /// form.
        /// </summary>
        public bool SetBackDrillParameters(Value drillDepth, Value diameter, bool fromBottom = true)
        {
            // Both depth and diameter must be plain numbers; if either is parameterised, both are
            // sent as value handles.
            if (diameter.IsDouble() && drillDepth.IsDouble())
            {
                return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetBackDrillByDepth(EDBHandle, 
                    (double)drillDepth, (double)diameter, fromBottom));
            }
            var variableServer = GetLayout().GetCell().GetVariableServer();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_SetBackDrillByDepthValue(EDBHandle,
                drillDepth.GetValueHandle(variableServer), diameter.GetValueHandle(variableServer), fromBottom),
                new List<object> { drillDepth, diameter });
        }
        public PadstackInstanceTerminal GetPadstackInstanceTerminal()
        {
            // The terminal handle is wrapped without a check, so an instance without a terminal
            // still returns a PadstackInstanceTerminal object around the returned handle.
            var inst = EDBPadstackInst_GetPadstackInstanceTerminal(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(new PadstackInstanceTerminal(inst));
        }
        public bool IsInPinGroup(PinGroup pg)
        {
            // pg is dereferenced for its handle, so it must not be null.
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackInst_IsInPinGroup(EDBHandle, pg.EDBHandle));
        }
        public IList<PinGroup> GetPinGroups()
        {
            // Starts empty, so an instance in no pin group yields an empty list rather than null.
            var pinGroups = new List<PinGroup>();
            var returnValueCapturer = new NonNullReturnValueCapturer();
            EDBPadstackInst_GetPinGroups(EDBHandle, returnValueCapturer.SetLongVector);
            // Each element arrives boxed and is unboxed as long before becoming an IntPtr; for
            // example a stored value of 4096 becomes the handle new IntPtr(4096).
            foreach (var handle in returnValueCapturer.LongVectorAsObjectList)
            {
                var pinGroupHandle = new IntPtr((long)handle);
                pinGroups.Add(PinGroup.Create(pinGroupHandle));
            }
            return EDBExceptionThrowingClass.HandleErrors(pinGroups);
        }
    }
}
