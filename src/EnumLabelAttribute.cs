using UnityEngine;

/// <summary>
/// 使用此属性，可以将枚举通过文本显示，而不是枚举变量本身。还可以表示枚举变量前后顺序
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property
    , AllowMultiple = false
    , Inherited = true
)]
public class EnumLabelAttribute : PropertyAttribute
{
    /// <summary>
    /// 枚举变量的标签
    /// </summary>
    public string label;

    /// <summary>
    /// 枚举序号。这样你就可以让枚举变量一样显示，但顺序不同
    /// </summary>
    public int[] order = new int[] { };

    /// <summary>
    /// Optional extra text attached to the label. Empty by default.
    /// </summary>
    public string data = "";

    /// <summary>
    /// 枚举
    /// </summary>
    /// <param name="label">标签名</param>
    public EnumLabelAttribute(string label, string data = "" )
    {
        this.label = label;
        this.data = data;
    }

    /// <summary>
    /// 枚举
    /// </summary>
    /// <param name="label">标签名</param>
    /// <param name="order">序号</param>
    public EnumLabelAttribute(string label, string data = "", params int[] order)
    {
        // A call with only label and data binds to the first constructor, since C# prefers the
        // non-params form. order then stays the empty array, not null.
        this.label = label;
        this.order = order;
        this.data = data;
    }
}
