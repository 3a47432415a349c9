/*
 * Power-of-two flags that can be ORed together to pick which timestamp forms an entry keeps. None
 * is zero.
 */
namespace Ionic.Zip
{
    using Ionic;
    using Ionic.Zlib;
    using System;

    [Flags]
    public enum ZipEntryTimestamp
    {
        DOS = 1,
        None = 0,
        InfoZip1 = 8,
        Unix = 4,
        Windows = 2
    }
}
