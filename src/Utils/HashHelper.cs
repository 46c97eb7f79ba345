using System;
using System.Security.Cryptography;
using System.Threading; // Add this for CancellationToken
using System.Threading.Tasks;

namespace LantaVia.Utils;

/// <summary>
/// Hex output is lowercase with no separators, e.g. 64 characters for SHA-256.
/// </summary>
public static class HashHelper
{
    /// <summary>
    /// Computes the SHA-256 hash of the file asynchronously.
    /// </summary>
    /// <param name="stream">The input stream to hash.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>The lowercase hexadecimal SHA-256 hash string.</returns>
    public static async Task<string> ComputeSha256HashAsync(Stream stream, CancellationToken cancellationToken)
    {
        using var sha256 = SHA256.Create();
        var buffer = new byte[81920]; // 80 KB buffer
        int bytesRead;

        // Ensure we start at the beginning for accurate hashing
        if (stream.CanSeek)
            stream.Position = 0;

        // Rewinds seekable streams first. A non-seekable stream is hashed from its current
        // position.
        while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
        {
            // Process chunks. TransformBlock processes the input block 
            // and can compute a hash on-the-fly if configured, 
            // but for async reading, we use it to update the hash state.
            sha256.TransformBlock(buffer, 0, bytesRead, null, 0);
        }

        sha256.TransformFinalBlock(Array.Empty<byte>(), 0, 0);

        return BitConverter.ToString(sha256.Hash)
                           .Replace("-", "")
                           .ToLowerInvariant();
    }

    /// <summary>
    /// Validates the stream against a provided SHA-256 hash string.
    /// </summary>
    public static async Task<bool> ValidateSha256Async(Stream stream, string expectedHash, CancellationToken cancellationToken)
    {
        string computedHash = await ComputeSha256HashAsync(stream, cancellationToken);
        // Case-insensitive, so an uppercase expected hash still matches.
        return string.Equals(computedHash, expectedHash, StringComparison.OrdinalIgnoreCase);
    }
}
