// Stand-in for Unity 4 Microsoft.Practices.Unity.Utility.Pair (not served by any registry): an immutable two-value holder.
namespace Microsoft.Practices.Unity.Utility
{
    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; }

        public TSecond Second { get; }
    }

    public static class Pair
    {
        public static Pair<TFirst, TSecond> Make<TFirst, TSecond>(TFirst first, TSecond second)
        {
            return new Pair<TFirst, TSecond>(first, second);
        }
    }
}
