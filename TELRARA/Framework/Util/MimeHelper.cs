/*
 * Maps file extensions to MIME content types and sorts content types into families such as image,
 * PDF, Office, Word, Excel, PowerPoint, text and DMS. The static constructor fills one
 * extension-to-type table and four category lists once, and later calls here only read them. The
 * category checks either search one of those shared lists or build a small list of their own on
 * each call. Every comparison ignores case through string.Compare. The two lookups at the end walk
 * the table in opposite directions: extension to content type, and content type to a preferred
 * extension. Each lookup throws when nothing matches.
 */
using System;
using System.Collections.Generic;

using TELRARA.Framework.Exceptions;
using System.Linq;


namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Static, so it keeps no per-instance state. All data lives in static fields filled by the
    /// static constructor, and the C# runtime runs that constructor once, before the first access
    /// to any static member.
    /// </summary>
    public static class MimeHelper
    {
        /// <summary>
        /// These constants are used both as values in the extension table and as members of the
        /// category lists. Editing one therefore changes what the extension lookups return and what
        /// the category checks accept, together.
        /// </summary>
        public const string MIME_IMAGE_TIFF = "image/tiff";
        public const string MIME_IMAGE_BMP = "image/bmp";
        public const string MIME_IMAGE_GIF = "image/gif";
        public const string MIME_IMAGE_GPEG = "image/jpeg";
        public const string MIME_IMAGE_PPEG = "image/pjpeg";
        public const string MIME_IMAGE_PNG = "image/png";
        public const string MIME_IMAGE_UNKNOWN = "image/unknown";

        public const string MIME_TEXT_HTML = "text/html";
        public const string MIME_TEXT = "text/plain";
        public const string MIME_XML = "text/xml";

        public const string MIME_APPLICATION_PDF = "application/pdf";

        public const string MIME_APPLICATION_MSWORD12 = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
        public const string MIME_APPLICATION_MSWORD12_TEMPLATE = "application/vnd.openxmlformats-officedocument.wordprocessingml.template";
        public const string MIME_APPLICATION_MSWORD = "application/msword";
        public const string MIME_APPLICATION_MSWORD_RTF = "application/rtf";

        public const string MIME_APPLICATION_EXCEL = "application/vnd.ms-excel";
        public const string MIME_APPLICATION_EXCEL12 = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

        public const string MIME_APPLICATION_POWERPOINT = "application/vnd.ms-powerpoint";
        public const string MIME_APPLICATION_POWERPOINT12 = "application/vnd.openxmlformats-officedocument.presentationml.presentation";

        public const string MIME_APPLICATION_XPS = "application/vnd.ms-xpsdocument";

        
        /// <summary>
        /// The ".dms" entry maps to this type, and it is the only type IsDMSContentType accepts.
        /// Although it starts with "image/", it is not in ImageTypes, so IsImageContentType returns
        /// false for it.
        /// </summary>
        public const string MIME_BELDETRA_DMS = "image/dms";

        
        /// <summary>
        /// Only the ".prn" entry uses this type, so GetExtensionForContentType("application/prn")
        /// can only return ".prn".
        /// </summary>
        public const string MIME_APPLICATION_PRN = "application/prn";

        /// <summary>
        /// ".zip" is the only entry mapped to this type, so a reverse lookup of it returns ".zip".
        /// Archives such as ".rar" map to application/octet-stream instead and are not found
        /// through this constant.
        /// </summary>
        public const string MIME_APPLICATION_ZIP = "application/x-zip-compressed";

        #region Private static properties

        /// <summary>
        /// The lock objects are set by field initialisers, which C# runs in textual order before
        /// the static constructor body. That order matters: the constructor's first MimeTypes.Add
        /// goes through the getter's lock, and locking a null reference would throw.
        /// </summary>
        private static object mimeTypesLock = new object();

        private static MimeTypes mimeTypesField;
        /// <summary>
        /// Creates the shared extension table on first use. The lock spans only the null check, the
        /// creation and the return of the reference; the Add, Exists and LINQ calls made on the
        /// returned object run outside it. Within this class only the static constructor adds
        /// entries, so every later reader here sees the table already filled.
        /// </summary>
        internal static MimeTypes MimeTypes
        {
            get
            {
                lock (mimeTypesLock)
                {
                    if (mimeTypesField == null)
                    {
                        mimeTypesField = new MimeTypes();
                    }

                    return mimeTypesField;
                }
            }
        }


        /// <summary>
        /// Each category list has its own lock object, so creating one list never waits on the
        /// creation of another.
        /// </summary>
        private static object imageTypesLock = new object();

        private static List<string> imageTypesField;
        /// <summary>
        /// Follows the same lazy pattern as MimeTypes and holds the six image types that
        /// IsImageContentType searches.
        /// </summary>
        internal static List<string> ImageTypes
        {
            get
            {
                lock (imageTypesLock)
                {
                    if (imageTypesField == null)
                    {
                        imageTypesField = new List<string>();
                    }

                    return imageTypesField;
                }
            }
        }


        private static object pdfTypesLock = new object();

        private static List<string> pdfTypesField;
        /// <summary>
        /// Holds a single entry, so IsPdfContentType behaves like one case-insensitive comparison
        /// with MIME_APPLICATION_PDF.
        /// </summary>
        internal static List<string> PdfTypes
        {
            get
            {
                lock (pdfTypesLock)
                {
                    if (pdfTypesField == null)
                    {
                        pdfTypesField = new List<string>();
                    }

                    return pdfTypesField;
                }
            }
        }


        private static object officeTypesLock = new object();

        private static List<string> officeTypesField;
        /// <summary>
        /// Holds the union of Word, Excel, PowerPoint and RTF types that IsOfficeContentType
        /// searches.
        /// </summary>
        internal static List<string> OfficeTypes
        {
            get
            {
                lock (officeTypesLock)
                {
                    if (officeTypesField == null)
                    {
                        officeTypesField = new List<string>();
                    }

                    return officeTypesField;
                }
            }
        }

        private static object textTypesLock = new object();

        private static List<string> textTypesField;
        /// <summary>
        /// Holds only text/plain and text/html, so types such as "text/xml" or "text/css" are not
        /// text for IsTextContentType.
        /// </summary>
        internal static List<string> TextTypes
        {
            get
            {
                lock (textTypesLock)
                {
                    if (textTypesField == null)
                    {
                        textTypesField = new List<string>();
                    }

                    return textTypesField;
                }
            }
        }

        #endregion


        #region Static Constructors
        /// <summary>
        /// First fills the extension table, then the four category lists; each Add goes through a
        /// property getter that creates its collection on first use. Nine entries pass a third
        /// argument of true: .bmp, .css, .doc, .docx, .html, .jpeg, .txt, .xls and .xml.
        /// GetExtensionForContentType prefers entries whose IsDefault is set. This matters for
        /// types shared by several extensions, such as image/jpeg, which maps from .jpe, .jpeg and
        /// .jpg.
        /// </summary>
        static MimeHelper()
        {
            MimeTypes.Add(".323", "text/h323");
            MimeTypes.Add(".dms", MIME_BELDETRA_DMS);
            MimeTypes.Add(".aaf", "application/octet-stream");
            MimeTypes.Add(".aca", "application/octet-stream");
            MimeTypes.Add(".accdb", "application/msaccess");
            MimeTypes.Add(".accde", "application/msaccess");
            MimeTypes.Add(".accdt", "application/msaccess");
            MimeTypes.Add(".acx", "application/internet-property-stream");
            MimeTypes.Add(".afm", "application/octet-stream");
            MimeTypes.Add(".ai", "application/postscript");
            MimeTypes.Add(".aif", "audio/x-aiff");
            MimeTypes.Add(".aifc", "audio/aiff");
            MimeTypes.Add(".aiff", "audio/aiff");
            MimeTypes.Add(".application", "application/x-ms-application");
            MimeTypes.Add(".art", "image/x-jg");
            MimeTypes.Add(".asd", "application/octet-stream");
            MimeTypes.Add(".telrara", "video/x-ms-telrara");
            MimeTypes.Add(".asi", "application/octet-stream");
            MimeTypes.Add(".asm", "text/plain");
            MimeTypes.Add(".asr", "video/x-ms-telrara");
            MimeTypes.Add(".asx", "video/x-ms-telrara");
            MimeTypes.Add(".atom", "application/atom+xml");
            MimeTypes.Add(".au", "audio/basic");
            MimeTypes.Add(".avi", "video/x-msvideo");
            MimeTypes.Add(".axs", "application/olescript");
            MimeTypes.Add(".bas", "text/plain");
            MimeTypes.Add(".bcpio", "application/x-bcpio");
            MimeTypes.Add(".bin", "application/octet-stream");
            MimeTypes.Add(".bmp", MIME_IMAGE_BMP, true);
            MimeTypes.Add(".c", "text/plain");
            MimeTypes.Add(".cab", "application/octet-stream");
            MimeTypes.Add(".calx", "application/vnd.ms-office.calx");
            MimeTypes.Add(".cat", "application/vnd.ms-pki.seccat");
            MimeTypes.Add(".cdf", "application/x-cdf");
            MimeTypes.Add(".chm", "application/octet-stream");
            MimeTypes.Add(".class", "application/x-java-applet");
            MimeTypes.Add(".clp", "application/x-msclip");
            MimeTypes.Add(".cmx", "image/x-cmx");
            MimeTypes.Add(".cnf", "text/plain");
            MimeTypes.Add(".cod", "image/cis-cod");
            MimeTypes.Add(".cpio", "application/x-cpio");
            MimeTypes.Add(".cpp", "text/plain");
            MimeTypes.Add(".crd", "application/x-mscardfile");
            MimeTypes.Add(".crl", "application/pkix-crl");
            MimeTypes.Add(".crt", "application/x-x509-ca-cert");
            MimeTypes.Add(".csh", "application/x-csh");
            MimeTypes.Add(".css", "text/css", true);
            MimeTypes.Add(".csv", "application/octet-stream");
            MimeTypes.Add(".cur", "application/octet-stream");
            MimeTypes.Add(".dcr", "application/x-director");
            MimeTypes.Add(".deploy", "application/octet-stream");
            MimeTypes.Add(".der", "application/x-x509-ca-cert");
            MimeTypes.Add(".dib", "image/bmp");
            MimeTypes.Add(".dir", "application/x-director");
            MimeTypes.Add(".disco", "text/xml");
            MimeTypes.Add(".dll", "application/x-msdownload");
            // ".dll.config" and ".exe.config" contain an inner dot. GetContentTypeForExtension
            // finds them only when the caller passes "dll.config" or ".dll.config".
            // Path.GetExtension("app.dll.config") gives ".config", which has no entry and throws.
            MimeTypes.Add(".dll.config", "text/xml");
            MimeTypes.Add(".dlm", "text/dlm");
            MimeTypes.Add(".doc", MIME_APPLICATION_MSWORD, true);
            MimeTypes.Add(".docm", "application/vnd.ms-word.document.macroEnabled.12");
            MimeTypes.Add(".docx", MIME_APPLICATION_MSWORD12, true);
            MimeTypes.Add(".dot", MIME_APPLICATION_MSWORD);
            MimeTypes.Add(".dotm", "application/vnd.ms-word.template.macroEnabled.12");
            MimeTypes.Add(".dotx", MIME_APPLICATION_MSWORD12_TEMPLATE);
            MimeTypes.Add(".dsp", "application/octet-stream");
            MimeTypes.Add(".dtd", "text/xml");
            MimeTypes.Add(".dvi", "application/x-dvi");
            MimeTypes.Add(".dwf", "drawing/x-dwf");
            MimeTypes.Add(".dwp", "application/octet-stream");
            MimeTypes.Add(".dxr", "application/x-director");
            MimeTypes.Add(".eml", "message/rfc822");
            MimeTypes.Add(".emz", "application/octet-stream");
            MimeTypes.Add(".eot", "application/octet-stream");
            MimeTypes.Add(".eps", "application/postscript");
            MimeTypes.Add(".etx", "text/x-setext");
            MimeTypes.Add(".evy", "application/envoy");
            MimeTypes.Add(".exe", "application/octet-stream");
            MimeTypes.Add(".exe.config", "text/xml");
            MimeTypes.Add(".fdf", "application/vnd.fdf");
            MimeTypes.Add(".fif", "application/fractals");
            MimeTypes.Add(".fla", "application/octet-stream");
            MimeTypes.Add(".flr", "x-world/x-vrml");
            MimeTypes.Add(".flv", "video/x-flv");
            MimeTypes.Add(".gif", MIME_IMAGE_GIF);
            MimeTypes.Add(".gtar", "application/x-gtar");
            MimeTypes.Add(".gz", "application/x-gzip");
            MimeTypes.Add(".h", "text/plain");
            MimeTypes.Add(".hdf", "application/x-hdf");
            MimeTypes.Add(".hdml", "text/x-hdml");
            MimeTypes.Add(".hhc", "application/x-oleobject");
            MimeTypes.Add(".hhk", "application/octet-stream");
            MimeTypes.Add(".hhp", "application/octet-stream");
            MimeTypes.Add(".hlp", "application/winhlp");
            MimeTypes.Add(".hqx", "application/mac-binhex40");
            MimeTypes.Add(".hta", "application/hta");
            MimeTypes.Add(".htc", "text/x-component");
            // text/html comes from ".htm", ".html" (flagged true) and ".hxt", whose literal on its
            // own line is the same string. A reverse lookup of text/html can therefore land on any
            // of the three, depending on IsDefault.
            MimeTypes.Add(".htm", MIME_TEXT_HTML);
            MimeTypes.Add(".html", MIME_TEXT_HTML, true);
            MimeTypes.Add(".htt", "text/webviewhtml");
            MimeTypes.Add(".hxt", "text/html");
            MimeTypes.Add(".ico", "image/x-icon");
            MimeTypes.Add(".ics", "application/octet-stream");
            MimeTypes.Add(".ief", "image/ief");
            MimeTypes.Add(".iii", "application/x-iphone");
            MimeTypes.Add(".inf", "application/octet-stream");
            MimeTypes.Add(".ins", "application/x-internet-signup");
            MimeTypes.Add(".isp", "application/x-internet-signup");
            // This extension is stored in upper case. GetContentTypeForExtension turns "IVF" or
            // "ivf" into ".ivf" and then compares ignoring case, so the entry still matches. A
            // reverse lookup of "video/x-ivf" returns the stored ".IVF".
            MimeTypes.Add(".IVF", "video/x-ivf");
            MimeTypes.Add(".jar", "application/java-archive");
            MimeTypes.Add(".java", "application/octet-stream");
            MimeTypes.Add(".jck", "application/liquidmotion");
            MimeTypes.Add(".jcz", "application/liquidmotion");
            // ".jfif" is the only extension mapped to MIME_IMAGE_PPEG, so
            // GetExtensionForContentType("image/pjpeg") returns ".jfif".
            MimeTypes.Add(".jfif", MIME_IMAGE_PPEG);
            MimeTypes.Add(".jpb", "application/octet-stream");
            MimeTypes.Add(".jpe", MIME_IMAGE_GPEG);
            MimeTypes.Add(".jpeg", MIME_IMAGE_GPEG, true);
            MimeTypes.Add(".jpg", MIME_IMAGE_GPEG);
            MimeTypes.Add(".js", "application/x-javascript");
            MimeTypes.Add(".jsx", "text/jscript");
            MimeTypes.Add(".latex", "application/x-latex");
            MimeTypes.Add(".lit", "application/x-ms-reader");
            MimeTypes.Add(".lpk", "application/octet-stream");
            MimeTypes.Add(".lsf", "video/x-la-telrara");
            MimeTypes.Add(".lsx", "video/x-la-telrara");
            MimeTypes.Add(".lzh", "application/octet-stream");
            MimeTypes.Add(".m13", "application/x-msmediaview");
            MimeTypes.Add(".m14", "application/x-msmediaview");
            MimeTypes.Add(".m1v", "video/mpeg");
            MimeTypes.Add(".m3u", "audio/x-mpegurl");
            MimeTypes.Add(".man", "application/x-troff-man");
            MimeTypes.Add(".manifest", "application/x-ms-manifest");
            MimeTypes.Add(".map", "text/plain");
            MimeTypes.Add(".mdb", "application/x-msaccess");
            MimeTypes.Add(".mdp", "application/octet-stream");
            MimeTypes.Add(".me", "application/x-troff-me");
            MimeTypes.Add(".mht", "message/rfc822");
            MimeTypes.Add(".mhtml", "message/rfc822");
            MimeTypes.Add(".mid", "audio/mid");
            MimeTypes.Add(".midi", "audio/mid");
            MimeTypes.Add(".mix", "application/octet-stream");
            MimeTypes.Add(".mmf", "application/x-smaf");
            MimeTypes.Add(".mno", "text/xml");
            MimeTypes.Add(".mny", "application/x-msmoney");
            MimeTypes.Add(".mov", "video/quicktime");
            MimeTypes.Add(".movie", "video/x-sgi-movie");
            MimeTypes.Add(".mp2", "video/mpeg");
            MimeTypes.Add(".mp3", "audio/mpeg");
            MimeTypes.Add(".mpa", "video/mpeg");
            MimeTypes.Add(".mpe", "video/mpeg");
            MimeTypes.Add(".mpeg", "video/mpeg");
            MimeTypes.Add(".mpg", "video/mpeg");
            MimeTypes.Add(".mpp", "application/vnd.ms-project");
            MimeTypes.Add(".mpv2", "video/mpeg");
            MimeTypes.Add(".ms", "application/x-troff-ms");
            MimeTypes.Add(".msi", "application/octet-stream");
            MimeTypes.Add(".mso", "application/octet-stream");
            MimeTypes.Add(".mvb", "application/x-msmediaview");
            MimeTypes.Add(".mvc", "application/x-miva-compiled");
            MimeTypes.Add(".nc", "application/x-netcdf");
            MimeTypes.Add(".nsc", "video/x-ms-telrara");
            MimeTypes.Add(".nws", "message/rfc822");
            MimeTypes.Add(".ocx", "application/octet-stream");
            MimeTypes.Add(".oda", "application/oda");
            MimeTypes.Add(".odc", "text/x-ms-odc");
            MimeTypes.Add(".ods", "application/oleobject");
            MimeTypes.Add(".one", "application/onenote");
            MimeTypes.Add(".onea", "application/onenote");
            MimeTypes.Add(".onetoc", "application/onenote");
            MimeTypes.Add(".onetoc2", "application/onenote");
            MimeTypes.Add(".onetmp", "application/onenote");
            MimeTypes.Add(".onepkg", "application/onenote");
            MimeTypes.Add(".p10", "application/pkcs10");
            MimeTypes.Add(".p12", "application/x-pkcs12");
            MimeTypes.Add(".p7b", "application/x-pkcs7-certificates");
            MimeTypes.Add(".p7c", "application/pkcs7-mime");
            MimeTypes.Add(".p7m", "application/pkcs7-mime");
            MimeTypes.Add(".p7r", "application/x-pkcs7-certreqresp");
            MimeTypes.Add(".p7s", "application/pkcs7-signature");
            MimeTypes.Add(".pbm", "image/x-portable-bitmap");
            MimeTypes.Add(".pcx", "application/octet-stream");
            MimeTypes.Add(".pcz", "application/octet-stream");
            // ".pdf" is the only extension mapped to MIME_APPLICATION_PDF, so a reverse lookup of
            // "application/pdf" returns ".pdf" whatever its IsDefault.
            MimeTypes.Add(".pdf", MIME_APPLICATION_PDF);
            MimeTypes.Add(".pfb", "application/octet-stream");
            MimeTypes.Add(".pfm", "application/octet-stream");
            MimeTypes.Add(".pfx", "application/x-pkcs12");
            MimeTypes.Add(".pgm", "image/x-portable-graymap");
            MimeTypes.Add(".pko", "application/vnd.ms-pki.pko");
            MimeTypes.Add(".pma", "application/x-perfmon");
            MimeTypes.Add(".pmc", "application/x-perfmon");
            MimeTypes.Add(".pml", "application/x-perfmon");
            MimeTypes.Add(".pmr", "application/x-perfmon");
            MimeTypes.Add(".pmw", "application/x-perfmon");
            MimeTypes.Add(".png", MIME_IMAGE_PNG);
            MimeTypes.Add(".pnm", "image/x-portable-anymap");
            // ".pnz" maps to the same string as ".png", and neither call passes true. If neither
            // entry has IsDefault set, the reverse lookup of image/png falls through to its second
            // pass and returns whichever of the two the table enumerates first.
            MimeTypes.Add(".pnz", "image/png");
            MimeTypes.Add(".pot", MIME_APPLICATION_POWERPOINT);
            MimeTypes.Add(".potm", "application/vnd.ms-powerpoint.template.macroEnabled.12");
            MimeTypes.Add(".potx", "application/vnd.openxmlformats-officedocument.presentationml.template");
            MimeTypes.Add(".ppam", "application/vnd.ms-powerpoint.addin.macroEnabled.12");
            MimeTypes.Add(".ppm", "image/x-portable-pixmap");
            MimeTypes.Add(".pps", MIME_APPLICATION_POWERPOINT);
            MimeTypes.Add(".ppsm", "application/vnd.ms-powerpoint.slideshow.macroEnabled.12");
            MimeTypes.Add(".ppsx", "application/vnd.openxmlformats-officedocument.presentationml.slideshow");
            MimeTypes.Add(".ppt", MIME_APPLICATION_POWERPOINT);
            MimeTypes.Add(".pptm", "application/vnd.ms-powerpoint.presentation.macroEnabled.12");
            MimeTypes.Add(".pptx", MIME_APPLICATION_POWERPOINT12);
            MimeTypes.Add(".prf", "application/pics-rules");
            MimeTypes.Add(".prm", "application/octet-stream");
            MimeTypes.Add(".prx", "application/octet-stream");
            MimeTypes.Add(".ps", "application/postscript");
            MimeTypes.Add(".psd", "application/octet-stream");
            MimeTypes.Add(".psm", "application/octet-stream");
            MimeTypes.Add(".psp", "application/octet-stream");
            MimeTypes.Add(".pub", "application/x-mspublisher");
            MimeTypes.Add(".qt", "video/quicktime");
            MimeTypes.Add(".qtl", "application/x-quicktimeplayer");
            MimeTypes.Add(".qxd", "application/octet-stream");
            MimeTypes.Add(".ra", "audio/x-pn-realaudio");
            MimeTypes.Add(".ram", "audio/x-pn-realaudio");
            MimeTypes.Add(".rar", "application/octet-stream");
            MimeTypes.Add(".ras", "image/x-cmu-raster");
            MimeTypes.Add(".rf", "image/vnd.rn-realflash");
            MimeTypes.Add(".rgb", "image/x-rgb");
            MimeTypes.Add(".rm", "application/vnd.rn-realmedia");
            MimeTypes.Add(".rmi", "audio/mid");
            MimeTypes.Add(".roff", "application/x-troff");
            MimeTypes.Add(".rpm", "audio/x-pn-realaudio-plugin");
            MimeTypes.Add(".rtf", MIME_APPLICATION_MSWORD_RTF);
            MimeTypes.Add(".rtx", "text/richtext");
            MimeTypes.Add(".scd", "application/x-msschedule");
            MimeTypes.Add(".sct", "text/scriptlet");
            MimeTypes.Add(".sea", "application/octet-stream");
            MimeTypes.Add(".setpay", "application/set-payment-initiation");
            MimeTypes.Add(".setreg", "application/set-registration-initiation");
            MimeTypes.Add(".sgml", "text/sgml");
            MimeTypes.Add(".sh", "application/x-sh");
            MimeTypes.Add(".shar", "application/x-shar");
            MimeTypes.Add(".sit", "application/x-stuffit");
            MimeTypes.Add(".sldm", "application/vnd.ms-powerpoint.slide.macroEnabled.12");
            MimeTypes.Add(".sldx", "application/vnd.openxmlformats-officedocument.presentationml.slide");
            MimeTypes.Add(".smd", "audio/x-smd");
            MimeTypes.Add(".smi", "application/octet-stream");
            MimeTypes.Add(".smx", "audio/x-smd");
            MimeTypes.Add(".smz", "audio/x-smd");
            MimeTypes.Add(".snd", "audio/basic");
            MimeTypes.Add(".snp", "application/octet-stream");
            MimeTypes.Add(".spc", "application/x-pkcs7-certificates");
            MimeTypes.Add(".spl", "application/futuresplash");
            MimeTypes.Add(".src", "application/x-wais-source");
            MimeTypes.Add(".ssm", "application/streamingmedia");
            MimeTypes.Add(".sst", "application/vnd.ms-pki.certstore");
            MimeTypes.Add(".stl", "application/vnd.ms-pki.stl");
            MimeTypes.Add(".sv4cpio", "application/x-sv4cpio");
            MimeTypes.Add(".sv4crc", "application/x-sv4crc");
            MimeTypes.Add(".swf", "application/x-shockwave-flash");
            MimeTypes.Add(".t", "application/x-troff");
            MimeTypes.Add(".tar", "application/x-tar");
            MimeTypes.Add(".tcl", "application/x-tcl");
            MimeTypes.Add(".tex", "application/x-tex");
            MimeTypes.Add(".texi", "application/x-texinfo");
            MimeTypes.Add(".texinfo", "application/x-texinfo");
            MimeTypes.Add(".tgz", "application/x-compressed");
            MimeTypes.Add(".thmx", "application/vnd.ms-officetheme");
            MimeTypes.Add(".thn", "application/octet-stream");
            // ".tif" and ".tiff" share MIME_IMAGE_TIFF and neither passes true, so the same
            // fallback rule applies to a reverse lookup of image/tiff.
            MimeTypes.Add(".tif", MIME_IMAGE_TIFF);
            MimeTypes.Add(".tiff", MIME_IMAGE_TIFF);
            MimeTypes.Add(".toc", "application/octet-stream");
            MimeTypes.Add(".tr", "application/x-troff");
            MimeTypes.Add(".trm", "application/x-msterminal");
            MimeTypes.Add(".tsv", "text/tab-separated-values");
            MimeTypes.Add(".ttf", "application/octet-stream");
            // text/plain is also mapped from ".asm", ".bas", ".c", ".cnf", ".cpp", ".h", ".map",
            // ".vcs" and ".xdr". This is the only one of them passed true, which matters for the
            // reverse lookup.
            MimeTypes.Add(".txt", MIME_TEXT, true);
            MimeTypes.Add(".u32", "application/octet-stream");
            MimeTypes.Add(".uls", "text/iuls");
            MimeTypes.Add(".ustar", "application/x-ustar");
            MimeTypes.Add(".vbs", "text/vbscript");
            MimeTypes.Add(".vcf", "text/x-vcard");
            MimeTypes.Add(".vcs", "text/plain");
            MimeTypes.Add(".vdx", "application/vnd.ms-visio.viewer");
            MimeTypes.Add(".vml", "text/xml");
            MimeTypes.Add(".vsd", "application/vnd.visio");
            MimeTypes.Add(".vss", "application/vnd.visio");
            MimeTypes.Add(".vst", "application/vnd.visio");
            MimeTypes.Add(".vsto", "application/x-ms-vsto");
            MimeTypes.Add(".vsw", "application/vnd.visio");
            MimeTypes.Add(".vsx", "application/vnd.visio");
            MimeTypes.Add(".vtx", "application/vnd.visio");
            MimeTypes.Add(".wav", "audio/wav");
            MimeTypes.Add(".wax", "audio/x-ms-wax");
            MimeTypes.Add(".wbmp", "image/vnd.wap.wbmp");
            MimeTypes.Add(".wcm", "application/vnd.ms-works");
            MimeTypes.Add(".wdb", "application/vnd.ms-works");
            MimeTypes.Add(".wks", "application/vnd.ms-works");
            MimeTypes.Add(".wm", "video/x-ms-wm");
            MimeTypes.Add(".wma", "audio/x-ms-wma");
            MimeTypes.Add(".wmd", "application/x-ms-wmd");
            MimeTypes.Add(".wmf", "application/x-msmetafile");
            MimeTypes.Add(".wml", "text/vnd.wap.wml");
            MimeTypes.Add(".wmlc", "application/vnd.wap.wmlc");
            MimeTypes.Add(".wmls", "text/vnd.wap.wmlscript");
            MimeTypes.Add(".wmlsc", "application/vnd.wap.wmlscriptc");
            MimeTypes.Add(".wmp", "video/x-ms-wmp");
            MimeTypes.Add(".wmv", "video/x-ms-wmv");
            MimeTypes.Add(".wmx", "video/x-ms-wmx");
            MimeTypes.Add(".wmz", "application/x-ms-wmz");
            MimeTypes.Add(".wps", "application/vnd.ms-works");
            MimeTypes.Add(".wri", "application/x-mswrite");
            MimeTypes.Add(".wrl", "x-world/x-vrml");
            MimeTypes.Add(".wrz", "x-world/x-vrml");
            MimeTypes.Add(".wsdl", MIME_XML);
            MimeTypes.Add(".wvx", "video/x-ms-wvx");
            MimeTypes.Add(".x", "application/directx");
            MimeTypes.Add(".xaf", "x-world/x-vrml");
            MimeTypes.Add(".xaml", "application/xaml+xml");
            MimeTypes.Add(".xap", "application/x-silverlight-app");
            MimeTypes.Add(".xbap", "application/x-ms-xbap");
            MimeTypes.Add(".xbm", "image/x-xbitmap");
            MimeTypes.Add(".xdr", "text/plain");
            MimeTypes.Add(".xla", MIME_APPLICATION_EXCEL);
            MimeTypes.Add(".xlam", "application/vnd.ms-excel.addin.macroEnabled.12");
            MimeTypes.Add(".xlc", MIME_APPLICATION_EXCEL);
            MimeTypes.Add(".xlm", MIME_APPLICATION_EXCEL);
            // The legacy Excel type also maps from ".xla", ".xlc", ".xlm", ".xlt" and ".xlw". Of
            // these, only ".xls" passes true.
            MimeTypes.Add(".xls", MIME_APPLICATION_EXCEL, true);
            MimeTypes.Add(".xlsb", "application/vnd.ms-excel.sheet.binary.macroEnabled.12");
            MimeTypes.Add(".xlsm", "application/vnd.ms-excel.sheet.macroEnabled.12");
            MimeTypes.Add(".xlsx", MIME_APPLICATION_EXCEL12);
            MimeTypes.Add(".xlt", MIME_APPLICATION_EXCEL);
            MimeTypes.Add(".xltm", "application/vnd.ms-excel.template.macroEnabled.12");
            MimeTypes.Add(".xltx", "application/vnd.openxmlformats-officedocument.spreadsheetml.template");
            MimeTypes.Add(".xlw", MIME_APPLICATION_EXCEL);
            // text/xml is also mapped from ".disco", ".dtd", ".dll.config", ".exe.config", ".mno",
            // ".vml", ".wsdl", ".xsd", ".xsf", ".xsl" and ".xslt". This entry is the one passed
            // true.
            MimeTypes.Add(".xml", MIME_XML, true);
            MimeTypes.Add(".xof", "x-world/x-vrml");
            MimeTypes.Add(".xpm", "image/x-xpixmap");
            MimeTypes.Add(".xps", MIME_APPLICATION_XPS);
            MimeTypes.Add(".xsd", MIME_XML);
            MimeTypes.Add(".xsf", MIME_XML);
            MimeTypes.Add(".xsl", MIME_XML);
            MimeTypes.Add(".xslt", MIME_XML);
            MimeTypes.Add(".xsn", "application/octet-stream");
            MimeTypes.Add(".xtp", "application/octet-stream");
            MimeTypes.Add(".xwd", "image/x-xwindowdump");
            MimeTypes.Add(".z", "application/x-compress");
            MimeTypes.Add(".zip", MIME_APPLICATION_ZIP);
            MimeTypes.Add(".mdi", "application/mdi");
            MimeTypes.Add(".max", "application/max");
            MimeTypes.Add(".prn", MIME_APPLICATION_PRN);



            // Only these six are images for IsImageContentType. Other image types in the table,
            // such as "image/x-icon", "image/x-portable-bitmap" or "image/dms", return false
            // there.
            ImageTypes.Add(MIME_IMAGE_BMP);
            ImageTypes.Add(MIME_IMAGE_GIF);
            ImageTypes.Add(MIME_IMAGE_PPEG);
            ImageTypes.Add(MIME_IMAGE_GPEG);
            ImageTypes.Add(MIME_IMAGE_PNG);
            ImageTypes.Add(MIME_IMAGE_TIFF);

            PdfTypes.Add(MIME_APPLICATION_PDF);

            // Covers the Word, Excel and PowerPoint types in the table, plus RTF. Types such as
            // the PowerPoint slide types (".sldm", ".sldx"), Visio, OneNote, Works and Access are
            // not in the list, so IsOfficeContentType returns false for them.
            OfficeTypes.Add("application/vnd.ms-word.document.macroEnabled.12");
            OfficeTypes.Add(MIME_APPLICATION_MSWORD12);
            OfficeTypes.Add(MIME_APPLICATION_MSWORD);
            OfficeTypes.Add("application/vnd.ms-word.template.macroEnabled.12");
            OfficeTypes.Add(MIME_APPLICATION_MSWORD12_TEMPLATE);
            OfficeTypes.Add(MIME_APPLICATION_MSWORD_RTF);
            OfficeTypes.Add(MIME_APPLICATION_EXCEL);
            OfficeTypes.Add("application/vnd.ms-excel.addin.macroEnabled.12");
            OfficeTypes.Add("application/vnd.ms-excel.sheet.binary.macroEnabled.12");
            OfficeTypes.Add("application/vnd.ms-excel.sheet.macroEnabled.12");
            OfficeTypes.Add(MIME_APPLICATION_EXCEL12);
            OfficeTypes.Add("application/vnd.ms-excel.template.macroEnabled.12");
            OfficeTypes.Add("application/vnd.openxmlformats-officedocument.spreadsheetml.template");
            OfficeTypes.Add(MIME_APPLICATION_POWERPOINT);
            OfficeTypes.Add("application/vnd.ms-powerpoint.template.macroEnabled.12");
            OfficeTypes.Add("application/vnd.openxmlformats-officedocument.presentationml.template");
            OfficeTypes.Add("application/vnd.ms-powerpoint.addin.macroEnabled.12");
            OfficeTypes.Add(MIME_APPLICATION_POWERPOINT);
            OfficeTypes.Add("application/vnd.ms-powerpoint.slideshow.macroEnabled.12");
            OfficeTypes.Add("application/vnd.openxmlformats-officedocument.presentationml.slideshow");
            OfficeTypes.Add(MIME_APPLICATION_POWERPOINT);
            OfficeTypes.Add("application/vnd.ms-powerpoint.presentation.macroEnabled.12");
            OfficeTypes.Add(MIME_APPLICATION_POWERPOINT12);
            OfficeTypes.Add(MIME_APPLICATION_MSWORD_RTF);

            TextTypes.Add(MIME_TEXT);
            TextTypes.Add(MIME_TEXT_HTML);
        }

        #endregion


        /// <summary>
        /// Searches the content-type side of every table entry, not the extensions. For example,
        /// "application/pdf" or "APPLICATION/PDF" returns true, while ".pdf" returns false. This is
        /// the same condition as the fallback pass in GetExtensionForContentType, so a true result
        /// here means that lookup will not throw.
        /// </summary>
        public static bool IsContentTypeSupported(string contentType)
        {
            // The argument goes through ValidationHelper.ValidateNotNullString before any lookup,
            // as in every public method here.
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            // string.Compare with ignoreCase true uses the current culture's case rules, and a
            // result of 0 means equal.
            return MimeHelper.MimeTypes.Exists(u => 0 == string.Compare(u.MimeType, contentType, true));
        }

        /// <summary>
        /// Searches only the six types in ImageTypes, not every "image/" type in the extension
        /// table.
        /// </summary>
        public static bool IsImageContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            return MimeHelper.ImageTypes.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        public static bool IsPdfContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            return MimeHelper.PdfTypes.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// Compares directly instead of searching a list, so only "image/tiff" in any casing
        /// matches. "image/tif" returns false.
        /// </summary>
        public static bool IsTiffContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            return 0 == string.Compare(contentType, MIME_IMAGE_TIFF, true);
        }

        /// <summary>
        /// Uses the shared OfficeTypes list. IsWordContentType, IsExcelContentType and
        /// IsPowerPointContentType build their own lists instead, so the family checks and this
        /// union check can be edited independently.
        /// </summary>
        public static bool IsOfficeContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            return MimeHelper.OfficeTypes.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// Builds a new six-entry list on every call and compares each entry ignoring case. RTF is
        /// counted as Word here, just as it is counted in OfficeTypes.
        /// </summary>
        public static bool IsWordContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            List<string> word =  new List<string>();
            word.Add(MIME_APPLICATION_MSWORD);
            word.Add("application/vnd.ms-word.document.macroEnabled.12");
            word.Add("application/vnd.ms-word.template.macroEnabled.12");
            word.Add(MIME_APPLICATION_MSWORD12);
            word.Add(MIME_APPLICATION_MSWORD12_TEMPLATE);
            word.Add(MIME_APPLICATION_MSWORD_RTF);
            

            return word.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// Matches four types: legacy Word, the two macro-enabled Word types and RTF. The Open XML
        /// ".docx" and ".dotx" types return false here. IsWordOpenxmlContentType matches exactly
        /// those two, so the two methods together accept the same six types as IsWordContentType.
        /// </summary>
        public static bool IsWord12ContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            List<string> word = new List<string>();
            word.Add(MIME_APPLICATION_MSWORD);
            word.Add("application/vnd.ms-word.document.macroEnabled.12");
            word.Add("application/vnd.ms-word.template.macroEnabled.12");
            word.Add(MIME_APPLICATION_MSWORD_RTF);

            return word.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// Matches only the Open XML document and template types, mapped from ".docx" and ".dotx".
        /// </summary>
        public static bool IsWordOpenxmlContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            List<string> word = new List<string>();
            word.Add(MIME_APPLICATION_MSWORD12);
            word.Add(MIME_APPLICATION_MSWORD12_TEMPLATE);
            

            return word.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// Matches the Open XML template, the Open XML document and legacy Word (".doc" and
        /// ".dot"). The macro-enabled template type (".dotm") and RTF return false.
        /// </summary>
        public static bool IsWordTemplateContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            List<string> word = new List<string>();
            word.Add(MIME_APPLICATION_MSWORD12_TEMPLATE);
            word.Add(MIME_APPLICATION_MSWORD12);
            word.Add(MIME_APPLICATION_MSWORD);


            return word.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// The seven types are exactly those the table maps from ".xl*" extensions: legacy, add-in,
        /// binary, macro-enabled, Open XML sheet, and both template kinds.
        /// </summary>
        public static bool IsExcelContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            List<string> excel = new List<string>();
            excel.Add(MIME_APPLICATION_EXCEL);
            excel.Add("application/vnd.ms-excel.addin.macroEnabled.12");
            excel.Add("application/vnd.ms-excel.sheet.binary.macroEnabled.12");
            excel.Add("application/vnd.ms-excel.sheet.macroEnabled.12");
            excel.Add(MIME_APPLICATION_EXCEL12);
            excel.Add("application/vnd.ms-excel.template.macroEnabled.12");
            excel.Add("application/vnd.openxmlformats-officedocument.spreadsheetml.template");

            return excel.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// The eight types cover the ".ppt", ".pot", ".pps", ".potm", ".potx", ".ppam", ".ppsm",
        /// ".ppsx", ".pptm" and ".pptx" entries. The slide types mapped from ".sldm" and ".sldx"
        /// return false.
        /// </summary>
        public static bool IsPowerPointContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            List<string> powerpoint = new List<string>();
            powerpoint.Add(MIME_APPLICATION_POWERPOINT);
            powerpoint.Add("application/vnd.ms-powerpoint.template.macroEnabled.12");
            powerpoint.Add("application/vnd.openxmlformats-officedocument.presentationml.template");
            powerpoint.Add("application/vnd.ms-powerpoint.addin.macroEnabled.12");
            powerpoint.Add("application/vnd.ms-powerpoint.slideshow.macroEnabled.12");
            powerpoint.Add("application/vnd.openxmlformats-officedocument.presentationml.slideshow");
            powerpoint.Add(MIME_APPLICATION_POWERPOINT12);
            powerpoint.Add("application/vnd.ms-powerpoint.presentation.macroEnabled.12");

            return powerpoint.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// Uses the shared two-entry TextTypes list, so HTML counts as text but XML does not.
        /// </summary>
        public static bool IsTextContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            return MimeHelper.TextTypes.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// The single-entry list gives the same result as one case-insensitive comparison with
        /// MIME_BELDETRA_DMS.
        /// </summary>
        public static bool IsDMSContentType(string contentType) {

            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            List<string> dms = new List<string>();
            dms.Add(MIME_BELDETRA_DMS);
            
            return dms.Exists(u => 0 == string.Compare(u, contentType, true));
        }

        /// <summary>
        /// Works in two passes over the same table. The first pass keeps entries whose content type
        /// matches ignoring case and whose IsDefault is set. Only if that is empty does the second
        /// pass take any entry with a matching content type. For "TEXT/HTML", the first pass can
        /// pick the default among ".htm", ".html" and ".hxt". For "application/octet-stream", which
        /// many extensions share and none passes true for, the result is whichever entry the table
        /// enumerates first.
        /// </summary>
        public static string GetExtensionForContentType(string contentType)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            // The query is deferred: Count() enumerates the table, and First() enumerates it
            // again, so one call may walk the table up to four times.
            IEnumerable<MimeTypeItem> items = from u in MimeHelper.MimeTypes
                                              where string.Compare(u.MimeType, contentType, true) == 0 && u.IsDefault
                                              select u;

            // No se encuentra el default
            if (items.Count() == 0)
            {
                items = from u in MimeHelper.MimeTypes
                        where  0 == string.Compare(u.MimeType, contentType, true)
                        select u;
            }


            // When no entry carries the type, this throws ContentTypeNotFoundException rather than
            // returning null. Checking IsContentTypeSupported first avoids the exception.
            if (items.Count() == 0)
            {
                throw new ContentTypeNotFoundException(contentType);
            }

            // Returns the extension as stored, leading dot and original casing included, such as
            // ".IVF" for "video/x-ivf".
            return items.First().Extension;
        }


        /// <summary>
        /// The parameter must be an extension, not a file name. "pdf" and ".pdf" both find
        /// "application/pdf", but "report.pdf" becomes ".report.pdf" and throws.
        /// </summary>
        public static string GetContentTypeForExtension(string ext)
        {
            ValidationHelper.ValidateNotNullString(ext, "ext");

            // Accepts extensions with or without the leading dot. "PDF" becomes ".PDF" here and
            // ".pdf" after the next step.
            if (!ext.StartsWith("."))
            {
                ext = "." + ext;
            }

            // The comparison below already ignores case, so lower-casing does not decide a match
            // for ordinary extensions. It does set the text of the exception message.
            ext = ext.ToLower();

            IEnumerable<MimeTypeItem> items = from u in MimeHelper.MimeTypes
                                              where 0 == string.Compare(u.Extension, ext, true)
                                              select u;

            // An unknown extension raises InvalidOperationException, while the reverse lookup
            // raises ContentTypeNotFoundException. Callers using both directions must handle both
            // exception types.
            if (items.Count() == 0)
            {
                throw new InvalidOperationException(string.Format("Content type not found for extension '{0}'.", ext));
            }

            // This direction has no IsDefault preference. If several entries shared an extension,
            // the first one the table enumerates would win.
            return items.First().MimeType;
        }
    }
}
