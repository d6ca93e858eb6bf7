/*
 * Fits a UIRoot to a design size: when both manual sizes are positive, it fixes the root's height
 * so that the design width always fits on screen. It runs in Awake and Start, in the editor as
 * well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRootScale : MonoBehaviour
{
    public int manualWidth;
    public int manualHeight;

    private UIRoot uiRoot
    {
        get { return GetComponent<UIRoot>(); }
    }

    public float ratio
    {
        get
        {
            if (uiRoot == null)
            {
                return 1f;
            }
            // How many screen pixels one UI unit spans vertically; it is 1 when there is no
            // UIRoot.
            return (float)Screen.height / uiRoot.manualHeight;
        }
    }

    void Awake()
    {
        AdjustRootScale();
    }

    void Start()
    {
        AdjustRootScale();
    }

    private void AdjustRootScale()
    {
        if (uiRoot == null)
        {
            return;
        }
        if (manualWidth <= 0)
        {
            return;
        }
        if (manualHeight <= 0)
        {
            return;
        }

        uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;

        float width = (float)Screen.width / (float)Screen.height;
        float height = (float)manualWidth / (float)manualHeight;
        // A screen as wide as the design or wider keeps the design height, while a narrower one
        // raises it; for example, a 1136x640 design on a 1024x768 screen gives 1136*768/1024 =
        // 852.
        if (width >= height)
        {
            uiRoot.manualHeight = manualHeight;
        }
        else
        {
            uiRoot.manualHeight = (int)((float)(manualWidth * Screen.height) / Screen.width);
        }
    }
}
