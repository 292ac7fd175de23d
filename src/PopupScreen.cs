using UnityEngine;

public class PopupScreen : MonoBehaviour
{
	public string TriggerName;
	public PopupType Type;

	private bool shown;
	public bool Shown
	{
	  get { return shown; }
	}	

	private static PopupType currentlyOpenPopup = PopupType.none;
	public static PopupType CurrentlyOpenPopup
	{
	  get { return currentlyOpenPopup; }
	}

	/// <summary>
	/// Static, so the first PopupScreen to wake supplies the Animator that every popup drives. Each
	/// popup toggles its own bool parameter on it.
	/// </summary>
	private static Animator popupAnimator;
	
	// Use this for initialization
	protected virtual void Awake()
	{
		if (popupAnimator == null) {	
			popupAnimator = gameObject.GetComponent<Animator>();
		}
	}
	
	public virtual void Show()
	{
		popupAnimator.SetBool(TriggerName, true);				
		shown = true;
		currentlyOpenPopup = Type;
	}
	
	public void Hide()
	{
		popupAnimator.SetBool(TriggerName, false);
		shown = false;	
		// Clears the open-popup state only if no other popup became current after this one.
		if (currentlyOpenPopup == Type)
			currentlyOpenPopup = PopupType.none;
	}
	
}
