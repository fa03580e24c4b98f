using System;
using System.Security.Cryptography;
using System.Text;

namespace LoyaltyApp.Infrastructure.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// The same Guid for the same text: the MD5 of its UTF-8 bytes.
        /// </summary>
        public static Guid ToGuid(this string value)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(value)));
        }

        /// <summary>
        /// True for an absolute http or https address; false for null.
        /// </summary>
        public static bool IsWebUrl(this string value)
        {
            return Uri.TryCreate(value, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
