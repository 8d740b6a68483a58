/*
 * IllegalUniqueDirection is -1 although listed last; the others count up from 0.
 */
namespace Melmedex.Prireza.Edb.Utility
{
    public enum UniqueDirection
    {
        ForwardUnique = 0,
        BackwardUnique,
        TwoWayUnique,
        IllegalUniqueDirection = -1
    }
}
