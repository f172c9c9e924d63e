/*
 * Declares resource-listing contracts for monster data. Behaviours also give a component name and
 * are read from JSON through KindJsonConverter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameCommon.Data
{
    [JsonConverter(typeof(KindJsonConverter), "Behaviour", "Behaviour")]
    public interface IMonsterBehaviour : IMonsterResource
    {
        string GetComponentName();
    }

    public interface IMonsterResource
    {
        IEnumerable<int> GetMonsterResources();
        IEnumerable<string> GetPrefabResources();
        IEnumerable<string> GetParticleResources();
    }
}
