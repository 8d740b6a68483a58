namespace Melmedex.Prireza.Edb.Cell 
{
    using Melmedex.Prireza.Edb.Utility;
    using System;

    /// <summary>
    ///     An abstract base class for roughness model definitions.
    ///     
    ///     Roughness models provide a simple way to represent surface roughness in
    ///     3D simulations and to simulate its electromagnetic effects.
    /// </summary>
    public abstract class RoughnessModel
    {
        /// <summary>
        ///     Enumeration describing the various surface roughness border models
        /// </summary>
        public enum Region
        {
            /// <summary>
            /// The region names the conductor face a roughness model applies to: top, bottom or
            /// side.
            /// </summary>
            Top,
            Bottom,
            Side
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoughnessModel"/> class.
        /// </summary>
        protected RoughnessModel()
        {            
        }
    }

    /// <summary>
    ///     Represents a roughness model that uses a Groisse shape.
    /// </summary>
    public class GroisseRoughnessModel : RoughnessModel
    {
        /// <summary>
        /// Kept only so existing callers still compile; new code should construct
        /// GroissRoughnessModel, which derives from this type so it is accepted wherever this one
        /// is.
        /// </summary>
        [Obsolete("Method GroisseRoughnessModel is deprecated, please use GroissRoughnessModel instead")]
        public GroisseRoughnessModel(Value roughness)
        {
            Roughness = roughness;
        }

        /// <summary>
        ///     Root mean square roughness.
        /// </summary>
        /// <remarks>
        ///     The Root mean square roughness of the RoughNess model.
        /// </remarks>
        public Value Roughness { get; set; }
    }

    /// <summary>
    ///     Represents a roughness model that uses a Groiss shape.
    /// </summary>
    public class GroissRoughnessModel : GroisseRoughnessModel
    {
        /// <summary>
        /// Forwards to the obsolete base constructor, which is still needed to store the roughness,
        /// so that warning is expected here.
        /// </summary>
        public GroissRoughnessModel(Value roughness) : base(roughness)
        {
        }
    }

    /// <summary>
    ///     Represents a roughness model that uses a Huray shape.
    /// </summary>
    public class HurrayRoughnessModel : RoughnessModel
    {
        /// <summary>
        /// Values are stored as given, with no range check; a surface ratio is an area ratio, so 1
        /// would mean a flat surface.
        /// </summary>
        public HurrayRoughnessModel(Value noduleRadius, Value surfaceRatio)
        {
            NoduleRadius = noduleRadius;
            SurfaceRatio = surfaceRatio;
        }

        /// <summary>
        ///     Radius of the spherical nodules.
        /// </summary>
        public Value NoduleRadius { get; set; }

        /// <summary>
        ///     Ratio of the real surface area to the area of its planar projection.
        /// </summary>
        public Value SurfaceRatio { get; set; }
    }
}
