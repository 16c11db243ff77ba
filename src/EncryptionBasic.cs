/// <summary>
/// 加密数值接口
/// </summary>
public interface EncryptionBasic<T>
{
    T Value { get; set; }

    /// <summary>
    /// The encrypted form is always a long, whatever T is. Decrypt takes that long back to T.
    /// </summary>
    long Encryption(T v);

    T Decrypt(long v);
}
