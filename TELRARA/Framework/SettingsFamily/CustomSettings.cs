/*
 * Keeps settings XML as a raw string with a lazily parsed DOM over it, and reads or writes one
 * SettingsFamily section at a time. Any assignment to RawXml drops the cached DOM, so the next
 * access reparses the string.
 */
using System.Xml;

using TELRARA.Framework.Util;

namespace TELRARA.Framework.SettingsFamily
{
    public class CustomSettings
    {
        #region CustomSettings
        private string rawXmlField;

        internal string RawXml
        {
            get
            {
                return rawXmlField;
            }
            set
            {
                rawXmlField = value;
                OnRawXmlChanged();
            }
        }

        private XmlDocument domField;
        protected XmlDocument Dom
        {
            get
            {
                if (domField == null)
                {
                    domField = new XmlDocument();
                    if (!string.IsNullOrEmpty(RawXml))
                    {
                        domField.LoadXml(RawXml);
                    }
                }
                return domField;
            }
        }

        public CustomSettings() { }

        #endregion
        #region Methods

        internal void GetItem(SettingsFamily item)
        {
            ValidationHelper.ValidateNotNullObject(item, "SettingsFamily");

            var node = Dom.SelectSingleNode(item.XPath);

            if (null != node)
            {
                item.Deserialize(node);
            }
        }

        /// <summary>
        /// Finds the section by its XPath, clears it or creates it, lets the item write into it,
        /// and then stores the document back into RawXml. For example, on empty settings a new
        /// "Mail" node becomes the root, and a later "Proxy" node is appended inside &lt;Mail&gt;.
        /// </summary>
        internal void SetItem(SettingsFamily item)
        {
            ValidationHelper.ValidateNotNullObject(item, "SettingsFamily");

            XmlNode node = Dom.SelectSingleNode(item.XPath);
            bool isNewNode = (null == node);

            if (isNewNode)
            {
                node = Dom.CreateElement(item.NodeName);
            }
            else
            {
                // RemoveAll drops both child nodes and attributes, so Serialize writes the section
                // from scratch.
                node.RemoveAll();
            }

            item.Serialize(node);

            if (isNewNode)
            {
                if (Dom.DocumentElement == null)
                {
                    Dom.AppendChild(node);
                }
                else
                {
                    Dom.DocumentElement.AppendChild(node);
                }
            }

            RawXml = Dom.DocumentElement.OuterXml.ToString();
        }

        protected void OnRawXmlChanged()
        {
            domField = null;
        }
        #endregion
    }
}
