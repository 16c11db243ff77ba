// Stand-in for the Odin inspector: the LabelText attribute (a marker only).
using System;

namespace Sirenix.OdinInspector
{
    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text)
        {
        }
    }
}
