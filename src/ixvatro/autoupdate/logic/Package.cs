/*
 * Holds one update package's name, signature and last-modified time. Both string properties return
 * trimmed text and turn null or empty into string.Empty, so readers never get null.
 */
namespace ixvatro.autoupdate.logic
{
    using System;

    public class Package
    {
        private string _name;
        private string _signature;
        /// <summary>
        /// Starts as DateTime.MinValue, the same as default(DateTime), until a setter stores a real
        /// time.
        /// </summary>
        private DateTime _lastModified = new DateTime();

        /// <summary>
        /// The raw value is stored untouched and trimming happens on each read. So "  a.zip " reads
        /// back as "a.zip" while the field keeps the spaces.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._name))
                {
                    return string.Empty;
                }
                return this._name.Trim();
            }
            set
            {
                this._name = value;
            }
        }

        public string Signature
        {
            get
            {
                if (string.IsNullOrEmpty(this._signature))
                {
                    return string.Empty;
                }
                return this._signature.Trim();
            }
            set
            {
                this._signature = value;
            }
        }

        public DateTime LastModified
        {
            get
            {
                return this._lastModified;
            }
            set
            {
                this._lastModified = value;
            }
        }
    }
}
