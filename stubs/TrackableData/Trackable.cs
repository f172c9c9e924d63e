// Stand-in for the TrackableData library's interfaces and attributes: trackable objects carry a tracker that records their changes.
using System;
using ProtoBuf;

namespace TrackableData
{
    public interface ITracker
    {
        bool HasChange { get; }
        void Clear();
    }

    public interface ITracker<T> : ITracker
    {
        void ApplyTo(T trackable);
    }

    public interface IContainerTracker<T> : ITracker<T>
    {
    }

    public interface ITrackable
    {
        bool Changed { get; }
        ITracker Tracker { get; set; }
    }

    public interface ITrackable<T> : ITrackable
    {
        new ITracker<T> Tracker { get; set; }
    }

    public interface ITrackablePoco<T> : ITrackable<T>
    {
    }

    public interface ITrackableContainer<T> : ITrackable<T>
    {
        new IContainerTracker<T> Tracker { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TrackablePropertyAttribute : Attribute
    {
        public string[] Parameters { get; private set; }

        public TrackablePropertyAttribute(params string[] parameters)
        {
            Parameters = parameters;
        }
    }

    [ProtoContract]
    public class EnvelopedObject<T>
    {
        [ProtoMember(1)]
        public T Value;
    }
}
