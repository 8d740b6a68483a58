/*
 * Read-only solder ball property view: shape, placement, two diameters, height, material name and
 * whether the parent definition uses solder balls, plus a clone, a null test and the native
 * handle.
 */
namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    using Melmedex.Prireza.Edb.Definition;
    using Melmedex.Prireza.Edb.Utility;

    public interface ISolderBallPropertyReadOnly
    {
        SolderballShape GetShape();
        SolderballPlacement GetPlacement();
        /// <summary>
        /// Both diameters come back through out parameters alongside a success flag.
        /// GetDiameterValue returns the same pair as Value.
        /// </summary>
        bool GetDiameter(out double diameter1, out double diameter2);
        bool GetDiameterValue(out Value diameter1, out Value diameter2);
        double GetHeight();
        Value GetHeightValue();
        string GetMaterialName();
        /// <summary>
        /// Return true if the parent component definition uses solderballs
        /// </summary>
        /// <returns></returns>
        bool UsesSolderball();
        SolderBallProperty Clone();
        bool IsNull();
        System.IntPtr EDBHandle { get; }
    }
}
