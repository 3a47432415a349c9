/*
 * Keeps one raw ini line, classifies it once from its trimmed text, and reads the key and value
 * around the first '='. ToString returns the raw text, so unchanged lines are saved as read.
 */
namespace ixvatro.disk.common.inilib
{
    /// <summary>
    /// 配置文件的一行，未改动时按原样写回
    /// </summary>
    public class IniLine
    {
        private string _text;
        private IniLineType _lineType;

        /// <summary>
        /// The checks run in order, so ";a=b" is a comment and "[a=b]" a group.
        /// </summary>
        internal IniLine(string text)
        {
            _text = text;
            string line = text.Trim();
            if (line.Length == 0)
            {
                _lineType = IniLineType.EmptyLine;
            }
            else if (line.StartsWith(";"))
            {
                _lineType = IniLineType.Comment;
            }
            else if (line.StartsWith("[") && line.EndsWith("]"))
            {
                _lineType = IniLineType.Group;
            }
            else if (line.Contains("="))
            {
                _lineType = IniLineType.KeyValue;
            }
            else
            {
                _lineType = IniLineType.Other;
            }
        }

        internal IniLineType LineType
        {
            get { return _lineType; }
        }

        internal string Key
        {
            get { return _text.Substring(0, _text.IndexOf('=')).Trim(); }
        }

        public string Value
        {
            get { return _text.Substring(_text.IndexOf('=') + 1).Trim(); }
            // Everything up to and including '=' is kept and the value is appended unspaced:
            // "version = 1.0" set to "2.0" becomes "version =2.0".
            set { _text = _text.Substring(0, _text.IndexOf('=') + 1) + value; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
