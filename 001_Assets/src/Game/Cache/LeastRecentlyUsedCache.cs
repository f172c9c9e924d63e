/*
 * A dictionary maps each key to its node in a linked list kept from most to least recently used;
 * reading and setting both move the entry to the front, and Set trims from the back until the
 * count fits.
 */
using System.Collections.Generic;

// Keeps at most Capacity entries; setting one more drops the entry used longest ago.
public class LeastRecentlyUsedCache<TKey, TValue>
{
    readonly int _capacity;
    readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> _map = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
    readonly LinkedList<KeyValuePair<TKey, TValue>> _order = new LinkedList<KeyValuePair<TKey, TValue>>();

    public LeastRecentlyUsedCache(int capacity)
    {
        // Zero or a negative capacity becomes 1, so the entry just set always survives the trim.
        _capacity = capacity > 0 ? capacity : 1;
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        LinkedListNode<KeyValuePair<TKey, TValue>> node;
        if (key != null && _map.TryGetValue(key, out node))
        {
            _order.Remove(node);
            _order.AddFirst(node);
            value = node.Value.Value;
            return true;
        }
        value = default(TValue);
        return false;
    }

    public void Set(TKey key, TValue value)
    {
        LinkedListNode<KeyValuePair<TKey, TValue>> node;
        if (_map.TryGetValue(key, out node))
            _order.Remove(node);
        node = _order.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
        _map[key] = node;
        // Replacing a key keeps the count the same, so only a new key trims: with capacity 2
        // holding A then B, setting C drops A.
        while (_map.Count > _capacity)
        {
            var last = _order.Last;
            _order.RemoveLast();
            _map.Remove(last.Value.Key);
        }
    }
}
