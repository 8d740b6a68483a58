/*
 * Wraps a native component definition from the EDBCWrapper library in a managed class. Most public
 * methods pass this object's EDBHandle to one P/Invoke entry point and send the result through
 * HandleErrors. Create and FindByName build new wrappers from a database handle. The getters for
 * footprint cell, variable server, models and pins wrap each returned native handle in a fresh
 * managed object. Strings and vectors come back through capturer callbacks that the native side
 * invokes, and the caller then reads the captured value. Pins are walked with a native iterator
 * that advances one step per yielded pin and is released when enumeration stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.CoreDotNet;
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.CoreDotNet.Util;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Each instance holds one native handle inherited from DefinitionObj. Every method below
    /// reaches the native object only through that handle.
    /// </summary>
    public class ComponentDef : DefinitionObj
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDef_Create(IntPtr hDb, [MarshalAs(UnmanagedType.LPStr)] string name, IntPtr hFootprintCell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDef_FindByName(IntPtr hDb, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_Delete(IntPtr hComponentDef);

        /// <summary>
        /// The name is not returned directly: the native side calls the supplied delegate with the
        /// string, and the caller reads it from the capturer.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_GetName(IntPtr hComponentDef, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_SetName(IntPtr hComponentDef, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDef_GetVariableServer(IntPtr hcell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDef_GetFootprintCell(IntPtr hComponentDef);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_SetFootprintCell(IntPtr hComponentDef, IntPtr hCell);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDef_BeginComponentDefPins(IntPtr hComponentDef);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDef_MoveNextComponentDefPins(IntPtr hPinIterator);

        /// <summary>
        /// The native side reports model handles as a vector of 64-bit integers through the
        /// delegate, and GetComponentModels turns them back into IntPtr values.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_GetComponentModels(IntPtr hComponentDef, ReturnValueCapturer.SetLongVectorReturnValue hCompModels);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_AddComponentModel(IntPtr hComponentDef, IntPtr hCompModel);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_RemoveComponentModel(IntPtr hComponentDef, IntPtr hCompModel);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDef_GetComponentDefPinFromIterator(IntPtr hPinIterator);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBComponentDef_DeleteComponentDefPinsIterator(IntPtr hPinIterator);
        
        /// <summary>
        /// The array holds the pins in the wanted order, and numberOfPins is passed alongside it as
        /// the element count.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_ReorderPins(IntPtr hComponentDef, IntPtr[] pins, int numberOfPins);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_RemovePin(IntPtr hComponentDefPin);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_GetProductProperty(IntPtr hComponentDef, ProductId productId, int attributeId, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_SetProductProperty(IntPtr hComponentDef, ProductId productId, int attributeId, [MarshalAs(UnmanagedType.LPStr)] string property);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_GetProductPropertyIds(IntPtr hComponentDef, ProductId productId, ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBComponentDef_Cleanup(IntPtr hComponentDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_IsSameAs(IntPtr hComponentDef, IntPtr hOtherComponentDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDef_GetEDBName(IntPtr hComponentDef, MarshalUtil.SetAsciiStringReturnValue edbName);
        internal ComponentDef(IntPtr hdl)
            : base(hdl)
        {
        }

        /// <summary>
        /// This runs on the finalizer thread, so the native cleanup happens when the garbage
        /// collector chooses, not when the wrapper goes out of scope; it is skipped entirely unless
        /// UseEDBCppImpl is set.
        /// </summary>
        ~ComponentDef()
        {
            if (UseEDBCppImpl)
            {
                EDBComponentDef_Cleanup(EDBHandle);
            }
        }

        public override DefinitionObjType GetDefinitionObjType()
        {
            return DefinitionObjType.ComponentDef;
        }

        public static ComponentDef Create(Database database, string name, Cell.Cell footprintCell)
        {
            // A null footprint cell is sent as IntPtr.Zero, so the caller may create a definition
            // without a footprint.
            return new ComponentDef(EDBComponentDef_Create(database.EDBHandle, name, footprintCell == null ? IntPtr.Zero : footprintCell.EDBHandle)).HandleErrors();
        }

        public static ComponentDef FindByName(Database database, string name)
        {
            return new ComponentDef(EDBComponentDef_FindByName(database.EDBHandle, name)).HandleErrors();
        }

        public override String GetName()
        {
            // The boolean result of the native call is discarded, so the name comes only from
            // whatever the capturer received.
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            EDBComponentDef_GetName(EDBHandle, capturer.AsciiStringSetter());
            return capturer.StringReturnValue.HandleErrors();
        }

        public bool SetName(string name)
        {
            return EDBComponentDef_SetName(EDBHandle, name).HandleErrors();
        }

        public VariableServer GetVariableServer()
        {
            return new VariableServer(EDBComponentDef_GetVariableServer(EDBHandle)).HandleErrors();
        }

        public bool Delete()
        {
            return EDBComponentDef_Delete(EDBHandle).HandleErrors();
        }


        public Cell.Cell GetFootprintCell()
        {
            return new Cell.Cell(EDBComponentDef_GetFootprintCell(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// The footprintCell argument is dereferenced without a check, so a null argument throws
        /// NullReferenceException before the native call is made.
        /// </summary>
        private bool SetFootprintCell(Cell.Cell footprintCell)
        {
            return EDBComponentDef_SetFootprintCell(EDBHandle, footprintCell.EDBHandle).HandleErrors();
        }

        public IList<ComponentModel> GetComponentModels()
        {
            List<ComponentModel> res = new List<ComponentModel>();
            NonNullReturnValueCapturer rCapturer = new NonNullReturnValueCapturer();
            // When the native call returns false, no models are wrapped and the empty list still
            // goes through HandleErrors.
            if (EDBComponentDef_GetComponentModels(EDBHandle, rCapturer.SetLongVector))
            {
                foreach (object o in rCapturer.LongVectorAsObjectList)
                {
                    // The cast unboxes each element, so every element must be a boxed Int64; any
                    // other boxed type throws InvalidCastException.
                    IntPtr hcompmodel = new IntPtr((Int64)o);
                    // This first wrapper serves only to read the model type, and the object added
                    // to the list is built afresh from the same handle.
                    ComponentModel compModel = new ComponentModel(hcompmodel, false);

                    switch (compModel.GetComponentModelType())
                    {
                        case ComponentModelType.NPortComponentModel:
                            res.Add(new NPortComponentModel(hcompmodel));
                            break;
                        case ComponentModelType.DynamicLinkComponentModel:
                            res.Add(new DynamicLinkComponentModel(hcompmodel));
                            break;
                        // Types that have no dedicated subclass fall back to a plain
                        // ComponentModel, built with true instead of the probe's false.
                        default:
                            res.Add(new ComponentModel(hcompmodel, true));
                            break;
                    }
                }
            }

            return res.HandleErrors();
        }

        public bool AddComponentModel(ComponentModel compModel)
        {
            return EDBComponentDef_AddComponentModel(EDBHandle, compModel.EDBHandle).HandleErrors();
        }

        public bool RemoveComponentModel(ComponentModel compModel)
        {
            return EDBComponentDef_RemoveComponentModel(EDBHandle, compModel.EDBHandle).HandleErrors();
        }

        public IEnumerable<ComponentDefPin> ComponentDefPins
        {
            get
		    {
                // As an iterator block, this runs no native call until enumeration starts, and
                // each new enumeration opens its own native iterator.
                IntPtr pinIteratorHandle = EDBComponentDef_BeginComponentDefPins(EDBHandle);
                try
                {
                    // A zero iterator handle, or an iterator whose current pin is zero, ends the
                    // walk; with no pins, nothing is yielded.
                    while (pinIteratorHandle != IntPtr.Zero &&
                           EDBComponentDef_GetComponentDefPinFromIterator(pinIteratorHandle) != IntPtr.Zero)
                    {
                        yield return new ComponentDefPin(EDBComponentDef_GetComponentDefPinFromIterator(pinIteratorHandle)).HandleErrors();
                        // The move-next call returns the iterator handle that replaces the current
                        // one, and that handle is tested again at the top of the loop.
                        pinIteratorHandle = EDBComponentDef_MoveNextComponentDefPins(pinIteratorHandle);
                    }
                }
                finally
                {
                    // The finally block also runs when a caller stops a foreach early and the
                    // enumerator is disposed, so the iterator is released on both normal and
                    // abandoned enumeration.
                    EDBComponentDef_DeleteComponentDefPinsIterator(pinIteratorHandle);
                }
            }
        }

        public bool ReorderPins(ICollection<ComponentDefPin> newPinOrder)
        {
            // Handles are copied in the collection's enumeration order; for example, pins [B, A,
            // C] become a three-element array sent with count 3.
            IntPtr[] arr = new IntPtr[newPinOrder.Count()];
            int i = 0;
            foreach (ComponentDefPin pin in newPinOrder)
            {
                arr[i] = pin.EDBHandle;
                i++;
            }

            return EDBComponentDef_ReorderPins(EDBHandle, arr, arr.Count()).HandleErrors();
        }

        public bool ReorderPins(ICollection<object> newPinOrder)
        {
            List<ComponentDefPin> converted = new List<ComponentDefPin>(newPinOrder.Count);
            // The typed foreach casts each object to ComponentDefPin, so any element of another
            // type throws InvalidCastException before the native reorder is called.
            foreach (ComponentDefPin pin in newPinOrder)
            {
                converted.Add(pin);
            }
            return ReorderPins(converted);
        }

        public bool RemovePin(ComponentDefPin pin)
        {
            // The wrapper's handle is cleared only after the native removal succeeds; on false,
            // the pin object keeps its handle.
            if (EDBComponentDef_RemovePin(pin.EDBHandle).HandleErrors())
            {
                pin.EDBHandle = IntPtr.Zero;
                return true;
            }
            return false;
        }

        public bool GetProductProperty(ProductId productId, int attributeId, out string property)
        {
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            bool ok = EDBComponentDef_GetProductProperty(
                                EDBHandle, productId, 
                                attributeId, capturer.AsciiStringSetter()
                                );
            // The out parameter is assigned even when the native call fails, so a caller should
            // check the returned bool before trusting property.
            property = capturer.StringReturnValue;
            return ok.HandleErrors();
        }

        public bool SetProductProperty(
            ProductId productId, int attributeId, string property)
        {
            return EDBComponentDef_SetProductProperty(
                        EDBHandle, productId,
                        attributeId, property
                        ).HandleErrors();
        }

        public IEnumerable<int> GetProductPropertyIds(
            ProductId productId
            )
        {
            List<int> res = new List<int>();
            NonNullReturnValueCapturer lvecCapturer = new NonNullReturnValueCapturer();
            // Wraps the capturer's SetLongVector in the delegate type the native signature
            // expects.
            ReturnValueCapturer.SetLongVectorReturnValue capturer = new ReturnValueCapturer.SetLongVectorReturnValue(lvecCapturer.SetLongVector);
            if (EDBComponentDef_GetProductPropertyIds(EDBHandle, productId, capturer))
            {
                foreach (object o in lvecCapturer.LongVectorAsObjectList)
                {
                    // Convert.ToInt32 throws OverflowException for any id outside the int range.
                    res.Add(Convert.ToInt32(o));
                }
            }
            return res.HandleErrors();
        }

        public bool IsSameAs(ComponentDef otherComponentDef)
        {
            // Both this object and otherComponentDef must be non-null, because both handles are
            // read before the native comparison.
            return EDBComponentDef_IsSameAs(EDBHandle, otherComponentDef.EDBHandle).HandleErrors();
        }

        public String GetEDBName()
        {
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            // Unlike GetName, this reads the returned text through the capturer's UTF-8 setter,
            // and it also ignores the native boolean result.
            EDBComponentDef_GetEDBName(EDBHandle, capturer.UTF8StringSetter());
            return capturer.StringReturnValue.HandleErrors();
        }
    }
}
