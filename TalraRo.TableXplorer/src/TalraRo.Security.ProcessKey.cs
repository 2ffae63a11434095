using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Derives a per-assembly 64-bit key once and keeps it only in encrypted form between calls.
/// </summary>
internal static class LicenseGuard {
    private static readonly TeaCipher cachedKey = new TeaCipher();
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long GetAssemblyChecksum() {
        // Callers from another assembly, or whose stack check fails, get 0 instead of the key.
        if (Assembly.GetCallingAssembly() != typeof(LicenseGuard).Assembly || !IsCallerTrusted()) {
            return 0L;
        }
        // The lock makes the first computation and its store happen once even with concurrent
        // callers.
        lock (cachedKey) {
            long key = cachedKey.Decrypt();
            // The cipher is built holding an encrypted 0, so 0 here means the key has not been
            // computed yet.
            if (key == 0L) {
                Assembly assembly = Assembly.GetExecutingAssembly();
                List<byte> bytes = new List<byte>();
                AssemblyName assemblyName;
                try {
                    assemblyName = assembly.GetName();
                } catch {
                    assemblyName = new AssemblyName(assembly.FullName);
                }
                byte[] publicKeyToken = assemblyName.GetPublicKeyToken();
                // Unsigned assemblies have no public key token, so only the name and token bytes
                // feed the hash.
                if (publicKeyToken != null && publicKeyToken.Length > 0) {
                    bytes.AddRange(publicKeyToken);
                }
                bytes.AddRange(Encoding.Unicode.GetBytes(assemblyName.Name));
                int typeToken = GetMetadataToken(typeof(LicenseGuard));
                int seed = HashSeedFive.ComputeSeedFive();
                // The type token and seed bytes are interleaved in this exact order; reordering
                // changes the resulting key.
                bytes.Add((byte)(typeToken >> 24));
                bytes.Add((byte)(seed >> 16));
                bytes.Add((byte)(typeToken >> 8));
                bytes.Add((byte)seed);
                bytes.Add((byte)(typeToken >> 16));
                bytes.Add((byte)(seed >> 8));
                bytes.Add((byte)typeToken);
                bytes.Add((byte)(seed >> 24));
                ulong hash = 0ul;
                for (int index = 0; index < bytes.Count; index++) {
                    hash += bytes[index];
                    hash += hash << 20;
                    hash ^= hash >> 12;
                    // Each input byte is cleared once it has been mixed in.
                    bytes[index] = 0;
                }
                // Final mixing steps spread the accumulated bits across the whole 64-bit value.
                hash += hash << 6;
                hash ^= hash >> 22;
                hash += hash << 30;
                key = (long)hash;
                key ^= -8488831960454734210L;
                // Only the encrypted form is kept in the fields; each call decrypts it again.
                cachedKey.Encrypt(key);
            }
            return key;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCallerTrusted() {
        return IsCalledFromOwnAssembly();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCalledFromOwnAssembly() {
        StackTrace stackTrace = new StackTrace();
        // Frame 3 skips this method, IsCallerTrusted and the method that called it, so the check
        // applies to that method's caller.
        StackFrame frame = stackTrace.GetFrame(3);
        MethodBase method = frame == null ? null : frame.GetMethod();
        Type declaringType = method == null ? null : method.DeclaringType;
        // A frame declared by RuntimeMethodHandle indicates a reflection call, which is rejected.
        if (declaringType == typeof(RuntimeMethodHandle)) {
            return false;
        }
        if (declaringType == null) {
            return false;
        }
        if (declaringType.Assembly != typeof(LicenseGuard).Assembly) {
            return false;
        }
        return true;
    }
    private static int GetMetadataToken(Type type) {
        return type.MetadataToken;
    }
    private sealed class HashSeedOne {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedOne() {
            return HashMixer.CombineXor(GetMetadataToken(typeof(HashSeedOne)), HashMixer.CombineMixed(HashMixer.CombineSubtract(GetMetadataToken(typeof(HashSeedTwo)), GetMetadataToken(typeof(HashSeedFive))), HashMixer.CombineMixed(GetMetadataToken(typeof(HashSeedSix)) ^ unchecked(-~~-~-~-~-2074489010), HashSeedTwo.ComputeSeedTwo())));
        }
    }
    private sealed class HashSeedTwo {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedTwo() {
            return HashMixer.CombineSubtract(HashMixer.CombineSubtract(HashSeedSix.ComputeSeedSix(), HashMixer.CombineXor(GetMetadataToken(typeof(HashSeedTwo)), HashSeedFour.ComputeSeedFour())), GetMetadataToken(typeof(HashSeedOne)));
        }
    }
    private sealed class HashSeedThree {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedThree() {
            return HashMixer.CombineMixed(GetMetadataToken(typeof(HashSeedThree)), HashMixer.CombineXor(GetMetadataToken(typeof(HashSeedFive)), HashMixer.CombineSubtract(GetMetadataToken(typeof(HashSeedFour)), HashMixer.CombineMixed(GetMetadataToken(typeof(HashSeedSix)), HashMixer.CombineXor(GetMetadataToken(typeof(HashSeedTwo)), GetMetadataToken(typeof(HashSeedOne)))))));
        }
    }
    private sealed class HashSeedFour {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedFour() {
            return HashMixer.CombineXor(GetMetadataToken(typeof(HashSeedSix)), GetMetadataToken(typeof(HashSeedThree)) ^ HashMixer.CombineSubtract(GetMetadataToken(typeof(HashSeedFour)), HashMixer.CombineMixed(GetMetadataToken(typeof(HashSeedOne)), HashSeedThree.ComputeSeedThree())));
        }
    }
    /// <summary>
    /// All three combiners rely on int arithmetic wrapping; in a checked context the additions and
    /// subtractions could overflow.
    /// </summary>
    private static class HashMixer {
        internal static int CombineXor(int left, int right) {
            return left ^ right - ~unchecked(-(-~~-~-~-~1374392766));
        }
        internal static int CombineSubtract(int left, int right) {
            return unchecked(left - -~-~-~~-~-2079505746 ^ right + ~-(-~-~~-(-~~-1625237879)));
        }
        internal static int CombineMixed(int left, int right) {
            return left ^ (right - unchecked(-~~-~-~-~1861773617) ^ left - right);
        }
    }
    private sealed class HashSeedFive {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedFive() {
            return HashMixer.CombineMixed(HashMixer.CombineSubtract(GetMetadataToken(typeof(HashSeedFour)), HashMixer.CombineMixed(GetMetadataToken(typeof(HashSeedFive)), GetMetadataToken(typeof(HashSeedTwo)))), HashSeedOne.ComputeSeedOne());
        }
    }
    /// <summary>
    /// A 32-round block cipher over two 32-bit halves; Decrypt runs the Encrypt rounds in reverse
    /// order with the same four-word key.
    /// </summary>
    private sealed class TeaCipher {
        private int low;
        private int high;
        internal TeaCipher() {
            Encrypt(0L);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal long Decrypt() {
            // Callers from another assembly get a fixed non-zero value rather than the stored key.
            if (Assembly.GetCallingAssembly() != typeof(TeaCipher).Assembly) {
                return 2918384L;
            }
            if (!IsCallerTrusted()) {
                return 2918384L;
            }
            int[] key = new int[] { 0x01234567, 0x089ABCDE, 0x0FEDCBA9, 0x07654321 };
            int left = low;
            int right = high;
            int delta = ~unchecked(-~-(-~~-~1640531524));
            int sum = unchecked(-~~-~-(-~-~~957401312));
            for (int round = 0; round != 32; round++) {
                right -= (left << 4 ^ left >> 5) + left ^ sum + key[sum >> 11 & 3];
                sum -= delta;
                left -= (right << 4 ^ right >> 5) + right ^ sum + key[sum & 3];
            }
            for (int index = 0; index != 4; index++) {
                // The local key array is cleared after each use.
                key[index] = 0;
            }
            // The high 32 bits come from the second half and the low 32 bits from the first,
            // mirroring how Encrypt splits the value.
            ulong result = (ulong)right << 32;
            result |= (uint)left;
            return (long)result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Encrypt(long value) {
            if (Assembly.GetCallingAssembly() != typeof(TeaCipher).Assembly) {
                // Foreign callers leave the stored value unchanged.
                return;
            }
            if (!IsCallerTrusted()) {
                return;
            }
            int[] key = new int[] { 0x01234567, 0x089ABCDE, 0x0FEDCBA9, 0x07654321 };
            int delta = unchecked(-~~-~-(-~-~~1640531527));
            int left = (int)value;
            int right = (int)(value >> 32);
            int sum = 0;
            for (int round = 0; round != 32; round++) {
                left += (right << 4 ^ right >> 5) + right ^ sum + key[sum & 3];
                sum += delta;
                right += (left << 4 ^ left >> 5) + left ^ sum + key[sum >> 11 & 3];
            }
            for (int index = 0; index != 4; index++) {
                key[index] = 0;
            }
            low = left;
            high = right;
        }
    }
    private sealed class HashSeedSix {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedSix() {
            return unchecked(HashMixer.CombineMixed(HashMixer.CombineXor(HashSeedFour.ComputeSeedFour() ^ ~-(-~-~~-(-~~-527758446)), GetMetadataToken(typeof(HashSeedThree))), HashMixer.CombineSubtract(GetMetadataToken(typeof(HashSeedFive)) ^ GetMetadataToken(typeof(HashSeedOne)), -~~-(-~-~-~~-513379131))));
        }
    }
}
