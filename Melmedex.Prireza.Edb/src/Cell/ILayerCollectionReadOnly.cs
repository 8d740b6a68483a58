using System.Collections.Generic;

namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Read-only layer collection
    /// </summary>
    public interface ILayerCollectionReadOnly
    {
        /// <summary>
        /// Returns layers contained in this collection
        /// </summary>
        /// <param name="typeset">layer type set</param>
        /// <returns></returns>
        IEnumerable<ILayerReadOnly> Layers(LayerTypeSet typeset);
        /// <summary>
        /// Returns layers contained in this collection
        /// </summary>
        /// <param name="lyrtypes">layer type lyrtypes</param>
        /// <returns></returns>
        IEnumerable<ILayerReadOnly> Layers(IList<LayerType> lyrtypes);
        /// <summary>
        /// Get the layer collection mode.
        /// </summary>
        /// <returns></returns>
        LayerCollectionMode GetMode();
    }
}
