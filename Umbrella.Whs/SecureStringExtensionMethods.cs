/*
 * Copies a SecureString into an ordinary managed string through a temporary BSTR, which the
 * finally block frees even when the copy throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

public static class SecureStringExtensionMethods
{
   public static string ToClrString(this SecureString s)
   {
      IntPtr ptr = Marshal.SecureStringToBSTR(s);
      try
      {
         return Marshal.PtrToStringBSTR(ptr);
      }
      finally
      {
         Marshal.FreeBSTR(ptr);
      }
   }
}
