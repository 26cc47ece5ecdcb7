// Stand-in for the LZMA SDK's SevenZip.CoderPropID, which no registry serves: the property ids
// Jalvivex passes to its LZMA encoder.
namespace SevenZip
{
    public enum CoderPropID
    {
        DictionarySize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        Algorithm,
        NumFastBytes,
        MatchFinder,
        EndMarker
    }
}
