/*
 * Chooses an anti-aliasing level for the main camera once per install: Start applies a stored
 * choice, and while none is stored, Update measures the frame rate and stores one. "off" disables
 * the post effect, "high" switches it to FXAA3Console, and "mid" leaves the component as set in
 * the scene.
 */
using UnityEngine;

public class SetAntiAlias : MonoBehaviour {
	public GameObject mainCam;
	public int frameSamplesNeeded;
	public float fpsTresholdHigh;
	public float fpsTresholdLow;
	
	private int frameCounter; 
	private float startTime;

	private string StoredAASetting;

	
	void Start () 
	{
		StoredAASetting = PlayerPrefs.GetString("StoredAASetting");
		switch (StoredAASetting)
		{
		case "off":
			mainCam.GetComponent<AntialiasingAsPostEffect>().enabled = false;
			break;
		case "high":
			mainCam.GetComponent<AntialiasingAsPostEffect>().mode = AAMode.FXAA3Console;
			break;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (StoredAASetting == ""){TestPerformance ();}
	}
	
	private void TestPerformance()
	{
		// Sampling starts one second after startup, and once a value is stored Update stops
		// calling this. E.g. 60 samples over 2 seconds give 30 fps: high if above fpsTresholdHigh
		// or on iPhone, off if below fpsTresholdLow, else mid.
		if (frameCounter <= frameSamplesNeeded && Time.realtimeSinceStartup > 1.0f)
		{
			frameCounter ++;
			if (frameCounter == 1) startTime = Time.realtimeSinceStartup;
			if (frameCounter == frameSamplesNeeded) // first testsample
			{
				PlayerPrefs.SetString("StoredAASetting", "mid");
				StoredAASetting = "mid";
				float timePassed = Time.realtimeSinceStartup- startTime;
				float fps = frameCounter/timePassed;
				if (fps > fpsTresholdHigh || Application.platform == RuntimePlatform.IPhonePlayer) // we have high peformance
				{
					mainCam.GetComponent<AntialiasingAsPostEffect>().mode = AAMode.FXAA3Console;
					PlayerPrefs.SetString("StoredAASetting", "high");
					StoredAASetting = "high";
				}
				else if (fps < fpsTresholdLow)
				{
					mainCam.GetComponent<AntialiasingAsPostEffect>().enabled = false;
					PlayerPrefs.SetString("StoredAASetting", "off");
					StoredAASetting = "off";
				}
			}
		}
	}
}
