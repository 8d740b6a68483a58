namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Visibility controls for a layer for different objects
    /// </summary>
    public enum LayerVisibility
    {
        /// <summary>
        /// Primitive objects are visible if the layer is visible in any mode
        /// </summary>
        PrimitiveVisible = 0x1,
        /// <summary>
        /// Path objects are visible if the layer is visible in any mode
        /// </summary>
        PathVisible = 0x2,
        /// <summary>
        /// Padstack instances are visible if the layer is visible in any mode
        /// </summary>
        PadVisible = 0x4,
        /// <summary>
        /// Hole/Via objects are visible if the layer is visible in any mode
        /// </summary>
        HoleVisible = 0x8,
        /// <summary>
        /// Component objects are visible if the layer is visible in any mode
        /// </summary>
        ComponentVisible = 0x10,
        /// <summary>
        /// All the types are visible if the layer is visible in any mode
        /// </summary>
        AllVisible = PrimitiveVisible | PathVisible | PadVisible | HoleVisible | ComponentVisible
    };
}
