/*
 * Sets up the orthographic camera so that one world unit maps to one screen pixel, with world
 * origin at the screen's bottom-left corner.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour 
{

	void Awake () 
    {

        if (Screen.height % 2 == 0)
        {
            transform.gameObject.GetComponent<Camera>().orthographicSize = Screen.height / 2;
            transform.position = new Vector3(Screen.width / 2, Screen.height / 2, -10);
        }
        else
        {
            // Integer division drops the half pixel of an odd height. For example, 1281 gives 640
            // + 0.5, so the view still spans 1281 units.
            transform.gameObject.GetComponent<Camera>().orthographicSize = Screen.height / 2 + 0.5f;
            transform.position = new Vector3(Screen.width / 2, Screen.height / 2 + 0.5f, -10);
        }
	}
	
	void Update () 
    {
	
	}
}
