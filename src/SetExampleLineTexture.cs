/*
 * Mirrors a chosen line style on a preview bar: its height follows the width and its sprite comes
 * from the chosen source. The "rainbow" source forces a white tint, and the last tint is
 * remembered and restored when another source is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetExampleLineTexture : MonoBehaviour {


	/// <summary>
	/// The tint saved before switching to rainbow.
	/// </summary>
	private Color prevColor = Color.white;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setLineWidth(float width) {
		this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(this.gameObject.GetComponent<RectTransform>().sizeDelta.x, width);
	}

	public void setTexture(GameObject srcObject) {
		this.gameObject.GetComponent<Image>().sprite = srcObject.GetComponent<Image> ().sprite;

		if (srcObject.name == "rainbow") {
			// Red, then rainbow, sets this to red and the bar to white. A non-rainbow source later
			// brings red back.
			if (this.gameObject.GetComponent<Image>().color != Color.white) {
				prevColor = this.gameObject.GetComponent<Image>().color;
			}
            this.gameObject.GetComponent<Image>().color = Color.white;

		} else
		{
			if (this.gameObject.GetComponent<Image>().color == Color.white) {
                this.gameObject.GetComponent<Image>().color = prevColor;
            }
		}
	}
}
