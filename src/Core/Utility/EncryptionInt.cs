/*
 * Holds an int in memory only as its value XORed with a random key, and rebuilds the number on
 * each read of Value. The Value setter draws a fresh key from a shared static Random and XORs it
 * in. The getter XORs with the same key and casts back to int. Subscribers added with AddCallBack
 * are told of each new value after it is stored. Every operator goes through Value: arithmetic
 * returns a new EncryptionInt built by the explicit conversions, and string concatenation uses the
 * decrypted number.
 */
using System;
using Bramevan.UTool;

namespace Core.Utility
{
    public struct EncryptionInt : EncryptionBasic<int>, IFormattable
    {
        /// <summary>
        /// Key from the last Value set. It must match the key used to produce _value, and the
        /// setter assigns both in one step.
        /// </summary>
        private long _key;
        /// <summary>
        /// The int widened to long and XORed with _key. A default instance has both fields 0 and
        /// reads 0.
        /// </summary>
        private long _value;

        /// <summary>
        /// Seeded with 123, so key sequences repeat across runs. All EncryptionInt instances share
        /// it.
        /// </summary>
        public static System.Random random = new System.Random(123);

        /// <summary>
        /// Each struct copy holds its own delegate field, and results of the operators start with
        /// no subscribers.
        /// </summary>
        private event Action<int> _callBack;
        

        public int Value
        {
            get => Decrypt(_value);
            set
            {
                
                // The value is stored before subscribers are notified, so they see the new number
                // when reading Value. Exceptions they throw are logged through LogTool and not
                // rethrown.
                _value = Encryption(value);
                try
                {
                    _callBack?.Invoke(value);
                }
                catch (Exception e)
                {
                    LogTool.Exception(e);
                }
            }
        }

        public int Decrypt(long v)
        {
            // XOR is its own inverse: 5 stored under key 3 is 6, and 6 ^ 3 gives 5 again.
            return (int)(v ^ _key);
        }

        public long Encryption(int v)
        {
            // The key is 1 to int.MaxValue - 1 and is redrawn on each set, so repeating a number
            // still changes the stored bits.
            _key = random.Next(1, int.MaxValue);
            // The int is sign-extended to long before the XOR. Because the key is positive, a
            // negative value's upper bits stay set, and the cast in Decrypt recovers it.
            return v ^ _key;
        }
        
        public void AddCallBack(Action<int> callBack)
        {
            _callBack += callBack;
        }
        
        public void RemoveCallBack(Action<int> callBack)
        {
            _callBack -= callBack;
        }

        /// <summary>
        /// Casts to int before storing. The long overloads of *, + and - below reach the
        /// constructor through this conversion.
        /// </summary>
        public static explicit operator EncryptionInt(long value)
        {
            return new EncryptionInt
            {
                Value = (int)value
            };
        }

        public static explicit operator EncryptionInt(int value)
        {
            return new EncryptionInt
            {
                Value = value
            };
        }
        
        /// <summary>
        /// Compares decrypted numbers, so equal values under different keys are equal.
        /// </summary>
        public static bool operator ==(EncryptionInt x, EncryptionInt y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(EncryptionInt x, EncryptionInt y)
        {
            return !(x.Value == y.Value);
        }

        /// <summary>
        /// Against a float, the decrypted int is converted to float before comparing.
        /// </summary>
        public static bool operator >(EncryptionInt x, float y)
        {
            return x.Value > y;
        }

        public static bool operator <(EncryptionInt x, float y)
        {
            return x.Value < y;
        }

        public static bool operator >(float x, EncryptionInt y)
        {
            return x > y.Value;
        }

        public static bool operator <(float x, EncryptionInt y)
        {
            return x < y.Value;
        }

        public static bool operator >(EncryptionInt x, EncryptionInt y)
        {
            return x.Value > y.Value;
        }

        public static bool operator <(EncryptionInt x, EncryptionInt y)
        {
            return x.Value < y.Value;
        }

        public static bool operator >=(int x, EncryptionInt y)
        {
            return x >= y.Value;
        }

        public static bool operator <=(int x, EncryptionInt y)
        {
            return x <= y.Value;
        }

        public static bool operator >=(float x, EncryptionInt y)
        {
            return x >= y.Value;
        }

        public static bool operator <=(float x, EncryptionInt y)
        {
            return x <= y.Value;
        }

        public static bool operator >=(EncryptionInt x, int y)
        {
            return x.Value >= y;
        }

        public static bool operator <=(EncryptionInt x, int y)
        {
            return x.Value <= y;
        }

        public static bool operator >=(EncryptionInt x, float y)
        {
            return x.Value >= y;
        }

        public static bool operator <=(EncryptionInt x, float y)
        {
            return x.Value <= y;
        }

        public static bool operator >=(EncryptionInt x, EncryptionInt y)
        {
            return x.Value >= y.Value;
        }

        public static bool operator <=(EncryptionInt x, EncryptionInt y)
        {
            return x.Value <= y.Value;
        }

        /// <summary>
        /// Integer division: 7 / 2 gives 3, and a zero divisor throws DivideByZeroException.
        /// </summary>
        public static EncryptionInt operator /(EncryptionInt x, int y)
        {
            return (EncryptionInt)(x.Value / y);
        }

        public static EncryptionInt operator /(int x, EncryptionInt y)
        {
            return (EncryptionInt)(x / y.Value);
        }

        public static EncryptionInt operator /(EncryptionInt x, EncryptionInt y)
        {
            return (EncryptionInt)(x.Value / y.Value);
        }
        
        public static EncryptionInt operator *(int x, EncryptionInt y)
        {
            return (EncryptionInt)(x * y.Value);
        }

        public static EncryptionInt operator *(EncryptionInt x, int y)
        {
            return (EncryptionInt)(x.Value * y);
        }
        
        /// <summary>
        /// A long operand makes the product a long, which then goes through the
        /// long-to-EncryptionInt conversion.
        /// </summary>
        public static EncryptionInt operator *(long x, EncryptionInt y)
        {
            return (EncryptionInt)(x * y.Value);
        }

        public static EncryptionInt operator *(EncryptionInt x, long y)
        {
            return (EncryptionInt)(x.Value * y);
        }
        
        public static EncryptionInt operator *(EncryptionInt x, EncryptionInt y)
        {
            return (EncryptionInt)(x.Value * y.Value);
        }
        
        public static EncryptionInt operator +(int x, EncryptionInt y)
        {
            return (EncryptionInt)(x + y.Value);
        }

        public static EncryptionInt operator +(EncryptionInt x, int y)
        {
            return (EncryptionInt)(x.Value + y);
        }
        
        public static EncryptionInt operator +(long x, EncryptionInt y)
        {
            return (EncryptionInt)(x + y.Value);
        }
        
        /// <summary>
        /// Concatenates the decrypted number's default ToString: 5 + "x" gives "5x".
        /// </summary>
        public static string operator +(EncryptionInt x, string y)
        {
            return x.Value.ToString() + y;
        }
        
        public static string operator +(string x, EncryptionInt y)
        {
            return x + y.Value.ToString();
        }

        public static EncryptionInt operator +(EncryptionInt x, long y)
        {
            return (EncryptionInt)(x.Value + y);
        }
        
        /// <summary>
        /// Sum of two decrypted values, wrapped in a new instance with its own key.
        /// </summary>
        public static EncryptionInt operator +(EncryptionInt x, EncryptionInt y)
        {
            return (EncryptionInt)(x.Value + y.Value);
        }

        public static EncryptionInt operator -(int x, EncryptionInt y)
        {
            return (EncryptionInt)(x - y.Value);
        }

        public static EncryptionInt operator -(EncryptionInt x, int y)
        {
            return (EncryptionInt)(x.Value - y);
        }
        
        public static EncryptionInt operator -(long x, EncryptionInt y)
        {
            return (EncryptionInt)(x - y.Value);
        }

        public static EncryptionInt operator -(EncryptionInt x, long y)
        {
            return (EncryptionInt)(x.Value - y);
        }

        public static EncryptionInt operator -(EncryptionInt x, EncryptionInt y)
        {
            return (EncryptionInt)(x.Value - y.Value);
        }

        /// <summary>
        /// Formats the decrypted int with the given format and provider.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Value.ToString(format, formatProvider);
        }
    }
}
