using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.CoreDotNet.Util;
namespace Melmedex.Prireza.Edb.Cell
{
    using SetLongVectorReturnValue = Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue;

    /// <summary>
    /// This wraps one native stackup layer. Every setter first calls ThrowIfRO, so a read-only
    /// instance throws before any native call is made.
    /// </summary>
    public class StackupLayer : Layer, IStackupLayerReadOnly
    {
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetFillMaterial(IntPtr lyr,
                bool evaluated, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetFillMaterial(IntPtr lyr,
                [MarshalAs(UnmanagedType.LPStr)]string mat);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetNegative(IntPtr lyr);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetNegative(IntPtr lyr, bool neg);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_IsRoughnessEnabled(IntPtr lyr);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetRoughnessEnabled(IntPtr lyr, bool enable);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetRoughness(IntPtr lyr,
                [MarshalAs(UnmanagedType.I4)]RoughnessModel.Region region, bool isGroiss, IntPtr p1, IntPtr p2);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetRoughness(IntPtr lyr,
                [MarshalAs(UnmanagedType.I4)]RoughnessModel.Region region, [MarshalAs(UnmanagedType.U1)]out bool isGroiss, out IntPtr p1, out IntPtr p2);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetUseSolverProperties(IntPtr lyr);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetUseSolverProperties(IntPtr lyr, bool enable);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetSolveInside(IntPtr lyr);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetSolveInside(IntPtr lyr, bool enable);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetDCThickness(IntPtr lyr, out int type, out IntPtr value);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetDCThickness(IntPtr lyr, [MarshalAs(UnmanagedType.I4)]int type, IntPtr value);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetReferencingViaLayerIds(IntPtr lyr, Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);
            #region .NET code
            /// <summary>
            /// This constructor wraps a handle that already exists.
            /// </summary>
            internal StackupLayer(IntPtr hdl) : base(hdl)
            {
                // A layer wrapped from an existing handle becomes the owner only when the C++
                // implementation flag is set. Otherwise the handle stays borrowed.
                if (ObjBase.UseEDBCppImpl)
                {
                    IsOwner = true;
                }
            }
            #endregion
            /// <summary>
            /// Stackup Layer constructor.
            /// </summary>
            /// <param name="name">Layer name.</param>
            /// <param name="type">Layer type</param>
            /// <param name="thickness">Layer thickness</param>
            /// <param name="elevation">Layer lower elevation</param>
            /// <param name="material">Layer material</param>
            public StackupLayer(String name, LayerType type, Value thickness, Value elevation, String material)
                : base(EDBSLayer_Create(name, type, 0, 0, material))
            {
                // Ownership must be set before the setters run, because this object created the
                // native layer and is responsible for it.
                IsOwner = true;
                SetThickness(thickness);
                SetLowerElevation(elevation);
                // This reports any error left by the native create call or by the two setters. The
                // setters' own bool results are not checked here.
                EDBExceptionThrowingClass.HandleErrors(null);
            }
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBSLayer_Create([MarshalAs(UnmanagedType.LPStr)]string name, [MarshalAs(UnmanagedType.I4)]LayerType type, double t, double e, [MarshalAs(UnmanagedType.LPStr)]string mat);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetEtchFactor(IntPtr lyr, double etch);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBSLayer_GetEtchFactor(IntPtr lyr);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_IsEtchFactorEnabled(IntPtr lyr);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetEtchFactorEnabled(IntPtr lyr, bool enable);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetThickness(IntPtr lyr, ref double tk);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetThickness(IntPtr lyr, double tk);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBSLayer_GetThicknessValue(IntPtr lyr);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetThicknessValue(IntPtr lyr, IntPtr val);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetLowerElev(IntPtr lyr, ref double tk);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetLowerElev(IntPtr lyr, double le);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBSLayer_GetLowerElevValue(IntPtr lyr);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetLowerElevValue(IntPtr lyr, IntPtr le);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_GetMaterial(IntPtr lyr, bool evaluated, MarshalUtil.SetAsciiStringReturnValue strRetFunc);
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            private static extern bool EDBSLayer_SetMaterial(IntPtr lyr, [MarshalAs(UnmanagedType.LPStr)]string mat);

            /// <summary>
            /// <para>Returns thickness of the layer.</para>
            /// </summary>
            /// <returns>Layer thickness.</returns>
            public double GetThickness()
            {
                // The native getter's bool result is ignored. If it fails, tk stays 0, and the
                // return value depends on HandleErrors raising the error.
                double tk = 0;
                EDBSLayer_GetThickness(EDBHandle, ref tk);
                return EDBExceptionThrowingClass.HandleErrors<double>(tk, null);
            }

            /// <summary>
            /// <para>Double and Variable.</para>
            /// </summary>
            public Value GetThicknessValue()
            {
                return EDBExceptionThrowingClass.HandleErrors<Value>(new Value(EDBSLayer_GetThicknessValue(EDBHandle)), null);
            }
            
            /// <summary>
            /// <para>Takes double value or String.</para>
            /// </summary>
            public bool SetThickness(Value thickness)
            {
                this.ThrowIfRO();
                // A plain double goes through the numeric setter. Anything else is passed as a
                // value handle, so expressions and variables keep their text. The Value is also
                // added to the error context so it can be reported.
                if (thickness.IsDouble())
                {
                    return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetThickness(EDBHandle, (double)thickness), null);
                }
                else
                {
                    return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetThicknessValue(EDBHandle, thickness.GetValueHandle(null)), new List<object>{thickness});
                }
            }

            /// <summary>
            /// <para>Lower Elevation from the origin  of the z axis.</para>
            /// </summary>
            public double GetLowerElevation()
            {
                // As with thickness, a failed native read leaves 0, and error reporting is left to
                // HandleErrors.
                double le = 0;
                EDBSLayer_GetLowerElev(EDBHandle, ref le);
                return EDBExceptionThrowingClass.HandleErrors<double>(le, null);
            }

            /// <summary>
            /// <para>Double and Variable.</para>
            /// </summary>
            public Value GetLowerElevationValue()
            {
                return EDBExceptionThrowingClass.HandleErrors<Value>(new Value(EDBSLayer_GetLowerElevValue(EDBHandle)), null);
            }
            
            /// <summary>
            /// <para>Takes double value or String.</para>
            /// </summary>
            public bool SetLowerElevation(Value lowerElevation)
            {
                this.ThrowIfRO();
                // This follows the same split as SetThickness: a double uses the numeric setter,
                // and any other value is passed by handle.
                if (lowerElevation.IsDouble())
                {
                    return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetLowerElev(EDBHandle, (double)lowerElevation), null);
                }
                else
                {
                    return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetLowerElevValue(EDBHandle, lowerElevation.GetValueHandle(null)), new List<object>{lowerElevation});
                }
            }

            /// <summary>
            /// <para>UpperElevation from the origin of the z axis.</para>
            /// </summary>
            public double GetUpperElevation()
            {
                // The upper elevation is derived, not stored: lower elevation plus thickness. For
                // example, a layer at 0.5 with thickness 0.035 gives 0.535. It comes from the two
                // plain double getters, so variable expressions are evaluated rather than kept.
                return EDBExceptionThrowingClass.HandleErrors<double>(GetLowerElevation() + GetThickness(), null);
            }

            /// <summary>
            /// <para>Returns material name.</para>
            /// </summary>
            public String GetMaterial(bool evaluated = true)
            {
                // The string is returned through a callback into this capturer. If the native call
                // fails, the capturer's current StringReturnValue is what gets returned.
                NonNullReturnValueCapturer strRetFunc = new NonNullReturnValueCapturer();
                // When evaluated is false, the material may be returned as the raw expression
                // instead of its resolved name.
                EDBSLayer_GetMaterial(EDBHandle, evaluated, strRetFunc.AsciiStringSetter());
                return EDBExceptionThrowingClass.HandleErrors<String>(strRetFunc.StringReturnValue, null);
            }
            
            /// <summary>
            /// <para>Sets material name.</para>
            /// </summary>
            public bool SetMaterial(String material)
            {
                this.ThrowIfRO();
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetMaterial(EDBHandle, material), null);
            }
            /// <summary>
            /// <para>Returns fillmaterial name.</para>
            /// </summary>
            public String GetFillMaterial(bool evaluated = true)
            {
                var s = new NonNullReturnValueCapturer();
                EDBSLayer_GetFillMaterial(EDBHandle, evaluated, s.AsciiStringSetter());
                return EDBExceptionThrowingClass.HandleErrors<String>(s.StringReturnValue, null);
            }
            
            /// <summary>
            /// <para>Sets fillmaterial name.</para>
            /// </summary>
            public bool SetFillMaterial(String fillMaterial)
            {
                this.ThrowIfRO();
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetFillMaterial(EDBHandle, fillMaterial), null);
            }
            /// <summary>
            /// <para>Returns negative flag.</para>
            /// </summary>
            public bool GetNegative()
            {
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_GetNegative(EDBHandle), null);
            }
            
            /// <summary>
            /// <para>Sets negative flag.</para>
            /// </summary>
            public bool SetNegative(bool negative)
            {
                this.ThrowIfRO();
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetNegative(EDBHandle, negative), null);
            }
            /// <summary>
            /// Check if top roughness model is enabled.
            /// </summary>
            /// <returns>True if top roughness mode is enabled, false otherwise.</returns>
            [Obsolete("Method IsTopRoughnessEnabled is deprecated, please use IsRoughnessEnabled instead")]
            public bool IsTopRoughnessEnabled()
            {
                // Top and bottom share one native enabled flag. This reads the same state as
                // IsBottomRoughnessEnabled and IsRoughnessEnabled.
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_IsRoughnessEnabled(EDBHandle), null);
            }

            /// <summary>
            /// Check if bottom roughness model is enabled.
            /// </summary>
            /// <returns>True if bottom roughness mode is enabled, false otherwise.</returns>
            [Obsolete("Method IsBottomRoughnessEnabled is deprecated, please use IsRoughnessEnabled instead")]
            public bool IsBottomRoughnessEnabled()
            {
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_IsRoughnessEnabled(EDBHandle), null);
            }

            /// <summary>
            /// Set top roughness mode enabled or disabled.
            /// </summary>
            /// <param name="enable">Indicates if top roughness mode is to be enabled.</param>
            /// <returns>True if succeeded, false otherwise.</returns>
            [Obsolete("Method SetTopRoughnessEnabled is deprecated, please use SetRoughnessEnabled instead")]
            public bool SetTopRoughnessEnabled(bool enable)
            {
                this.ThrowIfRO();
                // This toggles the single shared roughness flag, so it also changes what the
                // bottom and general getters report.
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetRoughnessEnabled(EDBHandle, enable), null);
            }

            /// <summary>
            /// Set bottom roughness mode enabled or disabled.
            /// </summary>
            /// <param name="enable">Indicates if bottom roughness mode is to be enabled.</param>
            /// <returns>True if succeeded, false otherwise.</returns>
            [Obsolete("Method SetBottomRoughnessEnabled is deprecated, please use SetRoughnessEnabled instead")]
            public bool SetBottomRoughnessEnabled(bool enable)
            {
                this.ThrowIfRO();
                // This sets the same shared flag as SetTopRoughnessEnabled and changes the top
                // side too.
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetRoughnessEnabled(EDBHandle, enable), null);
            }

            /// <summary>
            /// Get top roughness model.
            /// </summary>
            /// <returns>One of the roughness models.</returns>
            [Obsolete("Method GetTopRoughnessModel is deprecated, please use GetRoughnessModel instead")]
            public RoughnessModel GetTopRoughnessModel()
            {
                return GetRoughnessModel(RoughnessModel.Region.Top);
            }

            /// <summary>
            /// Get bottom roughness model.
            /// </summary>
            /// <returns>One of the roughness models.</returns>
            [Obsolete("Method GetBottomRoughnessModel is deprecated, please use GetRoughnessModel instead")]
            public RoughnessModel GetBottomRoughnessModel()
            {
                return GetRoughnessModel(RoughnessModel.Region.Bottom);
            }

            /// <summary>
            /// Set top roughness model.
            /// </summary>
            /// <param name="model">Roughness model.</param>
            /// <returns>True if succeeded, false otherwise.</returns>
            [Obsolete("Method SetTopRoughnessModel is deprecated, please use SetRoughnessModel instead")]
            public bool SetTopRoughnessModel(RoughnessModel model)
            {
                return SetRoughnessModel(RoughnessModel.Region.Top, model);
            }

            /// <summary>
            /// Set bottom roughness model.
            /// </summary>
            /// <param name="model">Roughness model.</param>
            /// <returns>True if succeeded, false otherwise.</returns>
            [Obsolete("Method SetBottomRoughnessModel is deprecated, please use SetRoughnessModel instead")]
            public bool SetBottomRoughnessModel(RoughnessModel model)
            {
                return SetRoughnessModel(RoughnessModel.Region.Bottom, model);
            }

            /// <summary>
            /// Set roughness mode enabled or disabled.
            /// </summary>
            /// <param name="enable">Indicates if roughness mode is to be enabled.</param>
            /// <returns>True if succeeded, false otherwise.</returns>
            public bool SetRoughnessEnabled(bool enable)
            {
                this.ThrowIfRO();
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetRoughnessEnabled(EDBHandle, enable), null);
            }

            /// <summary>
            /// Check if roughness model is enabled.
            /// </summary>
            /// <returns>True if roughness mode is enabled, false otherwise.</returns>
            public bool IsRoughnessEnabled()
            {
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_IsRoughnessEnabled(EDBHandle), null);
            }

            /// <summary>
            /// Get roughness model of one side.
            /// </summary>
            /// <param name="region">which side to be retrieved.</param>
            public RoughnessModel GetRoughnessModel(RoughnessModel.Region region)
            {
                // This starts as true, but the out parameter always overwrites it, so the Groiss
                // branch is taken only if the native side reports it.
                bool groiss = true;
                IntPtr p1, p2;
                EDBSLayer_GetRoughness(EDBHandle, region, out groiss, out p1, out p2);
                // The Groiss flag decides which returned handles are used. For Groiss only p1 is
                // wrapped and p2 is ignored. Otherwise p1 becomes the nodule radius and p2 the
                // surface ratio.
                if (groiss)
                {
                    return EDBExceptionThrowingClass.HandleErrors<GroissRoughnessModel>(new GroissRoughnessModel(new Value(p1)), null);
                }
                else
                {
                    return EDBExceptionThrowingClass.HandleErrors<HurrayRoughnessModel>(new HurrayRoughnessModel(new Value(p1), new Value(p2)), null);
                }
            }

            /// <summary>
            /// Set roughness model of one side.
            /// </summary>
            /// <param name="region">side to be set.</param>
            /// <param name="model">model instance.</param>
            public bool SetRoughnessModel(RoughnessModel.Region region, RoughnessModel model)
            {
                this.ThrowIfRO();
                // Only a GroisseRoughnessModel takes the single-parameter path: its Roughness
                // handle is passed and the second pointer is IntPtr.Zero. A model of any other
                // type falls through to the HurrayRoughnessModel check below.
                var groissModel = model as GroisseRoughnessModel;
                if (null != groissModel)
                {
                    // Groiss uses one parameter, so the second native argument is left as a zero
                    // pointer.
                    return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetRoughness(EDBHandle, region, true, groissModel.Roughness.GetValueHandle(null), IntPtr.Zero), new List<object> {model});
                }
                else
                {
                    var hurrayModel = model as HurrayRoughnessModel;
                    if (null != hurrayModel)
                    {
                        // Hurray sends two handles, nodule radius first and surface ratio second.
                        // GetRoughnessModel reads them back in that same order.
                        return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetRoughness(EDBHandle, region, false, hurrayModel.NoduleRadius.GetValueHandle(null), hurrayModel.SurfaceRatio.GetValueHandle(null)), new List<object> {model});
                    }
                }

                // A model that matches neither type, including a null model, reaches here. Nothing
                // is sent to the native layer and the call returns false instead of throwing.
                return EDBExceptionThrowingClass.HandleErrors<bool>(false, null);
            }

            /// <summary>
            /// Check if etch factor is enabled.
            /// </summary>
            /// <returns>True if etch factor is enabled, false otherwise.</returns>
            public bool IsEtchFactorEnabled()
            {
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_IsEtchFactorEnabled(EDBHandle), null);
            }

            /// <summary>
            /// Enable or disable etch factor.
            /// </summary>
            /// <param name="enable">Indicates if etch factor is to be enabled.</param>
            /// <returns>True if succeeded, false otherwise.</returns>
            public bool SetEtchFactorEnabled(bool enable)
            {
                this.ThrowIfRO();
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetEtchFactorEnabled(EDBHandle, enable), null);
            }

            /// <summary>
            /// <para>Sets etch factor.</para>
            /// <para>An etch factor of 1.0 is used to fully compensate the available etch.</para>
            /// </summary>
            public bool SetEtchFactor(Value etch)
            {
                this.ThrowIfRO();
                // Only a plain double is accepted. A variable or expression returns false without
                // reaching the native call, even though GetEtchFactor can return a Value.
                return etch.IsDouble() && EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetEtchFactor(EDBHandle, (double)etch), null);
            }

            /// <summary>
            /// <para>Double and Variable.</para>
            /// <para>An etch factor of 1.0 is used to fully compensate the available etch.</para>
            /// </summary>
            public Value GetEtchFactor()
            {
                // The handle is wrapped as a Value, so the result may be a variable as well as a
                // number.
                return EDBExceptionThrowingClass.HandleErrors<Value>(new Value(EDBSLayer_GetEtchFactor(EDBHandle)), null);
            }

            /// <summary>
            /// Gets the flag that if layer uses HFSS solver properties.
            /// </summary>
            /// <returns>True if layer uses HFSS solver properties, false otherwise.</returns>
            public bool GetUseSolverProperties()
            {
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_GetUseSolverProperties(EDBHandle), null);
            }

            /// <summary>
            /// Sets the flag that if layer uses HFSS solver properties.
            /// </summary>
            /// <param name="enable">Set true to use HFSS solver properties, otherwise use false.</param>
            /// <returns>True if succeeded, false otherwise.</returns>
            public bool SetUseSolverProperties(bool enable)
            {
                this.ThrowIfRO();
                return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetUseSolverProperties(EDBHandle, enable), null);
            }

            /// <summary>
            /// Get HFSS solver properties of the layer.
            /// </summary>
            /// <returns>HFSS solver properties instance.</returns>
            public HFSSSolverProperties GetHFSSSolverProperties()
            {
                HFSSSolverProperties props = new HFSSSolverProperties();
                // SolveInside is always filled in. DC type and thickness are copied only if the
                // native read succeeds. Otherwise they keep the defaults of a new
                // HFSSSolverProperties.
                props.SolveInside = EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_GetSolveInside(EDBHandle), null);
                int type;
                IntPtr pdbl;
                if (EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_GetDCThickness(EDBHandle, out type, out pdbl), null))
                {
                    // The native int is cast directly to the enum, so the numbering on both sides
                    // has to match.
                    props.DCType = (HFSSSolverProperties.DCThicknessType) type;
                    props.DCThickness = new Value(pdbl);
                }

                return props;
            }

            /// <summary>
            /// Set HFSS solver properties of the layer.
            /// </summary>
            /// <param name="props">HFSS solver properties instance.</param>
            /// <returns>True if succeeded, false otherwise.</returns>
            public bool SetHFSSSolverProperties(HFSSSolverProperties props)
            {
                this.ThrowIfRO();
                // These are two separate native writes. If the DC thickness write fails,
                // SolveInside has already been changed, and it is not rolled back.
                if (!EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetSolveInside(EDBHandle, props.SolveInside), null))
                {
                    return false;
                }

                // DCThickness is dereferenced here, so props and its DCThickness must not be null.
                if (!EDBExceptionThrowingClass.HandleErrors<bool>(EDBSLayer_SetDCThickness(EDBHandle, (int)props.DCType, props.DCThickness.GetValueHandle(null)), null))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Gets list of via layer ids, if via layer is referencing another layer for hole trace.
            /// </summary>
            public IEnumerable<int> GetReferencingViaLayerIds()
            {
                List<int> ids = new List<int>();
                NonNullReturnValueCapturer retVal = new NonNullReturnValueCapturer();
                SetLongVectorReturnValue vecRetFunc = retVal.SetLongVector;
                // If the native call fails, the list stays empty. A layer that no via layer refers
                // to also gives an empty list.
                if (EDBSLayer_GetReferencingViaLayerIds(EDBHandle, vecRetFunc))
                {
                    foreach (var item in retVal.LongVectorAsObjectList)
                    {
                        // The native call returns long values. Convert.ToInt32 throws
                        // OverflowException for an id outside the int range.
                        ids.Add(Convert.ToInt32(item));
                    }
                }

                return EDBExceptionThrowingClass.HandleErrors<List<int>>(ids, null);
            }
        }
    }
