using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A setting switch on a Toggle, kept in PlayerPrefs under its key (the object's name when no
/// key is set). The saved value is read on first use, so isOn is right even before Awake.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class UIToggle : MonoBehaviour
{
    [SerializeField] private string saveKey;
    [SerializeField] private bool defaultOn = true;

    private Toggle _toggle;

    protected Toggle toggle
    {
        get
        {
            if (!_toggle)
            {
                _toggle = GetComponent<Toggle>();
                if (_toggle)
                {
                    _toggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt(PrefKey, defaultOn ? 1 : 0) == 1);
                    _toggle.onValueChanged.AddListener(Save);
                }
            }
            return _toggle;
        }
    }

    private string PrefKey
    {
        get { return "toggle_" + (string.IsNullOrEmpty(saveKey) ? name : saveKey); }
    }

    public bool isOn
    {
        get { return toggle.isOn; }
        set { toggle.isOn = value; }
    }

    public virtual void Start()
    {
        Load();
    }

    private void Load()
    {
        if (!toggle) Debug.LogError("[UIToggle] Toggle NULL on " + name);
    }

    /// <summary>action runs on every change with the new value.</summary>
    public void OnChangedAction(UnityAction<bool> action)
    {
        toggle.onValueChanged.AddListener(action);
    }

    private void Save(bool value)
    {
        PlayerPrefs.SetInt(PrefKey, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
