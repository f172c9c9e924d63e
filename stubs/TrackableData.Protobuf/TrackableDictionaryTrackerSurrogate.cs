// Stand-in for TrackableData.Protobuf's TrackableDictionaryTrackerSurrogate<TKey,TValue>: the wire form of a dictionary tracker (a list of operation, key, new value).
using System.Collections.Generic;
using ProtoBuf;

namespace TrackableData.Protobuf
{
    [ProtoContract]
    public class TrackableDictionaryTrackerSurrogate<TKey, TValue>
    {
        [ProtoContract]
        public class Change
        {
            [ProtoMember(1)]
            public TrackableDictionaryOperation Operation;
            [ProtoMember(2)]
            public TKey Key;
            [ProtoMember(3)]
            public TValue NewValue;
        }

        [ProtoMember(1)]
        public List<Change> ChangeList = new List<Change>();

        public static implicit operator TrackableDictionaryTrackerSurrogate<TKey, TValue>(TrackableDictionaryTracker<TKey, TValue> tracker)
        {
            if (tracker == null)
                return null;
            var surrogate = new TrackableDictionaryTrackerSurrogate<TKey, TValue>();
            foreach (var pair in tracker.ChangeMap)
                surrogate.ChangeList.Add(new Change { Operation = pair.Value.Operation, Key = pair.Key, NewValue = pair.Value.NewValue });
            return surrogate;
        }

        public static implicit operator TrackableDictionaryTracker<TKey, TValue>(TrackableDictionaryTrackerSurrogate<TKey, TValue> surrogate)
        {
            if (surrogate == null)
                return null;
            var tracker = new TrackableDictionaryTracker<TKey, TValue>();
            if (surrogate.ChangeList != null)
            {
                foreach (var change in surrogate.ChangeList)
                    tracker.ChangeMap[change.Key] = new TrackableDictionaryTracker<TKey, TValue>.Change { Operation = change.Operation, NewValue = change.NewValue };
            }
            return tracker;
        }
    }
}
