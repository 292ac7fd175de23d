using UnityEngine;

/// <summary>
/// Extra size factor for stamps made from this picker image.
/// </summary>
public class StampScale : MonoBehaviour
{
    public float ScaleFactor = 1f;
}
