using System.Security.AccessControl;
using System.Xml.Serialization;
using Melmedex.Prireza.Edb.Cell;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// A class used to store RLC objects.
    /// </summary>
    public class Rlc
    {
        /// <summary>
        /// Initializes a new Rlc instance
        /// </summary>
        public Rlc()
        {
            //Nexxim circuit element settings
            R = new Value(0.0);
            L = new Value(0.0);
            C = new Value(0.0);
            // All elements are disabled by default, so the zero values have no effect until
            // enabled.
            REnabled = LEnabled = CEnabled = false;
            // Parallel is the default topology.
            IsParallel = true;
        }

        /// <summary>
        /// constructor to build a Rlc object.
        /// </summary>
        /// <param name="r">Resitance value</param>
        /// <param name="rEnabled">resistance enabled?</param>
        /// <param name="l">inductance value</param>
        /// <param name="lEnabled">inductance enabled?</param>
        /// <param name="c">Capacitance value</param>
        /// <param name="cEnabled">capacitance enabled?</param>
        /// <param name="isParallel">is it parallel?</param>
        public Rlc(Value r, bool rEnabled, Value l, bool lEnabled, Value c, bool cEnabled,
            bool isParallel)
        {
            R = r;
            L = l;
            C = c;
            REnabled = rEnabled;
            LEnabled = lEnabled;
            CEnabled = cEnabled;
            IsParallel = isParallel;
        }

        /// <summary>
        /// True only when all three values are plain numbers; this holds even for elements that are
        /// disabled.
        /// </summary>
        internal bool IsDouble()
        {
            return R.IsDouble() && L.IsDouble() && C.IsDouble();
        }

        /// <summary>
        /// Resistance
        /// </summary>
        public Value R { get; set; }

        /// <summary>
        /// Inductance
        /// </summary>
        public Value L { get; set; }

        /// <summary>
        /// Capacitance
        /// </summary>
        public Value C { get; set; }

        /// <summary>
        /// whether resistance is includeed in RLC element.
        /// </summary>
        public bool REnabled { get; set; }

        /// <summary>
        /// whether  inductance is includeed in RLC element.
        /// </summary>
        public bool LEnabled { get; set; }

        /// <summary>
        /// whether capacitance is includeed in RLC element.
        /// </summary>
        public bool CEnabled { get; set; }

        /// <summary>
        /// Whether elements are added in parallel
        /// </summary>
        public bool IsParallel { get; set; }
    }

    /// <summary>
    /// Class holding the pair of net pins
    /// </summary>
    public class PinPair
    {
        /// <summary>
        /// Names are stored as given, with no check for null or duplicates.
        /// </summary>
        public PinPair(string pin1, string pin2)
        {
            FirstPin = pin1;
            SecondPin = pin2;
        }

        /// <summary>
        /// The first net pin
        /// </summary>
        public string FirstPin { get; set; }

        /// <summary>
        /// The secon net pin
        /// </summary>
        public string SecondPin { get; set; }
    }

    /// <summary>
    /// A class holding pin pair along with R,L,C values.
    /// </summary>
    public class PinPairRlc
    {
        /// <param name="pinPair">the pin pair</param>
        /// <param name="rlc">The RLC value</param>
        public PinPairRlc(PinPair pinPair, Rlc rlc)
        {
            Pinpair = pinPair;
            Rlc = rlc;
        }

        public PinPair Pinpair { get; set; }

        public Rlc Rlc { get; set; }
    }
}
