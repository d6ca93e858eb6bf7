/*
 * Wraps one reward entry (item id, kind, count) and resolves it against master-data tables to fill
 * UI sprites and labels. Each lookup method searches its table with the id from GetConvertMainId,
 * plus GetConvertSubId for adult effects, and caches the first match in a field. SetImage,
 * GetRewardName, IsNew and the count setters branch on rewardKind to pick a lookup. Every
 * constructed instance joins a static list, so UnLoadAll can drop all cached records at once.
 * RewardViewForGarapon maps prize kinds onto item kinds and supplies its ids unconverted.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 報酬の表示系で使うクラスです。
/// </summary>
public class RewardView
{
    /// <summary>
    /// Registry of created instances; UnLoadAll empties it after clearing each instance's cached
    /// records.
    /// </summary>
    static List<RewardView> listRewardView__ = new List<RewardView>();
    /// <summary>
    /// kind arrives as a raw int and is cast to ItemType.Kind unchecked; registration in the static
    /// list is the last step.
    /// </summary>
    public RewardView(int itemId, int kind, int num)
    {
        rewardItemId = itemId;
        rewardKind = (ItemType.Kind)kind;
        rewardNum = num;
        listRewardView__.Add(this);
    }

    ~RewardView()
    {
        listRewardView__.Remove(this);
    }

    /// <summary>
    /// The list is cleared after the loop because modifying a List during foreach throws. Instances
    /// remain usable and simply repeat their lookups on the next getter call.
    /// </summary>
    public static void UnLoadAll()
    {
        foreach (var rewardView in listRewardView__)
        {
            rewardView.UnLoad();
        }
        listRewardView__.Clear();
    }

    public int rewardItemId { get; protected set; }
    public ItemType.Kind rewardKind { get; protected set; }
    public int rewardNum { get; protected set; }
    /// <summary>
    /// Lazily filled caches, one per master table; each stays null until a lookup finds a row.
    /// </summary>
    private CosplayBase masterRecordCosplay = null;
    private SupporterBase masterRecordSupporter = null;
    private AdultEffect masterRecordAdultEffect = null;
    private ItemType masterRecordItemType = null;

    /// <summary>
    /// 変換後のitemId相当を返す。
    /// item_typeのitem_idを返却する前提。
    /// このクラスの派生クラスによっては、独自に処理する必要がある。
    /// </summary>
    /// <returns></returns>
    protected virtual int GetConvertMainId()
    {
        return ItemType.convertItemIdFromKind(rewardItemId, (int)rewardKind);
    }

    /// <summary>
    /// 変換後のitemId2相当を返す。
    /// このクラスの派生クラスで特殊なケースを配慮する必要がある場合にオーバーライドして使うべし。
    /// それ以外の取得は、ItemType.convertItemIdFromKindを使うべし。
    /// </summary>
    /// <returns></returns>
    protected virtual int GetConvertSubId()
    {
        // Only the Adult kind has a sub id; every other kind yields 0. GetMasterAdultEffect is its
        // only caller here.
        switch (rewardKind)
        {
            case ItemType.Kind.Adult:
                return ItemType.convertAdultSubIdFromItemId(rewardItemId);
        }

        return 0;
    }
    
    /// <summary>
    /// コスプレ向け
    /// </summary>
    /// <returns></returns>
    public CosplayBase GetMasterCosplayBase()
    {
        // A missed lookup leaves the field null, so the table is searched again on every call
        // until a row matches. GetConvertMainId is re-evaluated for each row Find tests.
        if (masterRecordCosplay == null)
        {
            masterRecordCosplay = (CosplayBase)
                GameData.masterData.GetList("cosplay_base")
                 .Find(d => StringExtensions.ToInt( d["card_id"]).Equals(GetConvertMainId()));
        }

        return masterRecordCosplay;
    }

    /// <summary>
    /// サポーター向け
    /// </summary>
    /// <returns></returns>
    public SupporterBase GetMasterSupporterBase()
    {
        if (masterRecordSupporter == null)
        {
            masterRecordSupporter = (SupporterBase)
                GameData.masterData.GetList("supporter_base")
                    .Find(d => StringExtensions.ToInt( d["character_id"]).Equals(GetConvertMainId()));
        }

        return masterRecordSupporter;
    }

    /// <summary>
    /// Adult向け
    /// </summary>
    /// <returns></returns>
    public AdultEffect GetMasterAdultEffect()
    {
        if (masterRecordAdultEffect == null)
        {
            // A row is taken only when adult_id equals the main id and item_id equals the sub id.
            masterRecordAdultEffect =
                (AdultEffect)GameData.masterData.GetList("adult_effect").Find(
                    d => StringExtensions.ToInt( d["adult_id"]).Equals(GetConvertMainId()) && StringExtensions.ToInt( d["item_id"]).Equals(GetConvertSubId()));
        }

        return masterRecordAdultEffect;
    }

    /// <summary>
    /// Maps the requested ImageType onto each drawer's own TYPE. Supporters have no Disable look
    /// and adult effects no Icon, so those requests draw as Enable. Other kinds always draw Enable,
    /// and nothing is drawn if no item_type row matches.
    /// </summary>
    public void SetImage(GameObject imgObj,ImageType imageType)
    {
        switch (rewardKind)
        {
            case ItemType.Kind.Cosplay:
                var cosplayType = AtlasChangeCosplay.TYPE.Enable;
                switch (imageType)
                {
                    case ImageType.Disable:
                        cosplayType = AtlasChangeCosplay.TYPE.Disable;
                        break;
                    case ImageType.Icon:
                        cosplayType = AtlasChangeCosplay.TYPE.Icon;
                        break;
                    default:
                        cosplayType = AtlasChangeCosplay.TYPE.Enable;
                        break;
                }
                AtlasChangeCosplay.Draw(imgObj, GetMasterCosplayBase(), cosplayType);
                break;
            case ItemType.Kind.Supporter:
                var supporterType = imageType == ImageType.Icon ? AtlasChangeSupporter.TYPE.Icon : AtlasChangeSupporter.TYPE.Enable;
                AtlasChangeSupporter.Draw(imgObj, GetMasterSupporterBase(), supporterType);
                break;
            case ItemType.Kind.Adult:
                var adultType = imageType == ImageType.Disable ? AtlasChangeAduleEffect.TYPE.Disable : AtlasChangeAduleEffect.TYPE.Enable;
                AtlasChangeAduleEffect.Draw(imgObj, GetMasterAdultEffect(), adultType);
                break;
            default:
                var itemType = GetMasterItemType();
                if (itemType != null)
                {
                    AtlasChangeItem.Draw(imgObj, GetMasterItemType(), AtlasChangeItem.TYPE.Enable);
                }

                break;
        }
    }

    /// <summary>
    /// For the four item-like kinds the sprite name comes straight from item_type at the given
    /// size, and imageType is ignored; with no matching row the sprite is left unchanged. Other
    /// kinds go through SetImage.
    /// </summary>
    public void SetImageToItemSize(GameObject imgObj, ImageType imageType, string itemSize = "m")
    {
        switch (rewardKind)
        {
            case ItemType.Kind.Bag:
            case ItemType.Kind.GoldBall:
            case ItemType.Kind.Medal:
            case ItemType.Kind.Item:
                var itemType = GetMasterItemType();
                if (itemType != null)
                {
                    imgObj.GetComponent<UISprite>().spriteName = itemType.sprite_name(itemSize);
                }
                break;
            default:
                SetImage(imgObj, imageType);
                break;
        }
    }

    /// <summary>
    /// ログインボーナスの獲得数の設定
    /// 「×99」のような表示数
    /// </summary>
    /// <param name="labelNum"></param>
    public void SetLoginRewardNum(UILabel labelNum)
    {
        SetRewardNum(labelNum);
    }

    /// <summary>
    /// ミッション報酬の獲得数の設定
    /// 「×99」のような表示数
    /// </summary>
    /// <param name="labelNum"></param>
    public void SetMissionRewardNum(UILabel labelNum)
    {
        // Character-like kinds show the ×N form; other kinds use the unit column of their
        // item_type row, falling back to ×N when the row is missing.
        switch (rewardKind)
        {
            case ItemType.Kind.Cosplay:
            case ItemType.Kind.Supporter:
            case ItemType.Kind.Adult:
                labelNum.text = L10n.Format("×{0}", rewardNum);
                break;
            default:
                var itemType = GetMasterItemType();
                if (itemType != null)
                {
                    // Substring(11) drops the first 11 characters, the length of the "number/unit"
                    // key prefix; if the formatted text keeps that prefix, 99 with unit 個 becomes
                    // 99個.
                    labelNum.text = L10n.Format("number/unit{0}{1}", rewardNum, GetMasterItemType().unit).Substring(11);
                }
                else
                {
                    labelNum.text = L10n.Format("×{0}", rewardNum);
                }
                break;
        }
    }

    /// <summary>
    /// 獲得数の設定
    /// 「×99」のような表示を「99個」にする。
    /// </summary>
    /// <param name="obj"></param>
    public void SetRewardNum(GameObject obj__)
    {
        SetRewardNum(obj__.GetComponent<UILabel>());
    }

    /// <summary>
    /// 獲得数の設定
    /// 「×99」のような表示を「99個」にする。
    /// </summary>
    /// <param name="obj"></param>
    public void SetRewardNum(UILabel label__)
    {
        // Same prefix stripping as SetMissionRewardNum, but the unit comes from
        // ItemType.UnitKindStr for the kind instead of the item_type row.
        label__.text = L10n.Format("number/unit{0}{1}", rewardNum, ItemType.UnitKindStr((int)rewardKind)).Substring(11);
    }

    /// <summary>
    /// 報酬名の設定
    /// </summary>
    /// <param name="obj"></param>
    public void SetRewardName(GameObject obj__)
    {
        SetRewardName(obj__.GetComponent<UILabel>());
    }

    /// <summary>
    /// 報酬名の設定
    /// </summary>
    /// <param name="obj"></param>
    public void SetRewardName(UILabel label__)
    {
        label__.text = GetRewardName();
    }

    /// <summary>
    /// 報酬名の取得
    /// item_typeが存在しない場合のみ、派生クラスで名前取得処理をすることになる。
    /// </summary>
    /// <param name="obj"></param>
    public string GetRewardName()
    {
        // Each branch returns string.Empty when its master row is missing; the name column read
        // differs per table.
        switch (rewardKind)
        {
            case ItemType.Kind.Cosplay:
                var cosplayBase = GetMasterCosplayBase();
                if (cosplayBase != null)
                {
                    return cosplayBase.name;
                }
                else
                {
                    return string.Empty;
                }

            case ItemType.Kind.Supporter:
                var supporterBase = GetMasterSupporterBase();
                return supporterBase == null ? string.Empty : supporterBase.imgCharaNameAll;

            case ItemType.Kind.Adult:
                var masterAdultEffect = GetMasterAdultEffect();
                return masterAdultEffect == null ? string.Empty : masterAdultEffect.item_name;

            default:
                var masterItemType = GetMasterItemType();
                return masterItemType == null ? string.Empty : masterItemType.name;
        }
    }

    public bool IsNew()
    {
        // True only when the matching master row has new_flg equal to 1; kinds other than these
        // three always report false.
        switch (rewardKind)
        {
            case ItemType.Kind.Cosplay:
                return GetMasterCosplayBase().new_flg == 1;
            case ItemType.Kind.Supporter:
                return GetMasterSupporterBase().new_flg == 1;
            case ItemType.Kind.Adult:
                return GetMasterAdultEffect().new_flg == 1;
            default:
                return false;
        }
    }

    public ItemType GetMasterItemType()
    {
        // Serves every kind without a dedicated table, matching item_id against the main id and
        // caching like the other lookups.
        if (masterRecordItemType == null)
        {
            masterRecordItemType = (ItemType)
                GameData.masterData.GetList("item_type")
                    .Find(d => StringExtensions.ToInt( d["item_id"]).Equals(GetConvertMainId()));
        }

        return masterRecordItemType;
    }

    /// <summary>
    /// Called only from UnLoadAll; the next getter call searches master data again.
    /// </summary>
    void UnLoad()
    {
        masterRecordCosplay = null;
        masterRecordSupporter = null;
        masterRecordAdultEffect = null;
        masterRecordItemType = null;
    }

    /// <summary>
    /// 表示用の画像はattach以下に存在
    /// </summary>
    public enum ImageType
    {
        Enable = 0,
        Disable = 1,
        Icon = 2,
    }
}

/// <summary>
/// ガラポンの図柄表示系で使うクラス。
/// </summary>
public class RewardViewForGarapon : RewardView
{
    /// <summary>
    /// The base constructor sets rewardKind from 1 and registers the instance; the converted prize
    /// kind then overwrites rewardKind.
    /// </summary>
    public RewardViewForGarapon(int itemId__, int itemId2__, int kind__, int num__) : base(itemId__, 1, num__)
    {
        rewardKind = (ItemType.Kind)ConvertGaraponKindToItemTypeKind(itemId__, kind__);
        rewardItemId2 = itemId2__;
    }

    public int rewardItemId2 { get; protected set; }

    /// <summary>
    /// prizeKindをitem_typeのkindに変換して返す。
    /// </summary>
    /// <param name="prizeItemId">prize.item_id</param>
    /// <param name="prizeKind">prize.kind</param>
    /// <returns></returns>
    private int ConvertGaraponKindToItemTypeKind(int prizeItemId, int prizeKind)
    {
        // Three prize kinds map directly (1 to 5, 7 to 7, 9 to 9); any other kind is decided by
        // the prize item id alone, unknown ids giving 0. For example kind 3 with item id 4002
        // returns 4.
        switch (prizeKind)
        {
            case 1:
                return 5;

            case 7:
                return 7;

            case 9:
                return 9;
        }

        switch (prizeItemId)
        {
            case 2001:
            case 2002:
                return 2;

            case 4001:
            case 4002:
                return 4;

            case 3001:
                return 3;

            case 1001:
                return 1;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Prize ids are used as stored, with no conversion through ItemType; the sub id likewise comes
    /// straight from itemId2.
    /// </summary>
    protected override int GetConvertMainId()
    {
        return rewardItemId;
    }

    protected override int GetConvertSubId()
    {
        return rewardItemId2;
    }

}
