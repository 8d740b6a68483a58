/*
 * Holds a cell's HFSS solver settings (whether to solve inside, a DC thickness type and a
 * thickness value), which the constructor sets to defaults.
 */
namespace Melmedex.Prireza.Edb.Cell
{
    using Melmedex.Prireza.Edb.Utility;

    public class HFSSSolverProperties
    {
        public HFSSSolverProperties()
        {
            SolveInside = false;
            DCType = DCThicknessType.Effective;
            DCThickness = (Value)(-1);
        }

        public bool SolveInside { get; set; }

        /// <summary>
        /// The type and DCThickness are set separately, and nothing here links or checks one
        /// against the other.
        /// </summary>
        public DCThicknessType DCType { get; set; }

        public Value DCThickness { get; set; }

        public enum DCThicknessType
        {
            Effective,
            Layer,
            Manual
        }
    }
}
