/*
 * Verifies RSA signatures against a public key using System.Numerics.BigInteger, reached entirely
 * through reflection. The constructor fixes the block length from the key size and loads
 * BigInteger from an assembly named with the core library's version, culture and public key token.
 * M(RSAParameters) must then set the modulus and exponent before any verification. M(data,
 * hashAlgorithm, signature) picks a DWM value from the hash type, hashes the data and calls
 * VerifyHash, which raises the signature to the exponent modulo the modulus and checks the result
 * against a PKCS #1 v1.5 signature block.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Security.Cryptography;

    internal class GWM : IDisposable
    {
        /// <summary>
        /// Numeric values are compared directly with a byte of the decoded block, so they must not
        /// change.
        /// </summary>
        internal enum DWM
        {
            M = 0,
            L = 1,
            O = 2,
            T = 4,
            S = 5,
            U = 6
        }

        private readonly int byteLength;
        private object modulus;
        private object exponent;
        private readonly Type bigIntegerType;
        private readonly ConstructorInfo bigIntegerConstructor;
        /// <summary>
        /// BigInteger 256, the base used to fold bytes into a number.
        /// </summary>
        private readonly object radix;
        public GWM(int keySize)
        {
            // Key size is in bits; e.g. 1024 gives a byteLength of 128, while 1020 throws.
            if (keySize % 8 != 0)
            {
                throw new ArgumentException();
            }
            this.byteLength = keySize / 8;
            AssemblyName coreName = typeof(string).Assembly.GetName();
            AssemblyName numericsName;
            Assembly numerics;
            numericsName = new AssemblyName("System.Numerics");
            numericsName.Version = coreName.Version;
            numericsName.CultureInfo = coreName.CultureInfo;
            numericsName.SetPublicKeyToken(coreName.GetPublicKeyToken());
            numerics = Assembly.Load(numericsName);
            this.bigIntegerType = numerics.GetType("System.Numerics.BigInteger", true);
            this.bigIntegerConstructor = this.bigIntegerType.GetConstructor(new Type[1]{typeof(int)});
            this.radix = this.bigIntegerConstructor.Invoke(new object[1]{256});
        }
        /// <summary>
        /// Expected bytes ahead of the hash in a 34-byte block tail; the 35-byte case uses
        /// Sha1DigestInfoPrefix instead.
        /// </summary>
        private static readonly byte[] DigestInfoPrefix = new byte[18] {48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 0, 5, 0, 4, 16};
        private static readonly byte[] Sha1DigestInfoPrefix = new byte[15] {48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20};
        public void M(System.Security.Cryptography.RSAParameters key)
        {
            this.modulus = this.ToBigInteger(key.Modulus);
            this.exponent = this.ToBigInteger(key.Exponent);
        }

        /// <summary>
        /// Reads the bytes as an unsigned big-endian number by repeating value = value * 256 + b;
        /// e.g. {1, 2} gives 258 and an empty sequence gives 0.
        /// </summary>
        private object ToBigInteger(IEnumerable<byte> bytes)
        {
            var value = bigIntegerConstructor.Invoke(new object[1] { 0 });
            foreach (byte b in bytes)
            {
                value = bigIntegerType.InvokeMember("Multiply", BindingFlags.InvokeMethod, null, null, new object[2] { value, radix });
                value = bigIntegerType.InvokeMember("Add", BindingFlags.InvokeMethod, null, null, new object[2] { value, bigIntegerConstructor.Invoke(new object[1] { b }) });
            }
            return value;
        }

        /// <summary>
        /// Precondition: block must be exactly byteLength bytes, else ArgumentException. The ModPow
        /// result is turned big-endian and left-padded with zeros, e.g. a 127-byte result for
        /// byteLength 128 lands at offsets 1 to 127 after one zero byte, so callers can check fixed
        /// positions.
        /// </summary>
        private byte[] ApplyPublicKey(byte[] block)
        {
            if (block.Length != this.byteLength)
            {
                throw new ArgumentException();
            }
            object value = this.ToBigInteger(block);
            value = this.bigIntegerType.InvokeMember("ModPow", BindingFlags.InvokeMethod, null, null, new object[3] { value, this.exponent, this.modulus });
            byte[] result = GWM.ToBigEndian((byte[])this.bigIntegerType.InvokeMember("ToByteArray", BindingFlags.InvokeMethod, null, value, new object[0]));
            int length = result.Length;
            if (length < this.byteLength)
            {
                byte[] padded = new byte[this.byteLength];
                Array.Copy(result, 0, padded, this.byteLength - length, length);
                return padded;
            }
            return result;
        }

        /// <summary>
        /// BigInteger.ToByteArray is little-endian, so bytes are copied last to first into a new
        /// array of the same length.
        /// </summary>
        private static byte[] ToBigEndian(byte[] littleEndian)
        {
            byte[] result = new byte[littleEndian.LongLength];
            int target = 0;
            int source = littleEndian.Length - 1;
            if (source >= 0)
            {
                byte top = littleEndian[source];
                if (top > 247)
                {
                    result[target] = (byte)(top - 240);
                    source--;
                    target++;
                }
            }
            while (source >= 0)
            {
                result[target] = littleEndian[source];
                source--;
                target++;
            }
            return result;
        }

        /// <summary>
        /// Returns false instead of throwing when the signature length is wrong. The decoded block
        /// must start 0x00 0x01, then 0xFF bytes up to a 0x00 separator; any other byte, or no
        /// separator before the last byte, fails. The tail length after the separator picks the
        /// check, e.g. 128 bytes with the separator at index 93 leave a 34-byte tail.
        /// </summary>
        private bool VerifyHash(byte[] hash, byte[] signature, GWM.DWM algorithm)
        {
            if (signature.Length != this.byteLength)
            {
                return false;
            }
            byte[] block = this.ApplyPublicKey(signature);
            if (block[0] != 0)
            {
                return false;
            }
            if (block[1] == 1)
            {
                int index = 2;
                while (index < block.Length - 1)
                {
                    byte current = block[index];
                    if (current == 0)
                    {
                        index++;
                        int remaining = block.Length - index;
                        if (remaining == 34)
                        {
                            // In a 34-byte tail the byte 13 positions in must equal the numeric
                            // DWM value; it is then zeroed in this local block before the whole
                            // tail is compared.
                            if (block[index + 13] == (byte)((int)algorithm))
                            {
                                block[index + 13] = 0;
                                return GWM.MatchesDigestInfo(block, index, remaining, hash, DigestInfoPrefix);
                            }
                            return false;
                        }
                        else if (remaining == 35)
                        {
                            // A 35-byte tail is accepted only for DWM.L and compared with
                            // Sha1DigestInfoPrefix.
                            if (algorithm == GWM.DWM.L)
                            {
                                return GWM.MatchesDigestInfo(block, index, remaining, hash, Sha1DigestInfoPrefix);
                            }
                            return false;
                        }
                        return false;
                    }
                    else if (current != 255)
                    {
                        return false;
                    }
                    index++;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the prefix at offset, then the following length - prefix.Length bytes with the
        /// start of hash; e.g. a 35-byte tail with the 15-byte prefix compares 20 hash bytes.
        /// </summary>
        private static bool MatchesDigestInfo(byte[] block, int offset, int length, byte[] hash, byte[] prefix)
        {
            int prefixLength = prefix.Length;
            return GWM.RangeEquals(block, offset, prefix, 0, prefixLength) && GWM.RangeEquals(block, offset + prefixLength, hash, 0, length - prefixLength);
        }

        /// <summary>
        /// Only instances of MD5CryptoServiceProvider, SHA1CryptoServiceProvider or SHA256Managed
        /// are accepted, mapping to DWM.S, L and U; any other hash algorithm throws
        /// ArgumentException.
        /// </summary>
        public bool M(byte[] data, HashAlgorithm hashAlgorithm, byte[] signature)
        {
            DWM algorithm;
            if (hashAlgorithm is MD5CryptoServiceProvider)
            {
                algorithm = DWM.S;
            }
            else if (hashAlgorithm is SHA1CryptoServiceProvider)
            {
                algorithm = DWM.L;
            }
            else if (hashAlgorithm is SHA256Managed)
            {
                algorithm = DWM.U;
            }
            else
            {
                throw new ArgumentException();
            }
            byte[] hash = hashAlgorithm.ComputeHash(data);
            return this.VerifyHash(hash, signature, algorithm);
        }

        /// <summary>
        /// Clears the modulus and exponent; the loaded BigInteger type and constructor stay.
        /// </summary>
        public virtual void Dispose()
        {
            this.modulus = null;
            this.exponent = null;
        }
        /// <summary>
        /// Compares count bytes one by one; a count of zero returns true. Callers must keep both
        /// ranges inside their arrays.
        /// </summary>
        private static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (first[firstOffset + i] != second[secondOffset + i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
