using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Message;

// What the client knows of other users (UserDigestData), fetched from the server with PqGetUserDigests.
// Friends and guild members stay; other users are kept up to OthersCapacity, the one used longest ago going first.
public class UserDigestCache
{
    public enum DataType
    {
        Others,
        MyFriend,
        MyGuildMember,
        Normal = Others,
        Friend = MyFriend,
    }

    private const int OthersCapacity = 200;

    private class Entry
    {
        public UserDigestData Data;
        public DataType Type;
    }

    private readonly Dictionary<int, Entry> _entries = new Dictionary<int, Entry>();
    private readonly LinkedList<int> _othersOrder = new LinkedList<int>();

    public UserDigestData Get(int uid)
    {
        Entry entry;
        if (!_entries.TryGetValue(uid, out entry))
        {
            return null;
        }
        if (entry.Type == DataType.Others)
        {
            _othersOrder.Remove(uid);
            _othersOrder.AddFirst(uid);
        }
        return entry.Data;
    }

    // A friend or guild member stays so when seen again as another user.
    public void Set(UserDigestData data, DataType type)
    {
        if (data == null)
        {
            return;
        }
        Entry entry;
        if (_entries.TryGetValue(data.Uid, out entry))
        {
            entry.Data = data;
            if (entry.Type == DataType.Others && type != DataType.Others)
            {
                _othersOrder.Remove(data.Uid);
                entry.Type = type;
            }
        }
        else
        {
            _entries[data.Uid] = entry = new Entry { Data = data, Type = type };
        }

        if (entry.Type == DataType.Others)
        {
            _othersOrder.Remove(data.Uid);
            _othersOrder.AddFirst(data.Uid);
            while (_othersOrder.Count > OthersCapacity)
            {
                _entries.Remove(_othersOrder.Last.Value);
                _othersOrder.RemoveLast();
            }
        }
    }

    public void SetFriendData(int uid)
    {
        Entry entry;
        if (_entries.TryGetValue(uid, out entry) && entry.Type != DataType.MyFriend)
        {
            _othersOrder.Remove(uid);
            entry.Type = DataType.MyFriend;
        }
    }

    public void Clear()
    {
        _entries.Clear();
        _othersOrder.Clear();
    }

    // Fetches the users not cached yet, or (reset) all of them; offline there is no one to ask.
    public IEnumerator Ensure(IEnumerable<int> uids, DataType type, bool reset = true)
    {
        var list = uids.Where(uid => uid != 0 && (reset || !_entries.ContainsKey(uid))).Distinct().ToList();
        if (list.Count == 0 || G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqGetUserDigests { Uids = list });
        yield return G.ApplicationComponent.StartCoroutine(G.Comm.SendRequest(call));

        var pr = call.Reply != null ? call.Reply.Message as PrGetUserDigests : null;
        if (pr != null && pr.UserDigestList != null)
        {
            foreach (var data in pr.UserDigestList)
            {
                Set(data, type);
            }
        }
    }

    public IEnumerator EnsureForAllFriends()
    {
        if (G.Uc != null)
        {
            yield return Ensure(G.Uc.Friends.Keys.ToList(), DataType.MyFriend, false);
        }
    }
}
