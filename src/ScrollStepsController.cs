using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of step rows of the level-curve popup: one ItemStepController per curve point, under
/// content. A click on a row selects it.
/// </summary>
public class ScrollStepsController : MonoBehaviour
{
    [SerializeField] private Transform content;
    [SerializeField] private ItemStepController prefItem;

    private readonly List<ItemStepController> items = new List<ItemStepController>();

    public ItemStepController itemSelected { get; private set; }

    public void clearContent()
    {
        items.Clear();
        itemSelected = null;
        content.ClearChild();
    }

    public void addItem(int index, StageLevel stageLevel, StageLevelManagerConfig config)
    {
        var item = Instantiate(prefItem, content);
        item.name = "Item" + index;
        item.initUI();
        item.setData(index, stageLevel, config);
        item.GetComponent<Button>().onClick.AddListener(item.selectItem);
        items.Add(item);
    }

    /// <summary>
    /// Only the last row hides its easing, since the last point starts no segment.
    /// </summary>
    public void updateLastItem()
    {
        for (var i = 0; i < items.Count; i++)
        {
            items[i].isLastItem(i == items.Count - 1);
        }
    }

    public void selectItem(ItemStepController item)
    {
        if (itemSelected != null)
        {
            itemSelected.changeBackgroundColor(false);
        }

        itemSelected = item;
        item.changeBackgroundColor(true);
    }
}
