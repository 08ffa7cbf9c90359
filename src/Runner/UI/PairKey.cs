using System.Collections.Generic;

namespace Runner.UI
{
    /// <summary>
    /// A pair used as a key: two pairs are equal when both of their values are equal, so
    /// HelpScripts.DistinctBy can keep users unique by two fields together.
    /// </summary>
    public class PairKey<T1, T2>
    {
        private readonly T1 first;
        private readonly T2 second;

        public PairKey(T1 first, T2 second)
        {
            this.first = first;
            this.second = second;
        }

        public override bool Equals(object obj)
        {
            PairKey<T1, T2> other = obj as PairKey<T1, T2>;
            return other != null
                && EqualityComparer<T1>.Default.Equals(first, other.first)
                && EqualityComparer<T2>.Default.Equals(second, other.second);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<T1>.Default.GetHashCode(first) * 31 + EqualityComparer<T2>.Default.GetHashCode(second);
        }
    }
}
