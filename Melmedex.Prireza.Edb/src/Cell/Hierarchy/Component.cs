/*
 * Wraps native component-property objects from the EDBCWrapper library as managed classes, with
 * one abstract base and three concrete kinds. The base class holds a native handle through
 * ObjBase. Its Create asks the native side which kind a handle is and builds the matching
 * subclass. Its finalizer frees the native object only when the wrapper owns it. The public
 * constructors of the subclasses allocate a new native object and take ownership; handles arriving
 * through the internal constructors stay unowned unless Clone marks them. Getters for nested
 * objects wrap the returned handle and hand it out read-only through ObjBase.RO, and several
 * setters call ThrowIfRO before touching native state.
 */
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.Edb.Definition;
using System;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{

    /// <summary>
    /// Base for the three component-property kinds, holding the shared package, mounting-offset and
    /// model settings.
    /// </summary>
    public abstract class ComponentProperty : ObjBase, IComponentPropertyReadOnly
	{

		/// <summary>
		/// Does not set IsOwner, so a wrapper built from an existing handle will not delete it in
		/// the finalizer unless a caller marks it as owner afterwards.
		/// </summary>
		internal ComponentProperty(IntPtr hdl) : base(hdl)
		{
		}

		/// <summary>
		/// Factory used for handles that come back from native calls. The concrete class is chosen
		/// from the kind the native side reports, not from anything the caller knows.
		/// </summary>
		internal static ComponentProperty Create(IntPtr hdl)
		{
			// The native return is marshalled straight into ComponentPropertyType, so the enum's
			// declaration order has to line up with the native numbering: 0 gives RLC, 1 gives IC,
			// 2 gives IO.
			switch (ComponentProperty.EDBComponentProperty_GetType(hdl))
			{
			case ComponentProperty.ComponentPropertyType.RLC:
				return EDBExceptionThrowingClass.HandleErrors<RLCComponentProperty>(new RLCComponentProperty(hdl));
			case ComponentProperty.ComponentPropertyType.IC:
				return EDBExceptionThrowingClass.HandleErrors<ICComponentProperty>(new ICComponentProperty(hdl));
			case ComponentProperty.ComponentPropertyType.IO:
				return EDBExceptionThrowingClass.HandleErrors<IOComponentProperty>(new IOComponentProperty(hdl));
			}
			// Reached for InValidType or any value outside the enum. HandleErrors is called with
			// no argument and the method returns null, so callers such as Clone must check for
			// null.
			EDBExceptionThrowingClass.HandleErrors();
			return null;
		}

		/// <summary>
		/// Deletes the native object only for owning wrappers, meaning ones made by a public
		/// constructor or by Clone. Borrowed handles are left for their real owner to free.
		/// </summary>
		~ComponentProperty()
		{
			if (base.IsOwner)
			{
				ComponentProperty.EDBComponentProperty_Delete(this.EDBHandle);
			}
		}

		public Value GetPackageMountingOffset()
		{
			// The native getter returns a handle, which is wrapped in a new Value.
			return EDBExceptionThrowingClass.HandleErrors<Value>(new Value(ComponentProperty.EDBComponentProperty_GetPackageMountingOffset(this.EDBHandle)));
		}

		public bool SetPackageMountingOffset(Value val)
		{
			// The native side gets the handle produced by GetValueHandle(null). The Value itself
			// is also passed to HandleErrors in the argument array, next to the bool result.
			return EDBExceptionThrowingClass.HandleErrors<bool>(ComponentProperty.EDBComponentProperty_SetPackageMountingOffset(this.EDBHandle, val.GetValueHandle(null)), new object[]
			{
				val
			});
		}

		public PackageDef GetPackageDef()
		{
			return EDBExceptionThrowingClass.HandleErrors<PackageDef>(new PackageDef(ComponentProperty.EDBComponentProperty_GetPackageDef(this.EDBHandle)));
		}

		public bool SetPackageDef(PackageDef pkgDef)
		{
			// A null pkgDef is sent as IntPtr.Zero instead of throwing, so the native side
			// receives a null package handle.
			return EDBExceptionThrowingClass.HandleErrors<bool>(ComponentProperty.EDBComponentProperty_SetPackageDef(this.EDBHandle, (pkgDef == null) ? IntPtr.Zero : pkgDef.EDBHandle));
		}

		/// <summary>
		/// Produces an independent copy that this wrapper owns, of the same concrete kind as the
		/// original.
		/// </summary>
		public ComponentProperty Clone()
		{
			// The new native handle goes through Create, so the copy's managed type follows what
			// the native side reports for the clone.
			ComponentProperty componentProperty = ComponentProperty.Create(ComponentProperty.EDBComponentProperty_Clone(this.EDBHandle));
			// Create returns null for an unrecognised kind, so ownership is only set when a
			// wrapper was actually built.
			if (componentProperty != null)
			{
				// Marks the copy as owned, so its finalizer will delete the cloned native object.
				componentProperty.IsOwner = true;
			}
			return EDBExceptionThrowingClass.HandleErrors<ComponentProperty>(componentProperty);
		}

		public bool SetModel(Model model)
		{
			// Stops the call on a read-only wrapper before any native state changes. A null model
			// then fails on model.EDBHandle.
			this.ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors<bool>(ComponentProperty.EDBComponentProperty_SetModel(this.EDBHandle, model.EDBHandle), new object[]
			{
				model
			});
		}

		public IModelReadOnly GetModel()
		{
			// Model.Create builds the wrapper, and ObjBase.RO marks it read-only. Callers can read
			// the model but must go through SetModel to change it.
			return EDBExceptionThrowingClass.HandleErrors<Model>(ObjBase.RO<Model>(Model.Create(ComponentProperty.EDBComponentProperty_GetModel(this.EDBHandle))));
		}

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern ComponentProperty.ComponentPropertyType EDBComponentProperty_GetType(IntPtr hdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern void EDBComponentProperty_Delete(IntPtr hdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBComponentProperty_Clone(IntPtr hdl);

		/// <summary>
		/// Declared with a one-byte bool return like the other predicates. The methods shown here
		/// do not call it.
		/// </summary>
		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBComponentProperty_Equal(IntPtr hdl1, IntPtr hdl2);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBComponentProperty_SetPackageMountingOffset(IntPtr hdl, IntPtr pv);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBComponentProperty_GetPackageMountingOffset(IntPtr hdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBComponentProperty_SetPackageDef(IntPtr hdl, IntPtr pv);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBComponentProperty_GetPackageDef(IntPtr hdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBComponentProperty_SetModel(IntPtr rlcComponentProperty, IntPtr model);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBComponentProperty_GetModel(IntPtr rlcComponentProperty);

		/// <summary>
		/// Values are 0 to 3 in declaration order and are compared against the native GetType
		/// result, so reordering them would change which subclass Create builds.
		/// </summary>
		private enum ComponentPropertyType
		{
			RLC,
			IC,
			IO,
			InValidType
		}
	}

    /// <summary>
    /// Component property for the RLC kind, which adds only an enabled flag on top of the base
    /// settings.
    /// </summary>
    public class RLCComponentProperty : ComponentProperty
	{

		internal RLCComponentProperty(IntPtr hdl) : base(hdl)
		{
		}

		/// <summary>
		/// Allocates a fresh native RLC property. Setting IsOwner ties its lifetime to this
		/// wrapper's finalizer, and HandleErrors runs once the object exists.
		/// </summary>
		public RLCComponentProperty() : base(RLCComponentProperty.EDBRLCComponentProperty_New())
		{
			base.IsOwner = true;
			EDBExceptionThrowingClass.HandleErrors();
		}

		public bool IsEnabled()
		{
			return EDBExceptionThrowingClass.HandleErrors<bool>(RLCComponentProperty.EDBComponentProperty_IsEnabled(this.EDBHandle));
		}

		public bool SetEnabled(bool enabled)
		{
			// Sends the flag to the native object and returns the native success result.
			return EDBExceptionThrowingClass.HandleErrors<bool>(RLCComponentProperty.EDBComponentProperty_SetIsEnabled(this.EDBHandle, enabled));
		}

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBRLCComponentProperty_New();

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBComponentProperty_IsEnabled(IntPtr hdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBComponentProperty_SetIsEnabled(IntPtr hdl, bool enabled);
	}

    /// <summary>
    /// Component property for the IC kind, carrying die, solder-ball and port sub-properties as
    /// well as the base settings.
    /// </summary>
    public class ICComponentProperty : ComponentProperty
	{

		internal ICComponentProperty(IntPtr hdl) : base(hdl)
		{
		}

		/// <summary>
		/// Same ownership pattern as the other public constructors: a new native object, owned by
		/// and freed with this wrapper.
		/// </summary>
		public ICComponentProperty() : base(ICComponentProperty.EDBICComponentProperty_New())
		{
			base.IsOwner = true;
			EDBExceptionThrowingClass.HandleErrors();
		}

		public bool SetDieProperty(DieProperty value)
		{
			// ThrowIfRO comes first, so a read-only IC property rejects the call. A null value
			// then fails on value.EDBHandle before the native call.
			this.ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors<bool>(ICComponentProperty.EDBICComponentProperty_SetDieProperty(this.EDBHandle, value.EDBHandle), new object[]
			{
				value
			});
		}

		public IDiePropertyReadOnly GetDieProperty()
		{
			// The die property is wrapped from the native handle and marked read-only. To change
			// it, build a DieProperty and pass it to SetDieProperty.
			return EDBExceptionThrowingClass.HandleErrors<DieProperty>(ObjBase.RO<DieProperty>(new DieProperty(ICComponentProperty.EDBICComponentProperty_GetDieProperty(this.EDBHandle))));
		}

		public bool SetSolderBallProperty(SolderBallProperty value)
		{
			this.ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors<bool>(ICComponentProperty.EDBICComponentProperty_SetSolderBallProperty(this.EDBHandle, value.EDBHandle), new object[]
			{
				value
			});
		}

		public ISolderBallPropertyReadOnly GetSolderBallProperty()
		{
			// Same read-only wrapping as GetDieProperty, this time for the solder-ball
			// sub-property.
			return EDBExceptionThrowingClass.HandleErrors<SolderBallProperty>(ObjBase.RO<SolderBallProperty>(new SolderBallProperty(ICComponentProperty.EDBICComponentProperty_GetSolderBallProperty(this.EDBHandle))));
		}

		public bool SetPortProperty(PortProperty value)
		{
			this.ThrowIfRO();
			return EDBExceptionThrowingClass.HandleErrors<bool>(ICComponentProperty.EDBICComponentProperty_SetPortProperty(this.EDBHandle, value.EDBHandle), new object[]
			{
				value
			});
		}

		public IPortPropertyReadOnly GetPortProperty()
		{
			// Returns the port sub-property as a read-only wrapper over the native handle.
			return EDBExceptionThrowingClass.HandleErrors<PortProperty>(ObjBase.RO<PortProperty>(new PortProperty(ICComponentProperty.EDBICComponentProperty_GetPortProperty(this.EDBHandle))));
		}

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBICComponentProperty_New();

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBICComponentProperty_SetDieProperty(IntPtr ioCompPropHdl, IntPtr portPropHdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBICComponentProperty_GetDieProperty(IntPtr hdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBICComponentProperty_SetSolderBallProperty(IntPtr ioCompPropHdl, IntPtr solderBallPropHdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBICComponentProperty_GetSolderBallProperty(IntPtr hdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBICComponentProperty_SetPortProperty(IntPtr ioCompPropHdl, IntPtr portPropHdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBICComponentProperty_GetPortProperty(IntPtr hdl);
	}

    /// <summary>
    /// Component property for the IO kind, carrying solder-ball and port sub-properties but no die
    /// property.
    /// </summary>
    public class IOComponentProperty : ComponentProperty
	{

		internal IOComponentProperty(IntPtr hdl) : base(hdl)
		{
		}

		/// <summary>
		/// Allocates a new native IO property and takes ownership, as the other kinds do.
		/// </summary>
		public IOComponentProperty() : base(IOComponentProperty.EDBIOComponentProperty_New())
		{
			base.IsOwner = true;
			EDBExceptionThrowingClass.HandleErrors();
		}

		public bool SetSolderBallProperty(SolderBallProperty value)
		{
			this.ThrowIfRO();
			// The read-only check runs before the native setter, and a null value fails on
			// value.EDBHandle.
			return EDBExceptionThrowingClass.HandleErrors<bool>(IOComponentProperty.EDBIOComponentProperty_SetSolderBallProperty(this.EDBHandle, value.EDBHandle));
		}

		public ISolderBallPropertyReadOnly GetSolderBallProperty()
		{
			return EDBExceptionThrowingClass.HandleErrors<SolderBallProperty>(ObjBase.RO<SolderBallProperty>(new SolderBallProperty(IOComponentProperty.EDBIOComponentProperty_GetSolderBallProperty(this.EDBHandle))));
		}

		public bool SetPortProperty(PortProperty value)
		{
			this.ThrowIfRO();
			// Same checks as SetSolderBallProperty, then the port handle is passed to the native
			// setter.
			return EDBExceptionThrowingClass.HandleErrors<bool>(IOComponentProperty.EDBIOComponentProperty_SetPortProperty(this.EDBHandle, value.EDBHandle));
		}

		public IPortPropertyReadOnly GetPortProperty()
		{
			// Wraps the native port handle and exposes it only through IPortPropertyReadOnly.
			return EDBExceptionThrowingClass.HandleErrors<PortProperty>(ObjBase.RO<PortProperty>(new PortProperty(IOComponentProperty.EDBIOComponentProperty_GetPortProperty(this.EDBHandle))));
		}

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBIOComponentProperty_New();

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBIOComponentProperty_SetSolderBallProperty(IntPtr ioCompPropHdl, IntPtr solderBallPropHdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBIOComponentProperty_GetSolderBallProperty(IntPtr hdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBIOComponentProperty_SetPortProperty(IntPtr ioCompPropHdl, IntPtr portPropHdl);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBIOComponentProperty_GetPortProperty(IntPtr hdl);
	}
}
