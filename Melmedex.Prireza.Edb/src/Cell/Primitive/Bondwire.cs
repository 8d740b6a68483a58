using System;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Managed wrapper for a bondwire primitive, as Primitive.Create hands it out.
    /// </summary>
    public class Bondwire : Primitive
    {
        internal Bondwire(IntPtr hdl) : base(hdl)
        {
        }
    }
}
