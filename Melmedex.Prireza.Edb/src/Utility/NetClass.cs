using Melmedex.Prireza.Edb.Cell;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Parameters to compute quadratic term
    /// </summary>
    public class BasicQuadraticParams
    {
        /// <summary>
        /// Construct basic quadratic parameters
        /// </summary>
        public BasicQuadraticParams()
        {
            // Default reference temperature of 22 degrees Celsius with both coefficients zero.
            TempRefVal = new Value("22cel");
            // Explicit conversions from a number to Value; with both C1 and C2 at zero the
            // quadratic term adds nothing by default.
            C1Val = (Value)0;
            C2Val = (Value)0;
        }

        /// <summary>
        /// Construct basic quadratic parameters with custom temperature
        /// reference, C1 and C2 parameters
        /// </summary>
        /// <param name="tempRefVal">Reference Temperature</param>
        /// <param name="c1Val">C1 value</param>
        /// <param name="c2Val">C2 Value</param>
        public BasicQuadraticParams(Value tempRefVal, Value c1Val, Value c2Val)
        {
            TempRefVal = tempRefVal;
            C1Val = c1Val;
            C2Val = c2Val;
        }

        /// <summary>
        /// The temperature reference
        /// </summary>
        public Value TempRefVal { get; set; }

        /// <summary>
        /// The C1 value
        /// </summary>
        public Value C1Val { get; set; }

        /// <summary>
        /// The C2 value
        /// </summary>
        public Value C2Val { get; set; }
    }

    /// <summary>
    /// Advanced parameters to compute quadratic term
    /// </summary>
    public class AdvancedQuadraticParams
    {
        /// <summary>
        /// Construct a new AdvancedQuadraticParams instance
        /// </summary>
        public AdvancedQuadraticParams()
        {
            // The default lower limit is absolute zero in Celsius, so in practice only the upper
            // limit of 1000 degrees Celsius restricts the range.
            TempLowerLimitVal = new Value("-273.15cel");
            TempUpperLimitVal = new Value("1000cel");
            // Automatic calculation is on by default, so the two fixed modifiers of 1 below act as
            // placeholders; the code here does not enforce the documented rule that they are set
            // only when this is false.
            AutoCalcConstantThermalModifierVals = true;
            // A modifier of 1 leaves the conductor value unscaled.
            LowerConstantThermalModifierVal = (Value)1;
            UpperConstantThermalModifierVal = (Value)1;
        }

        /// <summary>
        /// Construct a new AdvancedQuadraticParams instance
        /// </summary>
        /// <param name="tempLowerLimitVal">Lower bound on the temperature-derived scaling values.</param>
        /// <param name="tempUpperLimitVal">Upper bound on the temperature-derived scaling values.</param>
        /// <param name="autoCalcConstantThermalModifierVals">Mandate computation of conductor scaling values</param>
        /// <param name="lowerConstantThermalModifierVal">Fixed value for lower bound scaling value.</param>
        /// <param name="upperConstantThermalModifierVal">Fixed value for upper bound scaling value.</param>
        public AdvancedQuadraticParams(Value tempLowerLimitVal, Value tempUpperLimitVal, bool autoCalcConstantThermalModifierVals, Value lowerConstantThermalModifierVal, Value upperConstantThermalModifierVal)
        {
            TempLowerLimitVal = tempLowerLimitVal;
            TempUpperLimitVal = tempUpperLimitVal;
            AutoCalcConstantThermalModifierVals = autoCalcConstantThermalModifierVals;
            LowerConstantThermalModifierVal = lowerConstantThermalModifierVal;
            UpperConstantThermalModifierVal = upperConstantThermalModifierVal;
        }

        /// <summary>
        /// Lower bound on the temperature-derived scaling values.
        /// </summary>
        public Value TempLowerLimitVal { get; set; }

        /// <summary>
        /// Upper bound on the temperature-derived scaling values.
        /// </summary>
        public Value TempUpperLimitVal { get; set; }

        /// <summary>
        /// Mandate computation of conductor scaling values
        /// </summary>
        public bool AutoCalcConstantThermalModifierVals { get; set; }

        /// <summary>
        /// Fixed value for lower bound scaling value. This parameter can be set only when <see cref="AutoCalcConstantThermalModifierVals"/> is false
        /// </summary>
        public Value LowerConstantThermalModifierVal { get; set; }

        /// <summary>
        /// Fixed value for upper bound scaling value. This parameter can be set only when <see cref="AutoCalcConstantThermalModifierVals"/> is false
        /// </summary>
        public Value UpperConstantThermalModifierVal { get; set; }
    }
}
