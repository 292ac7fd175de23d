/*
 * Opens and closes the extension bar for the line and stamp tools through the animator's "Up"
 * flag. It tracks which tool the bar last belonged to.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowExtendBar : MonoBehaviour
{
    public bool IsShown;
    public DrawingModes currentMode;

    public void SetShown(bool Shown)
    {
        this.gameObject.GetComponent<Animator>().SetBool("Up", Shown);
        this.IsShown = Shown;
    }

    public void ShowExtendBarLine(bool buttonActivated)
    { 
        // Calls with false, such as a toggle being switched off, are ignored.
        if (buttonActivated != false)
        {
            // Pressing the same tool while its bar is open closes it. Any other case opens it.
            // Example: line open, then stamp pressed, keeps the bar open and switches it to stamp.
            if (currentMode == DrawingModes.line && IsShown)
            {
                this.gameObject.GetComponent<Animator>().SetBool("Up", false);
                IsShown = false;
            }
            else
            {
                this.gameObject.GetComponent<Animator>().SetBool("Up", true);
                IsShown = true;
            }
            currentMode = DrawingModes.line;
        }            
    }

    public void ShowExtendBarStamp(bool buttonActivated)
    { 
        if (buttonActivated != false)
        {
            if (currentMode == DrawingModes.stamp && IsShown)
            {
                this.gameObject.GetComponent<Animator>().SetBool("Up", false);
                IsShown = false;
            }
            else
            {
                this.gameObject.GetComponent<Animator>().SetBool("Up", true);
                IsShown = true;
            }
            currentMode = DrawingModes.stamp;
        }
    }

    public void ShowExtendBarOther(bool buttonActivated)
    {
        if (buttonActivated != false)
        {
            // Any other tool closes the bar and records fill as the mode, so the next line or
            // stamp press opens it again.
            this.gameObject.GetComponent<Animator>().SetBool("Up", false);
            IsShown = false;
            currentMode = DrawingModes.fill;
        }
    }
}
