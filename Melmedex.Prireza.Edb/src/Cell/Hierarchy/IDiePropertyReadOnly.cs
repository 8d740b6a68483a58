/*
 * Read-only die property view: type, orientation, height as a double or a Value, a DieProperty
 * clone, a null test and the native handle.
 */
namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    using Melmedex.Prireza.Edb.Definition;
    using Melmedex.Prireza.Edb.Utility;

    public interface IDiePropertyReadOnly
    {
        DieType GetType();
        DieOrientation GetOrientation();
        double GetHeight();
        Value GetHeightValue();
        DieProperty Clone();
        bool IsNull();
        System.IntPtr EDBHandle { get; }
    }
}
