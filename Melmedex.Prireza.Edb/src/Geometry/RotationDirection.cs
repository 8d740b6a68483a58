namespace Melmedex.Prireza.Edb.Geometry
{
    /// <summary>
    /// Enumerates the different directions of the Rotation function.
    /// </summary>
    public enum RotationDirection
    {
        /// <summary>
        /// Specifies counter-clockwise
        /// </summary>
        CCW = 0,
        /// <summary>
        /// Specifies clockwise
        /// </summary>
        CW,
        /// <summary>
        /// Specifies colinear
        /// </summary>
        Colinear
    }
}
