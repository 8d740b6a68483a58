namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Layout object type
    /// </summary>
    public enum LayoutObjType
    {
        /// <summary>
        /// Invalid layout object
        /// </summary>
        InvalidLayoutObj = -1,
        /// <summary>
        /// Primitive layout object
        /// </summary>
        Primitive,
        /// <summary>
        /// Padstack instance
        /// </summary>
        PadstackInstance,
        /// <summary>
        ///  Terminal
        /// </summary>
        Terminal,
        /// <summary>
        /// Terminal instance
        /// </summary>
        TerminalInstance,
        /// <summary>
        /// Cell instance
        /// </summary>
        CellInstance,
        /// <summary>
        /// Layer
        /// </summary>
        Layer,
        /// <summary>
        /// Net
        /// </summary>
        Net,
        /// <summary>
        /// Padstack definition
        /// </summary>
        Padstack,
        /// <summary>
        /// Group
        /// </summary>
        Group,
        /// <summary>
        /// Net class
        /// </summary>
        NetClass,
        /// <summary>
        /// Cell
        /// </summary>
        Cell,
        /// <summary>
        /// Differential pair
        /// </summary>
        DifferentialPair,
        /// <summary>
        /// Pin group
        /// </summary>
        PinGroup,
        /// <summary>
        /// Voltage regulator module
        /// </summary>
        VoltageRegulator,
        /// <summary>
        /// Extended net
        /// </summary>
        ExtendedNet,
        /// <summary>
        /// Counter
        /// </summary>
        LayoutObjTypeCount
    };
}
