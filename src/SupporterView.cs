/*
 * Stores pending supporter text and an optional sprite, then applies them to the child label and
 * sprite on the next Update, so callers can set data before Start has found the components.
 */
using UnityEngine;

public class SupporterView : MonoBehaviour
{
    private bool viewChange;
    private string viewText;
    private string viewSpriteName;

    private UILabel supporterText;
    private UISprite supporterImage;

    private void Start()
    {
        supporterText = gameObject.transform.FindChild("TextBG/Text").GetComponent<UILabel>();
        supporterImage = gameObject.transform.FindChild("SupporterImage").GetComponent<UISprite>();
    }

    private void Update()
    {
        if (viewChange)
        {
            Display();
            viewChange = false;
        }
    }

    private void Display()
    {
        supporterText.text = viewText;
        if (viewSpriteName != null)
        {
            supporterImage.spriteName = viewSpriteName;
        }
    }

    /// <summary>
    /// A null spriteName keeps the last sprite, while the text is always replaced.
    /// </summary>
    public void SetViewData(string text, string spriteName = null)
    {
        viewText = text;
        if (spriteName != null)
        {
            viewSpriteName = spriteName;
        }
        viewChange = true;
    }
}
