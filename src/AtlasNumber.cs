/*
 * Draws a non-negative long with one digit sprite per child object, least significant digit first,
 * and hides leading zeros. It also shows up to three comma children depending on how many digits
 * there are. The child transforms are found on the first redraw, not in Awake.
 */
using UnityEngine;


/// <summary>
/// アトラスをつかった数字描画用スクリプト
/// </summary>
public class AtlasNumber : MonoBehaviour
{
    public long number
    {
        get
        {
            return renderingNumber;
        }
        set
        {
            SetNumber(value);
        }
    }

    public string spriteNamePrefix;

    
    private bool initialized = false;
    public int maxDigit = 12;
    /// <summary>
    /// Starts at -1 so that the first assignment of any non-negative value is treated as a change
    /// and draws the sprites.
    /// </summary>
    private long renderingNumber = -1;

    /// <summary>
    /// Has a fixed size of 12, so maxDigit must not be larger than 12.
    /// </summary>
    private Transform[] numberRenderer = new Transform[12];
    private Transform[] commaRenderer = new Transform[3];

    private void Initialize()
    {
        if (initialized)
        {
            return;
        }

        for(int i = 0 ; i < maxDigit ; ++i)
        {
            numberRenderer[i] = transform.Find(string.Format("Digit{0}", i + 1));
        }
        
        commaRenderer[0] = transform.Find("Comma1");
        commaRenderer[1] = transform.Find("Comma2");
        commaRenderer[2] = transform.Find("Comma3");

        initialized = true;
    }

    /// <summary>
    /// Redraws only when the value changes. The number getter returns renderingNumber, so
    /// UpdateNumberSprite reads the value stored here.
    /// </summary>
    private void SetNumber(long number_)
    {
        if (renderingNumber != number_)
        {
            renderingNumber = number_;
            UpdateNumberSprite();
        }

    }

    private void UpdateNumberSprite()
    {
        Initialize();

        long calc = number;

        // Counts the significant digits. Example: for 1234, calc goes 123, 12, 1, 0, so change is
        // raised three times and ends at 4.
        int change = 1;
        for (int i = 0 ; i < maxDigit ; ++i)
        {
            long num = calc % 10;
            calc /= 10;
            numberRenderer[i].GetComponent<UISprite>().spriteName = string.Format("{0}{1}", spriteNamePrefix, num);
            // A zero is hidden only when no higher digits remain (calc is 0), so the zero in 105
            // stays visible but leading zeros do not.
            numberRenderer[i].gameObject.SetActive((calc > 0 || num > 0));
            if ( calc > 0 )
            {
                change++;
            }
        }

        // Forces the ones digit on so that the value 0 shows as "0" and not as nothing.
        numberRenderer[0].gameObject.SetActive(true);

        // Each comma child is optional. Comma1 appears from 4 digits, Comma2 from 7 and Comma3
        // from 10; for 1234 only Comma1 shows.
        if (commaRenderer[0])
        {
            commaRenderer[0].gameObject.SetActive(change > 3);
        }
        if (commaRenderer[1])
        {
            commaRenderer[1].gameObject.SetActive(change > 6);
        }
        if (commaRenderer[2])
        {
            commaRenderer[2].gameObject.SetActive(change > 9);
        }

    }
}
