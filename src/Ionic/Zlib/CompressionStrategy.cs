/*
 * Strategy choices counted from zero, so Default is 0 and HuffmanOnly is 2.
 */
namespace Ionic.Zlib
{
    public enum CompressionStrategy
    {
        Default,
        Filtered,
        HuffmanOnly,
    }
}
