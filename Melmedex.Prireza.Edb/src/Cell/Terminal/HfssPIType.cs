namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    /// <summary>
    /// Hfss Port Instance Type
    /// </summary>
    public enum HfssPIType
    {
        /// <summary>
        /// Members after kPIDefault number up by one, so inserting one shifts all later values.
        /// </summary>
        kPIInvalidType = -1,
        kPIDefault = 0,
        kPICoaxialOpen,
        kPICoxialShorted,
        kPIGap,
        kPILumped,
        kNHfssPITypes
    }
}
