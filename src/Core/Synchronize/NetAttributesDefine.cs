/*
 * Declares data-free marker attributes: one for classes and structs and three (int, long, vector)
 * for properties and fields, all sharing one base.
 */
using System;

namespace Core.Synchronize
{
    /// <summary>
    /// Shared base, so a lookup for this type also matches every derived marker.
    /// </summary>
    public class SynchronizeBasicAcctributes : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class SynchronizeClassAttributes : SynchronizeBasicAcctributes
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SynchronizeIntAcctributes : SynchronizeBasicAcctributes
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SynchronizeLongAcctributes : SynchronizeBasicAcctributes
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SynchronizeVectorAcctributes : SynchronizeBasicAcctributes
    {
    }
}
