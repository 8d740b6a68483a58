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
            // The base constructor has already filled the block through this class's
            // InjectFieldsInto, so it is not called a second time here.
            m_Settings = settings as SIWDCIRSimulationSettings;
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
