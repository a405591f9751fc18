/*
 * Dictionary whose indexer returns DefaultValue instead of throwing when a key is absent; reading
 * a missing key never adds it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DictionaryWithDefault<TKey, TValue> : Dictionary<TKey, TValue>
{
    TValue _default;
    public TValue DefaultValue { get { return _default; } set { _default = value; } }
  
    public DictionaryWithDefault()
        : base()
    {
    }

    public DictionaryWithDefault(TValue defaultValue)
        : base()
    {
        this._default = defaultValue;
    }

    /// <summary>
    /// Hides rather than overrides the base indexer, so through a Dictionary reference a missing
    /// key still throws.
    /// </summary>
    new public TValue this[TKey key]
    {
        get
        {
            TValue value;
            return TryGetValue(key, out value) ? value : _default;
        }
        set
        {
            base[key] = value;
        }
    }
}
