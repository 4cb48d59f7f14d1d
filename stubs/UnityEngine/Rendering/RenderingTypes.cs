// Stand-in for the UnityEngine.Rendering namespace (Unity engine). The game imports it and uses
// nothing from it; this one enum makes the namespace exist.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
