using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The strip below the canvas where a dragged stamp is thrown away; shown only while a stamp is
/// dragged, highlighted while the stamp is over it.
/// </summary>
public class StampWastebasket : MonoBehaviour
{
    public Color normalColor = Color.white;
    public Color activeColor = Color.red;

    /// <summary>
    /// Covers the strip between the banner and the canvas bottom, in pixels.
    /// </summary>
    public void InitWasteBasketBackground(int spaceForColorBar, int bannerHeight)
    {
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.position = new Vector3(0, bannerHeight, 0);
        rectTransform.sizeDelta = new Vector2(Screen.width, spaceForColorBar - bannerHeight);
        ShowWasteBasket(false);
    }

    public void ShowWasteBasket(bool show)
    {
        gameObject.SetActive(show);
    }

    public void SetActive(bool active)
    {
        gameObject.GetComponent<Image>().color = active ? activeColor : normalColor;
    }
}
