/*
 * Flush modes numbered from zero in order, so None is the default and Finish is 4.
 */
namespace Ionic.Zlib
{
    public enum FlushType
    {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }
}
