/*
 * Shows the colour bar or the stamp bar, or lowers both, by name. Opening one lowers the other.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowSelectBar : MonoBehaviour
{
    public void Start()
    {
    }

    public void Update()
    {
    }

    public void DoShowBar(string bar)
    {
		
		// Any string other than the three handled names leaves both animator flags unchanged.
		if (bar == "colorbar"){
			this.gameObject.GetComponent<Animator>().SetBool("ColorBarUp", true);
			this.gameObject.GetComponent<Animator>().SetBool("StampBarUp", false);
		}
        if (bar == "stampbar"){
			this.gameObject.GetComponent<Animator>().SetBool("StampBarUp", true);
			this.gameObject.GetComponent<Animator>().SetBool("ColorBarUp", false);
		}
        if (bar == "alldown") { 
            this.gameObject.GetComponent<Animator>().SetBool("ColorBarUp", false);
            this.gameObject.GetComponent<Animator>().SetBool("StampBarUp", false);
        }
    }
}
