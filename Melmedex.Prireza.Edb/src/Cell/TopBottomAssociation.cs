namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Top/bottom association of a layer
    /// </summary>
    public enum TopBottomAssociation
    {
        /// <summary>
        /// Layer is top associated.
        /// </summary>
        TopAssociated,
        /// <summary>
        /// Layer is not top or bottom associated
        /// </summary>
        NoTopBottomAssociated,
        /// <summary>
        /// Layer is bottom associated.
        /// </summary>
        BottomAssociated,
        /// <summary>
        ///  Association count.
        /// </summary>
        TopBottomAssociationCount = 4,
        /// <summary>
        /// Invalid top/bottom association.
        /// </summary>
        InvalidTopBottomAssociation = -1,
    }
}
