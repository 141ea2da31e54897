using System;

namespace CydeBex
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs the action on the object and returns the same object, so it can be filled in
        /// within an expression.
        /// </summary>
        public static T Then<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }
    }
}
