/*
 * Wraps a native layer object, held as a handle in the base class, and forwards every property
 * read and write to an exported function in EDBCWrapper, passing each result through
 * EDBExceptionThrowingClass.HandleErrors before returning it. The static Create factory inspects
 * the native layer's type and via flag to choose a ViaLayer, StackupLayer or plain Layer wrapper,
 * and hands it out as a read-only view. Every setter calls ThrowIfRO before touching the native
 * side, so a read-only view cannot modify the layer. IsOwner decides whether the finalizer
 * releases the native object. Colors cross the boundary packed into one UInt32 with red in the
 * lowest byte.
 */
using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Cell.Primitive;

namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// A class for accessing graphical layers used during EDB. Corresponds to the Layer class in the EDB Dotnet API
    /// </summary>
    public class Layer : Utility.ObjBase, ILayerReadOnly
    {
        #region DllImport
        /// <summary>
        /// Each native entry point takes the layer handle as its first argument and uses the cdecl
        /// convention; where a bool return is marked U1 it is read as a single byte.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBLayer_Create([MarshalAs(UnmanagedType.LPStr)]string name, [MarshalAs(UnmanagedType.I4)]LayerType type);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBLayer_Clone(IntPtr lyr, bool copyID);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBLayer_FindByName(IntPtr hLayerCol, [MarshalAs(UnmanagedType.LPStr)]string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_GetName(IntPtr lyr, MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 EDBLayer_GetLayerId(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetName(IntPtr lyr, [MarshalAs(UnmanagedType.LPStr)]string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern LayerType EDBLayer_GetType(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetType(IntPtr lyr, LayerType type);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern TopBottomAssociation EDBLayer_GetTBA(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetTBA(IntPtr lyr, TopBottomAssociation tba);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern UInt32 EDBLayer_GetColor(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetColor(IntPtr lyr, UInt32 color);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern UInt32 EDBLayer_GetVisFlag(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetVisFlag(IntPtr lyr, UInt32 color);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_GetLocked(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetLocked(IntPtr lyr, bool lcked);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 EDBLayer_GetTrans(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetTrans(IntPtr lyr, Int32 trans);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern DrawOverride EDBLayer_GetDrawOverride(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetDrawOverride(IntPtr lyr, DrawOverride dovr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDBLayer_Cleanup(IntPtr lyr);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_GetProductProperty(IntPtr lyr, ProductId prodId, int propId, MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetProductProperty(IntPtr lyr, ProductId prodId, int propId, [MarshalAs(UnmanagedType.LPStr)] string defval);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_GetProductPropertyIds(IntPtr lyr, ProductId productId, ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_IsInZone(IntPtr lyr, int zone);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_SetIsInZone(IntPtr lyr, int zone, bool inZone);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBLayer_GetZones(IntPtr lyr, ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDBLayer_GetZone(IntPtr lyr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBLayer_IsViaLayer(IntPtr lyr);
        #endregion

        #region FactoryMethodsAndOwnership
        /// <summary>
        /// Wraps an existing handle; ownership is claimed here only when UseEDBCppImpl is set,
        /// otherwise IsOwner keeps whatever the base class gave it.
        /// </summary>
        internal Layer(IntPtr hdl) : base(hdl)
        {
            if (UseEDBCppImpl)
            {
                IsOwner = true;
            }
        }
        /// <summary>
        /// Picks the wrapper type from the native layer, since the native side offers no single
        /// polymorphic factory. The via check runs only for stackup types: a SignalLayer with the
        /// via flag clear becomes a StackupLayer, one with it set becomes a ViaLayer, and any
        /// non-stackup type becomes a plain Layer whatever its via flag.
        /// </summary>
        internal static ILayerReadOnly Create(IntPtr lyrhdl)
        {
            if (IsStackupLayer(lyrhdl))
            {
                // unfortunate C++ API has no polymorphic factory method
                if (EDBExceptionThrowingClass.HandleErrors(EDBLayer_IsViaLayer(lyrhdl)))
                {
                    return ViaLayer.RO(new ViaLayer(lyrhdl));
                }
                return EDBExceptionThrowingClass.HandleErrors(StackupLayer.RO(new StackupLayer(lyrhdl)));
            }
            return EDBExceptionThrowingClass.HandleErrors(Layer.RO(new Layer(lyrhdl)));
        }

        /// <summary>
        /// Creates a new native layer, so this wrapper owns it and the finalizer will release it;
        /// HandleErrors runs only after the handle is stored and ownership set.
        /// </summary>
        public Layer(string name, LayerType type) : base(EDBLayer_Create(name, type))
        {
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }
        /// <summary>
        /// Only an owning wrapper releases the native layer; a non-owning wrapper leaves the handle
        /// alone.
        /// </summary>
        ~Layer()
        {
            if (IsOwner)
            {
                EDBLayer_Cleanup(EDBHandle);
            }
        }
        /// <summary>
        /// The clone goes through Create, which returns a read-only view, so ReadOnly is cleared
        /// afterwards to let the caller edit its own copy; copyID is passed straight to the native
        /// clone call.
        /// </summary>
        public Layer Clone(bool copyID = true)
        {
            Layer layerClone = (Layer)Create(EDBLayer_Clone(EDBHandle, copyID));
            layerClone.ReadOnly = false;
            return EDBExceptionThrowingClass.HandleErrors(layerClone);
        }
        #endregion


        /// <summary>
        /// Returns the identifier the native layer reports, unchanged.
        /// </summary>
        public Int32 GetLayerId()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_GetLayerId(EDBHandle));
        }

        /// <summary>
        /// The collection must actually be a LayerCollection, since the cast reaches its handle;
        /// any other implementation throws InvalidCastException. The match is routed through
        /// Create, so its runtime type reflects the layer kind.
        /// </summary>
        public static ILayerReadOnly FindByName(ILayerCollectionReadOnly layerCollection, string name)
        {
            var edbLayerCol = ((LayerCollection)layerCollection).EDBHandle;
            return Layer.Create(EDBLayer_FindByName(edbLayerCol, name));
        }
        /// <summary>
        /// The native call writes the name through a callback into the capturer; when it reports
        /// failure the method returns an empty string instead.
        /// </summary>
        public string GetName()
        {
            var ret = new Utility.NonNullReturnValueCapturer();
            if (EDBLayer_GetName(EDBHandle, ret.AsciiStringSetter()))
            {
                return EDBExceptionThrowingClass.HandleErrors(ret.StringReturnValue);
            }
            return EDBExceptionThrowingClass.HandleErrors("");
        }
        /// <summary>
        /// ThrowIfRO comes first so a read-only view never reaches the native setter; the pattern
        /// repeats in every setter below.
        /// </summary>
        public bool SetName(string name)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetName(EDBHandle, name));
        }
        /// <summary>
        /// Reads the raw LayerType; changing it with SetLayerType can change how Create classifies
        /// this layer.
        /// </summary>
        public LayerType GetLayerType()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_GetType(EDBHandle));
        }
        public bool SetLayerType(LayerType type)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetType(EDBHandle, type));
        }
        public TopBottomAssociation GetTopBottomAssociation()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_GetTBA(EDBHandle));
        }
        public bool SetTopBottomAssociation(TopBottomAssociation topBottomAssociation)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetTBA(EDBHandle, topBottomAssociation));
        }

        /// <summary>
        /// Unpacks the native value byte by byte, ignoring the top byte. For 0x00336699, red is
        /// 0x99 (153), green 0x66 (102) and blue 0x33 (51).
        /// </summary>
        public Tuple<UInt32, UInt32, UInt32> GetColor()
        {
            var unpackedColor = EDBLayer_GetColor(EDBHandle);
            var r = unpackedColor & 0x000000ff;
            var g = (unpackedColor & 0x0000ff00) >> 8;
            var b = (unpackedColor & 0x00ff0000) >> 16;
            return EDBExceptionThrowingClass.HandleErrors(new Tuple<UInt32, UInt32, UInt32>(r, g, b));
        }
        /// <summary>
        /// Packs the inverse of GetColor: red in bits 0–7, green in 8–15, blue in 16–23, top byte
        /// zero. For r=153, g=102, b=51 the packed value is 0x00336699, which GetColor turns back
        /// into the same three values.
        /// </summary>
        public bool SetColor(byte r, byte g, byte b)
        {
            ThrowIfRO();
            var ub = (Int32)(b << 16 & 0x00ff0000);
            var ug = (UInt32)(g << 08 & 0x0000ff00);
            var ur = (UInt32)(r << 00 & 0x000000ff);
            var unpackedColor = (UInt32)(ub | ug | ur);
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetColor(EDBHandle, unpackedColor));
        }
        /// <summary>
        /// The mask is passed through as a raw UInt32 with no interpretation of its bits.
        /// </summary>
        public UInt32 GetVisibilityMask()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_GetVisFlag(EDBHandle));
        }
        public bool SetVisibilityMask(UInt32 visibilityMask)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetVisFlag(EDBHandle, visibilityMask));
        }
        /// <summary>
        /// Reads the lock flag as reported natively; SetLocked below changes it only for a writable
        /// wrapper.
        /// </summary>
        public bool GetLocked()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_GetLocked(EDBHandle));
        }
        public bool SetLocked(bool locked)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetLocked(EDBHandle, locked));
        }
        /// <summary>
        /// Transparency is passed both ways as a raw Int32; no range is enforced in this class.
        /// </summary>
        public Int32 GetTransparency()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_GetTrans(EDBHandle));
        }
        public bool SetTransparency(Int32 transparency)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetTrans(EDBHandle, transparency));
        }
        /// <summary>
        /// Returns the native draw override value unchanged; SetDrawOverride writes it back.
        /// </summary>
        public DrawOverride GetDrawOverride()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_GetDrawOverride(EDBHandle));
        }
        public bool SetDrawOverride(DrawOverride dovr)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetDrawOverride(EDBHandle, dovr));
        }
        /// <summary>
        /// Delegates to the static overload using this wrapper's handle.
        /// </summary>
        public bool IsStackupLayer()
        {
            return EDBExceptionThrowingClass.HandleErrors(IsStackupLayer(this.EDBHandle));
        }
        /// <summary>
        /// Static so Create can classify a handle before any wrapper exists. True only for
        /// dielectric, conducting and signal types; every other LayerType gives false.
        /// </summary>
        static bool IsStackupLayer(IntPtr edhHandle)
        {
            var layertype = EDBLayer_GetType(edhHandle);
            return EDBExceptionThrowingClass.HandleErrors(
                layertype == LayerType.DielectricLayer ||
                layertype == LayerType.ConductingLayer ||
                layertype == LayerType.SignalLayer);
        }
        /// <summary>
        /// Asks the native layer directly; unlike Create, this does not first check the stackup
        /// type.
        /// </summary>
        public bool IsViaLayer()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_IsViaLayer(this.EDBHandle));
        }
        /// <summary>
        /// The out value is set to an empty string first so it is always assigned; it is replaced
        /// only when the native call succeeds, and the return value tells the two cases apart.
        /// </summary>
        public bool GetProductProperty(ProductId productId, int attributeId, out string propertyValue)
        {
            propertyValue = "";
            var ret = new Utility.NonNullReturnValueCapturer();
            if (EDBLayer_GetProductProperty(EDBHandle, productId, attributeId, ret.AsciiStringSetter()))
            {
                propertyValue = ret.StringReturnValue;
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }
        /// <summary>
        /// Calling ToString on the value means a null value throws NullReferenceException before
        /// the native call is made.
        /// </summary>
        public bool SetProductProperty(ProductId productId, int attributeId, string value)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetProductProperty(this.EDBHandle, productId, attributeId, value.ToString()));
        }
        /// <summary>
        /// The native call fills a long vector through the delegate into the capturer; each entry
        /// is converted with Convert.ToInt32, which throws OverflowException for values outside
        /// Int32 range. If the native call fails, an empty list is returned.
        /// </summary>
        public IEnumerable<int> GetProductPropertyIds(ProductId productId)
        {
            var propertIdsList = new List<int>();

            var lvecRet = new Utility.NonNullReturnValueCapturer();
            var lvecRetFunc = new ReturnValueCapturer.SetLongVectorReturnValue(lvecRet.SetLongVector);
            if (EDBLayer_GetProductPropertyIds(this.EDBHandle, productId, lvecRetFunc))
            {
                foreach (var id in lvecRet.LongVectorAsObjectList)
                {
                    propertIdsList.Add(Convert.ToInt32(id));
                }
            }
            return EDBExceptionThrowingClass.HandleErrors(propertIdsList);
        }
        /// <summary>
        /// Tests membership in a single zone number as answered by the native layer.
        /// </summary>
        public bool IsInZone(int zone)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_IsInZone(EDBHandle, zone));
        }
        /// <summary>
        /// Adds this layer to the zone or removes it, depending on inZone.
        /// </summary>
        public bool SetIsInZone(int zone, bool inZone)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_SetIsInZone(EDBHandle, zone, inZone));
        }
        /// <summary>
        /// Same capture pattern as GetProductPropertyIds: zone numbers arrive as a long vector, are
        /// narrowed to int, and an empty list is returned when the native call fails.
        /// </summary>
        public IEnumerable<int> GetZones()
        {
            var zoneList = new List<int>();
            var lvecRet = new Utility.NonNullReturnValueCapturer();
            var lvecRetFunc = new ReturnValueCapturer.SetLongVectorReturnValue(lvecRet.SetLongVector);
            if (EDBLayer_GetZones(EDBHandle, lvecRetFunc))
            {
                foreach (var id in lvecRet.LongVectorAsObjectList)
                {
                    zoneList.Add(Convert.ToInt32(id));
                }
            }
            return EDBExceptionThrowingClass.HandleErrors(zoneList);
        }
        /// <summary>
        /// Returns the single zone number the native layer reports, separate from the list GetZones
        /// returns.
        /// </summary>
        public int GetZone()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayer_GetZone(EDBHandle));
        }
    }
}
