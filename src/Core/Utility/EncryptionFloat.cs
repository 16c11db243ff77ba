/*
 * Holds a float in memory only as a fixed-point long XORed with a random key, and rebuilds the
 * plain number on each read of Value. The Value setter scales the number by 10000, truncates it to
 * a long, draws a fresh key from a shared static Random and XORs the two. The getter XORs with the
 * same key and divides by the scale. Subscribers added with AddCallBack are told of each new value
 * after it is stored. Every operator goes through Value: comparisons return bool, division by an
 * int keeps an EncryptionFloat, and the other arithmetic results lose their fraction and come back
 * as EncryptionLong.
 */
using System;
using Bramevan.UTool;

namespace Core.Utility
{
    public struct EncryptionFloat : EncryptionBasic<float>, IFormattable
    {
        /// <summary>
        /// Key from the last Value set. Decrypt only gives back the stored number when this is the
        /// key Encryption drew for _value, and the Value setter writes both in one step.
        /// </summary>
        private long _key;
        /// <summary>
        /// Scaled value XORed with _key. In a default instance both fields are 0, so Value reads 0.
        /// </summary>
        private long _value;
        /// <summary>
        /// Fixed-point scale: four decimal digits survive a round trip, and the cast to long cuts
        /// off anything finer.
        /// </summary>
        private static float jingDu = 10000f;

        /// <summary>
        /// Static and seeded with 123, so every run draws the same key sequence. All
        /// EncryptionFloat instances share it, and it is separate from the Random in EncryptionInt.
        /// </summary>
        public static System.Random random = new System.Random(123);

        /// <summary>
        /// Delegates live on the struct, so a copy carries the subscribers present when it was
        /// copied. Instances built by the operators below start with none.
        /// </summary>
        private event Action<float> _callBack;

        public float Value
        {
            get => Decrypt(_value);
            // The value is stored first and subscribers are notified after, so a callback that
            // reads Value already sees the new number. An exception from a subscriber is logged
            // through LogTool and not rethrown, so the store still stands.
            set
            {
                _value = Encryption(value);
                try
                {
                    // Subscribers get the unscaled argument, which can differ from what Value
                    // later returns: setting 1.23456 passes 1.23456 here, while Value reads back
                    // 1.2345.
                    _callBack?.Invoke(value);
                }
                catch (Exception e)
                {
                    LogTool.Exception(e);
                }
            }
        }

        public void AddCallBack(Action<float> callBack)
        {
            _callBack += callBack;
        }

        public void RemoveCallBack(Action<float> callBack)
        {
            _callBack -= callBack;
        }


        public float Decrypt(long v)
        {
            // XOR with the same key restores the scaled long, then dividing by 10000 gives the
            // float: stored 12345 ^ key becomes 12345, which becomes 1.2345.
            return (v ^ _key) / jingDu;
        }

        public long Encryption(float v)
        {
            // The cast truncates toward zero: 1.23456 * 10000 ≈ 12345.6 becomes 12345, and
            // -0.00005 becomes 0.
            long scaled = (long)(v * jingDu);
            // Next(1, int.MaxValue) returns 1 to int.MaxValue - 1, so the key is never zero. It is
            // redrawn on every call, so the stored bits change even when the same number is set
            // again.
            _key = random.Next(1, int.MaxValue);
            return scaled ^ _key;
        }
        
        /// <summary>
        /// Goes through the Value setter, so the new instance gets its own key and has no
        /// callbacks.
        /// </summary>
        public static explicit operator EncryptionFloat(float value)
        {
            return new EncryptionFloat
            {
                Value = value
            };
        }

        /// <summary>
        /// The int becomes a float before scaling, so 3 is stored as 30000 XOR key.
        /// </summary>
        public static explicit operator EncryptionFloat(int value)
        {
            return new EncryptionFloat
            {
                Value = value
            };
        }
        
        /// <summary>
        /// Compares decrypted values, so two instances holding the same number under different keys
        /// are equal.
        /// </summary>
        public static bool operator ==(EncryptionFloat x, EncryptionFloat y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(EncryptionFloat x, EncryptionFloat y)
        {
            return !(x.Value == y.Value);
        }

        public static bool operator >(EncryptionFloat x, float y)
        {
            return x.Value > y;
        }

        public static bool operator <(EncryptionFloat x, float y)
        {
            return x.Value < y;
        }

        public static bool operator >(float x, EncryptionFloat y)
        {
            return x > y.Value;
        }

        public static bool operator <(float x, EncryptionFloat y)
        {
            return x < y.Value;
        }

        public static bool operator >(EncryptionFloat x, EncryptionFloat y)
        {
            return x.Value > y.Value;
        }

        public static bool operator <(EncryptionFloat x, EncryptionFloat y)
        {
            return x.Value < y.Value;
        }

        public static bool operator >=(int x, EncryptionFloat y)
        {
            return x >= y.Value;
        }

        public static bool operator <=(int x, EncryptionFloat y)
        {
            return x <= y.Value;
        }

        public static bool operator >=(float x, EncryptionFloat y)
        {
            return x >= y.Value;
        }

        public static bool operator <=(float x, EncryptionFloat y)
        {
            return x <= y.Value;
        }

        public static bool operator >=(EncryptionFloat x, int y)
        {
            return x.Value >= y;
        }

        public static bool operator <=(EncryptionFloat x, int y)
        {
            return x.Value <= y;
        }

        public static bool operator >=(EncryptionFloat x, float y)
        {
            return x.Value >= y;
        }

        public static bool operator <=(EncryptionFloat x, float y)
        {
            return x.Value <= y;
        }

        public static bool operator >=(EncryptionFloat x, EncryptionFloat y)
        {
            return x.Value >= y.Value;
        }

        public static bool operator <=(EncryptionFloat x, EncryptionFloat y)
        {
            return x.Value <= y.Value;
        }

        /// <summary>
        /// The only arithmetic result kept as EncryptionFloat, so the fraction survives: 7 / 2
        /// gives 3.5.
        /// </summary>
        public static EncryptionFloat operator /(EncryptionFloat x, int y)
        {
            return (EncryptionFloat)(x.Value / y);
        }

        /// <summary>
        /// The float quotient is truncated to long before conversion: 10 / 4.0 = 2.5 becomes 2.
        /// </summary>
        public static EncryptionLong operator /(int x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x / y.Value);
        }

        public static EncryptionLong operator /(EncryptionFloat x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x.Value / y.Value);
        }
        
        public static EncryptionLong operator *(int x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x * y.Value);
        }

        public static EncryptionLong operator *(EncryptionFloat x, int y)
        {
            return (EncryptionLong)(long)(x.Value * y);
        }
        
        public static EncryptionLong operator *(long x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x * y.Value);
        }

        public static EncryptionLong operator *(EncryptionFloat x, long y)
        {
            return (EncryptionLong)(long)(x.Value * y);
        }
        
        /// <summary>
        /// Product of the decrypted values with the fraction dropped: 1.5 * 2.5 = 3.75 becomes 3.
        /// </summary>
        public static EncryptionLong operator *(EncryptionFloat x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x.Value * y.Value);
        }
        
        /// <summary>
        /// Sums follow the same pattern: 2.7 + 1 = 3.7 becomes 3, and the cast toward zero turns
        /// -3.7 into -3.
        /// </summary>
        public static EncryptionLong operator +(int x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x + y.Value);
        }

        public static EncryptionLong operator +(EncryptionFloat x, int y)
        {
            return (EncryptionLong)(long)(x.Value + y);
        }
        
        public static EncryptionLong operator +(long x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x + y.Value);
        }

        public static EncryptionLong operator +(EncryptionFloat x, long y)
        {
            return (EncryptionLong)(long)(x.Value + y);
        }
        
        
        public static EncryptionLong operator +(EncryptionFloat x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x.Value + y.Value);
        }

        /// <summary>
        /// Differences are truncated as well: 5 - 1.5 = 3.5 becomes 3.
        /// </summary>
        public static EncryptionLong operator -(int x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x - y.Value);
        }

        public static EncryptionLong operator -(EncryptionFloat x, int y)
        {
            return (EncryptionLong)(long)(x.Value - y);
        }
        
        public static EncryptionLong operator -(long x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x - y.Value);
        }

        public static EncryptionLong operator -(EncryptionFloat x, long y)
        {
            return (EncryptionLong)(long)(x.Value - y);
        }

        public static EncryptionLong operator -(EncryptionFloat x, EncryptionFloat y)
        {
            return (EncryptionLong)(long)(x.Value - y.Value);
        }

        /// <summary>
        /// Formats the decrypted value, so the output shows at most the four decimals the scale
        /// keeps.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Value.ToString(format, formatProvider);
        }
    }
}
