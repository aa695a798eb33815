// Stand-in for Obviex.CipherLite: Dpapi hands on to ProtectedData with the entropy, and
// RandomPassword draws from a cryptographic random source. Only the members the project calls.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obviex.CipherLite
{
   public static class Dpapi
   {
      public enum KeyType { UserKey = 1, MachineKey = 2 }

      public static byte[] Encrypt(KeyType keyType, string entropy, string plainText)
      {
         return ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), Encoding.UTF8.GetBytes(entropy ?? string.Empty),
            keyType == KeyType.MachineKey ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
      }

      public static string Decrypt(byte[] cipherText, string entropy)
      {
         return Encoding.UTF8.GetString(ProtectedData.Unprotect(cipherText, Encoding.UTF8.GetBytes(entropy ?? string.Empty), DataProtectionScope.LocalMachine));
      }
   }

   public static class RandomPassword
   {
      const string Characters = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789!#$%&*+-=?@_";

      public static string Generate(int minLength, int maxLength)
      {
         if (minLength <= 0 || maxLength < minLength) throw new ArgumentException("invalid length range");
         using (var random = new RNGCryptoServiceProvider())
         {
            int length = minLength + Next(random, maxLength - minLength + 1);
            var password = new StringBuilder(length);
            for (int i = 0; i < length; i++) password.Append(Characters[Next(random, Characters.Length)]);
            return password.ToString();
         }
      }

      static int Next(RandomNumberGenerator random, int bound)
      {
         var bytes = new byte[4];
         random.GetBytes(bytes);
         return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)bound);
      }
   }
}
