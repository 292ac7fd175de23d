// Stand-in for the anti-aliasing post effect on the main camera: it keeps its mode and whether it
// is enabled; nothing is drawn.
using UnityEngine;

public enum AAMode { Standard, FXAA3Console }

public class AntialiasingAsPostEffect : MonoBehaviour
{
    public AAMode mode = AAMode.Standard;
}
