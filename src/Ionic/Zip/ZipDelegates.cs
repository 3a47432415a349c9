/*
 * Callback signatures by which callers open, write or close an entry's stream, or pick its
 * compression level. Each is keyed by entry or file name.
 */
namespace Ionic.Zip
{
    using System.IO;

    public delegate void CloseDelegate(string entryName, Stream stream);

    public delegate Stream OpenDelegate(string entryName);

    public delegate Ionic.Zlib.CompressionLevel SetCompressionCallback(string localFileName, string fileNameInArchive);

    public delegate void WriteDelegate(string entryName, Stream stream);
}
