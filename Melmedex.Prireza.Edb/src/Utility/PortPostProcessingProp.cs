using Melmedex.Prireza.Edb.Cell;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Port properties used in HFSS simulation setup settings
    /// </summary>
    public class PortPostProcessingProp
    {
        /// <summary>
        /// Initializes a new port post processing instance
        /// </summary>
        public PortPostProcessingProp()
        {
            //Post processing only
            ExcitationVoltageMag = new Value(0.0);
            // All post-processing is off by default; the zero lengths and impedance take effect
            // only once the matching flag is set.
            ExcitationVoltagePhase = new Value(0.0);
            // DeembedLength is used only when this flag is true.
            DoDeembed = false;
            DeembedLength = new Value(0.0);
            // RenormalizionZ0 is used only when this flag is true.
            DoRenormalize = false;
            RenormalizionZ0 = new Value(0.0);
            // Applies only to lumped edge ports.
            DoDeembedGapL = false;
        }

        /// <summary>
        /// Initializes a new port post processing instance
        /// </summary>
        /// <param name="excVMag">Port excitation voltage magnitude</param>
        /// <param name="excVPh">Port excitation voltage phase</param>
        /// <param name="deembed">Whether deembedding is enabled</param>
        /// <param name="deembedLen">De-embedding length</param>
        /// <param name="renormalize">Whether renormalization is enabled</param>
        /// <param name="renormZ0">Renormalized impedance</param>
        /// <param name="deembedGapL">Whether to de-embed gap inductance. This parameter exists only for lumped edge ports. For other port types, managed by adding an extension to the port using Items 1 and 2.</param>
        public PortPostProcessingProp(Value excVMag, Value excVPh, bool deembed, Value deembedLen, bool renormalize, Value renormZ0, bool deembedGapL)
        {
            ExcitationVoltageMag = excVMag;
            ExcitationVoltagePhase = excVPh;
            DoDeembed = deembed;
            DeembedLength = deembedLen;
            DoRenormalize = renormalize;
            RenormalizionZ0 = renormZ0;
            DoDeembedGapL = deembedGapL;
        }

        /// <summary>
        /// Port excitation voltage magnitude
        /// </summary>
        public Value ExcitationVoltageMag { get; set; }

        /// <summary>
        /// Port excitation voltage phase
        /// </summary>
        public Value ExcitationVoltagePhase { get; set; }

        /// <summary>
        /// Whether de-embedding is enabled
        /// </summary>
        public bool DoDeembed { get; set; }

        /// <summary>
        /// De-embedding length
        /// </summary>
        public Value DeembedLength { get; set; }

        /// <summary>
        /// Whether re-normalization is enabled
        /// </summary>
        public bool DoRenormalize { get; set; }

        /// <summary>
        /// Renormalized impedance
        /// </summary>
        public Value RenormalizionZ0 { get; set; }

        /// <summary>
        /// Whether to de-emebed gap inductance. This parameter exists only for lumped edge ports. For other port types, 
        /// managed by adding an extension to the port using Items 1 and 2.
        /// </summary>
        public bool DoDeembedGapL { get; set; }
    }
}
