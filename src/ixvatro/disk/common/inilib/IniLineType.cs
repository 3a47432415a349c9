/*
 * Classifies an INI line. None comes last (5), so the enum's default value is Group, not None.
 */
namespace ixvatro.disk.common.inilib
{
    public enum IniLineType
    {
        Group,
        KeyValue,
        Comment,
        Other,
        EmptyLine,
        None
    }
}
