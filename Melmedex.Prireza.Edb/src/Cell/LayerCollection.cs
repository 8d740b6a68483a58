/*
 * Wraps one native layer collection owned by the EDBCWrapper library behind a managed object that
 * holds its handle in EDBHandle. Each public method passes that handle to a matching P/Invoke
 * entry point and sends the native result through EDBExceptionThrowingClass.HandleErrors, often
 * together with the call's arguments. Methods that add layers, import a control file, set the
 * mode, merge or simplify dielectrics first call ThrowIfRO. The constructors that create or clone
 * a native collection set IsOwner, and the finalizer releases the native object only when IsOwner
 * is set. Layer type sets are turned into a bitmask by GetLayerFilter, which the native top/bottom
 * query and the LayerIterator both consume.
 */
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell
{
	/// <summary>
	/// The copy constructor casts ILayerCollectionReadOnly back to this class to reach the native
	/// handle, so it works only for instances of LayerCollection.
	/// </summary>
	public class LayerCollection : Melmedex.Prireza.Edb.Utility.ObjBase, ILayerCollectionReadOnly
	{
		#region Static
		/// <summary>
		/// The mode given here is the collection's initial mode; the parameterless constructor
		/// passes Laminate.
		/// </summary>
		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr /* LayerCollection */ EDBLayerCollection_Create(
			LayerCollectionMode /* LayerCollectionMode::type */ mode);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr /* LayerCollection */ EDBLayerCollection_Clone(
			IntPtr /* const LayerCollection * */ lc);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern void EDBLayerCollection_Cleanup(
			IntPtr /* LayerCollection * */ lc);

		/// <summary>
		/// Receives the layer handles as a marshalled array plus its length; the native side sees
		/// them in the order of the managed list.
		/// </summary>
		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_AddLayers(
			IntPtr /* LayerCollection * */ lc,
			/*const Layer* const* */ IntPtr[] lyrs, int size);

		/// <summary>
		/// Both paths are marshalled as LPStr, i.e. narrow ANSI strings, rather than UTF-16.
		/// </summary>
		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_ImportFromControlFile(
			IntPtr /* LayerCollection * */ lc,
			[MarshalAs(UnmanagedType.LPStr)] string file,
			[MarshalAs(UnmanagedType.LPStr)] string schemaPath);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern LayerCollectionMode EDBLayerCollection_GetMode(
			IntPtr /* constLayerCollection * */ lc);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_IsValid(
			IntPtr /* const LayerCollection * */ lc);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_SetMode(IntPtr lc,
			LayerCollectionMode mode);

		/// <summary>
		/// Returns a handle to the inserted layer, which the managed caller wraps in a new Layer
		/// rather than returning the argument.
		/// </summary>
		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr EDBLayerCollection_AddLayerAbove(
			IntPtr /* LayerCollection * */ lc,
			IntPtr /* const Layer * */ lyr,
			[MarshalAs(UnmanagedType.LPStr)] string above);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr EDBLayerCollection_AddLayerBelow(
			IntPtr /* LayerCollection * */ lc,
			IntPtr /* const Layer * */ lyr,
			[MarshalAs(UnmanagedType.LPStr)] string below);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr EDBLayerCollection_AddLayerTop(
			IntPtr /* LayerCollection * */ lc,
			IntPtr /* const Layer * */ lyr);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr EDBLayerCollection_AddLayerBottom(
			IntPtr /* LayerCollection * */ lc,
			IntPtr /* const Layer * */ lyr);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr EDBLayerCollection_AddStackupLayerAtElevation(
			IntPtr /* LayerCollection * */ lc,
			IntPtr /* const StackupLayer * */ lyr);

		/// <summary>
		/// filter is a bitmask with one bit per LayerType, built by GetLayerFilter; both layers and
		/// their elevations come back through out parameters.
		/// </summary>
		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_GetTopBottomLayers(
			IntPtr /* const LayerCollection * */ lc,
			Int32 filter,
			out IntPtr /* const Layer** */ toplyr, out double topelev,
			out IntPtr /* const Layer** */ botlyr, out double botelev);

		/// <summary>
		/// The property text is delivered through a callback delegate that the native side calls,
		/// not through the return value.
		/// </summary>
		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_GetProductProperty(
			IntPtr /* const LayerCollection* */ lc, 
			ProductId prodId,
			Int32 propId, 
			MarshalUtil.SetAsciiStringReturnValue strRetFunc);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_SetProductProperty(
			IntPtr /* LayerCollection* */ lc, 
			ProductId prodId,
			Int32 propId, 
			[MarshalAs(UnmanagedType.LPStr)] string defval);

		/// <summary>
		/// The id list is handed back through a callback that fills a vector of long values in the
		/// capturer.
		/// </summary>
		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_GetProductPropertyIds(
			IntPtr /* LayerCollection* */ lc, 
			ProductId productId,
			ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_MergeDielectrics(
			IntPtr /* LayerCollection*  */ lc,
			IntPtr /* Layout*  */ lyth,
			[MarshalAs(UnmanagedType.LPStr)] string startLayerName,
			[MarshalAs(UnmanagedType.LPStr)] string endLayerName,
			DielectricMergingMethod mergeMethod,
			[MarshalAs(UnmanagedType.LPStr)] string mergedLayerName,
			[MarshalAs(UnmanagedType.LPStr)] string mergedMatName);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_GetZoneIds(
			IntPtr /* LayerCollection* */ lc,
			ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_GetZoneName(
			IntPtr /* LayerCollection* */ lc,
			int zone,
			MarshalUtil.SetAsciiStringReturnValue strRetFunc);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_SetZoneName(
			IntPtr /* LayerCollection* */ lc,
			int zone,
			[MarshalAs(UnmanagedType.LPStr)] string name);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		static extern int EDBLayerCollection_InsertZone(
			IntPtr /* LayerCollection* */ lc,
			int copyZone);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_RemoveZone(
			IntPtr /* LayerCollection* */ lc,
			int zone);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_SimplifyDielectricsForPhi(
			IntPtr /* LayerCollection* */ lc,
			System.IntPtr /* Database* */ hdb,
			double layerThicknessThresh,
			DielectricMergingMethod mergeMethod);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool EDBLayerCollection_AddZoneToLayer(
			IntPtr /* LayerCollection* */ lc, 
			IntPtr /* const Layer *  */ lyr,
			int zone,
			bool inZone);
		#endregion

		#region Constructor

		/// <summary>
		/// Wraps a handle obtained elsewhere; IsOwner is set only when UseEDBCppImpl is true, so
		/// otherwise the finalizer leaves the native object alone.
		/// </summary>
		internal LayerCollection(IntPtr hdl) : base(hdl)
		{
			if (UseEDBCppImpl)
			{
				IsOwner = true;
			}
		}


		/// <summary>
		/// Builds an independent native copy via EDBLayerCollection_Clone; a non-LayerCollection
		/// argument fails the cast with InvalidCastException before any native call.
		/// </summary>
		public LayerCollection(Melmedex.Prireza.Edb.Cell.ILayerCollectionReadOnly lcro) :
			base(EDBLayerCollection_Clone(((LayerCollection)lcro).EDBHandle))
		{
			// Marks the clone as owned so the finalizer frees it; the source collection keeps its
			// own handle.
			IsOwner = true;
			EDBExceptionThrowingClass.HandleErrors();
		}
	
		/// <summary>
		/// Creates a fresh native collection in Laminate mode and takes ownership of it.
		/// </summary>
		public LayerCollection() :
			base(EDBLayerCollection_Create(LayerCollectionMode.Laminate))
		{
			IsOwner = true;
			EDBExceptionThrowingClass.HandleErrors();
		}

		/// <summary>
		/// Frees the native collection only if this wrapper owns it, so a handle wrapped by the
		/// internal constructor without ownership is never released here.
		/// </summary>
		~LayerCollection()
		{
			if(IsOwner)
			{
				EDBLayerCollection_Cleanup(EDBHandle);
			}
		}

		public LayerCollectionMode GetMode()
		{
			return EDBExceptionThrowingClass.HandleErrors(
				EDBLayerCollection_GetMode(EDBHandle));
		}

		/// <summary>
		/// Adds several existing layers in one native call; an empty list returns false without
		/// calling native code.
		/// </summary>
		public bool AddLayers(IList<Layer> layers)
		{
			ThrowIfRO();
			if (layers.Count() <= 0)
			{
				return EDBExceptionThrowingClass.HandleErrors(
					false);
			}
			var j = 0;
			// One handle slot per layer, e.g. three layers give a three-element array and size 3
			// passed to native code.
			var lyrs = new IntPtr[layers.Count()];
			foreach (var lyr in layers)
			{
				// Each element is cast to Layer to read its handle; the casts do not change the
				// order of the list.
				lyrs[j++] = ((Layer)lyr).EDBHandle;
			}
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_AddLayers(this.EDBHandle, lyrs, layers.Count()), layers.ToList<object>());
		}

		public bool ImportFromControlFile(string controlFile)
		{
			ThrowIfRO();
			// When no schema path is given, the directory holding the executing assembly is used
			// as the schema location.
			var schemaPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_ImportFromControlFile(EDBHandle, controlFile, schemaPath));
		}

		public bool ImportFromControlFile(string controlFile, string schemaPath)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_ImportFromControlFile(EDBHandle, controlFile, schemaPath));
		}

		/// <summary>
		/// The argument list is passed to HandleErrors along with the new wrapper.
		/// </summary>
		public Layer AddLayerAbove(Layer lyr, string above)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors(
				new Layer(EDBLayerCollection_AddLayerAbove(EDBHandle, lyr.EDBHandle, above)), new List<object>() { lyr, above });
		}

		public Layer AddLayerBelow(Layer lyr, string below)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors(
				new Layer(EDBLayerCollection_AddLayerBelow(EDBHandle, lyr.EDBHandle, below)), new List<object>() { lyr, below });
		}

		public Layer AddLayerTop(Layer lyr)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors(
				new Layer(EDBLayerCollection_AddLayerTop(EDBHandle, lyr.EDBHandle)), new List<object>() { lyr });
		}

		public Layer AddLayerBottom(Layer lyr)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors(
				new Layer(EDBLayerCollection_AddLayerBottom(EDBHandle, lyr.EDBHandle)), new List<object>() { lyr });
		}

		/// <summary>
		/// Inserts the layer at the position given by its elevation and returns a new StackupLayer
		/// wrapper around the handle native code returns.
		/// </summary>
		public StackupLayer AddStackupLayerAtElevation(StackupLayer layer)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors(
				new StackupLayer(EDBLayerCollection_AddStackupLayerAtElevation(this.EDBHandle, layer.EDBHandle)), new List<object>() { layer });
		}

		/// <summary>
		/// Uses the same native entry point as AddStackupLayerAtElevation, but wraps the returned
		/// handle as a ViaLayer and hands it back as IViaLayerReadOnly.
		/// </summary>
		public IViaLayerReadOnly AddViaLayer(ViaLayer viaLayer)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors<ViaLayer>(
				new ViaLayer(EDBLayerCollection_AddStackupLayerAtElevation(this.EDBHandle, viaLayer.EDBHandle)), new List<object>() { viaLayer });
		}


		public bool IsValid()
		{
			return EDBExceptionThrowingClass.HandleErrors
				(EDBLayerCollection_IsValid(EDBHandle));
		}

		/// <summary>
		/// Changes the collection's mode in place; the result is the native success flag.
		/// </summary>
		public bool SetMode(LayerCollectionMode mode)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors
				(EDBLayerCollection_SetMode(EDBHandle, mode));
		}

		/// <summary>
		/// Reports the topmost and bottommost layer of the chosen type set along with their
		/// elevations; any set other than the three named here leaves the type list empty, so the
		/// filter is 0.
		/// </summary>
		public bool GetTopBottomStackupLayers(LayerTypeSet typeset, out ILayerReadOnly topLayer, out double topElevation, out ILayerReadOnly bottomLayer, out double bottomElevation)
		{
			var layerTypes = new List<LayerType>();
			if (typeset == LayerTypeSet.StackupLayerSet)
			{
				layerTypes.Add(LayerType.DielectricLayer);
				layerTypes.Add(LayerType.ConductingLayer);
				layerTypes.Add(LayerType.SignalLayer);
			}
			else if (typeset == LayerTypeSet.SignalLayerSet)
			{
				layerTypes.Add(LayerType.ConductingLayer);
				layerTypes.Add(LayerType.SignalLayer);
			}
			else if (typeset == LayerTypeSet.DielectricLayerSet)
			{
				layerTypes.Add(LayerType.DielectricLayer);
			}
			// Both layer outputs start null, so on failure callers get null layers, while the
			// elevations hold whatever the native call wrote.
			topLayer = null;
			bottomLayer = null;
			var layerBottom = new IntPtr();
			var layerTop = new IntPtr();
			// For example SignalLayerSet sets only the ConductingLayer and SignalLayer bits, so
			// dielectric layers are ignored when finding the top and bottom.
			if (EDBLayerCollection_GetTopBottomLayers(EDBHandle, GetLayerFilter(layerTypes), out layerTop, out topElevation, out layerBottom, out bottomElevation))
			{
				// Layer.Create turns each raw handle into a layer object.
				topLayer = Layer.Create(layerTop);
				bottomLayer = Layer.Create(layerBottom);
				return EDBExceptionThrowingClass.HandleErrors(true);
			}
			else
			{
				return EDBExceptionThrowingClass.HandleErrors(false);
			}
		}
		public IEnumerable<ILayerReadOnly> Layers(LayerTypeSet typeset)
		{
			var layerTypes = new List<LayerType>();
			if (typeset == LayerTypeSet.StackupLayerSet)
			{
				layerTypes.Add(LayerType.DielectricLayer);
				layerTypes.Add(LayerType.ConductingLayer);
				layerTypes.Add(LayerType.SignalLayer);
			}
			else if (typeset == LayerTypeSet.SignalLayerSet)
			{
				layerTypes.Add(LayerType.ConductingLayer);
				layerTypes.Add(LayerType.SignalLayer);
			}
			else if (typeset == LayerTypeSet.DielectricLayerSet)
			{
				layerTypes.Add(LayerType.DielectricLayer);
			}
			else if (typeset == LayerTypeSet.NonStackupLayerSet)
			{
				// Adds every LayerType value from AirlinesLayer up to but excluding
				// LayerTypesCount, so this set relies on those enum values being contiguous and
				// ordered after the stackup types.
				for (int i = (int)LayerType.AirlinesLayer; i < (int)LayerType.LayerTypesCount; ++i)
				{
					layerTypes.Add((LayerType)i);
				}
			}
			// Layers(layerTypes) is an iterator method, so HandleErrors here sees the unevaluated
			// sequence; native iteration starts only when the caller enumerates it.
			return EDBExceptionThrowingClass.HandleErrors(Layers(layerTypes));
		}

		/// <summary>
		/// Lazy: the LayerIterator is created and the native filter applied on the first MoveNext
		/// of the enumeration, and each yielded layer goes through HandleErrors.
		/// </summary>
		public IEnumerable<ILayerReadOnly> Layers(IList<LayerType> lyrtypes)
		{
			var it = new LayerIterator(EDBHandle, GetLayerFilter(lyrtypes));
			while (it.MoveNext())
			{
				yield return EDBExceptionThrowingClass.HandleErrors(it.Current);
			}
		}

		/// <summary>
		/// Sets bit n for each type whose value is n; for example types with values 1 and 2 give
		/// 0b110 = 6, duplicates change nothing, and negative values are skipped.
		/// </summary>
		int GetLayerFilter(IList<LayerType> layerTypes)
		{
			var layerFilter = 0;
			foreach (var layer in layerTypes)
			{
				if (layer >= 0)
				{
					layerFilter |= (1 << ((int)layer));
				}
			}
			return EDBExceptionThrowingClass.HandleErrors(layerFilter);
		}


		/// <summary>
		/// propertyValue stays empty when the native call fails; on success it is read from the
		/// capturer that the callback filled.
		/// </summary>
		public bool GetProductProperty(ProductId productId, int attributeId, out string propertyValue)
		{
			propertyValue = "";
			var retval = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
			if (EDBLayerCollection_GetProductProperty(
					EDBHandle, productId, attributeId, retval.AsciiStringSetter()))
			{
				propertyValue = retval.StringReturnValue;
				return EDBExceptionThrowingClass.HandleErrors(true);
			}
			else
			{
				return EDBExceptionThrowingClass.HandleErrors(false);
			}
		}

		/// <summary>
		/// Calling ToString on a null value throws NullReferenceException before native code is
		/// reached.
		/// </summary>
		public bool SetProductProperty(ProductId productId, int attributeId, string value)
		{
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_SetProductProperty(
			   EDBHandle, productId, attributeId, value.ToString()));
		}

		/// <summary>
		/// On native failure the list is returned empty, not null.
		/// </summary>
		public IEnumerable<int> GetProductPropertyIds(ProductId productId)
		{
			var ids = new List<int>();
			var retval = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
			var lvecRetFunc = new Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue(retval.SetLongVector);
			if (EDBLayerCollection_GetProductPropertyIds(EDBHandle, productId, lvecRetFunc))
			{
				foreach (var o in retval.LongVectorAsObjectList)
				{
					// Convert.ToInt32 throws OverflowException for any id outside the Int32 range.
					ids.Add(Convert.ToInt32(o));
				}

			}
			return EDBExceptionThrowingClass.HandleErrors(ids);
		}

		/// <summary>
		/// The layout handle is passed with the layer names; the merge spans the named start and
		/// end layers and produces a layer and material with the given names.
		/// </summary>
		public bool MergeDielectrics(Layout lyt, string startLayerName, string endLayerName, DielectricMergingMethod mergeMethod, string mergedLayerName, string mergedMatName)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_MergeDielectrics(
				 EDBHandle, lyt.EDBHandle, startLayerName, endLayerName, mergeMethod, mergedLayerName, mergedMatName));
		}

		/// <summary>
		/// Same capture pattern as GetProductPropertyIds: a failed native call yields an empty
		/// list.
		/// </summary>
		public IEnumerable<int> GetZoneIds()
		{
			var ids = new List<int>();
			var retval = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
			var lvecRetFunc = new Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue(retval.SetLongVector);
			if (EDBLayerCollection_GetZoneIds(EDBHandle, lvecRetFunc))
			{
				foreach (var o in retval.LongVectorAsObjectList)
				{
					ids.Add(Convert.ToInt32(o));
				}

			}
			return EDBExceptionThrowingClass.HandleErrors(ids);
		}

		/// <summary>
		/// name is left empty when the native lookup fails, e.g. for a zone id that the native side
		/// rejects.
		/// </summary>
		public bool GetZoneName(int zone, out string name)
		{
			name = "";
			var retval = new Melmedex.Prireza.Edb.Utility.NonNullReturnValueCapturer();
			if (!EDBLayerCollection_GetZoneName(
					EDBHandle, zone, retval.AsciiStringSetter()))
			{
				return EDBExceptionThrowingClass.HandleErrors(false);
			}
			name = retval.StringReturnValue;
			return EDBExceptionThrowingClass.HandleErrors(true);
		}

		/// <summary>
		/// A null name throws NullReferenceException on ToString before native code runs.
		/// </summary>
		public bool SetZoneName(int zone, string name)
		{
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_SetZoneName(
			   EDBHandle, zone, name.ToString()));
		}

		/// <summary>
		/// copyZone defaults to -1 and is passed unchanged; the returned int comes straight from
		/// native code.
		/// </summary>
		public int InsertZone(int copyZone = -1)
		{
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_InsertZone(
				EDBHandle, copyZone));
		}

		public bool RemoveZone(int zone)
		{
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_RemoveZone(
			   EDBHandle, zone));
		}

		/// <summary>
		/// The defaults -1.0 and WeightedCapacitance are forwarded as is; the database handle is
		/// required in addition to the collection.
		/// </summary>
		public bool SimplifyDielectricsForPhi(Database db, double layerThicknessThresh = -1.0, DielectricMergingMethod mergingMethod = DielectricMergingMethod.WeightedCapacitance)
		{
			ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors(EDBLayerCollection_SimplifyDielectricsForPhi(
				EDBHandle, db.EDBHandle, layerThicknessThresh, mergingMethod));
		}

		/// <summary>
		/// Takes the read-only layer interface and uses its handle directly; inZone is forwarded
		/// with the zone id.
		/// </summary>
		public bool AddZoneToLayer(ILayerReadOnly lyrRO, int zone, bool inZone)
		{
			return EDBExceptionThrowingClass.HandleErrors(
				EDBLayerCollection_AddZoneToLayer(EDBHandle, lyrRO.EDBHandle, zone, inZone)
				);
		}
		#endregion
	}
}
