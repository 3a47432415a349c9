/*
 * Describes an available update as an XML-serializable object. It holds version text, the
 * executable name, a self-update flag, an update URI and two Package entries. As in Package, its
 * string properties other than UpdateUri read back trimmed and never null. XmlSerializer reads and
 * writes only the public properties, not the private fields behind them.
 */
namespace ixvatro.autoupdate.logic
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// XmlRoot fixes the root element name. XmlDeserialize&lt;UpdateInfo&gt; needs the document's
    /// root to be UpdateInfo.
    /// </summary>
    [XmlRoot("UpdateInfo")]
    public class UpdateInfo
    {
        private string _version;
        private string _preVersion;
        private string _exeName;
        private bool _updateSelf;

        public Package Package { get; set; }

        public Package PackageAll { get; set; }

        /// <summary>
        /// Missing or empty text reads as string.Empty, so callers can call string methods on it
        /// without a null check.
        /// </summary>
        public string PreVersion
        {
            get
            {
                if (string.IsNullOrEmpty(this._preVersion))
                {
                    return string.Empty;
                }
                return this._preVersion.Trim();
            }
            set
            {
                this._preVersion = value;
            }
        }

        /// <summary>
        /// Serialized as element Executer, because XmlSerializer uses the property name, not the
        /// field name. Whitespace around the value is stripped when it is read.
        /// </summary>
        public string Executer
        {
            get
            {
                if (string.IsNullOrEmpty(this._exeName))
                {
                    return string.Empty;
                }
                return this._exeName.Trim();
            }
            set
            {
                this._exeName = value;
            }
        }

        public bool UpdateSelf
        {
            get
            {
                return this._updateSelf;
            }
            set
            {
                this._updateSelf = value;
            }
        }

        /// <summary>
        /// Unlike the other strings, this auto-property is not trimmed. It stays null when the XML
        /// omits it.
        /// </summary>
        public string UpdateUri { get; set; }

        public string Version
        {
            get
            {
                if (string.IsNullOrEmpty(this._version))
                {
                    return string.Empty;
                }
                return this._version.Trim();
            }
            set
            {
                this._version = value;
            }
        }
    }
}
