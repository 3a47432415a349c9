/*
 * Internal deflate modes numbered 0 to 2 in order: Store, Fast, Slow.
 */
namespace Ionic.Zlib
{
    internal enum DeflateFlavor
    {
        Store, Fast, Slow
    }
}
