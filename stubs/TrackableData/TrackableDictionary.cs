// Stand-in for TrackableData's TrackableDictionary<TKey,TValue>: a dictionary that reports each Add/Modify/Remove to its tracker, if it has one.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TrackableData
{
    public class TrackableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, ITrackable<IDictionary<TKey, TValue>>
    {
        readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        public TrackableDictionaryTracker<TKey, TValue> Tracker { get; set; }

        public bool Changed
        {
            get { return Tracker != null && Tracker.HasChange; }
        }

        ITracker ITrackable.Tracker
        {
            get { return Tracker; }
            set { Tracker = (TrackableDictionaryTracker<TKey, TValue>)value; }
        }

        ITracker<IDictionary<TKey, TValue>> ITrackable<IDictionary<TKey, TValue>>.Tracker
        {
            get { return Tracker; }
            set { Tracker = (TrackableDictionaryTracker<TKey, TValue>)value; }
        }

        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            set
            {
                TValue oldValue;
                if (_dictionary.TryGetValue(key, out oldValue))
                {
                    if (Tracker != null)
                        Tracker.TrackModify(key, oldValue, value);
                }
                else if (Tracker != null)
                {
                    Tracker.TrackAdd(key, value);
                }
                _dictionary[key] = value;
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get { return _dictionary.Keys; }
        }

        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get { return _dictionary.Values; }
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys
        {
            get { return _dictionary.Keys; }
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values
        {
            get { return _dictionary.Values; }
        }

        public int Count
        {
            get { return _dictionary.Count; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            _dictionary.Add(key, value);
            if (Tracker != null)
                Tracker.TrackAdd(key, value);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public TValue AddOrUpdate(TKey key, Func<TKey, TValue> addValueFactory, Func<TKey, TValue, TValue> updateValueFactory)
        {
            TValue value;
            value = _dictionary.TryGetValue(key, out value) ? updateValueFactory(key, value) : addValueFactory(key);
            this[key] = value;
            return value;
        }

        public bool Remove(TKey key)
        {
            TValue oldValue;
            if (!_dictionary.TryGetValue(key, out oldValue))
                return false;
            _dictionary.Remove(key);
            if (Tracker != null)
                Tracker.TrackRemove(key, oldValue);
            return true;
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            if (Tracker != null)
            {
                foreach (var pair in _dictionary)
                    Tracker.TrackRemove(pair.Key, pair.Value);
            }
            _dictionary.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, arrayIndex);
        }

        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }
    }
}
