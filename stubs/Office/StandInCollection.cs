// Shared by the Office host stand-ins (PowerPoint, Word, Excel): a collection counted from 1, the
// way Office's COM collections are indexed.
using System.Collections;
using System.Collections.Generic;

namespace OfficeStubs
{
    public class StandInCollection<T> : IEnumerable
    {
        /// <summary>The items in order; the host adds to this list.</summary>
        public readonly List<T> Items = new List<T>();

        public int Count { get { return Items.Count; } }

        /// <summary>1 is the first item.</summary>
        public T this[int Index] { get { return Items[Index - 1]; } }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }
}
