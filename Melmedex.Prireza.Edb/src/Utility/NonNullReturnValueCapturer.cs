using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;
using System.Collections.Generic;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Use this to capture a return value from a method, this class ensures that all captured fields are never null; 
    /// they are set by default to a nonnull value
    /// </summary>
    class NonNullReturnValueCapturer : ReturnValueCapturer
    {
        /// <summary>
        /// get a non null array of doubles
        /// </summary>
        public double[] DoubleVectorReturnValue => base.DoubleVectorReturnValue ?? new double[0];

        /// <summary>
        /// get a non null array of bytes
        /// </summary>
        public byte[] Int8VectorReturnValue => base.Int8VectorReturnValue ?? new byte[0];

        /// <summary>
        /// get a non null list of objects
        /// </summary>
        public IList<object> LongVectorAsObjectList => (IList<object>)base.LongVectorAsObjectList ?? new List<object>();

        /// <summary>
        /// get a non null string
        /// </summary>
        public string StringReturnValue => base.StringReturnValue ?? "";
    }
}
