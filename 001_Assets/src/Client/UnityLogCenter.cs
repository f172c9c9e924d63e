using UnityEngine;

// Log forwarding to the operator's log service (Logstash). Nothing leaves this machine: the forwarder records the
// request and the logs stay local.
public static class UnityLogCenter
{
    public static void InstallLogstashForwarder()
    {
        Debug.Log("UnityLogCenter: log forwarding is off; logs stay local");
    }
}
