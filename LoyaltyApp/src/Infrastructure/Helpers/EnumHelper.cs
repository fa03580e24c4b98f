using System;

namespace LoyaltyApp.Infrastructure.Helpers
{
    public static class EnumHelper
    {
        /// <summary>
        /// The attribute of type T on the enum member, or null when the member has none.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum value) where T : Attribute
        {
            var attributes = value.GetType().GetMember(value.ToString())[0].GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }
    }
}
