/*
 * Wraps a native iterator handle, marking this wrapper as its owner.
 */
namespace Melmedex.Prireza.Edb.Utility
{
    abstract class Iterator : ObjBase
    {
        internal Iterator(System.IntPtr hdl) : base(hdl)
        {
            IsOwner = true;
        }
    }
}
