using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Message;

// What the client knows of guilds (GuildDigestData), fetched from the server with PqGetGuildDigests.
public class GuildDigestCache
{
    private readonly Dictionary<int, GuildDigestData> _guilds = new Dictionary<int, GuildDigestData>();

    public GuildDigestData Get(int guildId)
    {
        GuildDigestData data;
        return _guilds.TryGetValue(guildId, out data) ? data : null;
    }

    // Fetches the guilds not cached yet, or (reset) all of them; offline there is no one to ask.
    public IEnumerator Ensure(IEnumerable<int> guildIds, bool reset = true)
    {
        var list = guildIds.Where(id => id != 0 && (reset || !_guilds.ContainsKey(id))).Distinct().ToList();
        if (list.Count == 0 || G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqGetGuildDigests { GuildIdList = list });
        yield return G.ApplicationComponent.StartCoroutine(G.Comm.SendRequest(call));

        var pr = call.Reply != null ? call.Reply.Message as PrGetGuildDigests : null;
        if (pr != null && pr.GuildList != null)
        {
            foreach (var data in pr.GuildList)
            {
                _guilds[data.GuildId] = data;
            }
        }
    }
}
