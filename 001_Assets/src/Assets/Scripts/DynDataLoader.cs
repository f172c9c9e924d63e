/*
 * Routes each dynamic data set by id: game data is patched into a new DataLoader, and festival
 * data goes to FestivalManager as an array. Other ids are only traced.
 */
using Common.Logging;
using GameCommon.Data;
using Newtonsoft.Json.Linq;

public class DynDataLoader
{
  private DynDataLoader() { }
  public static readonly DynDataLoader Instance = new DynDataLoader();

  static readonly ILog _logger = LogManager.GetLogger("DynData");

  public void OnDataReady(DynDataId id, JToken json)
  {
    _logger.TraceFormat("OnDataReady: id={0} Json={1}", id, json);

    switch (id)
    {
      case DynDataId.Game:
        OnGameDataReady(json);
        break;
      case DynDataId.Festival:
        OnFestivalDataReady(json);
        break;
      default:
        break;
    }
  }

  private void OnGameDataReady(JToken json)
  {
    var dataLoader = new global::GameCommon.Data.DataLoader();
    // The cast throws if the game payload is not a JSON object.
    dataLoader.Patch((JObject)json);
  }

  private void OnFestivalDataReady(JToken json)
  {
    JArray array = json as JArray;
    // An object payload is flattened into an array of its property values. A payload that is
    // neither array nor object leaves array null, and null is passed on.
    if (array == null && json is JObject)
    {
      array = new JArray();
      foreach (var item in (JObject) json)
      {
        array.Add(item.Value);
      }
    }

    FestivalManager.Instance.SetData(array);
  }
}
