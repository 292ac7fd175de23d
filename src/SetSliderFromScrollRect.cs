using UnityEngine;
using UnityEngine.UI;

public class SetSliderFromScrollRect : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetValue (Vector2 ScrollRectPosition)
	{
		// Only the horizontal scroll position is used, 0 to 1.
		gameObject.GetComponent<Slider>().value = ScrollRectPosition.x;
	}
}
