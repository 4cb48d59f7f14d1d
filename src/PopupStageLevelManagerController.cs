/*
 * Popup that loads one StageLevel list from a StageLevelManager, lists it as scroll items and
 * charts it. Add and delete change stageLevels and refresh the scroll view, and Save passes the
 * list and the manager's type to LevelManager.Set. GetStageLevels returns the manager's static
 * list itself, so adding and deleting change that shared list even before saving. Each button
 * handler catches and logs its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class PopupStageLevelManagerController : SceneBehaviour<PopupStageLevelManagerController>
{
    [SerializeField] private StageLevelManager manager;

    [Header("UI Component")]
    [SerializeField]
    private Text txtTile;

    [SerializeField]
    private Button btnClose, btnAddItem, btnDeleteItem, btnDrawChart;

    [Space(10f)]
    [SerializeField]
    private Button btnLoad;

    [SerializeField]
    private Button btnSave;

    [Header("Component")]
    [SerializeField]
    private ScrollStepsController scrollStepsController;

    [SerializeField]
    private ChartController chartController;

    [HideInInspector]
    public List<StageLevel> stageLevels;

    private string fileData;

    protected override void Start()
    {
        base.Start();

        btnClose.onClick.AddListener(btnCloseClick);
        btnAddItem.onClick.AddListener(btnAddItemOnClick);
        btnDeleteItem.onClick.AddListener(btnDeleteItemOnClick);
        btnDrawChart.onClick.AddListener(btnDrawChartOnClick);
        btnLoad.onClick.AddListener(btnLoadOnClick);
        btnSave.onClick.AddListener(btnSaveOnClick);
    }

    protected override void UIShowed()
    {
        base.UIShowed();
        // Reloads on every show so the items and the chart follow the manager's current list.
        btnLoadOnClick();

    }

    /* ============== EVENTS ============== */

    void btnCloseClick()
    {
        Hide();
        chartController.clear();
        scrollStepsController.clearContent();
    }

    void btnAddItemOnClick()
    {
        try
        {
            if (stageLevels == null)
            {
                stageLevels = new List<StageLevel>();
            }

            var stageLevel = new StageLevel();
            // Only the first item gets stage 1. Later items keep whatever StageLevel's
            // parameterless constructor sets, so their stages must be made to rise before the
            // chart will draw.
            if (stageLevels.Count == 0)
            {
                stageLevel.stage = 1;
            }

            stageLevels.Add(stageLevel);
            // Items are numbered from 1, so the new item's number equals the new count.
            scrollStepsController.addItem(stageLevels.Count, stageLevel,manager.config);


            scrollStepsController.updateLastItem();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    void btnDeleteItemOnClick()
    {
        try
        {
            if (scrollStepsController.itemSelected == null)
            {
                Debug.Log("No item selected to remove!");
                return;
            }

            var stageLevelItemToDelete = scrollStepsController.itemSelected.stageLevel;
            // Remove takes out the first element equal to the selected item's StageLevel. The
            // whole list is then rebuilt so item numbers close the gap.
            stageLevels.Remove(stageLevelItemToDelete);

            redrawItems();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    void btnDrawChartOnClick()
    {
        try
        {
            // A line needs at least two points. With fewer, the old chart is cleared rather than
            // left showing stale data.
            if (stageLevels == null || stageLevels.Count <= 1)
            {
                Debug.LogWarning("stageLevels == null || stageLevels.Count <= 1");
                chartController.clear();
                return;
            }

            if (!validateData(stageLevels))
            {
                Debug.LogWarning("data stageLevels is wrong");
                chartController.clear();
                return;
            }

            chartController.setData(stageLevels,manager.getDiffcultState(stageLevels));
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    void btnLoadOnClick()
    {
        try
        {
            // This is null when the manager has no config. redrawItems and btnDrawChartOnClick
            // both treat null by clearing.
            stageLevels = manager.GetStageLevels();

            if (stageLevels == null)
            {
                Debug.LogWarning("stageLevels == null");
            }

            redrawItems();

            btnDrawChartOnClick();

            logTrapOfCurrStage();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    void btnSaveOnClick()
    {
        try
        {
            if (stageLevels == null || stageLevels.Count == 0)
            {
                Debug.LogWarning("stageLevels == null || stageLevels.Length == 0");
                return;
            }

            LevelManager.Set(stageLevels, manager.type);

            logStageLevels();

            Debug.Log("Save finished!");
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    void logStageLevels()
    {
        // Joins the values with commas and adds three spaces after every fourth one: eight values
        // a to h give "a,b,c,d,   e,f,g,h".
        var data = StageLevel.convertToList(stageLevels);
        StringBuilder strNewData = new StringBuilder();
        for (int i = 0; i < data.Length; i++)
        {
            if (i == data.Length - 1)
            {
                strNewData.Append(data[i]);
            }
            else
            {
                strNewData.Append(data[i] + ",");
                if (i > 0 && (i + 1) % 4 == 0)
                {
                    strNewData.Append("   ");
                }
            }
        }

        Debug.Log("New byte data for " + manager.config.strTitle + " : " + strNewData);
    }

    void logTrapOfCurrStage()
    {
        var currStage = GameManager.curStage.index;
        // Trap counts always come from a design manager, whatever this popup's manager type is.
        // Only stages with at least one trap are logged.
        var listTrapOfStage = StageLevelManager.getDesignLevel().getListTrapOfStage(currStage);

        Debug.Log("Trap of stage: " + currStage);
        for (int i = 0; i < listTrapOfStage.Count; i++)
        {
            var trapOfStage = listTrapOfStage[i];
            if(trapOfStage > 0 ) Debug.Log("Trap " + i + " : " + trapOfStage);
        }

        Debug.Log("End trap of stage");
    }

    /// <summary>
    /// Passes only if stages rise strictly from one item to the next and no stage or level is
    /// negative: stages 1, 3, 3 fail at index 1.
    /// </summary>
    bool validateData(List<StageLevel> data)
    {
        for (var i = 0; i < data.Count; i++)
        {
            if (i < data.Count - 1 && data[i].stage >= data[i + 1].stage)
            {
                Debug.LogWarning("[validateData] data stageLevel " + i + ">=" + (i + 1));
                return false;
            }

            // Every point, the last one too, is range-checked.
            if (data[i].stage < 0 || data[i].level < 0)
            {
                Debug.LogWarning("[validateData] data stageLevel < 0");
                return false;
            }
        }

        return true;
    }

    void redrawItems()
    {
        scrollStepsController.clearContent();
        // Content is cleared first so a null or empty list leaves no stale items.
        if (stageLevels == null || stageLevels.Count == 0)
        {
            return;
        }


        for (var i = 0; i < stageLevels.Count; i++)
        {
            var val = stageLevels[i];
            scrollStepsController.addItem(i + 1, val,manager.config);
        }

        scrollStepsController.updateLastItem();

    }

    public void setConfig(LevelType _type)
    {
        
        // Replaces the manager with a new instance for the type, whose config comes from
        // getConfig, then shows its title.
        manager = StageLevelManager.get(_type);
        setConfig(manager.config);
    
    }

    public void setConfig(StageLevelManagerConfig _config)
    {
        manager.config = _config;
        // A null or empty title shows as an empty label. The overload writes manager.config first,
        // so manager must already be set.
        txtTile.text = string.IsNullOrEmpty(manager.config.strTitle) ? "" : manager.config.strTitle;
    }

}
