/*
 * Animates a number digit by digit, ones place first: each Digit child spins through 0-9
 * counterRotation times and then stops on its value, and Comma children appear once the third,
 * sixth and ninth digits lock. Awake hides all Digit and Comma children and Start splits number
 * into digits. Update then advances one step per frame, CountFinish jumps to the final display,
 * and Reload restarts after number changes. Completion notifies the parent's ResultController and
 * endOfCounter only when the object is named RecordPoint.
 */
using UnityEngine;

public class SpriteCountNumber : MonoBehaviour
{
    /// <summary>
    /// Number of Digit children looked up in Awake; the renderer and digit arrays are fixed at 12
    /// entries.
    /// </summary>
    public int maxDigit = 12;
    /// <summary>
    /// Full 0-9 cycles each digit spins through before it may stop.
    /// </summary>
    public int counterRotation = 2;
    public Sprite[] numberSprite;
    public long number;
    /// <summary>
    /// Invoked on completion, only for an object named RecordPoint.
    /// </summary>
    public System.Action endOfCounter;
    public bool isEndOfCounter
    {
        get { return isAnimationComplete; }
    }

    private SpriteRenderer[] numberRenderer = new SpriteRenderer[12];
    private SpriteRenderer[] commaRenderer = new SpriteRenderer[3];
    private int[] digitNumber = new int[12];
    private int digitLength;
    private int currentDigit;
    private int rotationCount;
    private int counter;
    private bool isAnimationComplete;

    void Awake ()
    {
        for (int i = 0; i < maxDigit; i++)
        {
            Transform t = transform.Find(string.Format("Digit{0}", i + 1));
            if (t != null)
            {
                numberRenderer[i] = t.GetComponent<SpriteRenderer>();
            }
            if (numberRenderer[i] != null)
            {
                numberRenderer[i].gameObject.SetActive(false);
            }
        }
        
        for (int i = 0; i < 3; i++)
        {
            Transform t = transform.Find(string.Format("Comma{0}", i + 1));
            if (t != null)
            {
                commaRenderer[i] = t.GetComponent<SpriteRenderer>();
            }
            if (commaRenderer[i] != null)
            {
                commaRenderer[i].gameObject.SetActive(false);
            }
        }
    }

    void Start ()
    {
        SetDigitNumber();
    }
	
    void Update ()
    {
        if (isAnimationComplete)
        {
            return;
        }
        currentDigit = UpdateCounter(currentDigit);
    }

    public void CountFinish()
    {
        if (isAnimationComplete)
        {
            return;
        }
        
        // Writes every digit at once, ones place first, and sets commas by digit count, e.g.
        // 1234567 has 7 digits and shows Comma1 and Comma2.
        var num = number;
        for (int i = 0; i < digitLength; i++)
        {
            numberRenderer[i].sprite = numberSprite[num % 10];
            numberRenderer[i].gameObject.SetActive(true);
            num /=  10;
        }
        if (commaRenderer[0] != null)
        {
            commaRenderer[0].gameObject.SetActive(digitLength > 3);
        }
        if (commaRenderer[1] != null)
        {
            commaRenderer[1].gameObject.SetActive(digitLength > 6);
        }
        if (commaRenderer[2] != null)
        {
            commaRenderer[2].gameObject.SetActive(digitLength > 9);
        }
        
        isAnimationComplete = true;
        // Same completion notice as in UpdateCounter; the early return above keeps it from firing
        // a second time.
        if (name.Equals("RecordPoint"))
        {
            var result = transform.parent.GetComponent<ResultController>();
            if (result)
            {
                result.EndOfCounter();
            }

            System.Action action = endOfCounter;
            if (action != null)
            {
                action();
            }
        }
    }

    /// <summary>
    /// Returns the digit to animate next frame. With counterRotation 2 and a digit of 7, frames 1-9
    /// show 1-9 and frame 10 wraps to 0 (rotation 1). Frames 11-19 show 1-9, frame 20 wraps again,
    /// frames 21-26 show 1-6 and frame 27 locks on 7; a digit of 0 locks at frame 20.
    /// </summary>
    private int UpdateCounter(int digit)
    {
        if (digit >= digitLength)
        {
            return digit;
        }
        // A missing Digit child stops the animation at that digit, since currentDigit never
        // advances.
        if (numberRenderer[digit] == null)
        {
            return digit;
        }
        if (!numberRenderer[digit].gameObject.activeSelf)
        {
            numberRenderer[digit].gameObject.SetActive(true);
        }
        
        counter++;
        if (counter >= 10)
        {
            rotationCount++;
            counter = 0;
        }
        
        if (rotationCount >= counterRotation && counter >= digitNumber[digit])
        {
            numberRenderer[digit].sprite = numberSprite[counter];
            // Counters reset so the next digit starts its own spin from zero.
            rotationCount = 0;
            counter = 0;
            digit++;
            if (digit == digitLength)
            {
                isAnimationComplete = true;
                if (name.Equals("RecordPoint"))
                {
                    var result = transform.parent.GetComponent<ResultController>();
                    if (result != null)
                    {
                        result.EndOfCounter();
                    }

                    System.Action action = endOfCounter;
                    if (action != null) 
                    {
                        action();
                    }
                }
            }
            else
            {
                // After the third, sixth and ninth digits lock, the matching comma appears before
                // the next digit spins.
                if (digit == 3 && commaRenderer[0] != null)
                {
                    commaRenderer[0].gameObject.SetActive(true);
                }
                if (digit == 6 && commaRenderer[1] != null)
                {
                    commaRenderer[1].gameObject.SetActive(true);
                }
                if (digit == 9 && commaRenderer[2] != null)
                {
                    commaRenderer[2].gameObject.SetActive(true);
                }
            }
        }
        else
        {
            numberRenderer[digit].sprite =  numberSprite[counter];
        }
        
        return digit;
    }
    
    private void SetDigitNumber()
    {
        currentDigit = 0;
        // The digit count comes from the decimal string, e.g. 50210 gives 5 and digitNumber
        // 0,1,2,0,5.
        digitLength = number.ToString().Length;
        var num = number;
        for (int i = 0; i < digitLength; i++)
        {
            digitNumber[i] = (int)(num % 10);
            num /= 10;
        }
    }

    /// <summary>
    /// Call after changing number to restart the count from the ones place.
    /// </summary>
    public void Reload()
    {
        SetDigitNumber();
        isAnimationComplete = false;
    }
}
