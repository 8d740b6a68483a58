using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.Edb.Cell;
using System;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Contains HFSS modeling information
    /// </summary>
    public class HFSSExtentInfo
    {
        /// <summary>
        /// Initializes a new HFSSExtents instance
        /// </summary>
        public HFSSExtentInfo()
        {
            // Defaults describe a bounding-box extent with a radiation open region; the polygons
            // stay null until a polygon extent type is chosen.
            UseOpenRegion = true;
            ExtentType = HFSSExtentInfoType.BoundingBox;
            OpenRegionType = OpenRegionType.Radiation;
            BasePolygon = null;
            DielectricExtentType = HFSSExtentInfoType.BoundingBox;
            DielectricBasePolygon = null;
            // Item2 being true makes Item1 a multiplier, so 0.0 means zero extra dielectric
            // extent.
            DielectricExtentSize = new Tuple<double, bool>(0.0, true);
            HonorUserDielectric = true;
            TruncateAirBoxAtGround = false;
            // All three air box extents are relative factors of 0.15 because Item2 is true; with
            // Item2 false, Item1 would be in meters.
            AirBoxHorizontalExtent = new Tuple<double, bool>(0.15, true);
            AirBoxPositiveVerticalExtent = new Tuple<double, bool>(0.15, true);
            AirBoxNegativeVerticalExtent = new Tuple<double, bool>(0.15, true);
            // When true, the negative vertical extent is expected to follow the positive one, so
            // both start equal.
            SyncAirBoxVerticalExtent = true;
            IsPMLVisible = false;
            // The string carries its unit and is converted by an explicit cast.
            OperatingFreq = (Value)"5GHz";
            // A radiation level of zero means no far-field infinite sphere; a value greater than
            // zero enables it.
            RadiationLevel = (Value)0;
            UseXYDataExtentForVerticalExpansion = true;
        }

        /// <summary>
        /// Whether to use open region (= <see cref="ExtentType"/> is set to <see cref="HFSSExtentInfoType.Polygon"/>)
        /// </summary>
        public bool UseOpenRegion { get; set; }

        /// <summary>
        /// HFSS modeling option
        /// </summary>
        public HFSSExtentInfoType ExtentType { get; set; }

        /// <summary>
        /// <see cref="Polygon"/> to be used when <see cref="HFSSExtentInfoType.Polygon"/> is selected
        /// </summary>
        public Primitive BasePolygon { get; set; }


        /// <summary>
        /// HFSS modeling option
        /// </summary>
        public HFSSExtentInfoType DielectricExtentType { get; set; }


        /// <summary>
        /// <see cref="Primitive"/> to be used when <see cref="HFSSExtentInfoType.Polygon"/> is selected
        /// </summary>
        public Primitive DielectricBasePolygon { get; set; }


        /// <summary>
        /// Mmodeling option for HFSS conformal dielectric volume
        /// </summary>
        /// <value>
        /// The <see cref="Tuple{T1, T2}"/> where <see cref="Item1"/> means to the extent  in meter for conformalting dielectrics geometries 
        /// and <see cref="Item2"/> if when true indicates that <see cref="Item1"/> is relative to HFSS conformal dielectric volume and as such represent a multiplicative value
        /// </value>
        public Tuple<double, bool> DielectricExtentSize { get; set; }


        /// <summary>
        /// Mmodeling option for HFSS user def dielectrics
        /// </summary>
        public bool HonorUserDielectric { get; set; }

        /// <summary>
        /// Truncates the air box at ground when set
        /// </summary>
        public bool TruncateAirBoxAtGround { get; set; }


        /// <summary>
        /// Horizontal extent defaults
        /// </summary>
        public Tuple<double, bool> AirBoxHorizontalExtent { get; set; }


        /// <summary>
        /// Positive vertical extent defaults
        /// </summary>
        public Tuple<double, bool> AirBoxPositiveVerticalExtent { get; set; }


        /// <summary>
        /// Negative vertical extent defaults
        /// </summary>
        public Tuple<double, bool> AirBoxNegativeVerticalExtent { get; set; }

        /// <summary>
        /// Whether to synch vertical air box layer extent.  
        /// </summary>
        public bool SyncAirBoxVerticalExtent { get; set; }


        /// <summary>
        /// Open region type when <see cref="ExtentType"/> is set to <see cref="HFSSExtentInfoType.Polygon"/> and <see cref="UseOpenRegion"/> is set
        /// </summary>
        public OpenRegionType OpenRegionType { get; set; }


        /// <summary>
        /// Open region is foregone when false
        /// </summary>
        public bool IsPMLVisible { get; set; }


        /// <summary>
        /// Operating frequency
        /// </summary>
        public Value OperatingFreq { get; set; }

        /// <summary>
        /// Set radiation level to \> 0 for far-field infinite sphere.
        /// </summary>
        public Value RadiationLevel { get; set; }
        

        /// <summary>
        /// Whether to use X Y data extent for vertical expansion.
        /// </summary>
        public bool UseXYDataExtentForVerticalExpansion { get; set; }
    }
}
