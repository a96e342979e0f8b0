using System;

namespace Melverix
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Returns the index of the first element equal to value, or -1 when there is none.
        /// </summary>
        public static int findIndex(this int[] array, int value)
        {
            return Array.IndexOf(array, value);
        }
    }
}
