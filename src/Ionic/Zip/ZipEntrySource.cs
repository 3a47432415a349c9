/*
 * Where an entry's data comes from. Values are fixed numbers, not declaration order, and None is
 * zero.
 */
namespace Ionic.Zip
{
    public enum ZipEntrySource
    {
        FileSystem = 1,
        JitStream = 5,
        None = 0,
        Stream = 2,
        WriteDelegate = 4,
        ZipFile = 3,
        ZipOutputStream = 6
    }
}
