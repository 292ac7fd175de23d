/*
 * Tracks a coloring page's name and whether it is colored or clear, and swaps its UI Image between
 * two colors to show or clear a click highlight.
 */
using UnityEngine;

public class ColoringPageThumbnail : MonoBehaviour {

	public string coloringPageName;

	private bool isColoredDrawing = false;

	public bool isClearDrawing = false;

    public Color InactiveBackColor;
    public Color ClickedBackColor;

	public string ColoringPageName
	{
		get {
			return coloringPageName;
		}
		set
		{
			coloringPageName = value;
		}
	}

	public bool IsColoredDrawing
	{
		get
		{
			return isColoredDrawing;
		}
		set
		{
			isColoredDrawing = value;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    
    /// <summary>
    /// Reads the Image component at each call, so the object must carry one.
    /// </summary>
    public void ShowClick()
    {
        gameObject.GetComponent<UnityEngine.UI.Image>().color = ClickedBackColor;
    }

    public void ResetClick()
    {
        gameObject.GetComponent<UnityEngine.UI.Image>().color = InactiveBackColor;
    }
}
