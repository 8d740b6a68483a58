using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Cell.Terminal;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    /// <summary>
    /// Represents a group of pins in a layout cell, inheriting from the Connectable class. This section specifically handles pin group management through native calls to facilitate operations such as creating pin groups, adding or removing pins, and retrieving related information.
    /// It interfaces with native libraries via P/Invoke to perform underlying operations and utilizes exception handling for error checking.
    /// it also provides properties and methods to manage and interact with pin groups effectively within EDB designs.
    /// </summary>
    public class PinGroup : Connectable
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPinGroup_Create(IntPtr layouthdl, [MarshalAs(UnmanagedType.LPStr)] string name,
            IntPtr[] hPadInsts, int hCnt);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPinGroup_FindByName(IntPtr lyt, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPinGroup_GetUniqueName(IntPtr lyt, [MarshalAs(UnmanagedType.LPStr)] string pfx, CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue retname);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPinGroup_GetName(IntPtr pghdl, CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue retname);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPinGroup_AddPin(IntPtr pghdl, IntPtr pihdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPinGroup_RemovePin(IntPtr pghdl, IntPtr pihdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPinGroup_AddPins(IntPtr pghdl, IntPtr[] pihdls, int cnt);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPinGroup_RemovePins(IntPtr pghdl, IntPtr[] pihdls, int cnt);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPinGroup_GetPins(IntPtr pghdl, CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue pins);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPinGroup_GetPinGroupTerm(IntPtr pghdl);


        internal PinGroup(IntPtr hdl) : base(hdl)
        {
        }

        internal static PinGroup Create(IntPtr handle)
        {
            PinGroup pinGroup = new PinGroup(handle);
            return EDBExceptionThrowingClass.HandleErrors(pinGroup);
        }

        /// <summary>
        /// Creates a new pin group in the specified layout with the given name and padstack instances.
        /// This method interacts with native EDB functions to create the pin group and handle any necessary marshalling of data between managed and unmanaged code.
        /// </summary>
        /// <param name="layout">The layout instance where the pin group will be created. It must not be null.</param>
        /// <param name="name">The name of the newly created pin group.</param>
        /// <param name="padstackInstances">A list of padstack instances that will be part of the created pin group. The list must be non-null.</param>
        /// <returns>Returns an instance of PinGroup that represents the newly created group within the provided layout, with all the specified padstack instances included in the group.</returns>
        public static PinGroup Create(Layout layout, string name,
           IList<PadstackInstance> padstackInstances)
        {
            // Handles are collected in input order. An empty list creates a group with no pins
            // (count 0).
            var phdls = new List<IntPtr>();
            foreach (var s in padstackInstances)
            {
                phdls.Add(s.EDBHandle);
            }

            // The native call receives the array and its length separately, so both come from the
            // same list.
            var pinGroup = new PinGroup(EDBPinGroup_Create(layout.EDBHandle, name, phdls.ToArray(), phdls.Count));
            return EDBExceptionThrowingClass.HandleErrors(pinGroup);
        }

        /// <summary>
        /// Searches for a PinGroup in the specified layout by name.
        /// </summary>
        /// <param name="layout">The layout instance where the PinGroup is to be searched.</param>
        /// <param name="name">The name of the PinGroup to search for.</param>
        /// <returns>A PinGroup object wrapping the handle returned for the given name.</returns>
        public static PinGroup FindByName(Layout layout, string name)
        {
            var pg = new PinGroup(EDBPinGroup_FindByName(layout.EDBHandle, name));
            return EDBExceptionThrowingClass.HandleErrors(pg);
        }

        /// <summary>
        /// Retrieves a unique name within the given layout. This method delegates to the overloaded
        /// GetUniqueName method with an empty string as the prefix.
        /// </summary>
        /// <param name="layout">The layout instance in which to find a unique name.</param>
        /// <returns>A string containing a unique name for the layout.</returns>
        public static string GetUniqueName(Layout layout)
        {
            // An empty prefix delegates to the overload; the native side chooses the name.
            return GetUniqueName(layout, "");
        }

        /// <summary>
        /// Generates a unique name in the context of a layout, considering the given prefix.
        /// Utilizes a native method to request a unique identifier, ensuring no name conflicts occur within the layout.
        /// </summary>
        /// <param name="layout">The layout context in which the unique name is generated. The layout determines scope for name uniqueness.</param>
        /// <param name="prefix">The prefix used in the naming combination, assisting in categorizing or identifying related entities.</param>
        /// <returns>A string representing the unique name within the specified layout and with the provided prefix.</returns>
        public static string GetUniqueName(Layout layout, string prefix)
        {
            var us = new NonNullReturnValueCapturer();
            // The name arrives through the capturer callback and is read only after the call
            // returns.
            EDBPinGroup_GetUniqueName(layout.EDBHandle, prefix, us.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(us.StringReturnValue);
        }

        /// <summary>
        /// Retrieves the name of the pin group.
        /// This method interfaces with native code to access and return the name of the pin group represented by this instance.
        /// </summary>
        /// <returns>
        /// A string representing the name of the pin group.
        /// </returns>
        public string GetName()
        {
            var us = new NonNullReturnValueCapturer();
            EDBPinGroup_GetName(EDBHandle, us.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(us.StringReturnValue);
        }

        /// <summary>
        /// Adds a padstack instance as a pin to the current pin group.
        /// Ensures the given pin instance does not already belong to the pin group before attempting to add.
        /// This method interfaces with native code to perform the addition and handles any resultant errors.
        /// </summary>
        /// <param name="pin">
        /// The pin instance to be added to the pin group. It must be a non-null reference to a PadstackInstance.
        /// The instance should not currently be part of the pin group; otherwise, the method will skip adding it to prevent duplicates.
        /// </param>
        /// <returns>
        /// Returns true if the pin is successfully added to the pin group.
        /// Returns false if the pin instance is already part of the pin group or the operation fails.
        /// </returns>
        public bool AddPin(PadstackInstance pin)
        {
            // Membership is checked against a fresh native pin list on every call. The cost grows
            // with group size, and a pin already present returns false without touching the native
            // side.
            var phdl = pin.EDBHandle;
            foreach (var ps in GetPins())
            {
                // Pins are matched by native handle, not by wrapper instance.
                if (ps.EDBHandle == phdl)
                    return EDBExceptionThrowingClass.HandleErrors(false);
            }

            var ret = EDBPinGroup_AddPin(EDBHandle, phdl);
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        /// <summary>
        /// Removes a specified pin from the pin group. If the pin is not part of the pin group, no action is taken, and false is returned.
        /// </summary>
        /// <param name="pin">The pin to be removed from the pin group. This parameter must not be null and should refer to an existing padstack instance that is part of the pin group.</param>
        /// <returns>A boolean value indicating whether the pin was successfully removed from the pin group. Returns true if the pin was found and removed, otherwise false.</returns>
        public bool RemovePin(PadstackInstance pin)
        {
            var phdl = pin.EDBHandle;
            // Only a pin found among the current members is passed to the native remove. An absent
            // pin returns false without a native call.
            foreach (var ps in GetPins())
            {
                if (ps.EDBHandle == phdl)
                {
                    var ret = EDBPinGroup_RemovePin(EDBHandle, phdl);
                    return EDBExceptionThrowingClass.HandleErrors(ret);
                }
            }

            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        /// <summary>
        /// Adds multiple pins to the pin group.
        /// </summary>
        /// <param name="pins">A list of PadstackInstance that represents the pins to be added to the pin group. If the list is empty, the method returns false.</param>
        /// <returns>True if at least one pin is added successfully, otherwise false.</returns>
        public bool AddPins(IList<PadstackInstance> pins)
        {
            // An empty list returns false before any pin is touched.
            if (pins.Count <= 0)
            {
                return EDBExceptionThrowingClass.HandleErrors(false);
            }

            var ret = false;
            // The |= operator evaluates AddPin for every pin, so a failure does not stop the rest.
            // The result is true if any one pin was added. Because each AddPin re-reads the
            // members, a pin repeated in the list is added once and the repeat returns false.
            foreach (var pin in pins)
                ret |= AddPin(pin);
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }


        /// <summary>
        /// Removes multiple pins from the pin group. This method iterates through
        /// the provided list of pins and attempts to remove each pin from the pin group.
        /// </summary>
        /// <param name="pins">An IList of PadstackInstance objects representing the pins to be removed. If the list is empty, the method returns false.</param>
        /// <returns>True if at least one pin is removed successfully; otherwise, false.</returns>
        public bool RemovePins(IList<PadstackInstance> pins)
        {
            if (pins.Count <= 0)
            {
                return EDBExceptionThrowingClass.HandleErrors(false);
            }

            var ret = false;
            // Every pin is attempted and the result is true if any was removed. Each call re-reads
            // the members, so a repeated pin is removed only once.
            foreach (var pin in pins)
                ret |= RemovePin(pin);
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }


        /// <summary>
        /// Retrieves all the pins associated with the pin group in the form of a list of PadstackInstance objects.
        /// This method interfaces with native code to access and compile a list of pins from the pin group.
        /// </summary>
        /// <returns>
        /// An IList of PadstackInstance, each representing a pin associated with the pin group.
        /// </returns>
        public IList<PadstackInstance> GetPins()
        {
            var arrHdl = new List<PadstackInstance>();
            var lvecCap = new NonNullReturnValueCapturer();

            // The handles come back through the callback into lvecCap and are read after the call
            // returns.
            EDBPinGroup_GetPins(EDBHandle, lvecCap.SetLongVector);
            foreach (var h in lvecCap.LongVectorAsObjectList)
            {
                var hdl = new IntPtr((long)h);
                // PadstackInstance.Create wraps each handle, so any per-wrapper error handling in
                // that factory runs once for every pin.
                arrHdl.Add(PadstackInstance.Create(hdl));
            }
            return EDBExceptionThrowingClass.HandleErrors(arrHdl);
        }

        /// <summary>
        /// Retrieves the terminal associated with the pin group.
        /// </summary>
        /// <returns>A PinGroupTerminal instance representing the terminal associated with the pin group.</returns>
        public PinGroupTerminal GetPinGroupTerminal()
        {            
            var pgTerm = new PinGroupTerminal(EDBPinGroup_GetPinGroupTerm(EDBHandle));
            return EDBExceptionThrowingClass.HandleErrors(pgTerm);
        }

        /// <summary>Provides a way to determine the type of layout object the current instance represents.</summary>
        /// <returns>The type of the layout object.</returns>
        public override LayoutObjType GetObjType()
        {
            // Returned directly without HandleErrors, unlike the same override in Primitive.
            return LayoutObjType.PinGroup;
        }

    }
}
