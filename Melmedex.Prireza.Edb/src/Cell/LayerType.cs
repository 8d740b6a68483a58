namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Defines the type of materials/usage of the layer.
    /// </summary>
    public enum LayerType
    {
        /// <summary>
        /// Signal layers represent conductors, typically used to convey signals from one point to another.
        /// </summary>
        SignalLayer,
        /// <summary>
        /// Dielectric layers are used to separate signal and/or metal layers. The ECAD world uses the term "plane" to refer to both dielectric and metal layers.
        /// </summary>
        DielectricLayer,
        /// <summary>
        /// Metal layers are similar to signal layers in that they are conductive, commonly used as power or signal reference layers.
        /// </summary>
        ConductingLayer,
        /// <summary>
        /// Compensation for component size contained in an oversize layer; part of the total keepout, which is discussed below.
        /// </summary>
        AirlinesLayer,
        /// <summary>
        /// Areas that are determined to be unusable when metal is applied to the corresponding layer. Metal shape placement around the target net must respect the void size when conforming to the antipad.
        /// </summary>
        ErrorsLayer,
        /// <summary>
        /// Packaging parameters that result from symbols associated with components. The symbol contains the properties of the material being placed.
        /// </summary>
        SymbolLayer,
        /// <summary>
        /// Area in the EDA tool where non-symbol/non-component graphics are placed.
        /// </summary>
        MeasureLayer,
        /// <summary>
        /// Area in the EDA tool where assembly comments can be placed.
        /// </summary>
        AssemblyLayer = 8,
        /// <summary>
        /// Area in the EDA tool where silkscreen comments can be placed.
        /// </summary>
        SilkscreenLayer,
        /// <summary>
        /// Material to protect metal from corrosion and/or being inadvertently shorted.
        /// </summary>
        SolderMaskLayer,
        /// <summary>
        /// Area that describes where solder paste is to be applied prior to component placement. This paste is commonly applied via a stencil.
        /// </summary>
        SolderPasteLayer,
        /// <summary>
        /// Material that assists in locating components prior to soldering.
        /// </summary>
        GlueLayer,
        /// <summary>
        /// Area in the EDA tool where wirebond components can be placed.
        /// </summary>
        WirebondLayer,
        /// <summary>
        /// Obsolete.
        /// </summary>
        UserLayer,
        /// <summary>
        /// SIWave / HFSS solver Regions
        /// </summary>
        SIwaveHFSSSolverRegions = 16,
        /// <summary>
        ///  Post-processing layer
        /// </summary>
        PostprocessingLayer,
        /// <summary>
        ///  Board outline
        /// </summary>
        OutlineLayer,
        /// <summary>
        /// To indicate the number of layer types
        /// </summary>
        LayerTypesCount,
        /// <summary>
        /// Undefined layer type,
        /// </summary>
        UndefinedLayerType = -1
    }
}
