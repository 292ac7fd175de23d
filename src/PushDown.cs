/*
 * Makes sibling buttons act like a radio group: the pressed button's animator goes "up" and every
 * other animator under the same parent goes down.
 */
using UnityEngine;
using UnityEngine.UI;

public class PushDown : MonoBehaviour {

    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
    }

    public void doPush() {
        // GetComponentsInChildren includes the parent itself and nested children, so any Animator
        // on those is also set to down.
        foreach(Animator buttonAnimator in transform.parent.gameObject.GetComponentsInChildren<Animator>()) {
            if(buttonAnimator.gameObject == gameObject) {
                buttonAnimator.SetBool("up", true);
            }
            else {
                buttonAnimator.SetBool("up", false);
            }
        }
    }
}
