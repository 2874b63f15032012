/*
 * Base for a named section of settings XML that writes itself into a node and reads itself back,
 * with static helpers for element text. SettingsFamilyDelegated hands both steps to event
 * handlers, passing the node in SettingsFamilySerializeEventArgs.
 */
using System;
using System.Xml;

namespace TELRARA.Framework.SettingsFamily
{
    public abstract class SettingsFamily
    {
        private string nodeName = string.Empty;

        public SettingsFamily(string nodeName)
        {
            NodeName = nodeName;
        }

        public abstract void Deserialize(XmlNode node);
        public abstract void Serialize(XmlNode node);

        /// <summary>
        /// Return Node's Inner Text Value
        /// </summary>
        public static string GetNodeValue(XmlNode node)
        {
            // Strips carriage returns, line feeds, tabs and spaces from both ends only; whitespace
            // inside the text stays.
            return node.InnerText.Trim(new char[] { '\r', '\n', '\t', ' ' });
        }

        public static XmlNode SetNodeValue(XmlNode parent, string nodeName, string nodeText)
        {
            XmlNode node = parent.OwnerDocument.CreateElement(nodeName);
            node.InnerText = nodeText;
            parent.AppendChild(node);
            return node;
        }

        public static String GetNodeValue(XmlNode parent, String nodeName)
        {
            // Searches all descendants of parent, not only direct children, and takes the first
            // match; a missing element throws a plain Exception instead of returning null.
            XmlNode xn = parent.SelectSingleNode(".//" + nodeName);

            if (xn != null)
                return GetNodeValue(xn);
            else
                throw new Exception("Attribute / Element not found exception");
        }

        /// <summary>
        /// The "//" prefix matches an element of this name anywhere in the document, so two
        /// sections with the same name resolve to the first one.
        /// </summary>
        public string XPath
        {
            get
            {
                return "//" + nodeName;
            }
        }

        public string NodeName
        {
            get { return nodeName; }
            private set { nodeName = value; }
        }

    }

    public class SettingsFamilyDelegated : SettingsFamily
    {
        public SettingsFamilyDelegated(string nodeName) : base(nodeName) { }

        public event SettingsFamilySerializeHandler SettingsFamilySerialize;
        public event SettingsFamilySerializeHandler SettingsFamilyDeserialize;

        /// <summary>
        /// With no handler attached, nothing is written and the node stays as the caller left it.
        /// </summary>
        public override void Serialize(XmlNode node)
        {
            if (SettingsFamilySerialize != null)
            {
                SettingsFamilySerialize(this, new SettingsFamilySerializeEventArgs(node));
            }
        }

        public override void Deserialize(XmlNode node)
        {
            if (SettingsFamilyDeserialize != null)
            {
                SettingsFamilyDeserialize(this, new SettingsFamilySerializeEventArgs(node));
            }
        }
    }

    public class SettingsFamilySerializeEventArgs : EventArgs
    {
        private XmlNode node;
        public XmlNode Node
        {
            get { return node; }
            private set { node = value; }
        }

        public SettingsFamilySerializeEventArgs(XmlNode node)
        {
            Node = node;
        }
    }
}
