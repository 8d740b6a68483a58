namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Enumerates types of components in a design.
    /// </summary>
    public enum ComponentType {
        /// <summary>
        /// Unknown component. Includes all nonelectrical components and components that do not have a known component type.
        /// </summary>
        Other = 0,
        /// <summary>
        /// A resistor.
        /// </summary>
        Resistor,
        /// <summary>
        /// An inductor.
        /// </summary>
        Inductor,
        /// <summary>
        /// A capacitor.
        /// </summary>
        Capacitor,
        /// <summary>
        /// An integrated circuit.
        /// </summary>
        IC,
        /// <summary>
        /// An input/output.
        /// </summary>
        IO
    };
}
