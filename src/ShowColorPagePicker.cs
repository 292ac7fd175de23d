using UnityEngine;
using UnityEngine.UI;

public class ShowColorPagePicker : MonoBehaviour
{
    public GameObject colorPagePicker;

	// Use this for initialization
	void Start () 
    {
        
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Drives the picker's "shown" animator flag, which slides the picker in or out.
    /// </summary>
    public void ShowPickerPage (bool Shown)
    {
        colorPagePicker.GetComponent<Animator>().SetBool("shown", Shown); 
    }
}
