/*
 * Convolution method choices: -1 marks invalid, and the remaining members count up from 0.
 */
namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Convolution Enumeration
    /// </summary>
    public enum Convolution
    {
        Invalid = -1,
        NxmStateSpaceModel = 0,
        NxmLinearTransform,
        NxmIFFT,
        NxmLinearInterpolationIFFT
    }
}
