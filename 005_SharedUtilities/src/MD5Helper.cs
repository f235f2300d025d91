using System;
using System.Security.Cryptography;
using System.Text;

namespace Shared.Utilities
{
    public static class MD5Helper
    {
        /// <summary>
        /// The lower-case MD5 hex digest of the UTF-8 text: the same URL or path always gives the
        /// same file-name-safe cache key.
        /// </summary>
        public static string GetImageCacheMd5String(string urlOrPath)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(urlOrPath ?? string.Empty))).ToLowerInvariant();
        }
    }
}
