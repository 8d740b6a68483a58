namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Pad stack holr range
    /// </summary>
    public enum PadstackHoleRange { Through = 0, BeginOnUpperPad = 1, EndOnLowerPad = 2, UpperPadToLowerPad = 3, UnknownRange = 4 };
}
