using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ixvatro.disk.common.inilib
{
    /// <summary>
    /// ini 配置文件：保留文件的每一行（注释、空行、分组），保存时只改写设置过的值
    /// </summary>
    public class IniFile
    {
        private string _fileName;
        private string _newLine;
        private bool _endsWithNewLine;
        private List<IniLine> _lines = new List<IniLine>();

        /// <summary>
        /// 读取配置文件，文件不存在时以 text 为内容
        /// </summary>
        public static IniFile Load(string fileName, string text)
        {
            IniFile ini = new IniFile();
            ini._fileName = fileName;
            text = File.Exists(fileName) ? File.ReadAllText(fileName, Encoding.Default) : text + Environment.NewLine;
            ini._newLine = text.Contains("\r\n") ? "\r\n" : "\n";
            ini._endsWithNewLine = text.EndsWith(ini._newLine);
            if (ini._endsWithNewLine)
            {
                // The last newline is cut so it adds no empty line, and Save restores it: "a\nb\n"
                // gives lines "a" and "b" and is saved as "a\nb\n".
                text = text.Substring(0, text.Length - ini._newLine.Length);
            }
            foreach (string line in text.Split(new string[] { ini._newLine }, StringSplitOptions.None))
            {
                ini._lines.Add(new IniLine(line));
            }
            return ini;
        }

        /// <summary>
        /// 第一个[分组]之前的配置项
        /// </summary>
        public IniSection NoSection
        {
            // Each view is new but shares this list, so an entry added through one is found by the
            // next and saved.
            get { return new IniSection(_lines); }
        }

        public void Save()
        {
            string text = string.Join(_newLine, _lines) + (_endsWithNewLine ? _newLine : "");
            //按读取时的编码写回，不加 BOM
            File.WriteAllBytes(_fileName, Encoding.Default.GetBytes(text));
        }
    }
}
