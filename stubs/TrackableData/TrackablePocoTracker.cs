// Stand-in for TrackableData's TrackablePocoTracker<T>: records property changes (old and new value) and sets them on another object.
using System.Collections.Generic;
using System.Reflection;

namespace TrackableData
{
    public class TrackablePocoTracker<T> : ITracker<T>
    {
        public class Change
        {
            public object OldValue;
            public object NewValue;
        }

        public readonly Dictionary<PropertyInfo, Change> ChangeMap = new Dictionary<PropertyInfo, Change>();

        public bool HasChange
        {
            get { return ChangeMap.Count > 0; }
        }

        public void TrackPropertyChange(PropertyInfo property, object oldValue, object newValue)
        {
            Change change;
            if (ChangeMap.TryGetValue(property, out change))
            {
                if (Equals(change.OldValue, newValue))
                    ChangeMap.Remove(property);
                else
                    change.NewValue = newValue;
            }
            else if (!Equals(oldValue, newValue))
            {
                ChangeMap.Add(property, new Change { OldValue = oldValue, NewValue = newValue });
            }
        }

        public void ApplyTo(T trackable)
        {
            foreach (var pair in ChangeMap)
            {
                var property = pair.Key.DeclaringType.IsInstanceOfType(trackable)
                    ? pair.Key
                    : trackable.GetType().GetProperty(pair.Key.Name);
                property.SetValue(trackable, pair.Value.NewValue, null);
            }
        }

        public void Clear()
        {
            ChangeMap.Clear();
        }
    }
}
