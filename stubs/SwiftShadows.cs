// Stand-in for IxdaRen SwiftShadows: SwiftShadow is a plain component (no shadows are drawn);
// ExposedDictionary is a Dictionary.
using System.Collections.Generic;
using UnityEngine;

namespace IxdaRen.SwiftShadows
{
    public class SwiftShadow : MonoBehaviour { }
}

namespace IxdaRen.SwiftShadows.Internal
{
    public class ExposedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public ExposedDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }
    }
}
