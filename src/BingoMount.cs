/*
 * Shows one selectable cell of a bingo card. Awake caches the button and the two background
 * children, and sends clicks on this object to onClickBingoMount with bingoIndex. Draw reads
 * bingoIndex and bingoInfo to pick the mission icon, the number sprite and the clear word, so both
 * must be set before it runs. IsButtonActive swaps between the on and off backgrounds and keeps
 * the button disabled while the cell is selected.
 */
using UnityEngine;

/// <summary>
/// ビンゴマウント表示
/// </summary>
public class BingoMount : MonoBehaviour
{
    public int bingoIndex = 1;
    public bool isActive = false;
    public EventMissionDataList.BaseData bingoInfo;
    public DelegateOnClickBingoMount onClickBingoMount;

    private UIButton uiButton;
    private GameObject buttonOn;
    private GameObject buttonOff;

    void Awake()
    {
        uiButton = GetComponent<UIButton>();
        buttonOn = transform.FindChild("BgOn").gameObject;
        buttonOff = transform.FindChild("BgOff").gameObject;

        // The listener sits on this object itself, so a click anywhere on the cell reaches
        // OnClickBingoMount.
        UIEventListener.Get(this.gameObject).onClick = OnClickBingoMount;
    }
    public void Draw()
    {
        UISprite iconMission = transform.FindChild("IconMisson").GetComponent<UISprite>();
        iconMission.spriteName = bingoInfo.TypeSpriteIconName();

        UISprite missionNo = transform.FindChild("MissionNo").GetComponent<UISprite>();
        // For example, bingoIndex 3 gives the sprite name "mission3_jp".
        missionNo.spriteName = (string.Format("mission{0}_jp", bingoIndex));

        iconMission.gameObject.SetActive(true);
        missionNo.gameObject.SetActive(true);

        // Draw only switches the clear word on and never switches it off.
        if (bingoInfo.IsCleared())
        {
            transform.FindChild("WordClear").gameObject.SetActive(true);
        }
    }
    public void IsButtonActive(bool isActive)
    {
        // Both backgrounds are hidden first, so exactly one is visible once the branch has run.
        this.buttonOn.gameObject.SetActive(false);
        this.buttonOff.gameObject.SetActive(false);

        if (isActive)
        {
            this.uiButton.tweenTarget = this.buttonOn;
            // A selected cell has its button disabled, so it cannot be pressed again until another
            // cell is chosen.
            this.uiButton.enabled = false;
            this.buttonOn.gameObject.SetActive(true);

        }
        else
        {
            this.uiButton.tweenTarget = this.buttonOff;
            this.uiButton.enabled = true;
            this.buttonOff.gameObject.SetActive(true);
        }
    }
    public void OnClickBingoMount(GameObject go)
    {
        // The delegate is called without a null check, so it must be assigned before the first
        // click.
        onClickBingoMount(bingoIndex);
    }
}
