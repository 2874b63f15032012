/*
 * Sends HTTP requests through HttpWebRequest and returns the response body as a decoded string or
 * as raw bytes. It also holds helpers for charset parsing, query strings and quote escaping, plus
 * a dictionary that can be XML-serialized. Each public request method checks its arguments and
 * passes the URL, method, body and a request delegate to one of the Do... methods. The delegate
 * builds and sends the request, and the Do... method reads the response and fills the out content
 * type. A new CookieContainer is made per call and passed by ref to the delegate, so cookies last
 * only for that one exchange.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using TELRARA.Framework;


namespace TELRARA.Framework.Util
{
    public static class WebHelper
    {
        /// <summary>
        /// Chunk size, in bytes, for copying the response stream in DoGetWebResponseAsBytes; 32768
        /// is 32 KB.
        /// </summary>
        private const int BUFFER_SIZE = 32768;
        
        /// <summary>
        /// Uses UTF-8 as the target encoding for the returned string.
        /// </summary>
        public static string GetWebResponseAsString(string url, out string contentType)
        {
            return GetWebResponseAsString(url, Encoding.UTF8, out contentType);
        }

        public static string GetWebResponseAsString(string url, Encoding encoding, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            Console.WriteLine(url);
            // Body and request content type are null because GetWebResponse sends a plain GET with
            // nothing attached.
            return DoGetWebResponseAsString(url, "GET", null, encoding, null, GetWebResponse, out contentType);
        }

        public static string SendRequestAsPost(string url, string data, Encoding encoding, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            Console.WriteLine(url);
            Console.WriteLine(data);            
            // The body string is sent as form-urlencoded and is turned into bytes with the
            // caller's encoding inside GetWebResponsePost.
            return DoGetWebResponseAsString(url, "POST", data, encoding, "application/x-www-form-urlencoded", GetWebResponsePost, out contentType);
        }

        public static string SendRequest(string url, string method, string data, string requestContenType, Encoding encoding, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullString(method, "method");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            // Only a method equal to GET, ignoring case, goes to GetWebResponse, which sends no
            // body, so data does not reach the server. Any other method, such as PUT or DELETE,
            // goes to GetWebResponsePost with that method. A null request content type falls back
            // to form-urlencoded.
            return DoGetWebResponseAsString(url, method, data, encoding, requestContenType ?? "application/x-www-form-urlencoded", "GET".Equals(method, StringComparison.OrdinalIgnoreCase) ? new GetRequestHandler(GetWebResponse) : GetWebResponsePost, out contentType);
        }

        public static string GetWebResponsePostAsString(string url, NameValueCollection parameters, Encoding encoding, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            // The collection becomes a name=value&... body through GenerateQueryString. A null
            // collection gives a null body, which GetWebResponsePost turns into an empty one.
            return DoGetWebResponseAsString(url, "POST", GenerateQueryString(parameters), encoding, "application/x-www-form-urlencoded", GetWebResponsePost, out contentType);
        }

        public static string GetWebResponsePostAsString(string url, Dictionary<String, String> parameters, Encoding encoding, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            // Same path as the NameValueCollection overload; the dictionary's enumeration order
            // decides the order of the pairs.
            return DoGetWebResponseAsString(url, "POST", GenerateQueryString(parameters), encoding, "application/x-www-form-urlencoded", GetWebResponsePost, out contentType);
        }

        /// <summary>
        /// default encoding is UTF8
        /// </summary>
        public static string GetWebResponsePostAsString(string url, NameValueCollection parameters, out string contentType)
        {
            return GetWebResponsePostAsString(url, parameters, Encoding.UTF8, out contentType);
        }

        /// <summary>
        /// default encoding is UTF8
        /// </summary>
        public static string GetWebResponsePostAsString(string url, Dictionary<string, string> parameters, out string contentType)
        {
            return GetWebResponsePostAsString(url, parameters, Encoding.UTF8, out contentType);
        }

        public static string GetWebResponsePostAsString(string url, string parameters, string requestContentType, Encoding encoding, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            // A null requestContentType is replaced by form-urlencoded later, in
            // GetWebResponsePost.
            return DoGetWebResponseAsString(url, "POST", parameters, encoding, requestContentType, GetWebResponsePost, out contentType);
        }

        public static string GetWebResponsePostAsString(string url, byte[] body, string requestContentType, Encoding encoding, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            // The bytes are sent as given, so encoding plays no part on the request side and only
            // sets the form of the returned string. A null content type becomes
            // application/octet-stream.
            return DoGetWebResponseAsString(url, "POST", body, encoding, requestContentType, GetWebResponsePostByteArray, out contentType);
        }

        public static byte[] GetWebResponsePostAsBytes(string url, string parameters, string requestContentType, Encoding encoding, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            // Returns the raw response bytes; the caller must decode them, for example with the
            // charset found by TryParseEncodingFromContentType on the out content type.
            return DoGetWebResponseAsBytes(url, "POST", parameters, encoding, requestContentType, GetWebResponsePost, out contentType);
        }

        #region Private Methods

        /// <summary>
        /// Builds and sends a GET for url. Method, parameters, encoding and contentType are not
        /// used beyond the checks, so any query must already be part of url.
        /// </summary>
        internal static HttpWebResponse GetWebResponse(string url, string method, string parameters, Encoding encoding, string contentType, ref CookieContainer cookies)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullString(method, "method");
            ValidationHelper.ValidateNotNullObject(cookies, "cookies");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            request.Method = "GET"; //Execute GET Always
            request.CookieContainer = cookies;
            // -1 is Timeout.Infinite, so GetResponse waits without limit.
            request.Timeout = -1;
            
            // GetResponse throws WebException for error status codes, so callers see failures as
            // exceptions and not as a returned response.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            // Replaces the response's cookie collection with every cookie the container holds for
            // the request URI, including those the server just set.
            response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
            // Writing back through ref hands the same container to the caller.
            cookies = request.CookieContainer;
            return response;
        }

        internal static HttpWebResponse GetWebResponsePost(string uri, string method, string parameters, Encoding encoding, string contentType, ref CookieContainer cookies)
        {
            ValidationHelper.ValidateNotNullString(uri, "uri");
            ValidationHelper.ValidateNotNullString(method, "method");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            ValidationHelper.ValidateNotNullObject(cookies, "cookies");
            
            // A null body is sent as zero bytes instead of failing in GetBytes.
            parameters = parameters ?? string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);

            request.ContentType = contentType ?? "application/x-www-form-urlencoded";
            request.Method = method;
            request.CookieContainer = cookies;
            byte[] data = encoding.GetBytes(parameters);
            // Set from the encoded bytes, not the string length, so multi-byte characters count
            // correctly; "é" in UTF-8 adds 2.
            request.ContentLength = data.Length;

            // Only methods other than GET and HEAD get a request stream, because HttpWebRequest
            // throws if GetRequestStream is called for those two.
            if (request.Method.ToUpper() != "GET" && request.Method.ToUpper() != "HEAD")
            {
                // Disposing the stream finishes the body before GetResponse is called.
                using (Stream writeStream = request.GetRequestStream())
                {
                    writeStream.Write(data, 0, data.Length);
                }
            }

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
            return response;
        }

        internal static HttpWebResponse GetWebResponsePostByteArray(string uri, string method, byte[] body, Encoding encoding, string contentType, ref CookieContainer cookies)
        {
            ValidationHelper.ValidateNotNullString(uri, "uri");
            ValidationHelper.ValidateNotNullString(method, "method");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            ValidationHelper.ValidateNotNullObject(cookies, "cookies");
            
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);

            request.ContentType = contentType ?? "application/octet-stream";
            request.Method = method;
            request.CookieContainer = cookies;
            // Unlike the string version, the body is written whatever the method is.
            request.ContentLength = body.Length;

            using (Stream sendData = request.GetRequestStream())
            {
                sendData.Write(body, 0, body.Length);
            }

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
            return response;
        }

        /// <summary>
        /// Runs the handler, picks the decoding charset from the response, reads the whole body as
        /// text, then converts it into the caller's encoding.
        /// </summary>
        internal static string DoGetWebResponseAsString(string url, string method, string parameters, Encoding encoding, string requestContentType, GetRequestHandler handler, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullString(method, "method");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            ValidationHelper.ValidateNotNullObject(handler, "handler");

            // Made fresh for each call, so no cookies carry over between requests.
            CookieContainer cookies = new CookieContainer();

            Encoding encodingTemp = null;
            string resultString = null;

            using (HttpWebResponse response = handler(url, method, parameters, encoding, requestContentType, ref cookies))
            {
                contentType = response.ContentType;
                // ContentEncoding is tried first, and CharacterSet only when that is empty.
                string charSet = response.ContentEncoding;
                if (string.IsNullOrEmpty(charSet))
                {
                    charSet = response.CharacterSet;
                }
                if (!string.IsNullOrEmpty(charSet))
                {
                    // GetEncoding throws ArgumentException for a name it does not know.
                    encodingTemp = Encoding.GetEncoding(charSet);
                }
                // With no charset from the response, the platform default encoding is used to
                // decode.
                encodingTemp = encodingTemp ?? Encoding.Default;
                using (Stream myResponseStream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(myResponseStream, encodingTemp))
                    {
                        resultString = reader.ReadToEnd();
                    }
                }
            }
            // A reference comparison of the Encoding objects decides whether to convert. The
            // decoded text is encoded back with the source encoding, converted to the target and
            // decoded again. Characters the target cannot hold come out as its fallback; "é" read
            // as UTF-8 and converted to ASCII becomes "?".
            if (encodingTemp != encoding)
            {
                byte[] byteArray = encodingTemp.GetBytes(resultString);
                byte[] convertedBytes = Encoding.Convert(encodingTemp, encoding, byteArray);
                resultString = encoding.GetString(convertedBytes);
            }
            return resultString;
        }

        /// <summary>
        /// Same steps as the string-body version, but the handler receives a byte array body.
        /// </summary>
        internal static string DoGetWebResponseAsString(string url, string method, byte[] body, Encoding encoding, string requestContentType, GetRequestHandler2 handler, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullString(method, "method");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            ValidationHelper.ValidateNotNullObject(handler, "handler");

            CookieContainer cookies = new CookieContainer();

            Encoding encodingTemp = null;
            string resultString = null;

            using (HttpWebResponse response = handler(url, method, body, encoding, requestContentType, ref cookies))
            {
                contentType = response.ContentType;
                string charSet = response.ContentEncoding;
                if (string.IsNullOrEmpty(charSet))
                {
                    charSet = response.CharacterSet;
                }
                if (!string.IsNullOrEmpty(charSet))
                {
                    encodingTemp = Encoding.GetEncoding(charSet);
                }
                encodingTemp = encodingTemp ?? Encoding.Default;
                using (Stream myResponseStream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(myResponseStream, encodingTemp))
                    {
                        resultString = reader.ReadToEnd();
                    }
                }
            }
            if (encodingTemp != encoding)
            {
                byte[] byteArray = encodingTemp.GetBytes(resultString);
                byte[] convertedBytes = Encoding.Convert(encodingTemp, encoding, byteArray);
                resultString = encoding.GetString(convertedBytes);
            }
            return resultString;
        }

        /// <summary>
        /// Reads the body unchanged. Encoding is passed to the handler for the request only, and no
        /// charset handling happens here. Method is not checked here, but the handler checks it.
        /// </summary>
        internal static byte[] DoGetWebResponseAsBytes(string url, string method, string parameters, Encoding encoding, string requestContentType, GetRequestHandler handler, out string contentType)
        {
            ValidationHelper.ValidateNotNullString(url, "url");
            ValidationHelper.ValidateNotNullObject(encoding, "encoding");
            ValidationHelper.ValidateNotNullObject(handler, "handler");

            CookieContainer cookies = new CookieContainer();

            Encoding encodingTemp = null;
            byte[] resultByteArray = null;

            using (HttpWebResponse response = handler(url, method, parameters, encoding, requestContentType, ref cookies))
            {
                contentType = response.ContentType;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (Stream myResponseStream = response.GetResponseStream())
                    {
                        byte[] buffer = new byte[BUFFER_SIZE];

                        int read;
                        // Read returns 0 only at the end of the stream, so the loop copies until
                        // the body is complete. A read may fill less than the buffer, so only read
                        // bytes are written.
                        while ((read = myResponseStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            memoryStream.Write(buffer, 0, read);
                        }

                        // ToArray copies the buffered bytes, so the array stays valid after the
                        // MemoryStream is disposed.
                        resultByteArray = memoryStream.ToArray();
                    }
                }
            }
            return resultByteArray;
        }

        /// <summary>
        /// Matches a meta tag with http-equiv before content, double quotes and a self-closing
        /// "/&gt;"; group 1 holds a content value such as "text/html; charset=utf-8". Other
        /// attribute orders and charset-only meta tags do not match.
        /// </summary>
        private static readonly Regex contentTypeRegex = new Regex("<meta\\s+http-equiv=\"Content-Type\"\\s+content=\"([^\"]+)\"\\s+/>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Tries the header content type first, then falls back to the first matching meta tag in
        /// the body text.
        /// </summary>
        public static bool TryParseEncodingFromContentType(string contentType, string content, out string encoding)
        {
            encoding = null;
            if (TryParseEncodingFromContentType(contentType, out encoding))
            {
                return true;
            }
            else
            {
                if (!string.IsNullOrEmpty(content))
                {
                    Match m = contentTypeRegex.Match(content);
                    if (m.Success && m.Groups.Count > 1)
                    {
                        if (TryParseEncodingFromContentType(m.Groups[1].Value, out encoding))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns everything after the first "charset=", ignoring case, up to the end of the
        /// string. For "text/html; charset=utf-8" the index is 11, so the value starts at 19 and is
        /// 5 characters long: "utf-8". Any parameter after the charset stays in the result, and
        /// quotes are kept.
        /// </summary>
        public static bool TryParseEncodingFromContentType(string contentType, out string encoding)
        {
            encoding = null;
            if (!string.IsNullOrEmpty(contentType))
            {
                string charsetString = "charset=";
                int index = contentType.IndexOf(charsetString, StringComparison.InvariantCultureIgnoreCase);
                if (index > -1)
                {
                    encoding = contentType.Substring(index + charsetString.Length, contentType.Length - index - charsetString.Length);
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Joins name=value pairs with "&amp;" and URL-encodes only the values; names go in as they
        /// are. For a="x y" and b="1" it gives "a=x+y&amp;b=1". A name with several values gets
        /// them comma-joined by the indexer, so 1 and 2 become "a=1%2c2". An empty collection gives
        /// "".
        /// </summary>
        public static string GenerateQueryString(NameValueCollection parameters)
        {
            if (parameters == null)
                return null;

            return string.Join("&", parameters.Cast<string>().Select(name => name + "=" + HttpUtility.UrlEncode(parameters[name])).ToArray());
        }

        public static string GenerateQueryString(Dictionary<string, string> parameters)
        {
            if (parameters == null)
                return null;

            // The order of the pairs follows the dictionary's enumeration.
            return string.Join("&", parameters.Keys.Cast<string>().Select(name => name + "=" + HttpUtility.UrlEncode(parameters[name])).ToArray());
        }

        public static NameValueCollection ParseQueryString(string query)
        {
            ValidationHelper.ValidateNotNullObject(query, "query");
            // Values are URL-decoded, and repeated names merge into one entry with comma-joined
            // values, so "a=1&a=2" gives a = "1,2".
            return HttpUtility.ParseQueryString(query);
        }

        public static Dictionary<string, string> ParseQueryStringToDictionary(string query)
        {
            ValidationHelper.ValidateNotNullObject(query, "query");
            NameValueCollection collection = ParseQueryString(query);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (string key in collection.Keys)
            {
                // Each key is copied once, so values stay in that comma-joined form.
                dic[key] = collection[key];
            }
            return dic;
        }

        /// <summary>
        /// Leaves each single quote escaped as \' exactly once.
        /// </summary>
        public static string EscapeQuote(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return uri;
            }
            // Unescaping first keeps quotes that are already escaped from being escaped twice:
            // "it\'s o'k" becomes "it's o'k" and then "it\'s o\'k".
            uri = uri.Replace(@"\'", "'");
            uri = uri.Replace("'", @"\'");

            return uri;
        }
    }

    /// <summary>
    /// Serializes through IXmlSerializable as a list of Entry elements with Key and Value children,
    /// because XmlSerializer does not handle Dictionary itself.
    /// </summary>
    public class XmlDictionary<T, V> : Dictionary<T, V>, IXmlSerializable
    {
        #region IXmlSerializable Members
        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            // IXmlSerializable expects null from GetSchema.
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Existing entries are removed so the result holds only what the XML contains.
            Clear();
            var xser = new XmlSerializer(typeof(List<Entry>));
            // Moves from the wrapper element onto its first child, the serialized list.
            reader.Read();
            List<Entry> list = (List<Entry>)xser.Deserialize(reader);
            // Add throws ArgumentException if the XML holds a duplicate key.
            foreach (Entry item in list) Add(item.Key, item.Value);
            // Consumes the wrapper's end tag so the outer reader goes on after this element.
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            var array = new List<Entry>(Count);
            // Pairs are copied into Entry values because KeyValuePair's Key and Value are
            // read-only, and XmlSerializer cannot write them.
            foreach (KeyValuePair<T, V> pair in this) array.Add(new Entry(pair.Key, pair.Value));

            // The list is written inside the element the caller has already opened, which is the
            // element ReadXml steps into.
            var xser = new XmlSerializer(array.GetType());
            xser.Serialize(writer, array);
        }
        #endregion

        [XmlType("Entry")]
        public struct Entry
        {
            public Entry(T key, V value)
            {
                // A struct's auto-properties can be set in its constructor only after the whole
                // struct is assigned, so the default value is assigned first.
                this = new Entry();
                Key = key;
                Value = value;
            }

            [XmlElement("Key")]
            public T Key { get; set; }
            [XmlElement("Value")]
            public V Value { get; set; }
        }

    }
}
