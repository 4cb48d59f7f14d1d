/*
 * Builds and drives the snapping vertical list of stage rows. A single instance, set in Awake,
 * backs the static members, which work on the inherited stage data and a static list of row views.
 * FillData walks the stages in index order, recomputes unlocks, and refills or adds a row for each
 * shown stage. GetCurrentStage makes the row at the snap point the current stage.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StageListView : GameData
{
    [SerializeField] UIVerticalScrollSnap scrollView;

    static StageListView instance;
    public static StageView curStageView { get; set; }
    /// <summary>
    /// These read through the instance, so they need Awake to have run.
    /// </summary>
    public static int currentIndex
    {
        get { return instance.scrollView.currentIndex; }
    }
    public static bool isChanging
    {
        get { return instance.scrollView.isChanging; }
    }

    #region static function
    void Awake()
    {
        instance = this;
        if (scrollView == null) scrollView = GetComponent<UIVerticalScrollSnap>();
    }

    static public void FillData(bool updateView = false, Action actionOnDone = null)
    {
        if (instance == null)
        {
            Debug.LogError("StageListView NULL");
            return;
        }

        if (userData != null && stages != null)
        {
            // The first real stage by index, skipping the placeholder id, takes its unlock state
            // from the config on every fill.
            Stage firstStage = stages.OrderBy(x => x.index).FirstOrDefault(x => x.id != "commingSoon");
            if (firstStage != null) firstStage.unlock = gameConfig.unlockDefault;

            foreach (Stage stage in stages.OrderBy(x => x.index))
            {
                if (stage.published != 0 || UILog.isDebugMode)
                {
                    // A failure on one stage is logged and the loop moves on to the next.
                    try
                    {
                        CheckNextStageUnlock(stage);
                        StageView view = listView.FirstOrDefault(x => x.stage.id == stage.id);
                        if (view == null)
                        {
                            AddView(stage);
                        }
                        else view.FillData(stage);
                    }
                    catch (Exception e)
                    {
                        UILog.LogError("[StageListView] UpdateLayout: " + e.Message);
                    }
                }
            }

            if (updateView) instance.scrollView.UpdateLayout();
        }

        // This runs even when there is no data to fill, but not when the instance is missing.
        if (actionOnDone != null) actionOnDone();
    }

    static public void CheckNextStageUnlock(Stage stage)
    {
        if (stage.unlockType == UnlockType.Default)
        {
            // Example: with unlockWithStars 2, the stage at index 3 unlocks once the index 2 stage
            // has 2 stars, an id and an unlockTemp earlier than now. It only ever sets unlock to
            // 1.
            var prevStage = stages.FirstOrDefault(x => x.index == stage.index - 1 && x.stars >= gameConfig.unlockWithStars);
            if (prevStage != null && !string.IsNullOrEmpty(prevStage.id) && prevStage.unlockTemp < DateTime.Now.Ticks)
            {
                stage.unlock = 1;
            }
        }
    }

    static public void AddView(Stage stage, bool updateLayout = false)
    {
        StageView view = instance.scrollView.Add<StageView>(false);
        if (view != null)
        {
            view.FillData(stage);
            listView.Add(view);

            if (updateLayout) instance.scrollView.UpdateLayout();
        }
    }

    static public void Remove(Stage stage, bool updateLayout = false)
    {
        stages.Remove(stage);
        StageView view = listView.FirstOrDefault(x => x.stage == stage);
        listView.Remove(view);
        instance.scrollView.RemoveChild(instance.scrollView.items.FindIndex(x => x.component == view));

        if (updateLayout) instance.scrollView.UpdateLayout();
    }

    static public void ResetView()
    {
        if (instance != null)
        {
            // Destroy on a component removes only the StageView script. The scroll view's children
            // are then removed through RemoveAllChildren.
            foreach (StageView view in listView) Destroy(view);
            listView.Clear();
            instance.scrollView.RemoveAllChildren(true);
            instance.scrollView.UpdateLayout();
        }
    }

    #endregion

    #region object function
    public void GetCurrentStage()
    {
        if (!scrollView.isChanging)
        {
            StageView view = scrollView.GetCurrentView<StageView>();
            if (view != null)
            {
                if (curStageView == null) curStageView = view;
                // The stage is refreshed when none is current, when music isn't really playing, or
                // when the snapped row holds another stage.
                if (GameData.curStage == null || !MusicController.IsRealPlaying || (GameData.curStage != null && GameData.curStage.id != view.stage.id))
                {
                    curStageView = view;
                    curStageView.FillData(view.stage);
                    curStageView.SetFocus();
                    GameData.curStage = view.stage;
                }
            }
        }
    }
    static public void UpdateStageView(string id)
    {
        StageView view = listView.FirstOrDefault(x => x.stage.id == id);
        // Passing null refills the row from the stage it already holds.
        if (view != null) view.FillData(null);
    }
    #endregion
    
    static public List<StageView> listView = new List<StageView>();
    
    public void UnLockAllStage(Toggle toggle)
    {
        // FillData afterwards re-applies the first stage's default and the star rule, so switching
        // off can leave those stages unlocked.
        foreach (var i in stages) i.unlock = toggle.isOn ? 1 : 0;
        FillData();
    }

    static public void ScrollTo(int index, System.Action actionOnDone = null)
    {
        instance.scrollView.ScrollTo(index, true, 0, true, actionOnDone);
    }

    static public void ScrollTo(string id, System.Action actionOnDone = null)
    {
        if (!string.IsNullOrEmpty(id))
        {
            StageView view = listView.FirstOrDefault(x => x.stage.id == id);
            // The stage's index is used as its scroll position.
            if (view != null) instance.scrollView.ScrollTo(view.stage.index, true, 0, true, actionOnDone);
        }
    }
}
