/*
 * Serializable containers for key/value localization tables and language code/name pairs, plus a
 * component that registers its Text with LocalizedManager and writes the localized string with
 * optional case conversion.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LocalizationData {
    public LocalizationItem[] items;
}

[Serializable]
public class LocalizationItem {
    public string key;
    public string value;
}

[Serializable]
public class LocalizationCode {
    public string code;
    public string name;

    public LocalizationCode(string _code, string _name) {
        code = _code;
        name = _name;
    }
}

[RequireComponent(typeof(Text))]
public class UILocalizedText : MonoBehaviour {
    public enum TextStyle {
        Normal, ToLower, ToUpper
    }

    [SerializeField] private string key;
    public string Key {
        get {
            return key;
        }
        set {
            // Assigning the same key again does not trigger a refresh.
            if (key != value) {
                key = value;
                LocalizedManager.UpdateText(this);
            }
        }
    }

    private Text uiText;
    public TextStyle textStyle;

    private void Awake() {
        uiText = GetComponent<Text>();
    }

    private void Start() {
        // OnEnable runs before Start and registers first, so this Contains check stops a second
        // entry. This component never removes itself from the list.
        if (!LocalizedManager.uiTextList.Contains(this)) {
            LocalizedManager.uiTextList.Add(this);
        }
    }

    /// <summary>
    /// Refreshes only when it is newly added. A re-enabled component is still in the list and keeps
    /// its current text.
    /// </summary>
    private void OnEnable() {
        if (!LocalizedManager.uiTextList.Contains(this)) {
            LocalizedManager.uiTextList.Add(this);
            LocalizedManager.UpdateText(this);
        }
    }


    public string Text {
        set {
            // Compares against the unstyled value, so ToLower or ToUpper text never matches and is
            // rewritten on each set. Nothing is written before Awake has cached uiText.
            if (uiText && (value != uiText.text)) {
                switch (textStyle) {
                    case TextStyle.Normal:
                        uiText.text = value;
                        break;
                    case TextStyle.ToLower:
                        uiText.text = value.ToLower();
                        break;
                    case TextStyle.ToUpper:
                        uiText.text = value.ToUpper();
                        break;
                }
            }
        }
    }
}
