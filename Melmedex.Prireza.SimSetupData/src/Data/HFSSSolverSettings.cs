/*
 * Holds solver choices (a basis order, a TSolverType, a relative residual and two switches) and
 * writes them as one HFSSSolverSettings XML element. A deprecated bool property reads and writes
 * SolverType rather than storing anything of its own.
 */
using System.Globalization;
using System.Xml;

using System;

namespace Melmedex.Prireza.SimSetupData.Data
{


    public class HFSSSolverSettings
    {
        /// <summary>
        /// kNumSolverTypes comes last, so its value, 3, equals the number of solver choices before
        /// it.
        /// </summary>
        public  enum TSolverType
		{
			kAutoSolver,
			kDirectSolver,
			kIterativeSolver,
			kNumSolverTypes
		}; 

        /// <summary>
        /// Defaults: basis order -1, direct solver, residual 1e-4, both switches off.
        /// </summary>
        public HFSSSolverSettings()
        {
            m_OrderBasis = -1;
            m_SolverType = TSolverType.kDirectSolver;
            m_RelativeResidual = 1e-4;
            m_UseShellElements = false;
            m_EnhancedLowFreqAccuracy = false;
        }

        public int OrderBasis
        {
            get => m_OrderBasis;
            set => m_OrderBasis = value;
        }

        public TSolverType SolverType
        {
            get { return m_SolverType; }
            set { m_SolverType = value; }
        }
    
        [Obsolete("Method UseHFSSIterativeSolver is deprecated, please use SolverType instead")]
        public bool UseHFSSIterativeSolver
        {
            // Reads true only for kIterativeSolver; kAutoSolver and kDirectSolver both read false.
            get => SolverType == TSolverType.kIterativeSolver;
            // Setting false always yields kDirectSolver, so a kAutoSolver setup becomes
            // kDirectSolver after UseHFSSIterativeSolver is set to false.
            set => SolverType = value? TSolverType.kIterativeSolver : TSolverType.kDirectSolver;
        }

        public double RelativeResidual
        {
            get => m_RelativeResidual;
            set => m_RelativeResidual = value;
        }

        public bool UseShellElements
        {
            get => m_UseShellElements;
            set => m_UseShellElements = value;
        }

        public bool EnhancedLowFreqAccuracy
        {
            get => m_EnhancedLowFreqAccuracy;
            set => m_EnhancedLowFreqAccuracy = value;
        }

        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("HFSSSolverSettings");
            writer.WriteElementString("OrderBasis", m_OrderBasis.ToString());
            // The solver type is written by enum name, here "kDirectSolver", and invariant
            // formatting writes the default residual 1e-4 as "0.0001".
            writer.WriteElementString("SolverType", m_SolverType.ToString());
            writer.WriteElementString("RelativeResidual", m_RelativeResidual.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("UseShellElements", m_UseShellElements.ToString());
            writer.WriteElementString("EnhancedLowFreqAccuracy", m_EnhancedLowFreqAccuracy.ToString());
            writer.WriteEndElement();
        }

        private int m_OrderBasis;
        private TSolverType m_SolverType;
        private double m_RelativeResidual;
        private bool m_UseShellElements;
        private bool m_EnhancedLowFreqAccuracy;
    }
}
