using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    /// <summary>
    /// Represents a power module within a specific design or structure. 
    /// This class encapsulates the properties pertinent to a power module's state, relative strength, 
    /// and its output terminals.
    /// </summary>
    public class PowerModule
    {
        /// <summary>
        /// Gets or sets the state of the power module. 
        /// True if the module is active, otherwise false.
        /// </summary>
        public bool Active;

        /// <summary>
        /// Gets or sets the relative strength of the power module.
        /// Represented as a Value.
        /// </summary>
        public Value RelativeStrength;

        /// <summary>
        /// Gets or sets the positive output power group of the module. 
        /// Can be null if not applicable.
        /// </summary>
        public PinGroup PosOutputTerminal;

        /// <summary>
        /// Gets or sets the negative output power group of the module. 
        /// Can be null if not applicable.
        /// </summary>
        public PinGroup NegOutputTerminal;



        /// <summary>
        /// Initializes a new instance of the <see cref="PowerModule"/> class with default values.
        /// </summary>
        public PowerModule()
        {
            // A new module starts inactive with a relative strength of zero and no terminals.
            // Readers must handle both PinGroup fields being null.
            Active = false;
            RelativeStrength = new Value(0d);
            PosOutputTerminal = null;
            NegOutputTerminal = null;
        }
    }
}
