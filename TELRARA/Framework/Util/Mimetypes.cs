using System;
using System.Collections.Generic;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Non-thread safe structure to manage all Mime type supported
    /// by NetCC
    /// </summary>
    class MimeTypeItem
    {
        /// <summary>
        /// Extension and mime-type are stored exactly as given, with no trimming, case folding or
        /// null check.
        /// </summary>
        string _extension;
        string _mimetype;
        /// <summary>
        /// Defines if this item will be shown as generic
        /// for any Extension
        /// </summary>
        bool _isDefault;

        /// <summary>
        /// Extension for the mime-type
        /// </summary>
        internal string Extension
        {
            get
            {
                return _extension;
            }
            set
            {
                _extension = value;
            }
        }

        /// <summary>
        /// Mime-Type
        /// </summary>
        internal string MimeType
        {
            get
            {
                return _mimetype;
            }
            set
            {
                _mimetype = value;
            }
        }

        /// <summary>
        /// Defines if this item will be shown as generic
        /// for any Extension
        /// </summary>
        internal bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                _isDefault = value;
            }
        }


        /// <summary>
        /// Creates an instance of the MimeTypeItem
        /// object
        /// </summary>
        /// <param name="extension">Extension</param>
        /// <param name="mimetype">Mime-Type</param>
        internal MimeTypeItem(string extension, string mimetype)
        {
            this.Extension = extension;
            this.MimeType = mimetype;
            // Items built without the flag start out as non-default.
            this.IsDefault = false;
        }

        /// <summary>
        /// Creates an instance of the MimeTypeItem
        /// object
        /// </summary>
        /// <param name="extension">Extension</param>
        /// <param name="mimetype">Mime-Type</param>
        /// <param name="isDefault">True if this is the default mime-type, false otherwise</param>
        internal MimeTypeItem(string extension, string mimetype, bool isDefault)
        {
            this.Extension = extension;
            this.MimeType = mimetype;
            this.IsDefault = isDefault;
        }
    }

    /// <summary>
    /// Being a plain List, it keeps insertion order and accepts duplicate extensions and more than
    /// one default item; nothing here checks either.
    /// </summary>
    class MimeTypes :  List<MimeTypeItem>
    {
        internal void Add( string extension, string mimetype )
        {
            // The argument is a MimeTypeItem, so this binds to List.Add rather than back to this
            // overload, and does not recurse.
            this.Add(new MimeTypeItem(extension, mimetype));
        }

        internal void Add(string extension, string mimetype, bool isDefault)
        {
            this.Add(new MimeTypeItem(extension, mimetype, isDefault));
        }
    }
}
