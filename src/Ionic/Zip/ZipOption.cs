/*
 * Same values as Zip64Option, with Default and Never both zero. The second enum picks a console or
 * WinForms self-extractor.
 */
namespace Ionic.Zip
{
    using Ionic.Zlib;

    public enum ZipOption
    {
        AsNecessary = 1,
        Default = 0,
        Never = 0,
        Always = 2
    }

    public enum SelfExtractorFlavor
    {
        ConsoleApplication = 0,
        WinFormsApplication = 1
    }
}
