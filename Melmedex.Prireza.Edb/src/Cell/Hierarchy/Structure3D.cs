/*
 * Wraps a native 3D structure that belongs to a layout, as a subclass of Group, with material,
 * thickness and mesh-closure settings. Instances come from a native create call, from a lookup by
 * name in a layout, or from an existing handle. In every case the handle is wrapped and passed
 * through HandleErrors. Thickness can be read as a plain double or as a Value, and SetThickness
 * picks between two native setters based on the Value it receives. The material string comes back
 * through a callback supplied by NonNullReturnValueCapturer instead of as a direct return value.
 */
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{

    public class Structure3D : Group
	{

        /// <summary>
        /// HandleErrors runs right after the base constructor, so every construction path,
        /// including both Create overloads and FindByName, goes through it.
        /// </summary>
        internal Structure3D(IntPtr hdl) : base(hdl)
		{
			EDBExceptionThrowingClass.HandleErrors();
		}

		internal static Structure3D Create(IntPtr handle)
		{
			return EDBExceptionThrowingClass.HandleErrors<Structure3D>(new Structure3D(handle));
		}

		/// <summary>
		/// Creates a new structure in the given layout. The name is marshalled as an ANSI string
		/// (LPStr), per the import declaration.
		/// </summary>
		public static Structure3D Create(Layout layout, string name)
		{
			return EDBExceptionThrowingClass.HandleErrors<Structure3D>(new Structure3D(Structure3D.EDBStructure3D_Create(layout.EDBHandle, name)));
		}

		public static Structure3D FindByName(Layout layout, string name)
		{
			// Looks the name up in the layout and wraps whatever handle the native lookup returns.
			return EDBExceptionThrowingClass.HandleErrors<Structure3D>(new Structure3D(Structure3D.EDBStructure3D_FindByName(layout.EDBHandle, name)));
		}

		public string GetMaterial(bool evaluated = true)
		{
			// The capturer supplies a callback that the native call uses to write the ASCII
			// string. Its StringReturnValue is read only after that call has returned.
			NonNullReturnValueCapturer nonNullReturnValueCapturer = new NonNullReturnValueCapturer();
			// The evaluated flag, true by default, is passed through to the native getter
			// unchanged. The native bool result is not used here.
			Structure3D.EDBStructure3D_GetMaterial(this.EDBHandle, evaluated, nonNullReturnValueCapturer.AsciiStringSetter());
			return EDBExceptionThrowingClass.HandleErrors<string>(nonNullReturnValueCapturer.StringReturnValue);
		}

		public bool SetMaterial(string material)
		{
			return EDBExceptionThrowingClass.HandleErrors<bool>(Structure3D.EDBStructure3D_SetMaterial(this.EDBHandle, material));
		}

		public double GetThickness()
		{
			// Starts at 0.0 and is filled through the ref parameter. If the native call does not
			// write it, 0.0 is what the caller gets.
			double thickness = 0.0;
			Structure3D.EDBStructure3D_GetThickness(this.EDBHandle, ref thickness);
			return EDBExceptionThrowingClass.HandleErrors<double>(thickness);
		}

		public Value GetThicknessValue()
		{
			// Returns the thickness as a native Value handle wrapped in Value, not reduced to a
			// double.
			return EDBExceptionThrowingClass.HandleErrors<Value>(new Value(Structure3D.EDBStructure3D_GetThicknessValue(this.EDBHandle)));
		}

		public bool SetThickness(Value thickness)
		{
			this.ThrowIfRO();
			// Plain numbers take the double setter: a Value of 0.5 for which IsDouble is true is
			// cast and sent as 0.5. Any other Value is passed by its handle to SetThicknessValue.
			if (thickness.IsDouble())
			{
				return EDBExceptionThrowingClass.HandleErrors<bool>(Structure3D.EDBStructure3D_SetThickness(this.EDBHandle, (double)thickness));
			}
			return EDBExceptionThrowingClass.HandleErrors<bool>(Structure3D.EDBStructure3D_SetThicknessValue(this.EDBHandle, thickness.GetValueHandle(null)), new object[]
			{
				thickness
			});
		}

		public Structure3D.TClosure GetMeshClosureProp()
		{
			// The enum comes back from the native call as an integer and is read as TClosure by
			// position.
			return EDBExceptionThrowingClass.HandleErrors<Structure3D.TClosure>(Structure3D.EDBStructure3D_GetMeshClosureProp(this.EDBHandle));
		}

		public bool SetMeshClosureProp(Structure3D.TClosure meshClosureProp)
		{
			return EDBExceptionThrowingClass.HandleErrors<bool>(Structure3D.EDBStructure3D_SetMeshClosureProp(this.EDBHandle, meshClosureProp));
		}

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBStructure3D_Create(IntPtr lyt, [MarshalAs(UnmanagedType.LPStr)] string n);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBStructure3D_FindByName(IntPtr lyt, [MarshalAs(UnmanagedType.LPStr)] string n);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBStructure3D_GetMaterial(IntPtr s3d, bool evaluated, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBStructure3D_SetMaterial(IntPtr s3d, [MarshalAs(UnmanagedType.LPStr)] string mat);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBStructure3D_GetThicknessValue(IntPtr s3d);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBStructure3D_SetThicknessValue(IntPtr s3d, IntPtr val);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBStructure3D_GetThickness(IntPtr s3d, ref double tk);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBStructure3D_SetThickness(IntPtr s3d, double tk);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern Structure3D.TClosure EDBStructure3D_GetMeshClosureProp(IntPtr s3d);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBStructure3D_SetMeshClosureProp(IntPtr s3d, Structure3D.TClosure meshClosureProp);

		/// <summary>
		/// Numbered 0 to 3 in declaration order to match the native closure values, with
		/// MaxTClosure last.
		/// </summary>
		public enum TClosure
		{
			OpenEnded,
			EndsClosed,
			FilledClosed,
			MaxTClosure
		}
	}
}
