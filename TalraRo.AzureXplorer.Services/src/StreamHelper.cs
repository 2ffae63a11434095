/*
 * Copies between streams in 4096-byte steps in four forms. One is a plain copy; one reads a range
 * from a fixed source offset and pads a short source with zeros; two compute MD5 while copying and
 * compare it with an expected Base64 value. Progress callbacks receive the running byte count, and
 * returning true stops the copy early.
 */
namespace TalraRo.AzureXplorer.Services
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal static class StreamHelper
    {
        /// <summary>
        /// Copies until a read returns 0, with no progress, hashing or seeking.
        /// </summary>
        public static void CopyStream(Stream source, Stream destination)
        {
            byte[] buffer = new byte[4096];
            while (true)
            {
                int bytesRead = source.Read(buffer, 0, buffer.Length);
                if (bytesRead == 0)
                {
                    return;
                }

                destination.Write(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// Seeks the source before every read, so a source shared with other readers is
        /// repositioned each time. Each read asks for at most the bytes still owed; for example,
        /// length 5000 takes 4096, then 904.
        /// </summary>
        public static void CopyStream(Stream source, Stream destination, long offset, long length, Func<long, bool> progressCallback)
        {
            long bytesLeftToMove = length;
            byte[] buffer = new byte[4096];
            do
            {
                int count = 0;
                source.Position = offset;
                count = source.Read(buffer, 0, (int)Math.Min((long)buffer.Length, bytesLeftToMove));

                if (count == 0)
                {
                    break;
                }

                destination.Write(buffer, 0, count);
                bytesLeftToMove -= count;
                offset += count;

                // Stopping through the callback returns at once and skips the zero padding below.
                if (progressCallback != null && progressCallback(length - bytesLeftToMove))
                {
                    return;
                }
            }
            while (bytesLeftToMove > 0);

            // When the source ended early, zeros fill the rest so the destination receives exactly
            // length bytes, as a page write declared with a rounded length needs.
            if (bytesLeftToMove > 0)
            {
                buffer = new byte[bytesLeftToMove];
                destination.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Writes each buffer at offset + totalCopied under a lock on destination, so several
        /// callers can fill different regions of one shared destination. Returns -1 when cancelled,
        /// without checking the hash.
        /// </summary>
        public static long CopyStream(Stream source, Stream destination, long offset, string contentMD5, Func<long, bool> progressCallback)
        {
            long totalCopied = 0L;
            byte[] buffer = new byte[4096];
            MD5 hashAlgorithm = null;
            if (!string.IsNullOrEmpty(contentMD5))
            {
                hashAlgorithm = MD5.Create();
            }

            try
            {
                while (true)
                {
                    int bytesRead = source.Read(buffer, 0, buffer.Length);
                    if (bytesRead == 0)
                    {
                        break;
                    }

                    if (hashAlgorithm != null)
                    {
                        hashAlgorithm.TransformBlock(buffer, 0, bytesRead, buffer, 0);
                    }

                    lock (destination)
                    {
                        destination.Position = offset + totalCopied;
                        destination.Write(buffer, 0, bytesRead);
                    }

                    totalCopied += bytesRead;
                    if (progressCallback != null && progressCallback(totalCopied))
                    {
                        return -1L;
                    }
                }

                if (hashAlgorithm != null)
                {
                    hashAlgorithm.TransformFinalBlock(new byte[0], 0, 0);
                    // The Base64 digest is compared ordinally with contentMD5. A mismatch throws
                    // ServiceIntegrityCheckFailed after all the data has already been written.
                    if (string.CompareOrdinal(Convert.ToBase64String(hashAlgorithm.Hash), contentMD5) != 0)
                    {
                        throw new AzureClientException(AzureErrorCode.ServiceIntegrityCheckFailed, Properties.Resources.Error_IntegrityCheckFailed, System.Net.HttpStatusCode.BadRequest, null, null);
                    }
                }

                return totalCopied;
            }
            finally
            {
                if (hashAlgorithm != null)
                {
                    hashAlgorithm.Dispose();
                }
            }
        }

        /// <summary>
        /// Same as the offset form, but it writes in sequence at the destination's current
        /// position, without locking or seeking. An empty contentMD5 skips hashing.
        /// </summary>
        public static long CopyStream(Stream source, Stream destination, string contentMD5, Func<long, bool> progressCallback = null)
        {
            long totalCopied = 0L;
            byte[] buffer = new byte[4096];
            MD5 hashAlgorithm = null;
            if (!string.IsNullOrEmpty(contentMD5))
            {
                hashAlgorithm = MD5.Create();
            }
            try
            {
                while (true)
                {
                    int bytesRead = source.Read(buffer, 0, buffer.Length);
                    if (bytesRead == 0)
                    {
                        break;
                    }

                    if (hashAlgorithm != null)
                    {
                        hashAlgorithm.TransformBlock(buffer, 0, bytesRead, buffer, 0);
                    }

                    destination.Write(buffer, 0, bytesRead);
                    totalCopied += bytesRead;
                    if (progressCallback != null && progressCallback(totalCopied))
                    {
                        return -1L;
                    }
                }

                if (hashAlgorithm != null)
                {
                    hashAlgorithm.TransformFinalBlock(new byte[0], 0, 0);
                    if (string.CompareOrdinal(Convert.ToBase64String(hashAlgorithm.Hash), contentMD5) != 0)
                    {
                        throw new AzureClientException(AzureErrorCode.ServiceIntegrityCheckFailed, Properties.Resources.Error_IntegrityCheckFailed, System.Net.HttpStatusCode.BadRequest, null, null);
                    }
                }

                return totalCopied;
            }
            finally
            {
                if (hashAlgorithm != null)
                {
                    hashAlgorithm.Dispose();
                }
            }
        }
    }
}
