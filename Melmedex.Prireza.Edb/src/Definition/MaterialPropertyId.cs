namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Enumerates the material property IDs.
    /// </summary>
    public enum MaterialPropertyId
    {
        /// <summary>
        /// The material permittivity.
        /// </summary>
        Permittivity = 3,
        /// <summary>
        /// The material permeability.
        /// </summary>
        Permeability = 4,
        /// <summary>
        /// The material conductivity.
        /// </summary>
        Conductivity = 5,
        /// <summary>
        /// The material dielectric loss tangent.
        /// </summary>
        DielectricLossTangent = 6,
        /// <summary>
        /// The material magnetic loss tangent.
        /// </summary>
        MagneticLossTangent = 7,
        /// <summary>
        /// The material thermal conductivity.
        /// </summary>
        ThermalConductivity = 14,
        /// <summary>
        /// The material mass density.
        /// </summary>
        MassDensity = 34,
        /// <summary>
        /// The material specific heat.
        /// </summary>
        SpecificHeat = 38,
        /// <summary>
        /// The material Young's modulus.
        /// </summary>
        YoungsModulus = 39,
        /// <summary>
        /// The material Poisson's ratio.
        /// </summary>
        PoissonsRatio = 40,
        /// <summary>
        /// The material thermal expansion coefficient.
        /// </summary>
        ThermalExpansionCoefficient = 42,
        /// <summary>
        /// An invalid material property.
        /// </summary>
        InvalidProperty = 71
    }
}
