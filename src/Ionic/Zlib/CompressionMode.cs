/*
 * Direction of a compression stream. Compress is zero, so it is the default value.
 */
namespace Ionic.Zlib
{
    using Ionic;

    public enum CompressionMode
    {
        Compress = 0,
        Decompress = 1
    }
}
