using System.Collections.Generic;

namespace GameCommon.Data
{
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
