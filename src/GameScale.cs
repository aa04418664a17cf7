/*
 * Picks the CanvasScaler match at start: width/height below 1.775 matches width (0), otherwise
 * height (1); e.g. 1920x1080 gives 1.778, so it matches height.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScale : MonoBehaviour
{
    void Start()
    {

        float criticalScale = 1.775f;
        float deviceScale = (float)Screen.width / (float)Screen.height;
        CanvasScaler s = gameObject.GetComponent<CanvasScaler>();
        if (criticalScale > deviceScale)
        {
            s.matchWidthOrHeight = 0f;
        }
        else
        {
            s.matchWidthOrHeight = 1f;
        }
    }
}
