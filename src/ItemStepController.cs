using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One editor row for a single curve point. Edits write straight into the shared StageLevel object.
/// </summary>
public class ItemStepController : MonoBehaviour
{
    [SerializeField] private Text lblTitle;
    [SerializeField] private InputField ifStage;
    [SerializeField] private InputField ifLevel;
    [SerializeField] private Dropdown ddMode;
    [SerializeField] private Dropdown ddType;

    /// <summary>
    /// StageLevel này dùng tham chiếu, thay đổi giá trị nó sẻ thay đổi luôn trong stepConfig
    /// </summary>
    public StageLevel stageLevel;
    // Start is called before the first frame update
    void Start()
    {
        // Both fields share one handler, which rereads both texts whenever either finishes
        // editing.
        ifStage.onEndEdit.AddListener(InputFieldOnEndEdit);
        ifLevel.onEndEdit.AddListener(InputFieldOnEndEdit);
        ddMode.onValueChanged.AddListener(ddModeOnValueChanged);
        ddType.onValueChanged.AddListener(ddTypeOnValueChanged);
    }

    /// <summary>
    /// Thay đổi giá trị sẻ được chuyển đến StageDifficult tham chiếu
    /// </summary>
    /// <param name="arg0"></param>
    private void InputFieldOnEndEdit(string arg0)
    {
        // Non-numeric text or a null stageLevel throws here and is logged; the fields then show
        // the values the point keeps (the stage may already have been written).
        try
        {
            if (ifStage != null && !string.IsNullOrEmpty(ifStage.text))
            {
                stageLevel.stage = Convert.ToInt32(ifStage.text);
                // The cap of 255 matches the byte packing in StageLevel.convertToList. The stage
                // has no lower clamp, unlike the level.
                if (stageLevel.stage > 255)
                {
                    stageLevel.stage = 255;
                    ifStage.text = "" + 255;
                    UILog.LogError("[InputFieldOnEndEdit] stage > 255");
                }
            }
            if (ifLevel != null && !string.IsNullOrEmpty(ifLevel.text))
            {
                // Convert.ToSingle uses the current culture, so the decimal separator depends on
                // the device.
                stageLevel.level = Convert.ToSingle(ifLevel.text);
                if (stageLevel.level < 0)
                {
                    stageLevel.level = 0;
                    ifLevel.text = "" + 0;
                }
                if (stageLevel.level > 255)
                {
                    stageLevel.level = 255;
                    ifLevel.text = "" + 255;
                    UILog.LogError("[InputFieldOnEndEdit] level > 255");
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
            ifStage.text = "" + stageLevel.stage;
            ifLevel.text = "" + stageLevel.level;
        }
    }

    /// <summary>
    /// Thay đổi giá trị sẻ được chuyển đến StageDifficult tham chiếu
    /// </summary>
    /// <param name="arg0"></param>
    private void ddModeOnValueChanged(int arg0)
    {
        Dropdown.OptionData selectData = ddMode.options[ddMode.value];
        // Parses the option text as an enum name, so the options must come from initDdMode; other
        // text throws.
        EasingMode selectEasingMode = (EasingMode)Enum.Parse(typeof(EasingMode), selectData.text);
        stageLevel.easingMode = selectEasingMode;
    }

    /// <summary>
    /// Thay đổi giá trị sẻ được chuyển đến StageDifficult tham chiếu
    /// </summary>
    /// <param name="arg0"></param>
    private void ddTypeOnValueChanged(int arg0)
    {
        Dropdown.OptionData selectData = ddType.options[ddType.value];
        EasingType selectEasingType = (EasingType)Enum.Parse(typeof(EasingType), selectData.text);
        stageLevel.easingType = selectEasingType;
    }



    /// <summary>
    /// Khởi tạo giá trị cho dropdown theo Config
    /// </summary>
    void initDdMode()
    {
        List<string> strModes = EnumUtils<EasingMode>.getData();
        ddMode.ClearOptions();
        ddMode.AddOptions(strModes);
    }
    /// <summary>
    /// Khởi tạo giá trị cho dropdown theo Config
    /// </summary>
    void initDdType()
    {
        List<string> strTypes = EnumUtils<EasingType>.getData();
        ddType.ClearOptions();
        ddType.AddOptions(strTypes);
    }
    /// <summary>
    /// Must run before setData, because setData looks up options by enum name.
    /// </summary>
    public void initUI()
    {
        initDdMode();
        initDdType();
    }
    public void setData(int index, StageLevel _stageLevel, StageLevelManagerConfig config)
    {
        if (_stageLevel == null)
        {
            Debug.LogWarning("_stageLevel==null");
            return;
        }
        // Keeps the reference, not a copy, so edits change the caller's list.
        stageLevel = _stageLevel;
        lblTitle.text = config.strTitleItem + " " + index;
        ifStage.text = _stageLevel.stage.ToString();
        ifLevel.text = _stageLevel.level.ToString();
        // If no option matches, FindIndex returns -1.
        ddMode.value = ddMode.options.FindIndex(o => o.text==_stageLevel.easingMode.ToString());
        ddType.value = ddType.options.FindIndex(o => o.text==_stageLevel.easingType.ToString());
    }

    /// <summary>
    /// Select this to move to line center display
    /// </summary>
    public void selectItem()
    {
        GetComponentInParent<ScrollStepsController>().selectItem(this);
    }

    public void changeBackgroundColor(bool isSelect)
    {
        RawImage rawImage = GetComponentInChildren<RawImage>();
        Color c = rawImage.color;
        // 0.5019608 is 128/255, which is about half transparent when selected.
        c.a = isSelect ==true? 0.5019608f: 1;
        rawImage.color  = c;
    }

    public void isLastItem(bool isLastItem)
    {
        // The last point starts no segment, so its easing is never used by processStageLevel.
        ddMode.gameObject.SetActive(!isLastItem);
        ddType.gameObject.SetActive(!isLastItem);
    }

 
}
