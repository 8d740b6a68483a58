namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Read-only via layer
    /// </summary>
    public interface IViaLayerReadOnly
    {
        /// <summary>
        /// If upperRef is set to true, get reference layer information at top of via
        /// </summary>
        /// <param name="upperRef"></param>
        /// <returns></returns>
        string GetRefLayerName(bool upperRef);
    }
}
