/*
 * A string-to-string lookup table that refuses null or empty keys and returns null for keys it
 * does not hold, instead of throwing.
 */
using System;
using System.Runtime.Serialization;

using System.Collections;
using System.Collections.Generic;

namespace TELRARA.Framework.SettingsHash
{
    #region SettingsHash
    [Serializable()]
    public class SettingsHash : GenericObject
    {
        private Dictionary<string, string> lookUpField;

        public SettingsHash()
        {
            lookUpField = new Dictionary<string, string>();
        }

        //serialization constructor, required since we inherit System.Runtime.Serialization.ISerializable
        public SettingsHash(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
        /// <summary>
        /// Throws if the key is already present, as Dictionary.Add does; use the indexer to
        /// overwrite.
        /// </summary>
        public void Add(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
            lookUpField.Add(key, value);
        }

        public void Clear()
        {
            lookUpField.Clear();
        }

        /// <summary>
        /// Reading a missing key gives null, so a stored null value and an absent key look the
        /// same. Writing updates an existing key or adds a new one.
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (string.IsNullOrEmpty(key))
                {
                    throw new ArgumentNullException("key");
                }

                if (lookUpField.ContainsKey(key))
                {
                    return lookUpField[key];
                }
                else
                    return null;
            }
            set
            {
                if (string.IsNullOrEmpty(key))
                {
                    throw new ArgumentNullException("key");
                }

                if (lookUpField.ContainsKey(key))
                {
                    lookUpField[key] = value;
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public int Count
        {
            get
            {
                return lookUpField.Count;
            }
        }

        /// <summary>
        /// Returns the dictionary's live key collection, which changes as entries are added or
        /// cleared.
        /// </summary>
        public ICollection Keys
        {
            get
            {
                return lookUpField.Keys;
            }
        }
    }
    #endregion
}
