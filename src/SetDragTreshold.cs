using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SetDragTreshold : MonoBehaviour {
	
	public Text message;
	
	// Use this for initialization
	void Start () {
		if (Screen.dpi > 0)
			gameObject.GetComponent<EventSystem>().pixelDragThreshold = Mathf.RoundToInt( Screen.dpi / 30.0f);		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
