using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key, read once from the table in Resources (Localization/en, a LocalizationData in
/// JSON). A key missing from the table reads as the key itself.
/// </summary>
public static class LocalizedManager
{
    private const string TablePath = "Localization/en";

    /// <summary>The UILocalizedTexts awake, which add themselves.</summary>
    public static List<UILocalizedText> uiTextList = new List<UILocalizedText>();

    private static Dictionary<string, string> table;

    public static string Key(string key)
    {
        if (string.IsNullOrEmpty(key)) return "";
        if (table == null) Load();
        string value;
        return table.TryGetValue(key, out value) ? value : key;
    }

    /// <summary>Writes the text of the component's key; a component without a key keeps its text.</summary>
    public static void UpdateText(UILocalizedText uiText)
    {
        if (uiText == null || string.IsNullOrEmpty(uiText.Key)) return;
        uiText.Text = Key(uiText.Key);
    }

    private static void Load()
    {
        table = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>(TablePath);
        if (asset == null)
        {
            UILog.LogError("[LocalizedManager] " + TablePath + " not found");
            return;
        }
        LocalizationData data = JsonUtility.FromJson<LocalizationData>(asset.text);
        if (data == null || data.items == null) return;
        foreach (LocalizationItem item in data.items)
        {
            if (item != null && !string.IsNullOrEmpty(item.key)) table[item.key] = item.value;
        }
    }
}
