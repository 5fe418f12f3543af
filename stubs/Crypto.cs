/* Stand-in for the web runtime's encryption: AES-128-CBC with PKCS7 padding, the key as
   32 hex digits, a random IV written before the ciphertext, all in Base64. */
using System;
using System.Security.Cryptography;
using System.Text;
namespace GeneXus.Encryption {
   public static class Crypto
   {
      static readonly string serverKey = GetEncryptionKey( );

      public static string GetEncryptionKey( ) => Convert.ToHexString( RandomNumberGenerator.GetBytes( 16 ) );

      public static string GetServerKey( ) => serverKey;

      public static string Encrypt64( string text, string key )
      {
         using Aes aes = Aes.Create( );
         aes.Key = Convert.FromHexString( key );
         byte[] iv = RandomNumberGenerator.GetBytes( 16 );
         return Convert.ToBase64String( [.. iv, .. aes.EncryptCbc( Encoding.UTF8.GetBytes( text ), iv )] );
      }

      /* "" when the text or the key does not decrypt. */
      public static string Decrypt64( string text, string key )
      {
         try
         {
            byte[] data = Convert.FromBase64String( text );
            using Aes aes = Aes.Create( );
            aes.Key = Convert.FromHexString( key );
            return Encoding.UTF8.GetString( aes.DecryptCbc( data.AsSpan( 16 ), data.AsSpan( 0, 16 ) ) );
         }
         catch ( Exception )
         {
            return "";
         }
      }
   }
}
