/*
 * Runs a selector on a non-null value, otherwise returns default(U), or null for the nullable
 * form.
 */
using System;
namespace MelreVio.App.Core.Extensions
{
    public static class NullSafeGetExtension 
    {
        public static U Safe<T, U>(this T nullableObj, Func<T, U> propertyMember)
        {
            return
                nullableObj != null
                ? propertyMember(nullableObj)
                : default(U);
        }
		public static U? SafeNullable<T, U>(this T nullableObj, Func<T, U> propertyMember)
		where U: struct
		{
			return
				nullableObj != null
				? propertyMember(nullableObj)
				: default(U?);
		}
	}
}
