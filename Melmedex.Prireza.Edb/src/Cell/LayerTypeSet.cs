namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Layer set
    /// </summary>
    public enum LayerTypeSet
    {
        /// <summary>
        /// Set of physical conducting or conducting layers.
        /// </summary>
        StackupLayerSet,
        /// <summary>
        ///  Set of conducting layers.
        /// </summary>
        SignalLayerSet,
        /// <summary>
        ///  Set of non-conducting or dielectric layers.
        /// </summary>
        DielectricLayerSet,
        /// <summary>
        /// Layers that are not part of the physical, electrical stackup.
        /// </summary>
        NonStackupLayerSet,
        /// <summary>
        ///  Set of all layers.
        /// </summary>
        AllLayerSet
    };
}
