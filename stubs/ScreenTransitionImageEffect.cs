// Stand-in for the camera's screen-transition image effect, which is not here: it keeps the mask
// value that the scripts animate and renders nothing.
using UnityEngine;

public class ScreenTransitionImageEffect : MonoBehaviour
{
    public float maskValue;
}
