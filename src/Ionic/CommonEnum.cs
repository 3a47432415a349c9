/*
 * Small internal enums for comparing values, joining conditions and picking one of three file
 * times. Each comparison operator carries its symbol text in a Description attribute.
 */
namespace Ionic
{
    using System.ComponentModel;

    internal enum ComparisonOperator
    {
        [Description(">")]
        GreaterThan = 0,
        [Description(">=")]
        GreaterThanOrEqualTo = 1,
        [Description("<")]
        LesserThan = 2,
        [Description("<=")]
        LesserThanOrEqualTo = 3,
        [Description("=")]
        EqualTo = 4,
        [Description("!=")]
        NotEqualTo = 5
    }

    internal enum LogicalConjunction
    {
        NONE = 0,
        AND = 1,
        OR = 2,
        XOR = 3
    }

    internal enum WhichTime
    {
        atime = 0,
        mtime = 1,
        ctime = 2
    }
}
