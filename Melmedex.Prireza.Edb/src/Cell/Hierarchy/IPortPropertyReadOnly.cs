/*
 * Read-only port property view: reference height and reference size as doubles or Value, whether
 * the size is automatic, a clone, a null test and the native handle.
 */
namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    using Melmedex.Prireza.Edb.Utility;

    public interface IPortPropertyReadOnly
    {
        double GetReferenceHeight();
        Value GetReferenceHeightValue();
        bool GetReferenceSizeAuto();
        bool GetReferenceSize(out double x, out double y);
        bool GetReferenceSizeValue(out Value x, out Value y);
        PortProperty Clone();
        bool IsNull();
        System.IntPtr EDBHandle { get; }
    }
}
