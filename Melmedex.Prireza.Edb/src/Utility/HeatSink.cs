using Melmedex.Prireza.Edb.Cell;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Defines fin orientations in a heat sink.
    /// </summary>
    public class HeatSink
    {
        /// <summary>
        /// Constructs a HeatSink object
        /// </summary>
        public HeatSink()
        {
            //Fin characteristics
            FinOrientation = HeatSinkFinOrientation.XOriented;
        }

        /// <summary>
        /// Specifies the fin thickness.
        /// </summary>
        public Value FinThickness { get; set; }

        /// <summary>
        /// Specifies the fin spacing. 
        /// </summary>
        public Value FinSpacing { get; set; }

        /// <summary>
        /// Specifies the fin base height. 
        /// </summary>
        public Value FinBaseHeight { get; set; }

        /// <summary>
        /// Specifies the fin height.
        /// </summary>
        public Value FinHeight { get; set; }

        /// <summary>
        /// Specifies the fin's orientation.
        /// </summary>
        public HeatSinkFinOrientation FinOrientation { get; set; }
    }
}
