namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Enumerates types of component definitions.
    /// </summary>
    public enum DefinitionObjType {
        /// <summary>
        /// An invalid definition type.
        /// </summary>
        InvalidDefinitionType = -1,
        /// <summary>
        /// A padstack definition type.
        /// </summary>
        PadstackDef =0,
        /// <summary>
        /// A component definition.
        /// </summary>
        ComponentDef,
        /// <summary>
        /// A bondwire definition.
        /// </summary>
        BondwireDef,
        /// <summary>
        /// A material definition.
        /// </summary>
        MaterialDef,
        /// <summary>
        /// A dataset definition.
        /// </summary>
        DatasetDef,
        /// <summary>
        /// A package definition.
        /// </summary>
        PackageDef,
        /// <summary>
        /// The total number of component definition types.
        /// </summary>
        DefinitionTypeCount
    };
}
