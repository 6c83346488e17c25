/*
 * Encrypts and decrypts UTF-8 strings, carried as Base64, and raw bytes with Rijndael in CBC mode.
 * The constructor derives one key and builds one encryptor and one decryptor that every call
 * reuses. Encryption pads with zero bytes and decryption strips none, so the string Decrypt trims
 * trailing null characters instead.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Core.CoreUtils
{
    public class DataCipher 
    {
        private string password;
        private string salt;
        private string iv;
        private ICryptoTransform encryptor;
        private ICryptoTransform decryptor;

        public DataCipher(string password, string salt, string iv)
        {   
            this.password = password;
            this.salt = salt;
            this.iv = iv;

            // PBKDF2 turns the password and ASCII salt into 32 bytes, a 256-bit key; the IV's
            // ASCII bytes must fill one 16-byte block.
            var key = new Rfc2898DeriveBytes(this.password, Encoding.ASCII.GetBytes(this.salt)).GetBytes(32);
            this.encryptor = new RijndaelManaged {Mode = CipherMode.CBC, Padding = PaddingMode.Zeros}
                .CreateEncryptor(key, Encoding.ASCII.GetBytes(this.iv));
            this.decryptor = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.None }
                .CreateDecryptor(key, Encoding.ASCII.GetBytes(this.iv));
        }

        //http://www.codeproject.com/Tips/145469/AES-Encryption-and-Decryption-using-No-Padding-and
        public string Encrypt(string plainText)
        {
            // Null or empty input gives an empty string; five UTF-8 bytes pad to one 16-byte
            // block, which encodes as 24 Base64 characters.
            return string.IsNullOrEmpty(plainText) ? "" : System.Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plainText)));
        }

        public byte[] Encrypt(byte[] data)
        {
            byte[] encryptedByteArr;

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, this.encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                    cryptoStream.FlushFinalBlock();
                    cryptoStream.Close();
                    encryptedByteArr = memoryStream.ToArray();
                    memoryStream.Close();
                }
            }
            return encryptedByteArr;
        }

        public string Decrypt(string encryptedText)
        {
            byte[] encryptedData = System.Convert.FromBase64String(encryptedText);
            byte[] plainData = Decrypt(encryptedData);
            // This also removes null characters that ended the original text.
            return Encoding.UTF8.GetString(plainData, 0, plainData.Length).TrimEnd("\0".ToCharArray());
        }

        public byte[] Decrypt(byte[] data)
        {
            var memoryStream = new MemoryStream(data);
            var cryptoStream = new CryptoStream(memoryStream, this.decryptor, CryptoStreamMode.Read);
            // Without padding the plaintext is as long as the ciphertext, zero padding included.
            var plainData = new byte[data.Length];
            cryptoStream.Read(plainData, 0, plainData.Length);
            memoryStream.Close();
            cryptoStream.Close();
            return plainData;
        }
    }
}
