/*
 * Stream framing kinds with fixed values 1950 to 1952, so default(ZlibStreamFlavor), which is
 * zero, matches no member.
 */
namespace Ionic.Zlib
{
    internal enum ZlibStreamFlavor
    {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
