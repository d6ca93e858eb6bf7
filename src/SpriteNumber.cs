/*
 * Renders a long as digit sprites on the Digit children, with the ones place in Digit1, hiding
 * leading zeros and showing up to three Comma children by digit count. Setting number stores the
 * value and redraws only when it differs. Before Start has found the children, a set only stores
 * the value, and Start then draws it.
 */
using UnityEngine;

public class SpriteNumber : MonoBehaviour
{
    /// <summary>
    /// -1 makes any first assignment, including 0, count as a change.
    /// </summary>
    private long renderingNumber = -1;
    public int maxDigit = 11;
    public Sprite[] numberSprite;
    public long number
    {
        get { return GetNumber(); }
        set { SetNumber(value); }
    }

    private bool initialized;
    private SpriteRenderer[] numberRenderers;
    private GameObject[] commaObjects;

    private void Awake()
    {
        numberRenderers = new SpriteRenderer[maxDigit];
        commaObjects = new GameObject[3];
    }

    void Start()
    {
        for (int i = 0; i < maxDigit; i++)
        {
            Transform t = transform.Find(string.Format("Digit{0}", i + 1));
            if (t != null)
            {
                numberRenderers[i] = t.GetComponent<SpriteRenderer>();
            }
        }

        for (int i = 0; i < 3; i++)
        {
            Transform t = transform.Find(string.Format("Comma{0}", i + 1));
            if (t != null)
            {
                commaObjects[i] = t.gameObject;
            }
        }
        
        initialized = true;
        // A value never set, or not positive, is drawn as 0.
        renderingNumber = (renderingNumber <= 0) ? 0 : renderingNumber;
        ApplyNumber(renderingNumber);
    }

    private long GetNumber()
    {
        return renderingNumber;
    }
    

    private void SetNumber(long value)
    {
        if (renderingNumber == value)
        {
            return;
        }
        renderingNumber = value;
        ApplyNumber(renderingNumber);
    }
    
    private void ApplyNumber(long value)
    {
        if (!initialized)
        {
            return;
        }

        // imageDigit counts significant digits: for 12345, the digits 5,4,3,2,1 fill
        // Digit1-Digit5, Digit6 onward hold 0 with nothing left and are hidden, and imageDigit
        // ends at 5, so only Comma1 shows.
        var imageDigit = 1;
        for (int i = 0; i < maxDigit; i++)
        {
            long digit = value % 10;
            value = value / 10;
            numberRenderers[i].sprite =  numberSprite[digit];
            // Inner zeros stay visible because higher digits remain, e.g. 105 shows all three
            // places.
            numberRenderers[i].gameObject.SetActive((value > 0) || (digit > 0));
            if (value > 0)
            {
                imageDigit++;
            }
        }
        // Digit1 always shows, so 0 renders as a single 0.
        numberRenderers[0].gameObject.SetActive(true);
        if (commaObjects[0])
        {
            commaObjects[0].SetActive(imageDigit > 3);
        }
        if (commaObjects[1])
        {
            commaObjects[1].SetActive(imageDigit > 6);
        }
        if (commaObjects[2])
        {
            commaObjects[2].SetActive(imageDigit > 9);
        }
    }
}
