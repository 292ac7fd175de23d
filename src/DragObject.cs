/*
 * Makes this object the drawer's drag target when it is clicked.
 */
using UnityEngine;

public class DragObject : MonoBehaviour{

    public DrawerMain mainDrawer;
    
    void OnMouseDown () {
        // Unity raises OnMouseDown only for objects with a collider.
        mainDrawer.DragTarget = gameObject;
    }    
}
