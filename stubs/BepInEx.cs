// Stand-in for BepInEx; the example and the tests create the Plugin and call OnEnable, as BepInEx does.
namespace BepInEx
{
    public class BepInPlugin : System.Attribute { public BepInPlugin(string GUID, string Name, string Version) { } }
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour { }
}
