/*
 * Compression method, crypto direction, encryption and add-or-update choices. CompressionMethod 8
 * and 0 are the zip format's codes for deflate and stored. Encrypt is zero, so it is CryptoMode's
 * default.
 */
namespace Ionic.Zip
{
    using Ionic;

    public enum CompressionMethod
    {
        Deflate = 8,
        None = 0
    }

    internal enum CryptoMode
    {
        Decrypt = 1,
        Encrypt = 0
    }

    public enum EncryptionAlgorithm
    {
        None = 0,
        PkzipWeak = 1,
        Unsupported = 4
    }

    internal enum AddOrUpdateAction
    {
        AddOnly,
        AddOrUpdate
    }
}
