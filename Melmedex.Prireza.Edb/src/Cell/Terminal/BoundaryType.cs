namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    /// <summary>
    /// Enumeration for determining the type of boundary
    /// </summary>
    public enum BoundaryType
    {
        /// <summary>
        /// Invalid Boundary Type
        /// </summary>
        InvalidBoundary = -1,
        /// <summary>
        /// Port Boundary
        /// </summary>
        PortBoundary = 0,
        /// <summary>
        /// Perfect Electric Conductor Boundary
        /// </summary>
        PecBoundary = 1,
        /// <summary>
        /// Lumped Rlc Boundary
        /// </summary>
        RlcBoundary = 2,
        /// <summary>
        /// Kcircuit Current Source Boundary
        /// </summary>
        kCurrentSource = 3,
        /// <summary>
        /// Kcircuit Voltage Source Boundary
        /// </summary>
        kVoltageSource = 4,
        /// <summary>
        /// Kcircuit Source to Ground Connection
        /// </summary>
        kNexximGround = 5,
        /// <summary>
        /// Kcircuit Port Source Boundary
        /// </summary>
        kNexximPort = 6,
        /// <summary>
        /// Kcircuit Port no Source Boundary
        /// </summary>
        kDcTerminal = 7,
        /// <summary>
        /// Kcircuit Voltage Probe no Source Boundary
        /// </summary>
        kVoltageProbe = 8
    }
}
