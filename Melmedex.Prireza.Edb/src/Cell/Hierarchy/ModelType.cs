namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    /// <summary>
    /// Type of component definition
    /// </summary>
    public enum ModelType
    {
        /// <summary>
        /// Component definition is invalid
        /// </summary>
        InvalidModel = -1,
        /// <summary>
        /// Define the port using positive and negative pin-pair
        /// </summary>
        PinPairModel,
        /// <summary>
        /// Use an s-parameter file to define the component
        /// </summary>
        SParameterModel,
        /// <summary>
        /// Use a netlist file to define the component
        /// </summary>
        NetlistModel,
        /// <summary>
        /// Use a solver specific fast rlc-model (ie. HFSS RLC File)
        /// </summary>
        LibraryModel,
        /// <summary>
        /// Use a SPICE file to define the component
        /// </summary>
        SPICEModel
    };
}
