/*
 * Reads, writes and round-trips values in XML trees and XML streams. The typed getters fetch a
 * string through the two base string readers, then hand it with a caller default to ConvertHelper,
 * so a missing root, node or attribute never raises an error. The setters go the other way: they
 * turn values into strings and create elements or attributes through the node's owner document.
 * Each Read method for dictionaries and collections expects exactly the element layout its
 * matching Write method produces. GetAsStream and GetAsString wrap an IXmlSerializable in a single
 * Data root element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Globalization;

namespace TELRARA.Framework.Util
{
	/// <summary>
	/// XML辅助类
	/// </summary>
	public static class XmlHelper
	{
		#region Private Const
		
		/// <summary>
		/// 默认属性名称
		/// </summary>
		private const string DEFAULT_PROPERTY_NAME = "property";

		/// <summary>
		/// 默认属性名称属性
		/// </summary>
		private const string DEFAULT_PROPERTY_ATT_NAME = "name";

		#endregion
		
		#region Public Methods
		#region 获取XML节点信息
		/// <summary>
		/// 获取单个XML节点的值，字符串格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static string GetSingleNodeValueAsString(XmlNode xmlRoot, string nodeName)
		{
			// A missing root or node yields string.Empty here, not null. The typed node getters
			// call this overload, so their converters receive an empty string when nothing is
			// found.
			return GetSingleNodeValueAsString(xmlRoot, nodeName, null, string.Empty);
		}

		/// <summary>
		/// 获取单个XML节点的值，字符串格式，为空时返回null
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static string GetSingleNodeNullableValueAsString(XmlNode xmlRoot, string nodeName)
		{
			// This is the same lookup with a null fallback, so a caller can tell a missing node
			// (null) from a present but empty one (string.Empty).
			return GetSingleNodeValueAsString(xmlRoot, nodeName, null, null);
		}
		
		/// <summary>
		/// 获取单个XML节点的值，字符串格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="xmlNamespaceManager">XML名字空间管理器</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static string GetSingleNodeValueAsString(XmlNode xmlRoot, string nodeName, XmlNamespaceManager xmlNamespaceManager)
		{
			// This is a namespace-aware lookup with string.Empty as the fallback, so nodeName may
			// use prefixes registered in the manager.
			return GetSingleNodeValueAsString(xmlRoot, nodeName, xmlNamespaceManager, string.Empty);
		}

		/// <summary>
		/// 获取单个XML节点的值，字符串格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static string GetSingleNodeValueAsString(XmlNode xmlRoot, string nodeName, string defaultValue)
		{
			// No namespace manager is passed, so nodeName must be an XPath expression without
			// namespace prefixes.
			return GetSingleNodeValueAsString(xmlRoot, nodeName, null, defaultValue);
		}

		/// <summary>
		/// 获取单个XML节点的值，字符串格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="xmlNamespaceManager">XML名字空间管理器</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static string GetSingleNodeValueAsString(XmlNode xmlRoot, string nodeName, XmlNamespaceManager xmlNamespaceManager, string defaultValue)
		{
			// Every string overload ends here. A null root is not an error; control falls through
			// to the default.
			if (xmlRoot != null)
			{
				XmlNode node = null;

				// SelectSingleNode evaluates nodeName as XPath relative to xmlRoot, so a plain
				// name matches a direct child and only the first match in document order is used.
				if (xmlNamespaceManager != null)
				{
					node = xmlRoot.SelectSingleNode(nodeName, xmlNamespaceManager);
				}
				else
				{
					// Without a manager, any prefix in nodeName cannot be resolved.
					node = xmlRoot.SelectSingleNode(nodeName);
				}

				if (node != null)
				{
					// InnerText joins all descendant text, so an element with child elements
					// returns their combined text. An empty element returns string.Empty rather
					// than the default.
					return node.InnerText;
				}
			}
			
			// This is reached when the root is null or the XPath matched nothing.
			return defaultValue;
		}

		/// <summary>
		/// 获取单个XML节点的值，整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static int GetSingleNodeValueAsInt(XmlNode xmlRoot, string nodeName)
		{
			// Zero is the fallback passed on to the converter.
			return GetSingleNodeValueAsInt(xmlRoot, nodeName, 0);
		}

		/// <summary>
		/// 获取单个XML节点的值，整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static int GetSingleNodeValueAsInt(XmlNode xmlRoot, string nodeName, int defaultValue)
		{
			// This uses the overload whose fallback is string.Empty, so a missing node reaches the
			// converter as an empty string and defaultValue is applied by ConvertHelper, not here.
			// Every typed node getter below follows this pattern.
			string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
			// Node text of 42 gives 42. Parsing rules and when defaultValue is used belong to
			// SafeStringToInt.
			return ConvertHelper.SafeStringToInt(strValue, defaultValue);
		}

		/// <summary>
		/// 获取单个XML节点的值，长整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static long GetSingleNodeValueAsLong(XmlNode xmlRoot, string nodeName)
		{
			// Zero is passed as the long fallback.
			return GetSingleNodeValueAsLong(xmlRoot, nodeName, 0);
		}

		/// <summary>
		/// 获取单个XML节点的值，长整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static long GetSingleNodeValueAsLong(XmlNode xmlRoot, string nodeName, long defaultValue)
		{
			string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
			// Parsing and the fallback rule are delegated to ConvertHelper, as for int.
			return ConvertHelper.SafeStringToLong(strValue, defaultValue);
		}

		/// <summary>
		/// 获取单个XML节点的值，时间格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="culture">区域</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static DateTime GetSingleNodeValueAsDateTime(XmlNode xmlRoot, string nodeName, CultureInfo culture)
		{
			// DateTime.MinValue is the fallback, so callers compare against it to detect a missing
			// or unparseable date.
			return GetSingleNodeValueAsDateTime(xmlRoot, nodeName, culture, DateTime.MinValue);
		}

		/// <summary>
		/// 获取单个XML节点的值，时间格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="culture">区域</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static DateTime GetSingleNodeValueAsDateTime(XmlNode xmlRoot, string nodeName, CultureInfo culture, DateTime defaultValue)
		{
			string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
			// The supplied culture governs how the text is parsed, so it must match the culture
			// the text was written with.
			return ConvertHelper.SafeStringToDateTime(strValue, culture, defaultValue);
		}

		/// <summary>
		/// 获取单个XML节点的值，布尔型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static bool GetSingleNodeValueAsBool(XmlNode xmlRoot, string nodeName)
		{
			// false is the fallback.
			return GetSingleNodeValueAsBool(xmlRoot, nodeName, false);
		}

		/// <summary>
		/// 获取单个XML节点的值，布尔型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static bool GetSingleNodeValueAsBool(XmlNode xmlRoot, string nodeName, bool defaultValue)
		{
			string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
			// Which spellings count as true is decided by ConvertHelper.SafeStringToBool.
			return ConvertHelper.SafeStringToBool(strValue, defaultValue);
		}
		
		/// <summary>
		/// 获取单个XML节点的值，十进制格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static decimal GetSingleNodeValueAsDecimal(XmlNode xmlRoot, string nodeName)
		{
			// 0M is the decimal fallback.
			return GetSingleNodeValueAsDecimal(xmlRoot, nodeName, 0M);
		}

		/// <summary>
		/// 获取单个XML节点的值，十进制格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static decimal GetSingleNodeValueAsDecimal(XmlNode xmlRoot, string nodeName, decimal defaultValue)
		{
			string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
			// Decimal parsing and the fallback are delegated to ConvertHelper.
			return ConvertHelper.SafeStringToDecimal(strValue, defaultValue);
		}

		/// <summary>
		/// 获取单个XML节点的值，浮点型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static double GetSingleNodeValueAsDouble(XmlNode xmlRoot, string nodeName)
		{
			// 0.0 is the double fallback.
			return GetSingleNodeValueAsDouble(xmlRoot, nodeName, 0.0);
		}

		/// <summary>
		/// 获取单个XML节点的值，浮点型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static double GetSingleNodeValueAsDouble(XmlNode xmlRoot, string nodeName, double defaultValue)
		{
			string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
			return ConvertHelper.SafeStringToDouble(strValue, defaultValue);
		}


		/// <summary>
		/// 获取单个XML节点的值，Btye型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static byte GetSingleNodeValueAsByte(XmlNode xmlRoot, string nodeName)
		{
			// The constant 0 converts implicitly to byte, which selects the byte overload below.
			return GetSingleNodeValueAsByte(xmlRoot, nodeName, 0);
		}

		/// <summary>
		/// 获取单个XML节点的值，Btye型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
		public static byte GetSingleNodeValueAsByte(XmlNode xmlRoot, string nodeName, byte defaultValue)
		{
			string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
			// Text outside the byte range is handled by SafeStringToByte, not by this method.
			return ConvertHelper.SafeStringToByte(strValue, defaultValue);
		}

        /// <summary>
        /// 获取单个XML节点的值，Btye型格式。
        /// </summary>
        /// <param name="xmlRoot">XML根节点</param>
        /// <param name="nodeName">要获取的XML节点的名称</param>
        /// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
        public static byte[] GetSingleNodeValueAsByteArray(XmlNode xmlRoot, string nodeName)
        {
            string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
            // No default is taken. For a missing node, callers get whatever SafeStringToByteArray
            // produces for an empty string.
            return ConvertHelper.SafeStringToByteArray(strValue);
        }
        
		/// <summary>
		/// 获取单个XML节点的值，单精度浮点型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">要获取的XML节点的名称</param>
		/// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
        public static float GetSingleNodeValueAsFloat(XmlNode xmlRoot, string nodeName)
        {
            // The constant 0 converts implicitly to float and selects the overload with a default.
            return GetSingleNodeValueAsFloat(xmlRoot, nodeName, 0);
        }

        /// <summary>
        /// 获取单个XML节点的值，单精度浮点型格式。
        /// </summary>
        /// <param name="xmlRoot">XML根节点</param>
        /// <param name="nodeName">要获取的XML节点的名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>基于指定筛选器XML根节点下的第一个节点内容</returns>
        public static float GetSingleNodeValueAsFloat(XmlNode xmlRoot, string nodeName, float defaultValue)
        {
            string strValue = GetSingleNodeValueAsString(xmlRoot, nodeName);
            return ConvertHelper.SafeStringToFloat(strValue, defaultValue);
        }
      
		#endregion

		#region 获取XML节点属性信息

		/// <summary>
		/// 获取XML节点属性信息，字符串格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <returns>指定XML节点属性值</returns>
		public static string GetAttributeValueAsString(XmlNode xmlRoot, string attributeName)
		{
			// The fallback here is null, not string.Empty. This is what lets the Nullable
			// attribute getters below tell a missing attribute from an empty one.
			return GetAttributeValueAsString(xmlRoot, attributeName, null);
		}

		/// <summary>
		/// 获取XML节点属性信息，字符串格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>指定XML节点属性值</returns>
		public static string GetAttributeValueAsString(XmlNode xmlRoot, string attributeName, string defaultValue)
		{
			// A null root returns the default rather than throwing.
			if (xmlRoot != null)
			{
				// Attributes is indexed by qualified name. XmlNode.Attributes is null for nodes
				// that are not elements, so xmlRoot is expected to be an element.
				XmlAttribute attribute = xmlRoot.Attributes[attributeName];
				// An attribute that is present but empty returns string.Empty; only an absent
				// attribute gives the default.
				if (attribute != null && attribute.InnerText != null)
				{
					return attribute.InnerText;
				}
			}
			
			return defaultValue;
		}

		/// <summary>
		/// 获取XML节点属性信息，整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <returns>指定XML节点属性值</returns>
		public static int GetAttributeValueAsInt(XmlNode xmlRoot, string attributeName)
		{
			// Zero is the int fallback.
			return GetAttributeValueAsInt(xmlRoot, attributeName, 0);
		}

		/// <summary>
		/// 获取XML节点属性信息，整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>指定XML节点属性值</returns>
		public static int GetAttributeValueAsInt(XmlNode xmlRoot, string attributeName, int defaultValue)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// The two-argument string getter returns null for a missing attribute. So, unlike the
			// node getters, SafeStringToInt receives null rather than an empty string in that
			// case.
			return ConvertHelper.SafeStringToInt(strValue, defaultValue);
		}

		/// <summary>
		/// 获取XML节点属性信息，整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <returns>指定XML节点属性值</returns>
		public static int? GetAttributeValueAsIntNullable(XmlNode xmlRoot, string attributeName)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// Only a missing attribute or a null root yields null. A present attribute, even an
			// empty or non-numeric one, goes through SafeStringToInt's single-argument overload.
			if (strValue != null)
				return ConvertHelper.SafeStringToInt(strValue);
			else
				return null;
		}

		/// <summary>
		/// 获取XML节点属性信息，长整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <returns>指定XML节点属性值</returns>
		public static long GetAttributeValueAsLong(XmlNode xmlRoot, string attributeName)
		{
			// Zero is the long fallback.
			return GetAttributeValueAsLong(xmlRoot, attributeName,0);
		}
		
		/// <summary>
		/// 获取XML节点属性信息，长整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>指定XML节点属性值</returns>
		public static long GetAttributeValueAsLong(XmlNode xmlRoot, string attributeName, long defaultValue)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// A missing attribute reaches the converter as null.
			return ConvertHelper.SafeStringToLong(strValue, defaultValue);
		}

		/// <summary>
		/// 获取XML节点属性信息，长整型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>指定XML节点属性值</returns>
		public static long? GetAttributeValueAsLongNullable(XmlNode xmlRoot, string attributeName, long defaultValue)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// defaultValue only reaches the converter when the attribute is present. A missing
			// attribute returns null, not the default.
			if (strValue != null)
				return ConvertHelper.SafeStringToLong(strValue, defaultValue);
			else
				return null;
		}

		/// <summary>
		/// 获取XML节点属性信息，时间格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <param name="culture">区域</param>
		/// <returns>指定XML节点属性值</returns>
		public static DateTime GetAttributeValueAsDateTime(XmlNode xmlRoot, string attributeName, CultureInfo culture)
		{
			// DateTime.MinValue is the fallback when the attribute is missing or is not a date in
			// the given culture.
			return GetAttributeValueAsDateTime(xmlRoot, attributeName, culture, DateTime.MinValue);
		}

		/// <summary>
		/// 获取XML节点属性信息，时间格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <param name="culture">区域</param>
		/// <param name="defaultValue">默认值</param>
		/// <returns>指定XML节点属性值</returns>
		public static DateTime GetAttributeValueAsDateTime(XmlNode xmlRoot, string attributeName, CultureInfo culture, DateTime defaultValue)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// Unlike the node reader, a missing attribute reaches the converter as null.
			return ConvertHelper.SafeStringToDateTime(strValue, culture, defaultValue);
		}

		/// <summary>
		/// 获取XML节点属性信息，Invariant格式时间格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <returns>指定XML节点属性值</returns>
		public static DateTime GetAttributeValueAsDateTime(XmlNode xmlRoot, string attributeName)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// The invariant culture matches AddAttribute(DateTime), which formats with
			// InvariantCulture, so values written by this class read back the same whatever the
			// machine culture.
			return ConvertHelper.SafeStringToDateTime(strValue, CultureInfo.InvariantCulture); // Invariant格式
		}

		/// <summary>
		/// 获取XML节点属性信息，Invariant格式时间格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <returns>指定XML节点属性值</returns>
		public static DateTime? GetAttributeValueAsDateTimeNullable(XmlNode xmlRoot, string attributeName)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// The result is null only when the attribute is absent. Present text is parsed with
			// the invariant culture, as in the non-nullable overload.
			if (strValue != null)
				return ConvertHelper.SafeStringToDateTime(strValue, CultureInfo.InvariantCulture); // Invariant格式
			else
				return null;
		}

		/// <summary>
		/// 获取XML节点属性信息，布尔型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <returns>指定XML节点属性值</returns>
		public static bool GetAttributeValueAsBool(XmlNode xmlRoot, string attributeName)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// No fallback is passed, so the converter's own default applies.
			return ConvertHelper.SafeStringToBool(strValue);
		}
		
		/// <summary>
		/// 获取XML节点属性信息，布尔型格式。
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="attributeName">要获取的XML节点属性名称</param>
		/// <returns>指定XML节点属性值</returns>
		public static bool? GetAttributeValueAsBoolNullable(XmlNode xmlRoot, string attributeName)
		{
			string strValue = GetAttributeValueAsString(xmlRoot, attributeName);
			// A missing attribute gives null; a present one is converted by SafeStringToBool.
			if (strValue != null)
				return ConvertHelper.SafeStringToBool(strValue);
			else
				return null;
		}

		#endregion
		#region 指定Node的属性
		/// <summary>
		/// 设置指定Node节点属性
		/// </summary>
		/// <param name="node">XML属性节点</param>
		/// <param name="attributeName">属性名字</param>
		/// <param name="attributeValue">属性值</param>
		public static void SetNodeAttributeValue(XmlNode node, string attributeName, string attributeValue)
		{
			// A null value makes the whole call a no-op with no argument checks, even for a null
			// node. An existing attribute is left unchanged in that case.
			if (attributeValue != null)
			{
				if (node == null)
					throw new ArgumentNullException("node");
				// Empty names are rejected as well as null ones.
				if (String.IsNullOrEmpty(attributeName))
					throw new ArgumentNullException("attributeName");

				// An existing attribute is reused, so its value is overwritten in place and no
				// duplicate is appended.
				XmlAttribute attribute = node.Attributes[attributeName];
				if (attribute == null)
				{
					// An XmlDocument itself has a null OwnerDocument, so passing the document
					// instead of an element ends here.
					if (node.OwnerDocument == null)
						throw new ArgumentNullException("node.OwnerDocument");
					// The attribute must be created by the document that owns the node before it
					// can be appended to that node.
					attribute = node.OwnerDocument.CreateAttribute(attributeName);
					node.Attributes.Append(attribute);
				}
				// Calling twice with the same name keeps only the latest value.
				attribute.Value = attributeValue;
			}
		}

		/// <summary>
		/// 获取指定Node节点属性
		/// </summary>
		/// <param name="node">XML属性节点</param>
		/// <param name="attributeName">属性名字</param>
		/// <returns>属性值</returns>
		public static string GetNodeAttributeValue(XmlNode node, string attributeName)
		{
			// Unlike the setter, this getter never throws for bad input. A null node, an empty
			// name, a node without attributes or a missing attribute all return null.
			if (node != null && !String.IsNullOrEmpty(attributeName))
			{
				if (node.Attributes != null && node.Attributes.Count > 0)
				{
					XmlAttribute attribute = node.Attributes[attributeName];
					if (attribute != null)
					{
						// For an attribute, Value holds the same text that
						// GetAttributeValueAsString reads through InnerText.
						return attribute.Value;
					}
				}

			}
			return null;
		}
		#endregion
		#region 增加 Node节点
		/// <summary>
		/// 增加Node节点
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">节点名称</param>
		/// <param name="nodeValue">节点值</param>
		public static void AddNode(XmlNode xmlRoot, string nodeName, object nodeValue)
		{
			// xmlRoot must belong to a document, because the element is created through
			// OwnerDocument. It is appended after existing children, so repeated calls keep call
			// order.
			XmlNode node = xmlRoot.OwnerDocument.CreateElement(nodeName);
			// Convert.ToString formats with the current culture and turns null into an empty
			// string, so AddNode always writes an element, possibly an empty one.
			node.InnerText = Convert.ToString(nodeValue);
			xmlRoot.AppendChild(node);
		}


		/// <summary>
		/// 当值不为空时才增加Node节点
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">节点名称</param>
		/// <param name="nodeValue">节点值</param>
		public static void AddNodeNullable(XmlNode xmlRoot, string nodeName, object nodeValue)
		{
			// Only null is skipped. An empty string still produces an empty element.
			if (null != nodeValue)
			{
				XmlNode node = xmlRoot.OwnerDocument.CreateElement(nodeName);
				node.InnerText = Convert.ToString(nodeValue);
				xmlRoot.AppendChild(node);
			}
		}
		#endregion

		#region 增加属性

		/// <summary>
		/// 增加属性,字符串格式
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">属性名称</param>
		/// <param name="nodeValue">属性值</param>
		public static void AddAttribute(XmlNode xmlRoot, string nodeName, string nodeValue)
		{
			// The value is passed on unchanged, so a null nodeValue leaves the node untouched.
			XmlHelper.SetNodeAttributeValue(xmlRoot, nodeName, nodeValue);
		}
		
		/// <summary>
		/// 增加属性,时间格式
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">属性名称</param>
		/// <param name="nodeValue">要获取的XML节点属性值</param>
		public static void AddAttribute(XmlNode xmlRoot, string nodeName, DateTime nodeValue)
		{
			// The date is formatted with InvariantCulture so that GetAttributeValueAsDateTime
			// without a culture argument reads it back.
			XmlHelper.SetNodeAttributeValue(
				xmlRoot, nodeName, ConvertHelper.SafeDateTimeToString(nodeValue, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// 增加属性,Boolean格式
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">属性名称</param>
		/// <param name="nodeValue">要获取的XML节点属性值</param>
		public static void AddAttribute(XmlNode xmlRoot, string nodeName, bool nodeValue)
		{
			// The text comes from SafeBoolToString. If that returns null, SetNodeAttributeValue
			// writes nothing.
			XmlHelper.SetNodeAttributeValue(xmlRoot, nodeName, ConvertHelper.SafeBoolToString(nodeValue));
		}

		/// <summary>
		/// 增加属性,int格式
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">属性名称</param>
		/// <param name="nodeValue">要获取的XML节点属性值</param>
		public static void AddAttribute(XmlNode xmlRoot, string nodeName, int nodeValue)
		{
			// Formatting is done by ConvertHelper, and GetAttributeValueAsInt parses the value
			// back.
			XmlHelper.SetNodeAttributeValue(xmlRoot, nodeName, ConvertHelper.SafeIntToString(nodeValue));
		}

		/// <summary>
		/// 增加属性,long格式
		/// </summary>
		/// <param name="xmlRoot">XML根节点</param>
		/// <param name="nodeName">属性名称</param>
		/// <param name="nodeValue">要获取的XML节点属性值</param>
		public static void AddAttribute(XmlNode xmlRoot, string nodeName, long nodeValue)
		{
			// Formatting is done by ConvertHelper, and GetAttributeValueAsLong parses the value
			// back.
			XmlHelper.SetNodeAttributeValue(xmlRoot, nodeName, ConvertHelper.SafeLongToString(nodeValue));
		}
		#endregion

		#region 获取和设置XML节点属性集合

		/// <summary>
		/// 获取XML节点的属性集合
		/// </summary>
		/// <param name="xmlRoot">XML 节点</param>
		/// <returns>名称属性集合</returns>
		/// 
		public static IDictionary GetNodeProperties(XmlNode xmlRoot) 
		{
			// The defaults read children named property, keyed by their name attribute. For
			// example, property children with names a and b and texts 1 and 2 yield a table
			// mapping a to 1 and b to 2.
			return GetNodeProperties(xmlRoot, DEFAULT_PROPERTY_NAME, DEFAULT_PROPERTY_ATT_NAME, null);
		}

		/// <summary>
		/// 获取XML节点的属性集合
		/// </summary>
		/// <param name="xmlRoot">XML 节点</param>
		/// <param name="xmlNamespaceManager">XML名字空间管理器</param>
		/// <returns>名称属性集合</returns>
		public static IDictionary GetNodeProperties(XmlNode xmlRoot, XmlNamespaceManager xmlNamespaceManager)
		{
			return GetNodeProperties(xmlRoot, DEFAULT_PROPERTY_NAME, DEFAULT_PROPERTY_ATT_NAME, xmlNamespaceManager);
		}

		/// <summary>
		/// 获取XML节点的属性集合
		/// </summary>
		/// <param name="xmlRoot">XML 节点</param>
		/// <param name="propertyNodeName">节点名</param>
		/// <param name="propertyName">属性名</param>
		/// <returns>名称属性集合</returns>
		/// 
		public static IDictionary GetNodeProperties(XmlNode xmlRoot, string propertyNodeName,string propertyName)
		{
			return GetNodeProperties(xmlRoot, propertyNodeName, propertyName, null);
		}

		/// <summary>
		/// 获取XML节点的属性集合
		/// </summary>
		/// <param name="xmlRoot">XML 节点</param>
		/// <param name="propertyNodeName">节点名</param>
		/// <param name="propertyName">属性名</param>
		/// <param name="xmlNamespaceManager">XML名字空间管理器</param>
		/// <returns>名称属性集合</returns>
		/// 
		public static IDictionary GetNodeProperties(XmlNode xmlRoot, string propertyNodeName, string propertyName, XmlNamespaceManager xmlNamespaceManager)
		{
			// The result stays null only when xmlRoot is null or SelectNodes returns null.
			// Otherwise a Hashtable is returned, empty if nothing matched.
			IDictionary props = null;
			if (xmlRoot != null) 
			{
				XmlNodeList properties = null;
				// propertyNodeName is an XPath relative to xmlRoot, and any prefixes in it need
				// the manager branch.
				if (xmlNamespaceManager != null)
				{
					properties = xmlRoot.SelectNodes(propertyNodeName, xmlNamespaceManager);
				}
				else
				{
					properties = xmlRoot.SelectNodes(propertyNodeName);
				}

				if (properties != null) 
				{
					// Hashtable compares string keys with Equals, so keys that differ only in case
					// are kept apart.
					props = new Hashtable();
					string key;
					string text;
					foreach (XmlNode entryNode in properties) 
					{
						// Every matched node is required to carry the propertyName attribute,
						// because its Value is read directly.
						key = entryNode.Attributes[propertyName].Value;
						// The value is the node's whole InnerText, always stored as a string.
						text = entryNode.InnerText;
						// Indexer assignment is used instead of Add, so a repeated key keeps the
						// last node's text rather than throwing.
						props[key] = text;
					}
				}
			}
			return props;
		}

		/// <summary>
		/// 写入对象的集合属性
		/// </summary>
		/// <param name="writer">XmlWriter</param>
		/// <param name="properties">属性列表</param>
		/// <param name="propertyNodeName">节点名</param>
		/// <param name="propertyName">属性名</param>
		/// <param name="propertyKeyName">属性键的名称</param>
        public static void WriteNodeProperties(XmlWriter writer, IDictionary properties, string propertyNodeName, string propertyName,string propertyKeyName)
		{
            // The layout written here is one propertyNodeName wrapper holding one propertyName
            // element per entry. Each entry carries its key in the propertyKeyName attribute and
            // its value as text. ReadNodeProperties expects exactly this shape.
            writer.WriteStartElement(propertyNodeName);
            // A null dictionary still produces the empty wrapper, which the reader turns back into
            // an empty table.
            if (properties != null)
            {
                foreach (object key in properties.Keys)
                {
                    writer.WriteStartElement(propertyName);
                    writer.WriteStartAttribute(propertyKeyName);
                    // Keys and values are written as text through SafeObjectToString, so
                    // non-string types are not restored as their own types on reading.
                    writer.WriteString(ConvertHelper.SafeObjectToString(key));
                    writer.WriteEndAttribute();
                    writer.WriteString(ConvertHelper.SafeObjectToString(properties[key]));
                    writer.WriteEndElement();
                }
            }
            // This closes the wrapper that was opened before the null check, so the output is
            // well-formed either way.
            writer.WriteEndElement();
		}

		/// <summary>
		/// 读一个属性的对象,集合属性
		/// </summary>
		/// <param name="reader">XmlReader</param>
		/// <param name="propertyNodeName">节点名</param>
		/// <param name="propertyName">属性名</param>
		/// <param name="propertyKeyName">属性键的名称</param>
        public static IDictionary ReadNodeProperties(XmlReader reader, string propertyNodeName,
            string propertyName, string propertyKeyName)
        {
            // A table is always returned, and it is empty when the reader is not on the wrapper
            // element.
            IDictionary properties = new Hashtable();
            // MoveToContent skips whitespace, comments and processing instructions, so the name
            // check sees the next element.
            reader.MoveToContent();
            // Only the local name is compared, so a prefix on the wrapper does not matter. On a
            // mismatch no element is consumed.
            if (reader.LocalName == propertyNodeName)
            {
                // A self-closing wrapper has no end tag, so ReadStartElement alone consumes it.
                // The other branch would wait for an end element that does not exist.
                if (reader.IsEmptyElement)
                {
                    reader.ReadStartElement(propertyNodeName);
                }
                else
                {
                    reader.ReadStartElement(propertyNodeName);
                    reader.MoveToContent();
                    // The loop runs until the wrapper's end tag. Every node in between must be a
                    // propertyName element, because ReadStartElement throws on anything else.
                    while (reader.NodeType != XmlNodeType.EndElement)
                    {
                        // The key attribute must be read before ReadStartElement moves past the
                        // start tag, after which the attributes are no longer available.
                        string key = reader.GetAttribute(propertyKeyName);
                        reader.ReadStartElement(propertyName);
                        reader.MoveToContent();
                        // ReadContentAsString collects text up to the element's end tag, so every
                        // value comes back as a string.
                        string value = reader.ReadContentAsString();
                        // A repeated key overwrites the earlier value, as in GetNodeProperties.
                        properties[key] = value;
                        reader.MoveToContent();
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                    // This consumes the wrapper's end tag so the caller continues at the following
                    // sibling.
                    reader.ReadEndElement();
                }
                reader.MoveToContent();
            }
            // The reader is left on the next content node after the wrapper.
            return properties;
        }

		/// <summary>
		/// 将字典数据以XML格式输出
		/// </summary>
		/// <typeparam name="K">键的类型</typeparam>
		/// <typeparam name="V">值的类型</typeparam>
		/// <param name="writer">XmlWriter</param>
		/// <param name="properties">属性列表</param>
		/// <param name="propertyNodeName">节点名</param>
		/// <param name="propertyName">属性名</param>
		/// <param name="propertyKeyName">属性键的名称</param>
		/// <param name="propertyValueName">属性值的名称</param>
        public static void WriteDictionary<K, V>(XmlWriter writer, IDictionary<K, V> properties,
            string propertyNodeName, string propertyName,
            string propertyKeyName, string propertyValueName)
        {
            // A serializer is built for each type argument on every call. Each key and value is
            // written as a complete XmlSerializer element inside its own named wrapper.
            XmlSerializer KeySerializer = new XmlSerializer(typeof(K));
            XmlSerializer ValueSerializer = new XmlSerializer(typeof(V));

            // Each entry is a propertyName element holding propertyKeyName with the serialized key
            // and propertyValueName with the serialized value, all inside one propertyNodeName
            // element. ReadDictionary walks the same nesting.
            writer.WriteStartElement(propertyNodeName);
            if (properties != null)
            {
                // Entry order follows the enumeration order of Keys.
                foreach (K key in properties.Keys)
                {
                    writer.WriteStartElement(propertyName);
                    writer.WriteStartElement(propertyKeyName);
                    KeySerializer.Serialize(writer, key);
                    writer.WriteEndElement();
                    writer.WriteStartElement(propertyValueName);
                    ValueSerializer.Serialize(writer, properties[key]);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
            // A null dictionary still yields an empty wrapper element.
            writer.WriteEndElement();
        }

       
		/// <summary>
		/// 读取XML格式输出的字典数据
		/// </summary>
		/// <typeparam name="K">键的类型</typeparam>
		/// <typeparam name="V">值的类型</typeparam>
		/// <param name="reader">XmlReader</param>
		/// <param name="propertyNodeName">节点名</param>
		/// <param name="propertyName">属性名</param>
		/// <param name="propertyKeyName">属性键的名称</param>
		/// <param name="propertyValueName">属性值的名称</param>
		public static IDictionary<K, V> ReadDictionary<K, V>(XmlReader reader, string propertyNodeName, 
			string propertyName, string propertyKeyName, string propertyValueName)
		{
			// The result is a plain Dictionary, so the key type's own equality applies. It is
			// empty when the reader is not on the wrapper.
			IDictionary<K, V> properties = new Dictionary<K, V>();

			XmlSerializer KeySerializer = new XmlSerializer(typeof(K));
			XmlSerializer ValueSerializer = new XmlSerializer(typeof(V));

			

                reader.MoveToContent();
                // As in ReadNodeProperties, a mismatched local name leaves the following elements
                // unread.
                if (reader.LocalName == propertyNodeName)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(propertyNodeName);
                    }
                    else
                    {
                        reader.ReadStartElement(propertyNodeName);
                        reader.MoveToContent();
                        while (reader.NodeType != XmlNodeType.EndElement)
                        {
                            // The entry and key wrappers are opened back to back, and Deserialize
                            // then starts at the key's serialized element.
                            reader.ReadStartElement(propertyName);
                            reader.ReadStartElement(propertyKeyName);
                            // Deserialize throws if the element is not one the serializer for K
                            // recognises.
                            K key = (K)KeySerializer.Deserialize(reader);
                            // MoveToContent skips whitespace left after the serialized element so
                            // that ReadEndElement finds the key wrapper's end tag.
                            reader.MoveToContent();
                            reader.ReadEndElement();

                            reader.ReadStartElement(propertyValueName);
                            // The value wrapper is opened the same way as the key wrapper before
                            // deserializing V.
                            V value = (V)ValueSerializer.Deserialize(reader);
                            reader.MoveToContent();
                            reader.ReadEndElement();

                            reader.MoveToContent();
                            // This closes the entry element before the loop checks for the next
                            // entry or the wrapper's end.
                            reader.ReadEndElement();
                            reader.MoveToContent();

                            // Entries with a null key are dropped because Dictionary cannot hold a
                            // null key. A repeated key keeps the last value.
                            if (key != null)
                            {
                                properties[key] = value;
                            }
                        }
                        reader.MoveToContent();
                        // This consumes the wrapper's end tag.
                        reader.ReadEndElement();
                    }
                    reader.MoveToContent();
                }
			
			// Keys and values come back typed as K and V, unlike ReadNodeProperties, which returns
			// only strings.
			return properties;
		}


		/// <summary>
		/// 将对象数据以XML格式输出
		/// </summary>
		/// <typeparam name="T">集合元素的类型</typeparam>
		/// <param name="writer">XmlWriter</param>
		/// <param name="list">集合</param>
		/// <param name="listNodeName">集合节点名</param>
		/// <param name="listItemName">项节点名</param>
        public static void WriteCollection<T>(XmlWriter writer, ICollection<T> list,
            string listNodeName, string listItemName)
        {
            // Each item becomes one listItemName element holding the XmlSerializer output for T.
            XmlSerializer Serializer = new XmlSerializer(typeof(T));

            writer.WriteStartElement(listNodeName);
            // A null list still writes an empty listNodeName element.
            if (list != null)
            {
                foreach (T item in list)
                {
                    writer.WriteStartElement(listItemName);
                    Serializer.Serialize(writer, item);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            
        }

        
		/// <summary>
		/// 读取XML格式输出的集合数据
		/// </summary>
		/// <typeparam name="T">集合元素的类型</typeparam>
		/// <param name="reader">XmlReader</param>
		/// <param name="listNodeName">集合节点名</param>
		/// <param name="listItemName">项节点名</param>
		public static ICollection<T> ReadCollection<T>(XmlReader reader, 
			string listNodeName, string listItemName)
		{
			// A List is always returned, empty when the reader is not on listNodeName.
			ICollection<T> list = new List<T>();

			XmlSerializer Serializer = new XmlSerializer(typeof(T));

			
                reader.MoveToContent();
                if (reader.LocalName == listNodeName)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(listNodeName);
                    }
                    else
                    {
                        reader.ReadStartElement(listNodeName);
                        reader.MoveToContent();
                        while (reader.NodeType != XmlNodeType.EndElement)
                        {
                            // Every child of the wrapper must be a listItemName element.
                            // MoveToContent then skips whitespace before the serialized item.
                            reader.ReadStartElement(listItemName);
                            reader.MoveToContent();
                            T item = (T)Serializer.Deserialize(reader);
                            reader.MoveToContent();
                            reader.ReadEndElement();
                            reader.MoveToContent();

                            // Null items are left out, so the count read back can be smaller than
                            // the count WriteCollection wrote.
                            if (item != null)
                            {
                                list.Add(item);
                            }
                        }
                        reader.MoveToContent();
                        reader.ReadEndElement();
                    }
                    reader.MoveToContent();
                }
			
			// The reader ends after the wrapper, as in the other Read methods.
			return list;
		}

		#endregion

		/// <summary>
		/// 返回一个XML格式的数据流
		/// </summary>
		/// <param name="data">序列化数据</param>
		/// <returns>输出XML数据流</returns>
		public static Stream GetAsStream(IXmlSerializable data)
		{
			// UTF-8 encoding and an XML declaration are requested for the output.
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.OmitXmlDeclaration = false;

			// The MemoryStream is handed to the caller, who then owns it.
			MemoryStream stream = new MemoryStream();
			XmlWriter writer = XmlWriter.Create(stream, settings);
			writer.WriteStartDocument();
			// The root is Data with an empty namespace, and the object's WriteXml writes its
			// content inside it. A null data gives just an empty Data root.
			writer.WriteStartElement("Data", string.Empty);
			if (data != null)
			{
				data.WriteXml(writer);
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
			// With default writer settings, closing the writer does not close its output, so the
			// MemoryStream stays usable after this call.
			writer.Close();
			// The stream is rewound so the caller reads the whole document instead of starting at
			// its end.
			stream.Seek(0, SeekOrigin.Begin);

			return stream;
		}

		/// <summary>
		/// 返回一个UTF8XML格式的文本
		/// </summary>
		/// <param name="data">序列化数据</param>
		/// <returns>返回一个UTF8XML格式的文本</returns>
		public static string GetAsString(IXmlSerializable data)
		{
			// GetAsStream always returns a MemoryStream, so this cast does not produce null.
			MemoryStream stream = GetAsStream(data) as MemoryStream;

			// StreamReader consumes a UTF-8 byte-order mark when one is present, so the text
			// starts at the XML declaration.
			return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
		}

		/// <summary>
		/// 返回XML内容开始位置。
		/// 用于解决可能存在的UTF8 BOM头部信息，以便再XElement.Load或者XElement.Parse前调用。
		/// </summary>
		/// <param name="src">原始XML数据</param>
		/// <returns>XML内容开始位置。失败返回-1。</returns>
		public static int GetUTF8XmlHeaderStartPos(byte[] src)
		{
			// ArrayHelper searches src for a fixed two-byte pattern. Per the summary, the returned
			// index is where XML content begins and -1 means not found, so callers can skip
			// leading bytes before parsing.
			return ArrayHelper.GetByteArrayStartPos(src, new byte[] { 60, 63 });
		}
		#endregion

	}
}
