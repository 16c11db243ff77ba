/*
 * Marker attributes for classes: SystemBaseAttribute records the runtime type of each instance,
 * and ObjectSystemAttribute adds nothing beyond that.
 */
using System;

namespace Bramevan.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ObjectSystemAttribute : SystemBaseAttribute
    {
        public ObjectSystemAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SystemBaseAttribute : Attribute
    {
        public Type AttributeType { get; }

        public SystemBaseAttribute()
        {
            // GetType returns the runtime type, so an ObjectSystemAttribute instance reports
            // typeof(ObjectSystemAttribute), not the base type.
            this.AttributeType = this.GetType();
        }
    }
}
