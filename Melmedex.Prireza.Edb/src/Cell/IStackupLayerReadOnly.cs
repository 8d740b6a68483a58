namespace Melmedex.Prireza.Edb.Cell
{
    using System.Collections.Generic;
    using Melmedex.Prireza.Edb.Utility;

    /// <summary>
    /// Read-only interface for stackup layer
    /// </summary>
    public interface IStackupLayerReadOnly
    {
        /// <summary>
        /// Return the thickness of the layer as double value
        /// </summary>
        /// <returns></returns>
        double GetThickness();
        /// <summary>
        /// Return the thickness of the layer as expression value
        /// </summary>
        /// <returns></returns>
        Value GetThicknessValue();
        /// <summary>
        /// Return the lower elevation of the layer as double value
        /// </summary>
        /// <returns></returns>
        double GetLowerElevation();
        /// <summary>
        /// Return the lower elevation of the layer as expression value
        /// </summary>
        /// <returns></returns>
        Value GetLowerElevationValue();
        /// <summary>
        /// Return the upper elevation of the layer 
        /// </summary>
        /// <returns></returns>
        double GetUpperElevation();
        /// <summary>
        /// Material of the layer
        /// </summary>
        /// <param name="evaluated"></param>
        /// <returns></returns>
        string GetMaterial(bool evaluated = true);
        /// <summary>
        /// Fill material of the layer
        /// </summary>
        /// <param name="evaluated"></param>
        /// <returns></returns>
        string GetFillMaterial(bool evaluated = true);
        /// <summary>
        /// If the zone is considered negative
        /// </summary>
        /// <returns></returns>
        bool GetNegative();
        /// <summary>
        /// Roughness and etch-factor settings may be stored even while disabled, so check the
        /// Is...Enabled flags before using them.
        /// </summary>
        bool IsTopRoughnessEnabled();
        bool IsBottomRoughnessEnabled();
        /// <summary>
        /// Returns the roughness model for the given region. The top and bottom getters below cover
        /// the same ground for their own region.
        /// </summary>
        RoughnessModel GetRoughnessModel(RoughnessModel.Region region);
        RoughnessModel GetTopRoughnessModel();
        RoughnessModel GetBottomRoughnessModel();
        bool IsEtchFactorEnabled();
        Value GetEtchFactor();
        /// <summary>
        /// Tells whether this layer's HFSS solver properties are in use.
        /// </summary>
        bool GetUseSolverProperties();
        HFSSSolverProperties GetHFSSSolverProperties();

        /// <summary>
        /// Get list of layer IDs that reference via layer to create via instances
        /// </summary>
        /// <returns></returns>
        IEnumerable<int> GetReferencingViaLayerIds();
    }
}
