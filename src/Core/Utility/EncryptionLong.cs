/*
 * Wraps a long so memory holds only the value XORed with a key, and re-keys on every write. The
 * Value property is the single path in and out: the setter calls Encryption to pick a new key and
 * mask, and the getter calls Decrypt with the current key. Every operator reads Value from its
 * operands, computes on plain numbers and wraps the result through the explicit conversion, so
 * each result carries a fresh key. A default instance has key 0 and stored value 0, so it reads as
 * 0.
 */
namespace Core.Utility
{
    using System;
    
    public struct EncryptionLong : EncryptionBasic<long>, IFormattable
    {
        /// <summary>
        /// Shared by all instances and given a fixed seed, so the key sequence repeats identically
        /// from run to run.
        /// </summary>
        public static Random random = new Random(123);
        
        /// <summary>
        /// Key used to mask _value; it must stay paired with the _value written alongside it.
        /// </summary>
        private long _key;
        long _value;
        
        public long Value
        {
            get { return Decrypt(_value); }
            set { _value = Encryption(value); }
        }
        
        /// <summary>
        /// XOR is its own inverse: with key 3, a stored 6 gives 6 ^ 3 = 5.
        /// </summary>
        public long Decrypt(long v)
        {
            return v ^ _key;
        }

        /// <summary>
        /// Replaces _key before masking, so calling this outside the setter leaves the old _value
        /// decoding to a different number; the setter stores the result at once to keep the pair
        /// matched.
        /// </summary>
        public long Encryption(long v)
        {
            // The upper bound of Next is exclusive, so keys range from 1 to 2147483646 and mask
            // only the low 31 bits; the upper 32 bits of the long are stored unchanged.
            _key = random.Next(1, Int32.MaxValue);
            return v ^ _key;
        }
        
        public static explicit operator EncryptionLong(long value)
        {
            return new EncryptionLong { Value = value };
        }

        /// <summary>
        /// The int is widened to long before the setter masks it.
        /// </summary>
        public static explicit operator EncryptionLong(int value)
        {
            return new EncryptionLong { Value = value };
        }
        #region  =, ==,!=

        /// <summary>
        /// Compares decrypted values, so two instances holding the same number under different keys
        /// are equal.
        /// </summary>
        public static bool operator ==(EncryptionLong x, EncryptionLong y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(EncryptionLong x, EncryptionLong y)
        {
            return !(x.Value == y.Value);
        }
        #region  >, <

        /// <summary>
        /// The long is converted to float for the comparison, which can round values above 2^24.
        /// </summary>
        public static bool operator >(EncryptionLong x, float y)
        {
            return x.Value > y;
        }

        public static bool operator <(EncryptionLong x, float y)
        {
            return x.Value < y;
        }

        public static bool operator >(float x, EncryptionLong y)
        {
            return x > y.Value;
        }
        public static bool operator <(float x, EncryptionLong y)
        {
            return x < y.Value;
        }

        public static bool operator >(EncryptionLong x, EncryptionLong y)
        {
            return x.Value > y.Value;
        }

        public static bool operator <(EncryptionLong x, EncryptionLong y)
        {
            return x.Value < y.Value;
        }
        #endregion

        #region >=, <=
        public static bool operator >=(int x, EncryptionLong y)
        {
            return x >= y.Value;
        }
        public static bool operator <=(int x, EncryptionLong y)
        {
            return x <= y.Value;
        }

        public static bool operator >=(float x, EncryptionLong y)
        {
            return x >= y.Value;
        }
        public static bool operator <=(float x, EncryptionLong y)
        {
            return x <= y.Value;
        }

        public static bool operator >=(EncryptionLong x, int y)
        {
            return x.Value >= y;
        }

        public static bool operator <=(EncryptionLong x, int y)
        {
            return x.Value <= y;
        }
        public static bool operator >=(EncryptionLong x, float y)
        {
            return x.Value >= y;
        }

        public static bool operator <=(EncryptionLong x, float y)
        {
            return x.Value <= y;
        }

        public static bool operator >=(EncryptionLong x, EncryptionLong y)
        {
            return x.Value >= y.Value;
        }

        public static bool operator <=(EncryptionLong x, EncryptionLong y)
        {
            return x.Value <= y.Value;
        }
        #endregion
        #endregion

        #region /
        /// <summary>
        /// Integer division truncates toward zero, and a zero divisor throws DivideByZeroException
        /// before any wrapping.
        /// </summary>
        public static EncryptionLong operator /(EncryptionLong x, int y)
        {
            return (EncryptionLong)(x.Value / y);
        }

        public static EncryptionLong operator /(int x, EncryptionLong y)
        {
            return (EncryptionLong)(x / y.Value);
        }
        public static EncryptionLong operator /(EncryptionLong x, EncryptionLong y)
        {
            return (EncryptionLong)(x.Value / y.Value);
        }

        #endregion

        #region *

        /// <summary>
        /// The int operand is widened to long; overflow wraps in the default unchecked context.
        /// </summary>
        public static EncryptionLong operator *(int x, EncryptionLong y)
        {
            return (EncryptionLong)(x * y.Value);
        }
        public static EncryptionLong operator *(EncryptionLong x, int y)
        {
            return (EncryptionLong)(x.Value * y);
        }
        public static EncryptionLong operator *(long x, EncryptionLong y)
        {
            return (EncryptionLong)(x * y.Value);
        }

        public static EncryptionLong operator *(EncryptionLong x, long y)
        {
            return (EncryptionLong)(x.Value * y);
        }
        public static EncryptionLong operator *(EncryptionLong x, EncryptionLong y)
        {
            return (EncryptionLong)(x.Value * y.Value);
        }
        #endregion

        #region +

        public static EncryptionLong operator +(int x, EncryptionLong y)
        {
            return (EncryptionLong)(x + y.Value);
        }

        public static EncryptionLong operator +(EncryptionLong x, int y)
        {
            return (EncryptionLong)(x.Value + y);
        }
        public static EncryptionLong operator +(long x, EncryptionLong y)
        {
            return (EncryptionLong)(x + y.Value);
        }

        public static EncryptionLong operator +(EncryptionLong x, long y)
        {
            return (EncryptionLong)(x.Value + y);
        }

        public static EncryptionLong operator +(EncryptionLong x, EncryptionLong y)
        {
            return (EncryptionLong)(x.Value + y.Value);
        }

        /// <summary>
        /// Concatenates the default ToString text of the decrypted number, so the stored masked
        /// value never appears in the string.
        /// </summary>
        public static string operator +(EncryptionLong x, string y)
        {
            return x.Value.ToString() + y;
        }

        public static string operator +(string x, EncryptionLong y)
        {
            return x + y.Value.ToString();
        }
        #endregion

        #region -

        public static EncryptionLong operator -(int x, EncryptionLong y)
        {
            return (EncryptionLong)(x - y.Value);
        }

        public static EncryptionLong operator -(EncryptionLong x, int y)
        {
            return (EncryptionLong)(x.Value - y);
        }
        public static EncryptionLong operator -(long x, EncryptionLong y)
        {
            return (EncryptionLong)(x - y.Value);
        }

        public static EncryptionLong operator -(EncryptionLong x, long y)
        {
            return (EncryptionLong)(x.Value - y);
        }

        public static EncryptionLong operator -(EncryptionLong x, EncryptionLong y)
        {
            return (EncryptionLong)(x.Value - y.Value);
        }
        #endregion

        /// <summary>
        /// Formats the decrypted value with the caller's format and provider, for use in
        /// interpolation and String.Format.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Value.ToString(format, formatProvider);
        }
    }
}
