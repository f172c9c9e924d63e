using Newtonsoft.Json;

namespace GameCommon.Data
{
    // The description of a class's shooting form (BasicShootingForm, DetectShootingForm, MeleeForm, ...);
    // the battle runs it with the behaviour named after the class + "Behaviour". In the tables a form
    // names its class in "Type": "BasicShootingForm" or "Basic".
    [JsonConverter(typeof(KindJsonConverter), "ShootingForm", "Form")]
    public interface IClassShootingForm
    {
    }
}
