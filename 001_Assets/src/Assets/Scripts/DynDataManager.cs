/*
 * Keeps dynamic data sets in step with the server's digests, caching each set's compressed payload
 * in a file under persistentDataPath. Start resets the loaded-hash record and sets the callback.
 * Sync tries the cached file first and downloads only when that fails or its hash differs. Every
 * load ends in SetData, which inflates the BSON, records the hash and raises the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Common.Logging;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;

public class DynDataManager
{
  private DynDataManager()
  {
    _rootPath = UnityEngine.Application.persistentDataPath;
  }

  static readonly ILog _logger = LogManager.GetLogger("DynData");
  public static readonly DynDataManager Instance = new DynDataManager();

  string _rootPath;
  Action<DynDataId, JToken> _dataReady;
  /// <summary>
  /// Maps each data id to the hash last applied, so Sync can skip sets that are already current.
  /// </summary>
  Dictionary<DynDataId, int> _loadedDatas = new Dictionary<DynDataId, int>();

  /// <summary>
  /// Any failed or mismatched download sets this false; nothing here sets it back, not even Start.
  /// </summary>
  bool _valid = true;
  public bool Valid { get { return _valid; } }

  public void Start(Action<DynDataId, JToken> dataReady)
  {
    _loadedDatas.Clear();
    _dataReady = dataReady;
  }

  public IEnumerator Sync(List<DynDataDigest> dataDigests)
  {
    if (dataDigests == null)
      yield break;

    var downloadRequiredIds = new List<DynDataId>();
    foreach (var digest in dataDigests)
    {
      if (_loadedDatas.ContainsKey(digest.DataId) && _loadedDatas[digest.DataId] == digest.Hash)
        continue;

      string path = System.IO.Path.Combine(_rootPath, "DynData_" + digest.DataId);
      try
      {
        // A missing file, a read error, or a parse error thrown from SetData all land in the catch
        // below and force a download.
        byte[] buf = File.ReadAllBytes(path);
        int hash = Djb2Hash.GetPositiveHash(buf);
        if (hash != digest.Hash)
        {
          downloadRequiredIds.Add(digest.DataId);
        }
        else
        {
          SetData(digest.DataId, hash, buf); 
        }
      }
      catch (Exception)
      {
        downloadRequiredIds.Add(digest.DataId);
      }
    }

    foreach (var id in downloadRequiredIds)
    {
      // Downloads run one after another; Sync finishes only when all of them have completed.
      yield return G.ApplicationComponent.StartCoroutine(Update(id));
    }
  }

  public void OnNoticeDynDataUpdate(object message)
  {
    var notice = (PcNoticeDynDataUpdate)message;
    G.ApplicationComponent.StartCoroutine(Update(notice.DataId));
  }

  IEnumerator Update(DynDataId id)
  {
    var call = new Communicator.Call(new PqGetDynData() {DataId = id});
    yield return G.ChannelSendRaw(call, SendOption.Normal);
    // A negative reply code counts as failure; the cached file and the loaded state stay
    // untouched.
    if (call.Reply.Code < 0)
    {
      _logger.WarnFormat("PqGetDynData got error reply. Id={0}", id);
      _valid = false;
      yield break;
    }

    var reply = (PrGetDynData) call.Reply.Message;
    int bufHash = Djb2Hash.GetPositiveHash(reply.Data);
    if (bufHash != reply.Hash)
    {
      _logger.WarnFormat("PqGetDynData got has mismatch. Id={0}", id);
      _valid = false;
      yield break;
    }

    try
    {
      string path = System.IO.Path.Combine(_rootPath, "DynData_" + id);
      // A write failure is only logged; the data is still applied, so the next Sync finds no
      // matching file and downloads the set again.
      File.WriteAllBytes(path, reply.Data);
    }
    catch (Exception e)
    {
      _logger.Warn("Exception in writing DynData. ", e);
    }

    SetData(id, bufHash, reply.Data); 
  }

  private void SetData(DynDataId id, int hash, byte[] buf)
  {
    JToken jo;
    using (MemoryStream ms = new MemoryStream(buf))
    {
      using (InflaterInputStream iis = new InflaterInputStream(ms))
      {
        using (BsonReader bson = new BsonReader(iis))
        {
          jo = JToken.ReadFrom(bson);
        }
      }
    }

    // The hash is recorded only after parsing succeeds, so a corrupt payload leaves no entry
    // behind.
    _loadedDatas[id] = hash;
    if (_dataReady != null)
      _dataReady.Invoke(id, jo);
  }
}
