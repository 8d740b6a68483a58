using System.Collections.Generic;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// ILayerMapReadOnly interface.
    /// </summary>
    public interface ILayerMapReadOnly
    {
        /// <summary>
        /// Get the forward mapping for a fromLayerId.
        /// </summary>
        /// <param name="fromLayerId">The Id of the fromLayer.</param>
        /// <returns>A list of the mapped toLayerIds.</returns>
        IList<int> GetMappingsForward(int fromLayerId);
        /// <summary>
        /// Get the back mapping for a toLayerId.
        /// </summary>
        /// <param name="toLayerId">The Id of the toLayerId.</param>
        /// <returns>A list of the mapped fromLayerIds.</returns>
        IList<int> GetMappingsBackward(int toLayerId);
    }
}
