/*
 * Reference-count helpers for IRefCounter: Retain increments the count, and Release decrements it
 * and disposes the object.
 */
namespace CalvaLor
{
    public static class ExtendRefCounter
    {
        public static void Retain(this IRefCounter t)
        {
            t.RefCount++;
        }

        public static void Release(this IRefCounter t)
        {
            t.RefCount--;
            // Dispose runs only on the decrement that lands exactly on zero, for example from 1 to
            // 0.
            if (t.RefCount == 0)
            {
                t.Dispose();
            }
        }
    }
}
