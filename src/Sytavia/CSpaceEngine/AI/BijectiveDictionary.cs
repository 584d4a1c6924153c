using System.Collections.Generic;

namespace CSpaceEngine
{
    /// <summary>
    /// The tech tree's nodes by unit type; nothing reads it from the value side.
    /// </summary>
    public class BijectiveDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
