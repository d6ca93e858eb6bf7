/*
 * Shows the player's bag (HP) as a row of enabled or disabled sprites, plus a label that counts
 * down to the next heal or shows HP above the maximum. Refresh copies HP, the overflow and the
 * heal timer from GameData.userData and arms Update. Update ticks the timer each frame until HP
 * reaches the maximum, and calls Refresh again when the timer runs out. The bag button opens the
 * bag shop if the isModalOpen check allows it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartsUserBag : MonoBehaviour
{
    public GameObject parentObj;
    public IsModalOpen isModalOpen;
    private bool isInitialize = false;
    private bool isRefresh = false;
    private bool isHpMax = false;
    private int userHpBefore = 0;
    private int userHp = 0;
    private int userHpOver = 0;
    private int userMaxHp = 0;
    /// <summary>
    /// This caps the overflow shown in the label; for example, 1200 extra HP is shown as +999.
    /// </summary>
    private int userHpDispLimit = 999;
    private float nextHealTimeRemain = 0;
    private UILabel labelBag = null;
    private Dictionary<int, UISprite> dictBagSprite = new Dictionary<int, UISprite>();

    private void Initialize()
    {
        if (isInitialize) { return; }

        labelBag = gameObject.transform.FindChild("LabelBag").GetComponent<UILabel>();

        // Because -1 differs from the loaded HP, the first DispHPState repaints the sprites.
        userHpBefore = -1;

        userMaxHp = GameData.userData.maxHp;
        // Sprite1 to SpriteN are cached for the max HP read at first initialization, and userMaxHp
        // is not read again afterwards.
        for (int count = 1; count <= userMaxHp; count++)
        {
            dictBagSprite[count] = gameObject.transform.FindChild(string.Format("Sprite{0}", count)).GetComponent<UISprite>();
        }

        GameObject buttonBagOpen = gameObject.transform.FindChild("ButtonPay").gameObject;
        UIEventListener.Get(buttonBagOpen).onClick = OnClickBag;

        isInitialize = true;
    }

    public void Refresh(bool setIsHpMax = false)
    {
        isRefresh = false;

        Initialize();

        userHp = GameData.userData.GetHP();
        // This is negative while HP is below max, but the label uses it only once HP is at or
        // above max.
        userHpOver = Mathf.Min(userHp - userMaxHp, userHpDispLimit);
        nextHealTimeRemain = GameData.userData.nextHealTimeRemain;

        // Passing true freezes the display: DispHPState returns at once until the next Refresh
        // call.
        isHpMax = setIsHpMax;

        isRefresh = true;
    }

    private void Update()
    {
        if (!isRefresh) { return; }

        DispHPState();
    }

    private void DispHPState()
    {
        if (isHpMax) { return; }

        nextHealTimeRemain -= Time.deltaTime;

        // Sprites are repainted only when HP has changed. For example, HP 3 of 5 enables Sprite1
        // to Sprite3 and disables Sprite4 and Sprite5.
        if (userHp != userHpBefore)
        {
            for (int count = 1; count <= userMaxHp; count++)
            {
                string spriteName = "bag_disable";
                if (count <= userHp)
                {
                    spriteName = "bag_enable";
                }

                if (dictBagSprite.ContainsKey(count))
                {
                    dictBagSprite[count].spriteName = spriteName;
                }
            }
        }

        // At or above max, the label shows the overflow or nothing, and isHpMax stops all later
        // per-frame work.
        if (userHp >= userMaxHp)
        {
            if (userHpOver > 0)
            {
                labelBag.text = L10n.Format("(+{0})", userHpOver);
            }
            else
            {
                labelBag.text = string.Empty;
            }

            isHpMax = true;
            return;
        }

        userHpBefore = userHp;

        if (nextHealTimeRemain > 0)
        {
            // The remaining seconds are shown as mm:ss; for example, 125.4 gives (02:05).
            labelBag.text = string.Format("({0:D2}:{1:D2})", Mathf.FloorToInt(nextHealTimeRemain / 60f),
                                                             Mathf.FloorToInt(nextHealTimeRemain % 60f));
        }
        else
        {
            // When the timer expires, HP and a new remaining time are read again from user data.
            Refresh();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!isInitialize) { return; }

        // Time spent paused is not subtracted by the per-frame countdown, so on resume HP and the
        // timer are reloaded.
        if (!pauseStatus)
        {
            Refresh();
        }
    }

    /// <summary>
    /// バッグボタンを押した時
    /// </summary>
    /// <param name="go"></param>
    public void OnClickBag(GameObject go)
    {
        // A null isModalOpen allows the click; otherwise the delegate must return true.
        if (isModalOpen != null && !isModalOpen.Invoke()) { return; }

        AudioUtil.RandomPlayVoice(AudioUtil.Words.Bag);
        DialogController.Open(parentObj, "Bag/BagShop", true);
    }
}
