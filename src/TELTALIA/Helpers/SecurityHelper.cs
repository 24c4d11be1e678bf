using System.Security.Cryptography;
using System.Text;

namespace TELTALIA.Helpers
{
    /// <summary>
    /// The one-way hash under which a password is sent and stored.
    /// </summary>
    public static class SecurityHelper
    {
        /// <summary>
        /// The SHA-256 of the password's UTF-8 bytes, as lower-case hex.
        /// </summary>
        public static string EncryptPasswordAsString(string password)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(password));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
