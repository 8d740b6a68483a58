using System;
using Melmedex.Prireza.Edb.Utility;
using System.Collections.Generic;
using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// A MaterialDef definition.
    /// </summary>
    ///
    /// <remarks>
    /// A database must be active before creating a <see cref="MaterialDef"/> and  definitions  are immutable
    /// </remarks>
    public class MaterialDef : DefinitionObj
    {
        #region Native methods
        /// <summary>
        /// Strings in this file are marshalled as ANSI (LPStr), so names outside the current code
        /// page may not round-trip.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMaterialDef_Create(IntPtr hDb, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMaterialDef_FindByName(IntPtr hDb, [MarshalAs(UnmanagedType.LPStr)] string name);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_Delete(IntPtr hMaterialDef);
        
        /// <summary>
        /// The name comes back through a callback delegate rather than a returned pointer, so the
        /// managed side copies the string.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_GetName(IntPtr hMaterialDef, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_GetProperty(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId, out double materialPropertyValue);

        /// <summary>
        /// Returns a native value handle through an out parameter; the caller wraps it in a Value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_GetPropertyValue(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId,
            out IntPtr strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_GetDimProperty(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId,
            int row, int col, out double materialPropertyValue);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_GetDimPropertyValue(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId,
            int row, int col, out IntPtr strRetFunc);

        /// <summary>
        /// Takes a native Value handle; the managed Value must stay alive for the whole call.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_SetProperty(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_SetAnisoProperty(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId,
            int component, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_SetTensorProperty(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId,
            int row, int col, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_GetDimensions(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId, out int row, out int col);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_RemoveProperty(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_GetProductProperty( 
            IntPtr hMaterialDef, 
            ProductId productId, 
            int attributeId, 
            MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        /// <summary>
        /// Property ids are delivered as a vector of longs through a callback and are narrowed to
        /// the enum afterwards.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_GetAllProperties(
            IntPtr hMaterialDef, 
            ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_SetProductProperty(
            IntPtr hMaterialDef, 
            ProductId productId, 
            int attributeId, 
            [MarshalAs(UnmanagedType.LPStr)] string materialPropertyValue);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMaterialDef_GetDielectricMaterialModel(IntPtr hMaterialDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_SetDielectricMaterialModel(IntPtr hMaterialDef, IntPtr model);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBMaterialDef_Cleanup(IntPtr hMaterialDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_IsSameAs(IntPtr hMaterialDef, IntPtr hOtherMaterialDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_SetThermalModifier(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId,
            IntPtr thermMod);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialDef_SetAnisotropicThermalModifier(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId,
            int component, IntPtr thermMod);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMaterialDef_GetThermalModifier(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMaterialDef_GetAnisotropicThermalModifier(IntPtr hMaterialDef, MaterialPropertyId materialPropertyId,
            int component);
        #endregion

        /// <summary>
        ///  Construct a material definition from a handle
        /// </summary>
        /// <param name="hdl">hdl </param>
        internal MaterialDef(IntPtr hdl)
            : base(hdl)
        {
        }

        /// <summary>
        /// The finalizer releases native state only when the C++ implementation is in use;
        /// otherwise nothing is freed here.
        /// </summary>
        ~MaterialDef()
        {
            if (ObjBase.UseEDBCppImpl)
            {
                // Runs on the finalizer thread, so this cleanup call must not depend on any other
                // managed object still being alive.
                EDBMaterialDef_Cleanup(EDBHandle);
            }
        }

        public override DefinitionObjType GetDefinitionObjType()
        {
            return DefinitionObjType.MaterialDef;
        }

        #region Material Definitions

        /// <summary>
        /// Create a material definition
        /// </summary>
        public static MaterialDef Create(Database database, string name)
        {
            // The handle is wrapped even when creation fails; HandleErrors then raises the pending
            // error instead of returning it.
            IntPtr hdl = EDBMaterialDef_Create(database.EDBHandle, name);
            return EDBExceptionThrowingClass.HandleErrors(new MaterialDef( hdl));
        }

        /// <summary>
        /// Find material def with matching name 
        /// </summary>
        public static MaterialDef FindByName(Database database, string name)
        {
            // A wrapper is always built around the lookup result, so a failed lookup is shown by
            // the error check or by the handle, never by a null return.
            return EDBExceptionThrowingClass.HandleErrors(new MaterialDef(EDBMaterialDef_FindByName(database.EDBHandle, name)));
        }

        /// <summary>
        /// Delete this material definition
        /// </summary>
        public bool Delete()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_Delete(EDBHandle));
        }

        /// <summary>
        ///  The name of a material definition.
        /// </summary>
        public override string GetName()
        {
            // NonNullReturnValueCapturer gives the native callback somewhere to write the name
            // string.
            var retVal = new NonNullReturnValueCapturer();
            EDBMaterialDef_GetName(EDBHandle, retVal.AsciiStringSetter());
            // The bool from GetName is ignored; only the error state decides whether the captured
            // string is returned.
            return EDBExceptionThrowingClass.HandleErrors(retVal.StringReturnValue);
        }

        /// <summary>
        /// Get the material's <see cref="DielectricMaterialModel"/>
        /// </summary>
        /// <returns>the material's dielectric material model or null if it can't be created</returns>
        public DielectricMaterialModel GetDielectricMaterialModel()
        {
            var dielectricMaterialModelHdl = EDBMaterialDef_GetDielectricMaterialModel(EDBHandle);
            // DielectricMaterialModel.Create picks the concrete model type for the handle; per its
            // doc comment the result may be null.
            return EDBExceptionThrowingClass.HandleErrors(DielectricMaterialModel.Create(dielectricMaterialModelHdl));
        }

        /// <summary>
        /// Set a material's dielectric material model
        /// </summary>
        /// <param name="model">the model to set</param>
        /// <returns>true if successful and false otherwise</returns>
        public bool SetDielectricMaterialModel(DielectricMaterialModel model)
        {
            // A null model is passed as IntPtr.Zero. The model is also listed for HandleErrors,
            // which keeps it reachable until the native call has finished.
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_SetDielectricMaterialModel(EDBHandle,
                model == null ? IntPtr.Zero : model.EDBHandle), new List<object> { model });
        }

        /// <summary>
        /// Get the material properties for the scalar materialPropertyId, The vector 
        /// materialPropertyId has a component for each dimension. The Tensor materialPropertyId 
        /// has a component for each column of each row
        /// </summary>
        /// <param name="materialPropertyId">property  id</param>
        /// <param name="materialPropertyValue">value of the property</param>
        public bool GetProperty(MaterialPropertyId materialPropertyId, out double materialPropertyValue)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_GetProperty(EDBHandle, materialPropertyId, out materialPropertyValue));
        }

        /// <summary>
        ///  Get material property as a <see cref="Value"/>
        /// </summary>
        /// <param name="materialPropertyId">property  id</param>
        /// <param name="materialPropertyValue">value of the property</param>
        public bool GetProperty(MaterialPropertyId materialPropertyId, out Value materialPropertyValue)
        {
            IntPtr hdl;
            // The out handle is wrapped in a Value even when the call fails, so the caller must
            // check the returned bool before using the value.
            bool result = EDBMaterialDef_GetPropertyValue(EDBHandle, materialPropertyId, out hdl);
            materialPropertyValue = new Value(hdl);
            return EDBExceptionThrowingClass.HandleErrors(result);
        }

        /// <summary>
        /// Get the material properties for the non-scalar materialPropertyId, The vector 
        /// materialPropertyId has a component for each dimension. The Tensor materialPropertyId 
        /// has a component for each column of each row
        /// </summary>
        /// <param name="materialPropertyId">property  id</param>
        /// <param name="row">row of the tensor</param>
        /// <param name="col">column of the tensor</param>
        /// <param name="materialPropertyValue">value of the property</param>
        public bool GetProperty(MaterialPropertyId materialPropertyId, int row, int col, out double materialPropertyValue)
        {
            // The meaning of row and col depends on the property's shape, which GetDimensions
            // reports.
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_GetDimProperty(EDBHandle, materialPropertyId, row, col, out materialPropertyValue));
        }

        /// <summary>
        /// Get the material properties for the non-scalar materialPropertyId, The vector 
        /// materialPropertyId has a component for each dimension. The Tensor materialPropertyId 
        /// has a component for each column of each row
        /// </summary>
        /// <param name="materialPropertyId">property  id</param>
        /// <param name="row">row of the tensor</param>
        /// <param name="col">column of the tensor</param>
        /// <param name="materialPropertyValue">value of the property</param>
        public bool GetProperty(MaterialPropertyId materialPropertyId, int row, int col, out Value materialPropertyValue)
        {
            IntPtr hdl;
            bool result = EDBMaterialDef_GetDimPropertyValue(EDBHandle, materialPropertyId, row, col, out hdl);
            // As with the scalar overload, the Value is built before errors are checked and can
            // wrap a handle from a failed read.
            materialPropertyValue = new Value(hdl);
            return EDBExceptionThrowingClass.HandleErrors(result);
        }
        /// <summary>
        /// Get material property dimensions for material Properties that are
        /// vector or tensor type
        /// </summary>
        /// <param name="materialPropertyId">property  id</param>
        /// <param name="rows">Number of Rows</param>
        /// <param name="cols">Number of Columns</param>
        public bool GetDimensions(MaterialPropertyId materialPropertyId, out int rows, out int cols)
        {
            // Use this to find the valid row and column bounds before calling the indexed
            // GetProperty or SetProperty overloads.
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_GetDimensions(EDBHandle, materialPropertyId, out rows, out cols));
        }

        /// <summary>
        /// Set the scalar material property with <see cref="MaterialPropertyId"/>
        /// </summary>
        /// <param name="materialPropertyId">the material property to set</param>
        /// <param name="materialPropertyValue">the value to set it with</param>
        /// <seealso cref="SetProductProperty"/>
        public bool SetProperty(MaterialPropertyId materialPropertyId, Value materialPropertyValue)
        {
            // The Value is passed in the keep-alive list so its native handle stays valid until
            // this call returns.
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_SetProperty(EDBHandle, materialPropertyId, materialPropertyValue.GetValueHandle()), new List<object> { materialPropertyValue });
        }

        /// <summary>
        /// Set the vector component of a material property with <see cref="MaterialPropertyId"/>      
        /// </summary>
        /// <param name="materialPropertyId">the material property to set</param>
        /// <param name="component">the vector component of the material property to set</param>
        /// <param name="materialPropertyValue">the value to set it with</param>
        /// <seealso cref="SetProductProperty"/>
        public bool SetProperty(MaterialPropertyId materialPropertyId, int component, Value materialPropertyValue)
        {
            // Sets one component of an anisotropic property; the component index must lie within
            // the property's dimensions.
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_SetAnisoProperty(EDBHandle, materialPropertyId, component, materialPropertyValue.GetValueHandle()), new List<object> { materialPropertyValue });
        }

        /// <summary>
        /// Set the material tensor property with <see cref="MaterialPropertyId"/> row and col
        /// </summary>
        /// <param name="materialPropertyId">the material property to set</param>
        /// <param name="row">the row of the tensor material property to set</param>
        /// <param name="col">the column of the tensor material property to set</param>
        /// <param name="materialPropertyValue">the value to set it with</param>
        /// <seealso cref="SetProductProperty"/>   
        public bool SetProperty(MaterialPropertyId materialPropertyId, int row, int col, Value materialPropertyValue)
        {
            // Writes a single tensor entry; the other entries of the property are left as they
            // are.
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_SetTensorProperty(EDBHandle, materialPropertyId, row, col, materialPropertyValue.GetValueHandle()), new List<object> { materialPropertyValue });
        }

        /// <summary>
        /// Remove a material property from a <see cref="MaterialDef"/>  if it exists.
        /// </summary>
        /// <param name="materialPropertyId">a valid material property id</param>
        /// <returns>true if successful and false otherwise</returns>
        public bool RemoveProperty(MaterialPropertyId materialPropertyId)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_RemoveProperty(EDBHandle, materialPropertyId));
        }

        #region Subresource Product Attachments
        /// <summary>
        /// Get a product property for the given product
        /// </summary>
        /// <param name="productId">the product id</param>
        /// <param name="attributeId">an id that is valid for the product</param>
        /// <param name="materialPropertyValue">the property value</param>
        /// <returns>true if successful</returns>
        /// <seealso cref="SetProductProperty"/> 
        internal bool GetProductProperty(ProductId productId, int attributeId, out string materialPropertyValue)
        {
            var retVal = new NonNullReturnValueCapturer();
            // The product property string comes back through a callback; the returned bool is only
            // checked after the string has been copied.
            bool ret = EDBMaterialDef_GetProductProperty(EDBHandle, productId, attributeId, retVal.AsciiStringSetter());
            materialPropertyValue = retVal.StringReturnValue;
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        /// <summary>
        ///  Get a list of available product properties
        /// </summary>
        /// <returns>the property ids</returns>
        public IList<MaterialPropertyId> GetAllProperties()
        {
            var retVal = new NonNullReturnValueCapturer();
            // The delegate is kept in a local so it is not collected while the native call can
            // still invoke it.
            var setIdsFunc = new ReturnValueCapturer.SetLongVectorReturnValue(retVal.SetLongVector);
            EDBMaterialDef_GetAllProperties(EDBHandle, setIdsFunc);
            var l = new List<MaterialPropertyId>();
            foreach (var v in retVal.LongVectorAsObjectList)
            {
                // Each id is unboxed as long and then narrowed to int for the enum. For example,
                // the long 5 becomes (MaterialPropertyId)5.
                l.Add((MaterialPropertyId)((int)((long)v)));
            }
            return EDBExceptionThrowingClass.HandleErrors(l);

       }

        /// <summary>
        /// Set A product property for the given product
        /// </summary>
        /// <param name="productId">the product id</param>
        /// <param name="attributeId">an id that is valid for the product</param>
        /// <param name="value">the property value</param>
        /// <returns>true if successful</returns>
        /// <seealso cref="GetProductProperty"/> 
        internal bool SetProductProperty(ProductId productId, int attributeId, string value)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBMaterialDef_SetProductProperty(EDBHandle, productId, attributeId, value));
        }


        /// <summary>
        /// Get all valid ids for a product
        /// </summary>
        /// <param name="productId">the product id</param>
        /// <returns>the valid id</returns>
        /// <seealso cref="GetProductProperty"/> 

        internal IList<int> GetAllProductProperties(int productId)
        {
            return null;
        }
        #endregion

        public bool SetThermalModifier(MaterialPropertyId materialPropertyId, MaterialPropertyThermalModifier thermMod)
        {
            // thermMod is dereferenced without a null check, so passing null throws before the
            // native call is made.
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_SetThermalModifier(EDBHandle, materialPropertyId, thermMod.EDBHandle));
        }

        public bool SetAnisotropicThermalModifier(MaterialPropertyId materialPropertyId, int component,
            MaterialPropertyThermalModifier thermMod)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_SetAnisotropicThermalModifier(EDBHandle, materialPropertyId, component, thermMod.EDBHandle));
        }

        public MaterialPropertyThermalModifier GetThermalModifier(MaterialPropertyId materialPropertyId)
        {
            // A wrapper is always created, even if the native lookup returns no modifier; only
            // HandleErrors can signal a failure.
            return EDBExceptionThrowingClass.HandleErrors(new MaterialPropertyThermalModifier(EDBMaterialDef_GetThermalModifier(EDBHandle, materialPropertyId)));
        }

        public MaterialPropertyThermalModifier GetAnisotropicThermalModifier(MaterialPropertyId materialPropertyId, int component)
        {
            return EDBExceptionThrowingClass.HandleErrors(new MaterialPropertyThermalModifier(EDBMaterialDef_GetAnisotropicThermalModifier(EDBHandle, materialPropertyId, component)));
        }

        public bool IsSameAs( MaterialDef otherMaterialDef)
        {
            // otherMaterialDef must be non-null because its handle is read directly.
            return EDBExceptionThrowingClass.HandleErrors(EDBMaterialDef_IsSameAs(EDBHandle, otherMaterialDef.EDBHandle));
        }

        #endregion // Material Definitions
    }
}
