/*
 * Fills the stamp panel with one button per sprite found under Resources/Stampsheet/Theme and
 * Stampsheet/Common, theme sprites first. Names listed in Stamporder come first, in that order,
 * and the rest follow in load order. loadedStamps records which names were already placed so the
 * second pass skips them. Finally the four preview images get the first selected stamp, and the
 * stamp drawer is pointed at the second preview as its source.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InitStamps : MonoBehaviour {

	public GameObject StampsPanel;

	public GameObject StampButtonTemplate;

	public Image stamp1;

	public Image stamp2;

	public Image stamp3;

	public Image stamp4;

	public StampDrawer stampDrawer;

	public Sprite firstSelectedStamp;

	/// <summary>
	/// Names placed by the ordered pass. Only the key is ever tested.
	/// </summary>
	Dictionary<string, bool> loadedStamps = new Dictionary<string, bool>();

	public Vector3 stampScale = new Vector3 (.8f, .8f, .8f);

	// Use this for initialization
	void Start () {
		UnityEngine.Object[] ThemeObjects = Resources.LoadAll("Stampsheet/Theme");
		UnityEngine.Object[] CommonObjects = Resources.LoadAll("Stampsheet/Common");

		// Theme objects fill the front of this array and common objects the back.
		UnityEngine.Object[] stampObjects = new UnityEngine.Object[CommonObjects.Length + ThemeObjects.Length];

		for (int i = 0; i <= ThemeObjects.Length - 1; i++) {
			stampObjects[i] = ThemeObjects[i];
		}

		for (int i = 0; i <= CommonObjects.Length - 1; i++) {
			stampObjects[i + ThemeObjects.Length] = CommonObjects[i];
		}

		Sprite currentSprite;

		// Widens the panel to object count × panel height × 0.8. Non-sprite objects also count
		// here. For example, 10 objects in a 100-high panel give 800.
		StampsPanel.GetComponent<RectTransform>().offsetMax = new Vector2(stampObjects.GetLength(0) * StampsPanel.GetComponent<RectTransform>().rect.height * .8f, StampsPanel.GetComponent<RectTransform>().rect.height);

		for (int j = 0; j < Stamporder.sortedStamps.Length; j++) {
			foreach (UnityEngine.Object stampObject in stampObjects) {
				if (stampObject.GetType() == typeof (Sprite) && stampObject.name == Stamporder.sortedStamps[j]) {
					GameObject newItem;
					newItem = (GameObject)Instantiate (StampButtonTemplate);
					// Each button is named after its sprite.
					newItem.name = stampObject.name;
					currentSprite = stampObject as Sprite;

					newItem.GetComponent<UnityEngine.UI.Image> ().sprite = currentSprite;
					newItem.transform.parent = StampsPanel.transform;
					newItem.SetActive (true);

					newItem.GetComponent<RectTransform>().localScale = stampScale;

					// Each matching sprite is placed in this pass and recorded by name.
					loadedStamps.Add (currentSprite.name, true);
				}
			
			}
		}

		foreach (UnityEngine.Object stampObject in stampObjects) {
			if (stampObject.GetType() == typeof (Sprite) && !loadedStamps.ContainsKey(stampObject.name)) {
				GameObject newItem;
				newItem = (GameObject)Instantiate (StampButtonTemplate);
				newItem.name = stampObject.name;
				currentSprite = stampObject as Sprite;

				newItem.GetComponent<UnityEngine.UI.Image> ().sprite = currentSprite;
				newItem.transform.parent = StampsPanel.transform;
				newItem.SetActive (true);

				newItem.GetComponent<RectTransform>().localScale = stampScale;

			}
		}
		stamp1.sprite = firstSelectedStamp;
		stamp2.sprite = firstSelectedStamp;
		stamp3.sprite = firstSelectedStamp;
		stamp4.sprite = firstSelectedStamp;
		// The drawer copies its sprite and size from stamp2's object.
		stampDrawer.StampMother = stamp2.gameObject;
	}

	
	// Update is called once per frame
	void Update () {
	
	}
}
