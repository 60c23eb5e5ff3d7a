using System.Security.Cryptography;
using System.Text;

namespace LookupsMobileAppV2.Encryption
{
    /// <summary>
    /// Makes the token that the lookups service checks: the text is encrypted with AES under the
    /// key shared with the service, the random IV goes first, and the whole is base64url text so
    /// that it can stand in a query string.
    /// </summary>
    public static class Cryptography
    {
        private const string SharedSecret = "norvira-lookups-shared-token-key";

        public static string EncryptString(string plainText)
        {
            using Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(SharedSecret));
            aes.GenerateIV();

            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);

            return Convert.ToBase64String([.. aes.IV, .. cipher]).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
