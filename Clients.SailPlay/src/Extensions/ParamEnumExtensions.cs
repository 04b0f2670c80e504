/*
 * Reads the EnumMemberAttribute.Value of an enum value, which gives the parameter name used on the
 * wire. It returns null when the value matches no named member, such as an undefined number or a
 * flags combination, and also when that member has no attribute.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Clients.SailPlay.Extensions
{
    public static class ParamEnumExtensions
    {
        public static string GetParamName(this Enum value)
        {
            var type = value.GetType();
            var name = Enum.GetName(type, value);
            if (name != null)
            {
                var field = type.GetField(name);
                if (field != null)
                {
                    var enumAttr = Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute)) as EnumMemberAttribute;
                    if (enumAttr != null)
                    {
                        return enumAttr.Value;
                    }
                }
            }
            return null;
        }
    }
}
