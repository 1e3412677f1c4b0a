/*
 * XORs each UTF-16 char of a string with one shared static key, so passing the output through
 * again restores the input.
 */
using UnityEngine;
using System.Text;

namespace SimpleXOREncryption
{
 public static class EncryptorDecryptor
 {

   // The encryption key, on a scale from 0 to 255
   public static int key = 129 ;

   // The encrypt/decrypt method
   public static string EncryptDecrypt ( string textToEncrypt )
   {
      StringBuilder inSb = new StringBuilder(textToEncrypt) ;

      StringBuilder outSb = new StringBuilder(textToEncrypt.Length) ;

      char c ;

      for ( int i = 0 ; i < textToEncrypt.Length ; i++ )
      {

        c = inSb[i] ;

        // With key 129, 'A' (65) becomes char 192, and 192 ^ 129 gives 65 again.
        c = (char)(c ^ key) ;
        outSb.Append(c) ;

      }

      return outSb.ToString() ;

   }

 }

}
