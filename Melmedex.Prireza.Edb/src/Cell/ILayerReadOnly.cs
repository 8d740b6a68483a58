namespace Melmedex.Prireza.Edb.Cell
{
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// Main read-only layer interface
    /// </summary>
    public interface ILayerReadOnly
    {
        /// <summary>
        /// True if this layer is null
        /// </summary>
        /// <returns></returns>
        bool IsNull();

        /// <summary>
        /// Make a copy of this layer.  Copy ID also returns a copy
        /// </summary>
        /// <param name="copyID"></param>
        /// <returns></returns>
        Layer Clone(bool copyID = true);
        /// <summary>
        /// This layer is in stackup layer set
        /// </summary>
        /// <returns></returns>
        bool IsStackupLayer();

        /// <summary>
        /// Name of this layer
        /// </summary>
        /// <returns></returns>
        string GetName();
        /// <summary>
        /// Get layer ID
        /// </summary>
        /// <returns></returns>
        int GetLayerId();
        /// <summary>
        /// Layer type
        /// </summary>
        /// <returns></returns>
        LayerType GetLayerType();
        /// <summary>
        /// TopBottomAssociation
        /// </summary>
        /// <returns></returns>
        TopBottomAssociation GetTopBottomAssociation();
        /// <summary>
        /// Get the color of this layer
        /// </summary>
        /// <returns></returns>
        Tuple<uint, uint, uint> GetColor();

        /// <summary>
        /// Visibility of this layer in various layout modes
        /// </summary>
        /// <returns></returns>
        uint GetVisibilityMask();
        /// <summary>
        /// True if this layer is to be locked
        /// </summary>
        /// <returns></returns>
        bool GetLocked();
        /// <summary>
        /// Get transparency of this layer in GUI
        /// </summary>
        /// <returns></returns>
        int GetTransparency();
        /// <summary>
        /// How to override cell draw override
        /// </summary>
        /// <returns></returns>
        DrawOverride GetDrawOverride();
        /// <summary>
        /// Get layer handle
        /// </summary>
        System.IntPtr EDBHandle { get; }
        /// <summary>
        /// To determine whether or not the type of this layer is in specific category
        /// </summary>
        /// <param name="zone">zone to test</param>
        /// <returns></returns>
        bool IsInZone(int zone);
        /// <summary>
        /// Get the set of zones that this layer is in
        /// </summary>
        /// <returns></returns>
        IEnumerable<int> GetZones();
        /// <summary>
        /// Get the zone that this layer is in.  Throws error if the layer is assigned to more than one zone
        /// </summary>
        /// <returns></returns>
        int GetZone();
    }
}
