using System;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Managed wrapper for a circle primitive, as Primitive.Create hands it out.
    /// </summary>
    public class Circle : Primitive
    {
        internal Circle(IntPtr hdl) : base(hdl)
        {
        }
    }
}
