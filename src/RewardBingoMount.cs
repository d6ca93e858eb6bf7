/*
 * Draws one bingo-mount reward cell from bingoInfo, which must be assigned before Draw. It sets
 * the item icon and, if that reward is cleared, shows the "Get" mark and the lit sprite.
 */
using UnityEngine;

public class RewardBingoMount : MonoBehaviour
{
    public EventMissionDataList.BaseData bingoInfo;

    public void Draw()
    {
        GameObject rewardImg = transform.FindChild("IconItem").gameObject;

        RewardView rv = new RewardView(bingoInfo.item_id, bingoInfo.kind, bingoInfo.item_num);
        rv.SetImage(rewardImg, RewardView.ImageType.Icon);

        if (bingoInfo.IsCleared())
        {
            // クリア判定
            transform.FindChild("Get").gameObject.SetActive(true);
            transform.GetComponent<UISprite>().spriteName = "reward_bingo_mount_on";
        }
    }
}
