/*
 * Maps a file extension to a MIME content type string through one fixed dictionary that the static
 * constructor fills once and nothing changes afterwards. GetContentType is the only entry point.
 * It returns the default at once for null or blank input, puts a dot in front when the first
 * character is not one, lowercases the result and looks it up. Any extension the table lacks comes
 * back as text/html, as does blank input, so callers always get a non-empty type and never see a
 * failure value. After construction the table is only read, so lookups from several threads at
 * once do not interfere with each other.
 */
using System;
using System.Collections.Generic;

namespace ObtaTia.Channel.MicroHTTPServer
{
    /// <summary>
    /// 文件名与MIME媒体类型映射工具类
    /// </summary>
    public static class MimeType
    {
        /// <summary>
        /// collection storing mime types
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> _MIME_LIST;

        /// <summary>
        /// 静态构造函数，初始化 _MIME_LIST
        /// </summary>
        static MimeType()
        {
            // The dictionary uses the default string comparer, which is ordinal and
            // case-sensitive. Every key must therefore be lowercase and start with a dot, because
            // GetContentType lowercases its input and prepends a dot before looking it up. A key
            // written as ".PNG" could never be matched. The runtime runs this static constructor
            // exactly once, before GetContentType first touches the field. No capacity is given,
            // so the dictionary grows by itself as the entries are added.
            _MIME_LIST = new Dictionary<string, string>();
            // Dictionary.Add throws ArgumentException when a key is already present. Inside a
            // static constructor that exception surfaces as TypeInitializationException, and every
            // later call to GetContentType fails for the rest of the process. Before adding a
            // line, check that the key is not already in the table. To change an existing mapping,
            // edit its value where it stands.
            _MIME_LIST.Add(".3dm", "x-world/x-3dmf");
            _MIME_LIST.Add(".3dmf", "x-world/x-3dmf");
            // Many extensions share the generic binary type application/octet-stream. A client
            // given this type is told nothing about the format, so it usually offers the body as a
            // download instead of trying to display it.
            _MIME_LIST.Add(".a", "application/octet-stream");
            _MIME_LIST.Add(".aab", "application/x-authorware-bin");
            _MIME_LIST.Add(".aam", "application/x-authorware-map");
            _MIME_LIST.Add(".aas", "application/x-authorware-seg");
            _MIME_LIST.Add(".abc", "text/vnd.abc");
            // Several server-page extensions such as .acgi, .htx and .shtml map to text/html, the
            // same value GetContentType uses as its fallback. For these extensions a hit and a
            // miss give identical results, so removing one of these entries would not change what
            // the server sends.
            _MIME_LIST.Add(".acgi", "text/html");
            _MIME_LIST.Add(".afl", "video/animaflex");
            _MIME_LIST.Add(".ai", "application/postscript");
            // Values need not be unique, only keys: .aif, .aifc and .aiff all give audio/aiff.
            // Aliases for one format are written as separate Add calls, and each spelling a caller
            // might pass needs its own key.
            _MIME_LIST.Add(".aif", "audio/aiff");
            _MIME_LIST.Add(".aifc", "audio/aiff");
            _MIME_LIST.Add(".aiff", "audio/aiff");
            _MIME_LIST.Add(".aim", "application/x-aim");
            _MIME_LIST.Add(".aip", "text/x-audiosoft-intra");
            _MIME_LIST.Add(".ani", "application/x-navi-animation");
            _MIME_LIST.Add(".aos", "application/x-nokia-9000-communicator-add-on-software");
            _MIME_LIST.Add(".aps", "application/mime");
            _MIME_LIST.Add(".arc", "application/octet-stream");
            _MIME_LIST.Add(".arj", "application/arj");
            _MIME_LIST.Add(".art", "image/x-jg");
            _MIME_LIST.Add(".asf", "video/x-ms-asf");
            _MIME_LIST.Add(".asm", "text/x-asm");
            _MIME_LIST.Add(".asp", "text/asp");
            _MIME_LIST.Add(".asx", "video/x-ms-asf");
            _MIME_LIST.Add(".au", "audio/basic");
            // Lookup compares the whole key, so an extension resolves only if exactly this
            // spelling is in the table. For example "AVI" becomes ".AVI", then ".avi", and gives
            // video/avi. A near-miss such as ".avi2" falls through to text/html.
            _MIME_LIST.Add(".avi", "video/avi");
            _MIME_LIST.Add(".avs", "video/avs-video");
            _MIME_LIST.Add(".bcpio", "application/x-bcpio");
            _MIME_LIST.Add(".bin", "application/octet-stream");
            _MIME_LIST.Add(".bm", "image/bmp");
            _MIME_LIST.Add(".bmp", "image/bmp");
            _MIME_LIST.Add(".boo", "application/book");
            _MIME_LIST.Add(".book", "application/book");
            _MIME_LIST.Add(".boz", "application/x-bzip2");
            _MIME_LIST.Add(".bsh", "application/x-bsh");
            _MIME_LIST.Add(".bz", "application/x-bzip");
            _MIME_LIST.Add(".bz2", "application/x-bzip2");
            // Plain-source extensions such as .c, .cc, .h and .cxx map to text/plain, so a client
            // shows them as text instead of downloading or rendering them. Some neighbouring
            // source types use other text subtypes, and each key is looked up on its own.
            _MIME_LIST.Add(".c", "text/plain");
            // Keys are ordinary strings and may hold characters such as '+'. The input is matched
            // literally after lowercasing, so "C++" becomes ".C++", then ".c++", and resolves to
            // text/plain.
            _MIME_LIST.Add(".c++", "text/plain");
            _MIME_LIST.Add(".cat", "application/vnd.ms-pki.seccat");
            _MIME_LIST.Add(".cc", "text/plain");
            _MIME_LIST.Add(".ccad", "application/clariscad");
            _MIME_LIST.Add(".cco", "application/x-cocoa");
            _MIME_LIST.Add(".cdf", "application/cdf");
            _MIME_LIST.Add(".cer", "application/pkix-cert");
            _MIME_LIST.Add(".cha", "application/x-chat");
            _MIME_LIST.Add(".chat", "application/x-chat");
            _MIME_LIST.Add(".class", "application/java");
            _MIME_LIST.Add(".com", "application/octet-stream");
            _MIME_LIST.Add(".conf", "text/plain");
            _MIME_LIST.Add(".cpio", "application/x-cpio");
            _MIME_LIST.Add(".cpp", "text/x-c");
            _MIME_LIST.Add(".cpt", "application/x-cpt");
            _MIME_LIST.Add(".crl", "application/pkcs-crl");
            _MIME_LIST.Add(".crt", "application/pkix-cert");
            _MIME_LIST.Add(".csh", "application/x-csh");
            _MIME_LIST.Add(".css", "text/css");
            _MIME_LIST.Add(".cxx", "text/plain");
            _MIME_LIST.Add(".dcr", "application/x-director");
            _MIME_LIST.Add(".deepv", "application/x-deepv");
            _MIME_LIST.Add(".def", "text/plain");
            _MIME_LIST.Add(".der", "application/x-x509-ca-cert");
            _MIME_LIST.Add(".dif", "video/x-dv");
            _MIME_LIST.Add(".dir", "application/x-director");
            _MIME_LIST.Add(".dl", "video/dl");
            _MIME_LIST.Add(".doc", "application/msword");
            _MIME_LIST.Add(".dot", "application/msword");
            _MIME_LIST.Add(".dp", "application/commonground");
            _MIME_LIST.Add(".drw", "application/drafting");
            _MIME_LIST.Add(".dump", "application/octet-stream");
            _MIME_LIST.Add(".dv", "video/x-dv");
            _MIME_LIST.Add(".dvi", "application/x-dvi");
            _MIME_LIST.Add(".dwf", "model/vnd.dwf");
            _MIME_LIST.Add(".dwg", "image/vnd.dwg");
            _MIME_LIST.Add(".dxf", "image/vnd.dwg");
            _MIME_LIST.Add(".dxr", "application/x-director");
            _MIME_LIST.Add(".el", "text/x-script.elisp");
            _MIME_LIST.Add(".elc", "application/x-elc");
            _MIME_LIST.Add(".env", "application/x-envoy");
            _MIME_LIST.Add(".eps", "application/postscript");
            _MIME_LIST.Add(".es", "application/x-esrehber");
            _MIME_LIST.Add(".etx", "text/x-setext");
            _MIME_LIST.Add(".evy", "application/envoy");
            // Executable and object extensions (.exe, .com, .o, .bin) get
            // application/octet-stream, like other opaque binaries in the table.
            _MIME_LIST.Add(".exe", "application/octet-stream");
            _MIME_LIST.Add(".f", "text/plain");
            _MIME_LIST.Add(".f77", "text/x-fortran");
            _MIME_LIST.Add(".f90", "text/plain");
            _MIME_LIST.Add(".fdf", "application/vnd.fdf");
            _MIME_LIST.Add(".fif", "image/fif");
            _MIME_LIST.Add(".fli", "video/fli");
            _MIME_LIST.Add(".flo", "image/florian");
            _MIME_LIST.Add(".flv", "video/x-flv");
            _MIME_LIST.Add(".flx", "text/vnd.fmi.flexstor");
            _MIME_LIST.Add(".fmf", "video/x-atomic3d-feature");
            _MIME_LIST.Add(".for", "text/x-fortran");
            _MIME_LIST.Add(".fpx", "image/vnd.fpx");
            _MIME_LIST.Add(".frl", "application/freeloader");
            _MIME_LIST.Add(".funk", "audio/make");
            _MIME_LIST.Add(".g", "text/plain");
            _MIME_LIST.Add(".g3", "image/g3fax");
            _MIME_LIST.Add(".gif", "image/gif");
            _MIME_LIST.Add(".gl", "video/gl");
            _MIME_LIST.Add(".gsd", "audio/x-gsm");
            _MIME_LIST.Add(".gsm", "audio/x-gsm");
            _MIME_LIST.Add(".gsp", "application/x-gsp");
            _MIME_LIST.Add(".gss", "application/x-gss");
            _MIME_LIST.Add(".gtar", "application/x-gtar");
            // ".gz" and ".gzip" both give application/x-gzip. GetContentType does not split on
            // inner dots, so a caller holding "archive.tar.gz" must pass only "gz". Passing
            // "tar.gz" builds ".tar.gz", which is not a key, and the result is text/html.
            _MIME_LIST.Add(".gz", "application/x-gzip");
            _MIME_LIST.Add(".gzip", "application/x-gzip");
            _MIME_LIST.Add(".h", "text/plain");
            _MIME_LIST.Add(".hdf", "application/x-hdf");
            _MIME_LIST.Add(".help", "application/x-helpfile");
            _MIME_LIST.Add(".hgl", "application/vnd.hp-hpgl");
            _MIME_LIST.Add(".hh", "text/plain");
            _MIME_LIST.Add(".hlb", "text/x-script");
            _MIME_LIST.Add(".hlp", "application/hlp");
            _MIME_LIST.Add(".hpg", "application/vnd.hp-hpgl");
            _MIME_LIST.Add(".hpgl", "application/vnd.hp-hpgl");
            _MIME_LIST.Add(".hqx", "application/binhex");
            _MIME_LIST.Add(".hta", "application/hta");
            _MIME_LIST.Add(".htc", "text/x-component");
            // ".htm" and ".html" give text/html, the same as the fallback for unknown extensions.
            // A page served under either extension is marked as HTML whether or not these entries
            // exist.
            _MIME_LIST.Add(".htm", "text/html");
            _MIME_LIST.Add(".html", "text/html");
            _MIME_LIST.Add(".htmls", "text/html");
            _MIME_LIST.Add(".htt", "text/webviewhtml");
            _MIME_LIST.Add(".htx", "text/html");
            _MIME_LIST.Add(".ice", "x-conference/x-cooltalk");
            _MIME_LIST.Add(".ico", "image/x-icon");
            _MIME_LIST.Add(".idc", "text/plain");
            _MIME_LIST.Add(".ief", "image/ief");
            _MIME_LIST.Add(".iefs", "image/ief");
            _MIME_LIST.Add(".iges", "application/iges");
            _MIME_LIST.Add(".igs", "application/iges");
            _MIME_LIST.Add(".ima", "application/x-ima");
            _MIME_LIST.Add(".imap", "application/x-httpd-imap");
            _MIME_LIST.Add(".inf", "application/inf");
            _MIME_LIST.Add(".ins", "application/x-internett-signup");
            _MIME_LIST.Add(".ip", "application/x-ip2");
            _MIME_LIST.Add(".isu", "video/x-isvideo");
            _MIME_LIST.Add(".it", "audio/it");
            _MIME_LIST.Add(".iv", "application/x-inventor");
            _MIME_LIST.Add(".ivr", "i-world/i-vrml");
            _MIME_LIST.Add(".ivy", "application/x-livescreen");
            _MIME_LIST.Add(".jam", "audio/x-jam");
            _MIME_LIST.Add(".jav", "text/plain");
            _MIME_LIST.Add(".java", "text/plain");
            _MIME_LIST.Add(".jcm", "application/x-java-commerce");
            _MIME_LIST.Add(".jfif", "image/jpeg");
            // This key contains a hyphen after the dot and is matched only when the caller passes
            // exactly "jfif-tbnl" in any letter case. ".jfif" on its own is a separate key with
            // the same value.
            _MIME_LIST.Add(".jfif-tbnl", "image/jpeg");
            _MIME_LIST.Add(".jpe", "image/jpeg");
            _MIME_LIST.Add(".jpeg", "image/jpeg");
            // Worked example: GetContentType(".Jpg") keeps the leading dot and lowercases it to
            // ".jpg", which finds image/jpeg here. ".jpe", ".jpeg" and ".jfif" return the same
            // type.
            _MIME_LIST.Add(".jpg", "image/jpeg");
            _MIME_LIST.Add(".jps", "image/x-jps");
            // Scripts requested through the server are labelled application/x-javascript. The text
            // is returned unchanged, so any client that checks script types sees exactly this
            // value.
            _MIME_LIST.Add(".js", "application/x-javascript");
            _MIME_LIST.Add(".jut", "image/jutvision");
            _MIME_LIST.Add(".kar", "audio/midi");
            _MIME_LIST.Add(".ksh", "application/x-ksh");
            _MIME_LIST.Add(".la", "audio/nspaudio");
            _MIME_LIST.Add(".lam", "audio/x-liveaudio");
            _MIME_LIST.Add(".latex", "application/x-latex");
            _MIME_LIST.Add(".lha", "application/octet-stream");
            _MIME_LIST.Add(".lhx", "application/octet-stream");
            _MIME_LIST.Add(".list", "text/plain");
            _MIME_LIST.Add(".lma", "audio/nspaudio");
            _MIME_LIST.Add(".log", "text/plain");
            _MIME_LIST.Add(".lsp", "application/x-lisp");
            _MIME_LIST.Add(".lst", "text/plain");
            _MIME_LIST.Add(".lsx", "text/x-la-asf");
            _MIME_LIST.Add(".ltx", "application/x-latex");
            _MIME_LIST.Add(".lzh", "application/octet-stream");
            _MIME_LIST.Add(".lzx", "application/octet-stream");
            _MIME_LIST.Add(".m", "text/plain");
            _MIME_LIST.Add(".m1v", "video/mpeg");
            _MIME_LIST.Add(".m2a", "audio/mpeg");
            _MIME_LIST.Add(".m2v", "video/mpeg");
            _MIME_LIST.Add(".m3u", "audio/x-mpequrl");
            _MIME_LIST.Add(".man", "application/x-troff-man");
            _MIME_LIST.Add(".map", "application/x-navimap");
            _MIME_LIST.Add(".mar", "text/plain");
            _MIME_LIST.Add(".mbd", "application/mbedlet");
            // The '$' in this key is an ordinary character for the dictionary. It matches only
            // input whose lowercased, dot-prefixed form is exactly ".mc$".
            _MIME_LIST.Add(".mc$", "application/x-magic-cap-package-1.0");
            _MIME_LIST.Add(".mcd", "application/mcad");
            _MIME_LIST.Add(".mcf", "text/mcf");
            _MIME_LIST.Add(".mcp", "application/netmc");
            _MIME_LIST.Add(".me", "application/x-troff-me");
            _MIME_LIST.Add(".mht", "message/rfc822");
            _MIME_LIST.Add(".mhtml", "message/rfc822");
            _MIME_LIST.Add(".mid", "audio/midi");
            _MIME_LIST.Add(".midi", "audio/midi");
            _MIME_LIST.Add(".mif", "application/x-mif");
            _MIME_LIST.Add(".mime", "message/rfc822");
            _MIME_LIST.Add(".mjf", "audio/x-vnd.audioexplosion.mjuicemediafile");
            _MIME_LIST.Add(".mjpg", "video/x-motion-jpeg");
            _MIME_LIST.Add(".mm", "application/base64");
            _MIME_LIST.Add(".mme", "application/base64");
            _MIME_LIST.Add(".mod", "audio/mod");
            _MIME_LIST.Add(".moov", "video/quicktime");
            _MIME_LIST.Add(".mov", "video/quicktime");
            _MIME_LIST.Add(".movie", "video/x-sgi-movie");
            _MIME_LIST.Add(".mp2", "audio/mpeg");
            // ".mp2", ".mp3", ".mpa" and ".mpga" share audio/mpeg. Each alias is an independent
            // key, and adding another spelling means adding another Add call with a key not used
            // before.
            _MIME_LIST.Add(".mp3", "audio/mpeg");
            _MIME_LIST.Add(".mp4", "audio/mp4");
            _MIME_LIST.Add(".mpa", "audio/mpeg");
            _MIME_LIST.Add(".mpc", "application/x-project");
            _MIME_LIST.Add(".mpe", "video/mpeg");
            _MIME_LIST.Add(".mpeg", "video/mpeg");
            _MIME_LIST.Add(".mpg", "video/mpeg");
            _MIME_LIST.Add(".mpga", "audio/mpeg");
            _MIME_LIST.Add(".mpp", "application/vnd.ms-project");
            _MIME_LIST.Add(".mpt", "application/vnd.ms-project");
            _MIME_LIST.Add(".mpv", "application/vnd.ms-project");
            _MIME_LIST.Add(".mpx", "application/vnd.ms-project");
            _MIME_LIST.Add(".mrc", "application/marc");
            _MIME_LIST.Add(".ms", "application/x-troff-ms");
            _MIME_LIST.Add(".mv", "video/x-sgi-movie");
            _MIME_LIST.Add(".my", "audio/make");
            _MIME_LIST.Add(".mzz", "application/x-vnd.audioexplosion.mzz");
            _MIME_LIST.Add(".nap", "image/naplps");
            _MIME_LIST.Add(".naplps", "image/naplps");
            _MIME_LIST.Add(".nc", "application/x-netcdf");
            _MIME_LIST.Add(".ncm", "application/vnd.nokia.configuration-message");
            _MIME_LIST.Add(".nif", "image/x-niff");
            _MIME_LIST.Add(".niff", "image/x-niff");
            _MIME_LIST.Add(".nix", "application/x-mix-transfer");
            _MIME_LIST.Add(".nsc", "application/x-conference");
            _MIME_LIST.Add(".nvd", "application/x-navidoc");
            _MIME_LIST.Add(".o", "application/octet-stream");
            _MIME_LIST.Add(".oda", "application/oda");
            _MIME_LIST.Add(".omc", "application/x-omc");
            _MIME_LIST.Add(".omcd", "application/x-omcdatamaker");
            _MIME_LIST.Add(".omcr", "application/x-omcregerator");
            _MIME_LIST.Add(".p", "text/x-pascal");
            _MIME_LIST.Add(".p10", "application/pkcs10");
            _MIME_LIST.Add(".p12", "application/pkcs-12");
            _MIME_LIST.Add(".p7a", "application/x-pkcs7-signature");
            _MIME_LIST.Add(".p7c", "application/pkcs7-mime");
            _MIME_LIST.Add(".p7m", "application/pkcs7-mime");
            _MIME_LIST.Add(".p7r", "application/x-pkcs7-certreqresp");
            _MIME_LIST.Add(".p7s", "application/pkcs7-signature");
            _MIME_LIST.Add(".part", "application/pro_eng");
            _MIME_LIST.Add(".pas", "text/pascal");
            _MIME_LIST.Add(".pbm", "image/x-portable-bitmap");
            _MIME_LIST.Add(".pcl", "application/vnd.hp-pcl");
            _MIME_LIST.Add(".pct", "image/x-pict");
            _MIME_LIST.Add(".pcx", "image/x-pcx");
            _MIME_LIST.Add(".pdb", "chemical/x-pdb");
            // Worked example: GetContentType("PDF") sees no leading dot, builds ".PDF", lowercases
            // it to ".pdf" and returns application/pdf.
            _MIME_LIST.Add(".pdf", "application/pdf");
            _MIME_LIST.Add(".pfunk", "audio/make");
            _MIME_LIST.Add(".pgm", "image/x-portable-greymap");
            _MIME_LIST.Add(".pic", "image/pict");
            _MIME_LIST.Add(".pict", "image/pict");
            _MIME_LIST.Add(".pkg", "application/x-newton-compatible-pkg");
            _MIME_LIST.Add(".pko", "application/vnd.ms-pki.pko");
            _MIME_LIST.Add(".pl", "text/plain");
            _MIME_LIST.Add(".plx", "application/x-pixclscript");
            _MIME_LIST.Add(".pm", "image/x-xpixmap");
            _MIME_LIST.Add(".pm4", "application/x-pagemaker");
            _MIME_LIST.Add(".pm5", "application/x-pagemaker");
            // Worked example: GetContentType("png") builds ".png" and returns image/png.
            // GetContentType("photo.png") builds ".photo.png", which is not a key, so the fallback
            // text/html is returned instead.
            _MIME_LIST.Add(".png", "image/png");
            _MIME_LIST.Add(".pnm", "application/x-portable-anymap");
            _MIME_LIST.Add(".pot", "application/vnd.ms-powerpoint");
            _MIME_LIST.Add(".pov", "model/x-pov");
            _MIME_LIST.Add(".ppa", "application/vnd.ms-powerpoint");
            _MIME_LIST.Add(".ppm", "image/x-portable-pixmap");
            _MIME_LIST.Add(".pps", "application/vnd.ms-powerpoint");
            _MIME_LIST.Add(".ppt", "application/vnd.ms-powerpoint");
            _MIME_LIST.Add(".ppz", "application/vnd.ms-powerpoint");
            _MIME_LIST.Add(".pre", "application/x-freelance");
            _MIME_LIST.Add(".prt", "application/pro_eng");
            _MIME_LIST.Add(".ps", "application/postscript");
            _MIME_LIST.Add(".psd", "application/octet-stream");
            _MIME_LIST.Add(".pvu", "paleovu/x-pv");
            _MIME_LIST.Add(".pwz", "application/vnd.ms-powerpoint");
            _MIME_LIST.Add(".py", "text/x-script.phyton");
            _MIME_LIST.Add(".pyc", "applicaiton/x-bytecode.python");
            _MIME_LIST.Add(".qcp", "audio/vnd.qcelp");
            _MIME_LIST.Add(".qd3", "x-world/x-3dmf");
            _MIME_LIST.Add(".qd3d", "x-world/x-3dmf");
            _MIME_LIST.Add(".qif", "image/x-quicktime");
            _MIME_LIST.Add(".qt", "video/quicktime");
            _MIME_LIST.Add(".qtc", "video/x-qtc");
            _MIME_LIST.Add(".qti", "image/x-quicktime");
            _MIME_LIST.Add(".qtif", "image/x-quicktime");
            _MIME_LIST.Add(".ra", "audio/x-pn-realaudio");
            _MIME_LIST.Add(".ram", "audio/x-pn-realaudio");
            _MIME_LIST.Add(".ras", "application/x-cmu-raster");
            _MIME_LIST.Add(".rast", "image/cmu-raster");
            _MIME_LIST.Add(".rexx", "text/x-script.rexx");
            _MIME_LIST.Add(".rf", "image/vnd.rn-realflash");
            _MIME_LIST.Add(".rgb", "image/x-rgb");
            _MIME_LIST.Add(".rm", "application/vnd.rn-realmedia");
            _MIME_LIST.Add(".rmi", "audio/mid");
            _MIME_LIST.Add(".rmm", "audio/x-pn-realaudio");
            _MIME_LIST.Add(".rmp", "audio/x-pn-realaudio");
            _MIME_LIST.Add(".rng", "application/ringing-tones");
            _MIME_LIST.Add(".rnx", "application/vnd.rn-realplayer");
            _MIME_LIST.Add(".roff", "application/x-troff");
            _MIME_LIST.Add(".rp", "image/vnd.rn-realpix");
            _MIME_LIST.Add(".rpm", "audio/x-pn-realaudio-plugin");
            _MIME_LIST.Add(".rt", "text/richtext");
            _MIME_LIST.Add(".rtf", "text/richtext");
            _MIME_LIST.Add(".rtx", "text/richtext");
            _MIME_LIST.Add(".rv", "video/vnd.rn-realvideo");
            _MIME_LIST.Add(".s", "text/x-asm");
            _MIME_LIST.Add(".s3m", "audio/s3m");
            _MIME_LIST.Add(".saveme", "application/octet-stream");
            _MIME_LIST.Add(".sbk", "application/x-tbook");
            _MIME_LIST.Add(".scm", "application/x-lotusscreencam");
            _MIME_LIST.Add(".sdml", "text/plain");
            _MIME_LIST.Add(".sdp", "application/sdp");
            _MIME_LIST.Add(".sdr", "application/sounder");
            _MIME_LIST.Add(".sea", "application/sea");
            _MIME_LIST.Add(".set", "application/set");
            _MIME_LIST.Add(".sgm", "text/sgml");
            _MIME_LIST.Add(".sgml", "text/sgml");
            _MIME_LIST.Add(".sh", "application/x-sh");
            _MIME_LIST.Add(".shar", "application/x-shar");
            _MIME_LIST.Add(".shtml", "text/html");
            _MIME_LIST.Add(".sid", "audio/x-psid");
            _MIME_LIST.Add(".sit", "application/x-sit");
            _MIME_LIST.Add(".skd", "application/x-koan");
            _MIME_LIST.Add(".skm", "application/x-koan");
            _MIME_LIST.Add(".skp", "application/x-koan");
            _MIME_LIST.Add(".skt", "application/x-koan");
            _MIME_LIST.Add(".sl", "application/x-seelogo");
            _MIME_LIST.Add(".smi", "application/smil");
            _MIME_LIST.Add(".smil", "application/smil");
            _MIME_LIST.Add(".snd", "audio/basic");
            _MIME_LIST.Add(".sol", "application/solids");
            _MIME_LIST.Add(".spc", "text/x-speech");
            _MIME_LIST.Add(".spl", "application/futuresplash");
            _MIME_LIST.Add(".spr", "application/x-sprite");
            _MIME_LIST.Add(".sprite", "application/x-sprite");
            _MIME_LIST.Add(".src", "application/x-wais-source");
            _MIME_LIST.Add(".ssi", "text/x-server-parsed-html");
            _MIME_LIST.Add(".ssm", "application/streamingmedia");
            _MIME_LIST.Add(".sst", "application/vnd.ms-pki.certstore");
            _MIME_LIST.Add(".step", "application/step");
            _MIME_LIST.Add(".stl", "application/sla");
            _MIME_LIST.Add(".stp", "application/step");
            _MIME_LIST.Add(".sv4cpio", "application/x-sv4cpio");
            _MIME_LIST.Add(".sv4crc", "application/x-sv4crc");
            _MIME_LIST.Add(".svf", "image/vnd.dwg");
            _MIME_LIST.Add(".svr", "application/x-world");
            _MIME_LIST.Add(".swf", "application/x-shockwave-flash");
            _MIME_LIST.Add(".t", "application/x-troff");
            _MIME_LIST.Add(".talk", "text/x-speech");
            // ".tar" gives application/x-tar, while ".tgz" is a separate key that gives
            // application/x-compressed. Compound names resolve only through whatever single
            // extension the caller passes.
            _MIME_LIST.Add(".tar", "application/x-tar");
            _MIME_LIST.Add(".tbk", "application/toolbook");
            _MIME_LIST.Add(".tcl", "application/x-tcl");
            _MIME_LIST.Add(".tcsh", "text/x-script.tcsh");
            _MIME_LIST.Add(".tex", "application/x-tex");
            _MIME_LIST.Add(".texi", "application/x-texinfo");
            _MIME_LIST.Add(".texinfo", "application/x-texinfo");
            _MIME_LIST.Add(".text", "text/plain");
            _MIME_LIST.Add(".tgz", "application/x-compressed");
            // ".tif" and ".tiff" both give image/tiff. Keys differ only by their text, so each
            // length variant needs its own entry.
            _MIME_LIST.Add(".tif", "image/tiff");
            _MIME_LIST.Add(".tiff", "image/tiff");
            _MIME_LIST.Add(".tr", "application/x-troff");
            _MIME_LIST.Add(".tsi", "audio/tsp-audio");
            _MIME_LIST.Add(".tsp", "application/dsptype");
            _MIME_LIST.Add(".tsv", "text/tab-separated-values");
            _MIME_LIST.Add(".turbot", "image/florian");
            // Worked example: GetContentType("TXT") builds ".TXT", lowercases it to ".txt" and
            // returns text/plain. GetContentType(" txt") with a leading space builds ". txt",
            // which misses, so it returns text/html.
            _MIME_LIST.Add(".txt", "text/plain");
            _MIME_LIST.Add(".uil", "text/x-uil");
            _MIME_LIST.Add(".uni", "text/uri-list");
            _MIME_LIST.Add(".unis", "text/uri-list");
            _MIME_LIST.Add(".unv", "application/i-deas");
            _MIME_LIST.Add(".uri", "text/uri-list");
            _MIME_LIST.Add(".uris", "text/uri-list");
            _MIME_LIST.Add(".ustar", "application/x-ustar");
            _MIME_LIST.Add(".uu", "application/octet-stream");
            _MIME_LIST.Add(".uue", "text/x-uuencode");
            _MIME_LIST.Add(".vcd", "application/x-cdlink");
            _MIME_LIST.Add(".vcs", "text/x-vcalendar");
            _MIME_LIST.Add(".vda", "application/vda");
            _MIME_LIST.Add(".vdo", "video/vdo");
            _MIME_LIST.Add(".vew", "application/groupwise");
            _MIME_LIST.Add(".viv", "video/vivo");
            _MIME_LIST.Add(".vivo", "video/vivo");
            _MIME_LIST.Add(".vmd", "application/vocaltec-media-desc");
            _MIME_LIST.Add(".vmf", "application/vocaltec-media-file");
            _MIME_LIST.Add(".voc", "audio/voc");
            _MIME_LIST.Add(".vos", "video/vosaic");
            _MIME_LIST.Add(".vox", "audio/voxware");
            _MIME_LIST.Add(".vqe", "audio/x-twinvq-plugin");
            _MIME_LIST.Add(".vqf", "audio/x-twinvq");
            _MIME_LIST.Add(".vql", "audio/x-twinvq-plugin");
            _MIME_LIST.Add(".vrml", "application/x-vrml");
            _MIME_LIST.Add(".vrt", "x-world/x-vrt");
            _MIME_LIST.Add(".vsd", "application/x-visio");
            _MIME_LIST.Add(".vst", "application/x-visio");
            _MIME_LIST.Add(".vsw", "application/x-visio");
            _MIME_LIST.Add(".w60", "application/wordperfect6.0");
            _MIME_LIST.Add(".w61", "application/wordperfect6.1");
            _MIME_LIST.Add(".w6w", "application/msword");
            // Sound files served by the server get these audio types. An extension absent from the
            // table, for example a newer audio format, is sent as text/html because of the
            // fallback in GetContentType.
            _MIME_LIST.Add(".wav", "audio/wav");
            _MIME_LIST.Add(".wb1", "application/x-qpro");
            _MIME_LIST.Add(".wbmp", "image/vnd.wap.wbmp");
            _MIME_LIST.Add(".web", "application/vnd.xara");
            _MIME_LIST.Add(".wiz", "application/msword");
            _MIME_LIST.Add(".wk1", "application/x-123");
            _MIME_LIST.Add(".wmf", "windows/metafile");
            _MIME_LIST.Add(".wml", "text/vnd.wap.wml");
            _MIME_LIST.Add(".wmlc", "application/vnd.wap.wmlc");
            _MIME_LIST.Add(".wmls", "text/vnd.wap.wmlscript");
            _MIME_LIST.Add(".wmlsc", "application/vnd.wap.wmlscriptc");
            _MIME_LIST.Add(".word", "application/msword");
            _MIME_LIST.Add(".wp", "application/wordperfect");
            _MIME_LIST.Add(".wp5", "application/wordperfect");
            _MIME_LIST.Add(".wp6", "application/wordperfect");
            _MIME_LIST.Add(".wpd", "application/wordperfect");
            _MIME_LIST.Add(".wq1", "application/x-lotus");
            _MIME_LIST.Add(".wri", "application/mswrite");
            _MIME_LIST.Add(".wrl", "application/x-world");
            _MIME_LIST.Add(".wrz", "x-world/x-vrml");
            _MIME_LIST.Add(".wsc", "text/scriplet");
            _MIME_LIST.Add(".wsrc", "application/x-wais-source");
            _MIME_LIST.Add(".wtk", "application/x-wintalk");
            _MIME_LIST.Add(".xbm", "image/x-xbitmap");
            _MIME_LIST.Add(".xdr", "video/x-amt-demorun");
            _MIME_LIST.Add(".xgz", "xgl/drawing");
            _MIME_LIST.Add(".xif", "image/vnd.xiff");
            _MIME_LIST.Add(".xl", "application/excel");
            _MIME_LIST.Add(".xla", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xlb", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xlc", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xld", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xlk", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xll", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xlm", "application/vnd.ms-excel");
            // Many spreadsheet-related extensions share application/vnd.ms-excel, while ".xl" on
            // its own gives application/excel. Each key's value is independent of its neighbours.
            _MIME_LIST.Add(".xls", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xlt", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xlv", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xlw", "application/vnd.ms-excel");
            _MIME_LIST.Add(".xm", "audio/xm");
            // ".xml" returns application/xml. Lookup never inspects file content, so the type
            // depends only on the extension the caller passes.
            _MIME_LIST.Add(".xml", "application/xml");
            _MIME_LIST.Add(".xmz", "xgl/movie");
            _MIME_LIST.Add(".xpix", "application/x-vnd.ls-xpix");
            _MIME_LIST.Add(".xpm", "image/xpm");
            // This key has a hyphen after the dot, so it matches only input "x-png" or ".x-png" in
            // any letter case. It gives the same image/png as ".png".
            _MIME_LIST.Add(".x-png", "image/png");
            _MIME_LIST.Add(".xsr", "video/x-amt-showrun");
            _MIME_LIST.Add(".xwd", "image/x-xwd");
            _MIME_LIST.Add(".xyz", "chemical/x-pdb");
            _MIME_LIST.Add(".z", "application/x-compressed");
            // ".zip" gives application/zip. An archive name such as "backup.zip" must be reduced
            // to "zip" by the caller first, because a whole file name never matches a key.
            _MIME_LIST.Add(".zip", "application/zip");
            _MIME_LIST.Add(".zoo", "application/octet-stream");
            // This is the last of 449 Add calls. Once the constructor returns, the table is
            // complete and is only read from then on, by GetContentType.
            _MIME_LIST.Add(".zsh", "text/x-script.zsh");
        }

        /// <summary>
        /// 获得指定文件扩展名的内容类型
        /// </summary>
        /// <param name="fileExtension">文件扩展名</param>
        public static string GetContentType(string fileExtension)
        {
            // This one default serves both early exits: blank input returns it directly, and a
            // failed dictionary lookup copies it into the result.
            var tmpContentTypeName = "text/html";

            // 对传入的参数进行验证
            if (fileExtension == null || string.IsNullOrEmpty(fileExtension.Trim()))
            {
                // The null test must come before Trim, since calling Trim on a null reference
                // would throw NullReferenceException. After trimming, IsNullOrEmpty catches both
                // "" and whitespace-only input such as "   ". The trimmed string is used only for
                // this check and is not kept.
                return tmpContentTypeName;
            }

            // 保证扩展名是以 "." 开头
            var tmpFileExtensionName = fileExtension;
            // Indexing [0] cannot go out of range here, because the check above guarantees at
            // least one non-whitespace character. The original, untrimmed text is examined, so
            // leading spaces count as the first character and are kept in the key that is built.
            if (tmpFileExtensionName[0] != '.')
            {
                // Only one dot is added, and only when the first character is not a dot. "png"
                // becomes ".png", ".png" stays unchanged, and "..png" is looked up as it stands
                // and misses.
                tmpFileExtensionName = string.Format(".{0}", tmpFileExtensionName);
            }

            // 搜索扩展名对应的内容类型
            var tmpRetTypeName = "";
            // Lowercasing makes the lookup case-insensitive against the all-lowercase keys:
            // ".JPEG" becomes ".jpeg" and finds image/jpeg. String.ToLowerInvariant() follows the
            // invariant culture's casing rules, whatever the current culture. TryGetValue returns
            // false for any key not present, and on a hit it writes the stored type into tmpRetTypeName.
            if (!_MIME_LIST.TryGetValue(tmpFileExtensionName.ToLowerInvariant(), out tmpRetTypeName))
            {
                // On a miss, TryGetValue sets the out variable to null. Without this reassignment,
                // the final string.Format("{0}", null) would produce an empty string instead of
                // text/html. With it, every path ends with a non-empty type that the final
                // formatting returns unchanged.
                tmpRetTypeName = tmpContentTypeName;
            }

            // 返回搜索到的内容类型
            return string.Format("{0}", tmpRetTypeName);
        }
    }
}
