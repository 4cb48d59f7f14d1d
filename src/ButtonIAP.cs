using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Labels of one shop button: title, description and price.
/// </summary>
public class ButtonIAP : MonoBehaviour
{
    [SerializeField] private Text title;
    [SerializeField] private Text description;
    [SerializeField] private Text price;

    public void SetData(string titleText, string descriptionText, string priceText)
    {
        if (title) title.text = titleText;
        if (description) description.text = descriptionText;
        if (price) price.text = priceText;
    }
}
