/*
 * Shows a remaining-count sprite chosen from an array by the current count, hiding it when the
 * count has no sprite. Active moves the object to the player's position minus the camera's, plus a
 * fixed offset, then shows it. Setting count redraws only when the value changes.
 */
using UnityEngine;

/// <summary>
/// 残回数を表示する
/// </summary>
public class CountRenderer : MonoBehaviour
{
    #region Inspector fields
    /// <summary>
    /// Element value-1 is drawn for count value; with three sprites, count 3 uses element 2.
    /// </summary>
    public UnityEngine.Sprite[] countSprite = new UnityEngine.Sprite[3];
    #endregion

    #region Property
    public int count
    {
        get { return renderingCount; }
        set { RenderingCount(value); }
    }
    #endregion

    #region Private methods
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// 残回数を表示する
    /// </summary>
    public void Active()
    {
        var cameraController = RefCache.Get<CameraController>("CameraController");
        PlayerController playerController = RefCache.Get<PlayerController>("PlayerController");
        Vector3 vectorMin = new Vector3(-60.5f, 3f);
        Vector3 myPosition = playerController.transform.position - cameraController.transform.position + vectorMin;
        myPosition.z = 0;
        // Keeps the display from going below y = -9.25.
        if (myPosition.y < -9.25f)
        {
            myPosition.y = -9.25f;
        }
        transform.position = myPosition;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 残回数を非表示にする
    /// </summary>
    public void Inactive()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 残回数を表示する
    /// </summary>
    /// <param name="value">表示する残回数</param>
    void RenderingCount(int value)
    {
        // Unchanged values skip the sprite update.
        if (renderingCount == value) { return; }
        renderingCount = value;
        // Zero, negative counts, or counts above the array length hide the sprite instead of
        // indexing out of range.
        if (1 <= value && value <= countSprite.Length)
        {
            spriteRenderer.sprite = countSprite[(value - 1)];
            spriteRenderer.enabled = true;
        }
        else
        {
            spriteRenderer.enabled = false;
        }
    }
    #endregion

    #region Private Field

    SpriteRenderer spriteRenderer;
    /// <summary>
    /// Starts at -1 so the first nonnegative count is never treated as unchanged.
    /// </summary>
    int renderingCount = -1;
    #endregion
}
