namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// SimulationSettingsReadOnly Interface
    /// </summary>
    public interface ISimulationSettingsReadOnly
    {
        /// <summary>
        /// Get the Solver Type
        /// </summary>
        /// <returns>returns the Solver type</returns>
        SolverType GetSolverType();
        /// <summary>
        /// Get the Interpolation
        /// </summary>
        /// <returns>returns the Interpolation</returns>
        int GetInterpolation();
        /// <summary>
        /// Get the Extrapolation
        /// </summary>
        /// <returns>returns the Extrapolation</returns>
        int GetExtrapolation();
        /// <summary>
        /// Get the DC Behavior
        /// </summary>
        /// <returns>returns the DC Behavior</returns>
        int GetDCBehavior();
        /// <summary>
        /// Get the Convolution
        /// </summary>
        /// <returns>returns the Convolution</returns>
        int GetConvolution();
        /// <summary>
        /// Get the Passivity Enforcement
        /// </summary>
        /// <returns>returns the Passivity Enforcement</returns>
        int GetPassivityEnforcement();
        /// <summary>
        /// Get the Use Reciprocity flag
        /// </summary>
        /// <returns>returns the Use Reciprocity flag</returns>
        bool GetUseReciprocal();
        /// <summary>
        /// Clones the C++ Simulation Settings instance
        /// </summary>
        /// <returns>returns a handle to the new C++ Simulation Settings instance</returns>
        SimulationSettings Clone();
    }
}
