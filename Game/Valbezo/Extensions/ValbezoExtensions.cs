/*
 * Extension methods that return true when a type equals, derives from or implements a target type,
 * given as generic argument or Type.
 */
using System ;

namespace Valbezo.Extensions
{
	public static class ValbezoExtensions
	{
        public static bool IsDerivedFromType<T>(this Type self)
        {
            return typeof(T).IsAssignableFrom(self);
        }

        public static bool IsDerivedFromType(this Type self, Type otherType)
        {
            return otherType.IsAssignableFrom(self);
        }
	}
} // namespace Valbezo.Extensions
