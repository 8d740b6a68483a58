/*
 * Turns the generic option list of a BaseOptions object into block entries, one per option, keyed
 * by the option name and carrying its typed value. The block is named ModifiedOptions by default,
 * and the entries are added in list order while the constructor runs.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.Nexxim;

namespace Melmedex.Prireza.SimSetupData.IO.Nexxim
{
    public class BaseOptionsBlock : AdvancedBlock
    {
        private BaseOptions m_Options;

        /// <summary>
        /// settings must be a BaseOptions, because the as cast gives null for any other type.
        /// m_Options is assigned before InjectFieldsInto because the loop reads its
        /// OptionValueList.
        /// </summary>
        public BaseOptionsBlock( BaseSimulationSettings settings, string name = "ModifiedOptions" )
            : base( name )
        {
            m_Options = settings as BaseOptions;

            InjectFieldsInto( this );
        }

        /// <summary>
        /// Each option is routed by its SetupType and then cast to the matching value class. An
        /// option whose class does not match its SetupType, or whose SetupType is not bool, real,
        /// int or string, is skipped and adds no entry.
        /// </summary>
        public override void InjectFieldsInto(Block block)
        {
            // a generic set of options and their values
            foreach (OptionValue ov in m_Options.OptionValueList)
            {
                if (ov.SetupType == TOptionType.kOptBool)
                {
                    BoolOptionValue b = ov as BoolOptionValue;
                    if (b != null)
                        block.Add(ov.OptionName, b.OptionValue);
                }
                else if (ov.SetupType == TOptionType.kOptReal)
                {
                    RealOptionValue b = ov as RealOptionValue;
                    if (b != null)
                        block.Add(ov.OptionName, b.OptionValue);
                }
                else if (ov.SetupType == TOptionType.kOptInt)
                {
                    IntOptionValue b = ov as IntOptionValue;
                    if (b != null)
                        block.Add(ov.OptionName, b.OptionValue);
                }
                else if (ov.SetupType == TOptionType.kOptString)
                {
                    StringOptionValue b = ov as StringOptionValue;
                    if (b != null)
                        block.Add(ov.OptionName, b.OptionValue);
                } // if
            } // foreach
        }

        public BaseOptions BaseOptions
        {
            get { return m_Options; }
        }
    }
}
