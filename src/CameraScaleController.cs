/*
 * Fits the camera viewport to the source aspect ratio, centred on the screen, with bars on the
 * sides or top and bottom. The camera is disabled in Awake and turned back on from Update a few
 * frames later, after which the component destroys itself.
 */
using UnityEngine;

public class CameraScaleController : MonoBehaviour
{
    public int sourceWidth = 1136;
    public int sourceHeight = 640;

    Camera cameraComponent;
    int frameCount;

    void Awake ()
    {
        cameraComponent = GetComponent<Camera>();
        cameraComponent.enabled = false;
		AdjustCameraSettings();
	}

    void Update()
    {
        // 実機でカメラの設定が反映されなくなるので、2フレーム後に起動
        if (++frameCount > 2)
        {
            // Runs on the third Update, since frameCount must exceed 2.
            cameraComponent.enabled = true;
            Destroy(this);
        }
    }

    void AdjustCameraSettings ()
	{
		float targetAspect = (float)Screen.width / Screen.height;
		float sourceAspect = (float)sourceWidth / sourceHeight;

		// With a 1136x640 source (aspect 1.775) on a 1024x768 screen (aspect 1.333), the
		// width-based branch runs. Integer arithmetic gives a height of 640*1024/1136 = 576.
		if (sourceAspect > targetAspect)
		{
			AdjustCameraSettingsBasedOnTheWidth();
		}
		else
		{
			AdjustCameraSettingsBasedOnTheHeight();
		}
	}

	private void AdjustCameraSettingsBasedOnTheWidth ()
	{
		Rect pixelRect = cameraComponent.pixelRect;

		pixelRect.width = Screen.width;
		pixelRect.height = sourceHeight * Screen.width / sourceWidth;
		pixelRect.center = new Vector2(Screen.width / 2f, Screen.height / 2f);
		cameraComponent.pixelRect = pixelRect;
	}

	private void AdjustCameraSettingsBasedOnTheHeight ()
	{
		Rect pixelRect = cameraComponent.pixelRect;

		pixelRect.width = sourceWidth * Screen.height / sourceHeight;
		pixelRect.height = Screen.height;
		pixelRect.center = new Vector2(Screen.width / 2f, Screen.height / 2f);
		cameraComponent.pixelRect = pixelRect;
	}
}
