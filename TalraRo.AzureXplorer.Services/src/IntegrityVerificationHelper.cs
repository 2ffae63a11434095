/*
 * Computes the Base64 MD5 hash of a byte range of a stream, reading it in 4096-byte chunks.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace TalraRo.AzureXplorer.Services
{
    internal static class IntegrityVerificationHelper
    {
        /// <summary>
        /// Requires a seekable stream, since it sets Position to offset. Afterwards the stream is
        /// left just past the bytes it read.
        /// </summary>
        public static string ComputeHash(Stream stream, long offset, long length)
        {
            stream.Position = offset;

            return ComputeHashImpl(stream, length);
        }

        private static string ComputeHashImpl(Stream stream, long length)
        {
            var remaining = length;
            var buffer = new byte[4096];

            using (var md5 = MD5.Create())
            {
                do
                {
                    // Each read asks for no more than what is left of the range, so bytes after
                    // offset + length are never hashed. For length 10000, the reads ask for 4096,
                    // 4096, then 1808.
                    var read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining));
                    if (read == 0) break;

                    md5.TransformBlock(buffer, 0, read, buffer, 0);
                    remaining -= read;
                } while (remaining > 0);

                // When the loop ends normally, remaining is 0, so this adds an empty final block
                // and only completes the hash.
                md5.TransformFinalBlock(new byte[remaining], 0, (int)remaining);

                return Convert.ToBase64String(md5.Hash);
            }
        }
    }
}
