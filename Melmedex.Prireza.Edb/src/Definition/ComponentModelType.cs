namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Enumeration of types of component models
    /// </summary>
    public enum ComponentModelType
    {
        /// <summary>
        /// Indicates an invalid model.
        /// </summary>
        InvalidModel = -1,
        /// <summary>
        /// An N-port component model.
        /// </summary>
        NPortComponentModel = 0,
        /// <summary>
        /// A dynamic link component model.
        /// </summary>
        DynamicLinkComponentModel
    }
}
