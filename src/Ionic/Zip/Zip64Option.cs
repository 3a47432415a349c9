/*
 * Zip64 choices. Default and Never share 0, so they cannot be told apart at run time.
 */
namespace Ionic.Zip
{
    public enum Zip64Option
    {
        AsNecessary = 1,
        Default = 0,
        Never = 0,
        Always = 2
    }
}
