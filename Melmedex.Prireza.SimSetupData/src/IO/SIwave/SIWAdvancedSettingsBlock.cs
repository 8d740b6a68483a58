/*
 * Serializes the advanced SIwave settings as an "SIWAdvancedSettings" block, adding one entry per
 * setting during construction. The entries cover the coupling switches, thresholds, minimum area
 * limits, mesh options and the remaining boolean and location options. Each entry name matches the
 * property it copies, so the block lists the settings object field for field at the moment it is
 * built.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data.SIwave;

namespace Melmedex.Prireza.SimSetupData.IO.SIwave
{
    public class SIWAdvancedSettingsBlock : Block
    {
        /// <summary>
        /// Construction reads every property at once, so the settings must be non-null and fully
        /// set up before the block is built.
        /// </summary>
        public SIWAdvancedSettingsBlock ( SIWAdvancedSettings settings ) : base ( "SIWAdvancedSettings" ) { m_Settings = settings; InjectFieldsInto ( this ); }

        /// <summary>
        /// The entries are written in this fixed order, and any target Block works, since only Add
        /// is used.
        /// </summary>
        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "IncludeCoPlaneCoupling", m_Settings.IncludeCoPlaneCoupling );
            block.Add ( "IncludeInterPlaneCoupling", m_Settings.IncludeInterPlaneCoupling );
            block.Add ( "IncludeSplitPlaneCoupling", m_Settings.IncludeSplitPlaneCoupling );
            block.Add ( "IncludeFringeCoupling", m_Settings.IncludeFringeCoupling );
            block.Add ( "IncludeTraceCoupling", m_Settings.IncludeTraceCoupling );
            block.Add ( "XtalkThreshold", m_Settings.XtalkThreshold );
            block.Add ( "MaxCoupledLines", m_Settings.MaxCoupledLines );
            block.Add ( "MinVoidArea", m_Settings.MinVoidArea );
            block.Add ( "MinPadAreaToMesh", m_Settings.MinPadAreaToMesh );
            block.Add ( "MinPlaneAreaToMesh", m_Settings.MinPlaneAreaToMesh );
            block.Add ( "SnapLengthThreshold", m_Settings.SnapLengthThreshold );
            block.Add ( "MeshAutoMatic", m_Settings.MeshAutoMatic );
            block.Add ( "MeshFrequency", m_Settings.MeshFrequency );
            block.Add ( "ReturnCurrentDistribution", m_Settings.ReturnCurrentDistribution );
            block.Add ( "IncludeVISources", m_Settings.IncludeVISources );
            block.Add ( "IncludeInfGnd", m_Settings.IncludeInfGnd );
            block.Add ( "InfGndLocation", m_Settings.InfGndLocation );
            block.Add ( "PerformERC", m_Settings.PerformERC );
            block.Add ( "IgnoreNonFunctionalPads", m_Settings.IgnoreNonFunctionalPads );
        }

        public SIWAdvancedSettings AdvancedSettings { get { return m_Settings; } }

        private SIWAdvancedSettings m_Settings;
    }
}
