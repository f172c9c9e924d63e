/*
 * Keeps the server's clock on the client. Sync stores the server's SyncData together with the gap
 * between its SystemUtcNow and the local UTC clock. UtcNow rebuilds server time from the local
 * clock plus that gap, the shift offset and an optional speed-up scale. ServiceNow and
 * ToServiceTime add the service zone's base UTC offset to give wall-clock service times. Every
 * member that reads or writes the static state takes the same lock, so Sync on one thread and
 * reads on another see whole values.
 */
using System;
using ProtoBuf;

namespace Core.Utility
{
    // Service time: the server's clock as the client sees it, kept in step by the server's SyncData.
    public static class Clock
    {
        /// <summary>
        /// Serialized by protobuf-net under the member numbers. A default SystemUtcNow is treated
        /// by Sync as "no server time".
        /// </summary>
        [ProtoContract]
        public struct SyncData
        {
            [ProtoMember(1)] public DateTime SystemUtcNow;
            [ProtoMember(2)] public TimeSpan ShiftOffset;
            [ProtoMember(3)] public int Scale;
            [ProtoMember(4)] public DateTime ScaleOrigin;
            [ProtoMember(5)] public string ServiceTimeZoneId;
            [ProtoMember(6)] public TimeSpan ServiceTimeBaseUtcOffset;
        }

        static readonly object _lock = new object();
        static SyncData _data;
        static TimeSpan _serverOffset;

        public static SyncData Data
        {
            get { lock (_lock) return _data; }
        }

        // Takes the server's clock: its UTC now at sending, shift, scale and the service time zone.
        public static void Sync(SyncData data)
        {
            lock (_lock)
            {
                _data = data;
                // A default SystemUtcNow leaves the gap at zero, so Reset falls back to the plain
                // local clock. For example, a server time of 12:00:05 received at a local 12:00:00
                // gives +5 s.
                _serverOffset = data.SystemUtcNow == default(DateTime) ? TimeSpan.Zero : data.SystemUtcNow - DateTime.UtcNow;
            }
        }

        public static void Reset()
        {
            Sync(default(SyncData));
        }

        public static SyncData GetSyncData()
        {
            lock (_lock)
            {
                var data = _data;
                // The returned copy carries the current server UTC instead of the moment of the
                // last Sync. ShiftOffset and Scale are not applied to it.
                data.SystemUtcNow = DateTime.SpecifyKind(DateTime.UtcNow + _serverOffset, DateTimeKind.Utc);
                return data;
            }
        }

        public static DateTime UtcNow
        {
            get
            {
                lock (_lock)
                {
                    var now = DateTime.UtcNow + _serverOffset + _data.ShiftOffset;
                    // Time past ScaleOrigin runs Scale times faster. With Scale 3 and now ten
                    // minutes past the origin, the result is the origin plus thirty minutes; a
                    // Scale of 0 or 1 means no scaling.
                    if (_data.Scale > 1 && now > _data.ScaleOrigin)
                        now = _data.ScaleOrigin + TimeSpan.FromTicks((now - _data.ScaleOrigin).Ticks * _data.Scale);
                    return DateTime.SpecifyKind(now, DateTimeKind.Utc);
                }
            }
        }

        public static TimeSpan ServiceUtcOffset
        {
            get { lock (_lock) return _data.ServiceTimeBaseUtcOffset; }
        }

        public static DateTime ServiceNow
        {
            // The kind is Unspecified because the value is a wall-clock time in the service zone,
            // not UTC. ToUniversalTime treats an Unspecified input as local time.
            get { return DateTime.SpecifyKind(UtcNow + ServiceUtcOffset, DateTimeKind.Unspecified); }
        }

        public static DateTime ToServiceTime(DateTime utc)
        {
            return DateTime.SpecifyKind(utc.ToUniversalTime() + ServiceUtcOffset, DateTimeKind.Unspecified);
        }
    }
}
