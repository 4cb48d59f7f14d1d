// Stand-in for UnityEngine.ColorUtility (Unity engine): only the members the game's code calls.
namespace UnityEngine
{
    public static class ColorUtility
    {
        // "RRGGBB", upper-case hex, no '#'.
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        // "RRGGBBAA", upper-case hex, no '#'.
        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
        }
    }
}
