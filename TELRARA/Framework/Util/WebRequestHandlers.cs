/*
 * Delegate shapes for sending an HTTP request with a string or byte body; cookies pass by ref so
 * the callee can replace them.
 */
using System.Net;
using System.Text;

namespace TELRARA.Framework.Util
{
    internal delegate HttpWebResponse GetRequestHandler(string url, string method, string parameters, Encoding encoding, string contentType, ref CookieContainer cookies);

    internal delegate HttpWebResponse GetRequestHandler2(string url, string method, byte[] body, Encoding encoding, string contentType, ref CookieContainer cookies);
}
