// Stand-in for TrackableData's TrackableDictionaryTracker<TKey,TValue>: records Add/Modify/Remove per key and replays them on another dictionary.
using System.Collections.Generic;

namespace TrackableData
{
    public enum TrackableDictionaryOperation
    {
        None = 0,
        Add = 1,
        Remove = 2,
        Modify = 3,
    }

    public class TrackableDictionaryTracker<TKey, TValue> : ITracker<IDictionary<TKey, TValue>>
    {
        public class Change
        {
            public TrackableDictionaryOperation Operation;
            public TValue OldValue;
            public TValue NewValue;
        }

        public readonly Dictionary<TKey, Change> ChangeMap = new Dictionary<TKey, Change>();

        public bool HasChange
        {
            get { return ChangeMap.Count > 0; }
        }

        public void TrackAdd(TKey key, TValue newValue)
        {
            Change change;
            if (ChangeMap.TryGetValue(key, out change) && change.Operation == TrackableDictionaryOperation.Remove)
            {
                change.Operation = TrackableDictionaryOperation.Modify;
                change.NewValue = newValue;
            }
            else
            {
                ChangeMap[key] = new Change { Operation = TrackableDictionaryOperation.Add, NewValue = newValue };
            }
        }

        public void TrackModify(TKey key, TValue oldValue, TValue newValue)
        {
            Change change;
            if (ChangeMap.TryGetValue(key, out change))
                change.NewValue = newValue;
            else
                ChangeMap.Add(key, new Change { Operation = TrackableDictionaryOperation.Modify, OldValue = oldValue, NewValue = newValue });
        }

        public void TrackRemove(TKey key, TValue oldValue)
        {
            Change change;
            if (!ChangeMap.TryGetValue(key, out change))
            {
                ChangeMap.Add(key, new Change { Operation = TrackableDictionaryOperation.Remove, OldValue = oldValue });
            }
            else if (change.Operation == TrackableDictionaryOperation.Add)
            {
                ChangeMap.Remove(key);
            }
            else
            {
                change.Operation = TrackableDictionaryOperation.Remove;
                change.NewValue = default(TValue);
            }
        }

        public void ApplyTo(IDictionary<TKey, TValue> dictionary)
        {
            foreach (var pair in ChangeMap)
            {
                switch (pair.Value.Operation)
                {
                    case TrackableDictionaryOperation.Add:
                    case TrackableDictionaryOperation.Modify:
                        dictionary[pair.Key] = pair.Value.NewValue;
                        break;
                    case TrackableDictionaryOperation.Remove:
                        dictionary.Remove(pair.Key);
                        break;
                }
            }
        }

        public void Clear()
        {
            ChangeMap.Clear();
        }
    }
}
