/*
 * Policies for an existing file during extraction and for errors. Both enums start at Throw, so an
 * unset field defaults to throwing.
 */
namespace Ionic.Zip
{
    using Ionic;

    public enum ExtractExistingFileAction
    {
        Throw,
        OverwriteSilently,
        DoNotOverwrite,
        InvokeExtractProgressEvent
    }

    public enum ZipErrorAction
    {
        Throw,
        Skip,
        Retry,
        InvokeErrorEvent
    }
}
