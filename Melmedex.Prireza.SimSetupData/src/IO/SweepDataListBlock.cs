/*
 * Turns a list of sweep definitions into a "SweepDataList" block with one "SweepData" child per
 * item, in list order. Every child is built, and fills itself, inside the list block's constructor
 * before the list block adds it. A SweepData child writes scalar entries in groups and places two
 * nested blocks among them. It finishes with the Frequencies string list, so the entry order
 * follows the code order below.
 */
using System.Collections.Generic;

using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class SweepDataListBlock : Block
    {
        /// <summary>
        /// An empty list yields a block with no children, and a null list throws when the foreach
        /// starts.
        /// </summary>
        public SweepDataListBlock ( List<SweepData> theList ) : base ( "SweepDataList" )
        {
            m_SweepDataList = new List<SweepDataBlock> ();
            SweepDataBlock block;
            foreach ( SweepData item in theList )
            {
                // Each SweepDataBlock fills itself in its constructor, so the sweep's values are
                // read at this point.
                block = new SweepDataBlock ( item );
                m_SweepDataList.Add ( block );
            }

            InjectFieldsInto ( this );
        }

        override public void InjectFieldsInto ( Block block )
        {
            foreach ( SweepDataBlock sweepDataBlock in m_SweepDataList )
            {
                block.Add ( sweepDataBlock );
            }
        }

        private List<SweepDataBlock> m_SweepDataList;
    }

    public class SweepDataBlock : AdvancedBlock
    {
        public SweepDataBlock ( SweepData sweepData ) : base ( "SweepData" ) { m_SweepData = sweepData; InjectFieldsInto ( this ); }

        override public void InjectFieldsInto ( Block block )
        {
            // The target has to be an AdvancedBlock, because for any other Block the cast gives
            // null and the first Add throws.
            AdvancedBlock abOut = block as AdvancedBlock;
            abOut.Add ( "Name", m_SweepData.Name );
            abOut.Add ( "Enabled", m_SweepData.Enabled );
            abOut.Add ( "FreqSweepType", m_SweepData.FreqSweepType );
            abOut.Add ( "UseQ3DForDC", m_SweepData.UseQ3DForDC );
            abOut.Add ( "SaveFields", m_SweepData.SaveFields );
            abOut.Add ( "SaveRadFieldsOnly", m_SweepData.SaveRadFieldsOnly );
            abOut.Add ( "RelativeSError", m_SweepData.RelativeSError );
            abOut.Add ( "EnforceCausality", m_SweepData.EnforceCausality );
            abOut.Add ( "EnforcePassivity", m_SweepData.EnforcePassivity );
            abOut.Add ( "PassivityTolerance", m_SweepData.PassivityTolerance );
            abOut.Add ( "FrequencyString", m_SweepData.FrequencyString );
            abOut.Add ( "ComputeDCPoint", m_SweepData.ComputeDCPoint );

            abOut.Add ( "SIwaveWith3DDDM", m_SweepData.SIwaveWith3DDDM );

            abOut.Add ( "UseHFSSSolverRegions", m_SweepData.UseHFSSSolverRegions );
            abOut.Add ( "UseHFSSSolverRegionSchGen", m_SweepData.UseHFSSSolverRegionSchGen );
            abOut.Add ( "UseHFSSSolverRegionParallelSolve", m_SweepData.UseHFSSSolverRegionParallelSolve );
            abOut.Add ( "NumParallelHFSSRegions", m_SweepData.NumParallelHFSSRegions );
            // The parallel region config goes in as a nested block built from the sweep's config.
            // It sits between the region count and the region setup and sweep names.
            CParallelHFSSRegionSimConfigBlock phrscBlock = new CParallelHFSSRegionSimConfigBlock ( m_SweepData.ParallelHFSSRegionSimConfig );
            abOut.Add ( phrscBlock );
            abOut.Add ( "HFSSSolverRegionsSetupName", m_SweepData.HFSSSolverRegionsSetupName );
            abOut.Add ( "HFSSSolverRegionsSweepName", m_SweepData.HFSSSolverRegionsSweepName );

            abOut.Add ( "AutoSMatOnlySolve", m_SweepData.AutoSMatOnlySolve );
            abOut.Add ( "MinFreqSMatOnlySolve", m_SweepData.MinFreqSMatOnlySolve );
            abOut.Add ( "MaxSolutions", m_SweepData.MaxSolutions );
            abOut.Add ( "InterpUseSMatrix", m_SweepData.InterpUseSMatrix );
            abOut.Add ( "InterpUsePortImpedance", m_SweepData.InterpUsePortImpedance );
            abOut.Add ( "InterpUsePropConst", m_SweepData.InterpUsePropConst );
            abOut.Add ( "InterpUseFullBasis", m_SweepData.InterpUseFullBasis );
            abOut.Add ( "FastSweep", m_SweepData.FastSweep );
            abOut.Add ( "AdaptiveSampling", m_SweepData.AdaptiveSampling );
            abOut.Add ( "EnforceDCAndCausality", m_SweepData.EnforceDCAndCausality );
            abOut.Add ( "AdvDCExtrapolation", m_SweepData.AdvDCExtrapolation );
            abOut.Add ( "MinSolvedFreq", m_SweepData.MinSolvedFreq );

            // The matrix conversion entries become a nested list block after all the interpolation
            // and DC options. The Frequencies string list is always the final entry.
            MatrixConvEntryListBlock mcelBlock = new MatrixConvEntryListBlock ( m_SweepData.MatrixConvEntryList );
            abOut.Add ( mcelBlock );

            abOut.AddStringList ( "Frequencies", m_SweepData.Frequencies );
        }

        public SweepData SweepData { get { return m_SweepData; } }
        /// <summary>
        /// Holds the sweep this block was built from, and the SweepData property returns this same
        /// object.
        /// </summary>
        private SweepData m_SweepData;
    }
}
