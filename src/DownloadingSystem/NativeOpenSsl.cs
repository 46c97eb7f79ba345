/*
 * Wraps a native library that generates a key pair, exports its public key, requests video
 * metadata with that key, and frees it. The handle from GenerateKey is passed to the other native
 * calls and released with FreeKey. GetPublicKey is the only managed logic: it checks the handle,
 * lets the native side fill a buffer, and turns that buffer into a string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LantaVia.DownloadingSystem
{
    public static class NativeOpenSsl
    {
        // Generate key pair
        [DllImport("OpenSslLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GenerateKey();

        // Free the key
        [DllImport("OpenSslLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void FreeKey(IntPtr key);

        // Extract public key as hex string
        [DllImport("OpenSslLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPublicKeyHex(IntPtr key, byte[] outHex, int bufferSize);

        public static string GetPublicKey(IntPtr key)
        {
            // A zero handle is taken to mean GenerateKey failed, so this check runs before any
            // native call; a zero return from the export also means failure.
            if (key == IntPtr.Zero)
                throw new Exception("Key generation failed.");

            byte[] buffer = new byte[2048];
            int result = GetPublicKeyHex(key, buffer, buffer.Length);
            if (result == 0)
                throw new Exception("Failed to extract public key");

            // The whole 2048-byte buffer is decoded as ASCII, so the zero padding after the key
            // text is trimmed off.
            string pem = Encoding.ASCII.GetString(buffer).TrimEnd('\0');
            return pem;
        }

        // Get metadata response using key-exchange
        [DllImport("OpenSslLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetVideoMetadata(IntPtr key, string spk, string iv, string text);
    }
}
