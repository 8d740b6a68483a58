using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.SIwave;

namespace Melmedex.Prireza.SimSetupData.IO.SIwave
{
    /// <summary>
    /// Adds a DC IR settings child after everything the SIwave base block writes.
    /// </summary>
    public class SIWDCIRSimulationSettingsBlock : SIWSimulationSettingsBlock
    {
        public SIWDCIRSimulationSettingsBlock ( BaseSimulationSettings settings, string name = "SimulationSettings" ) : base (settings, name)
        {
            m_Settings = settings as SIWDCIRSimulationSettings;
            // The base constructor has already injected once; calling again here means the base
            // fields may be added twice unless the base guards against it.
            InjectFieldsInto ( this );
        }

        override public void InjectFieldsInto ( Block block )
        {
            // Base fields go into this block, not the block argument, so only the DC IR child
            // follows the given block.
            base.InjectFieldsInto ( this );

            SIWDCIRSettingsBlock disBlock = new SIWDCIRSettingsBlock ( (m_Settings as SIWDCIRSimulationSettings).DCIRSettings );
            block.Add ( disBlock );
        }
    }
}
