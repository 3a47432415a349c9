/*
 * Gives keyed access to the lines before the first group header, working on IniFile's own list so
 * added entries are saved with the file.
 */
using System;
using System.Collections.Generic;

namespace ixvatro.disk.common.inilib
{
    /// <summary>
    /// 配置文件中第一个[分组]之前的部分
    /// </summary>
    public class IniSection
    {
        private List<IniLine> _lines;

        internal IniSection(List<IniLine> lines)
        {
            _lines = lines;
        }

        /// <summary>
        /// 取得配置项（不区分大小写），不存在时在本节末尾添加一个空值项
        /// </summary>
        public IniLine GetEntry(string key)
        {
            // Without any group header the whole file counts as this section.
            int end = _lines.FindIndex(l => l.LineType == IniLineType.Group);
            if (end < 0)
            {
                end = _lines.Count;
            }
            for (int i = 0; i < end; i++)
            {
                if (_lines[i].LineType == IniLineType.KeyValue && string.Equals(_lines[i].Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return _lines[i];
                }
            }
            // A missing key becomes "key=" just before the first header, or at the end, so it
            // stays outside every group and its Value is "".
            IniLine entry = new IniLine(key + "=");
            _lines.Insert(end, entry);
            return entry;
        }
    }
}
