using System;
using System.Collections.Generic;
using UnityEngine;

// Keeps the latest log lines in memory (from its first use on) so that an error report can carry what led to it.
public class LogMemoryStorage
{
    private const int Capacity = 200;

    public class LogEntity
    {
        public DateTime Time;
        public string Condition;
    }

    private static LogMemoryStorage _instance;
    private readonly LinkedList<LogEntity> _logs = new LinkedList<LogEntity>();

    public static LogMemoryStorage Instance
    {
        get { return _instance ?? (_instance = new LogMemoryStorage()); }
    }

    public bool Installed { get; private set; }

    private LogMemoryStorage()
    {
        Application.logMessageReceived += OnLog;
        Installed = true;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (_logs)
        {
            _logs.AddLast(new LogEntity { Time = DateTime.Now, Condition = condition });
            if (_logs.Count > Capacity)
            {
                _logs.RemoveFirst();
            }
        }
    }

    // requestCount: how many of the latest lines to give (0 or less: all); set to the number given.
    public IList<LogEntity> GetLogs(ref int requestCount)
    {
        lock (_logs)
        {
            var list = new List<LogEntity>(_logs);
            if (requestCount > 0 && list.Count > requestCount)
            {
                list.RemoveRange(0, list.Count - requestCount);
            }
            requestCount = list.Count;
            return list;
        }
    }
}
