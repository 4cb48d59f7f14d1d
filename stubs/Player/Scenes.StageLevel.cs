// The start's prefab of the level-curve popup (the host's part, standing in for Unity's prefab file).
using Stubs;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The popup with its fields filled; what the fill cannot know is added: the chart's
        /// size and line, the axis label's Text, a step row's Button (a click selects it) and
        /// RawImage (its background).</summary>
        static partial void StageLevelPopupPrefab(ref GameObject prefab)
        {
            prefab = SceneFill.Prefab("PopupStageLevelManager", typeof(PopupStageLevelManagerController));
            var chart = prefab.GetComponentInChildren<ChartController>(true);
            ((RectTransform)chart.transform).sizeDelta = new Vector2(600f, 300f);
            Child<LineRenderer>(chart.transform, "line");
            PrefabOf(chart, "prefTextAxis").AddComponent<Text>();
            GameObject item = PrefabOf(prefab.GetComponentInChildren<ScrollStepsController>(true), "prefItem");
            item.AddComponent<Button>();
            item.AddComponent<RawImage>();

            GameObject PrefabOf(Component c, string field)
            {
                object value = Get(c, field);
                return value as GameObject ?? ((Component)value).gameObject;
            }
        }
    }
}
