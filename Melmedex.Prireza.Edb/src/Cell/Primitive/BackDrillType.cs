namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Backdrill type.
    /// </summary>
    public enum BackDrillType
    {
        /// <summary>
        /// No drill
        /// </summary>
        NoDrill = 0,
        /// <summary>
        /// Layer drill.
        /// </summary>
        LayerDrill,
        /// <summary>
        /// Depth drill.
        /// </summary>
        DepthDrill
    }
}
