/*
 * Attribute that tags a method with a CustomMethodType; one method may carry several tags, each
 * with its own type.
 */
using System;

namespace Bramevan.Core
{
    [AttributeUsage(AttributeTargets.Method, 
        AllowMultiple = true)]
    public class CustomMethod: Attribute
    {
        public CustomMethodType CustomMethodType;

        public CustomMethod(CustomMethodType customMethodType)
        {
            this.CustomMethodType = customMethodType;
        }
    }
}
