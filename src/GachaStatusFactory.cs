/*
 * Chooses how a gacha of a given type is paid for and presented. Make maps the master's gacha type
 * to a GachaStatus subclass. Each subclass knows which user balance pays, which confirmation and
 * shortage prefabs to load, and which voice to play. The shared isGachaExec checks whether the
 * user can afford num draws.
 */
using System;
using UnityEngine;


public class GachaStatusFactory
{

    public static GachaStatus Make(GachaMaster gachaMaster, int num)
    {
        switch(gachaMaster.GetEnumGachaType())
        {
            case GachaMaster.GachaType.Medal:
                return new GachaStatusMedal(gachaMaster, num);
            case GachaMaster.GachaType.Coin:
                return new GachaStatusCoin(gachaMaster, num);
            case GachaMaster.GachaType.BargainSilver:
                return new GachaStatusBargainSilver(gachaMaster, num);
            case GachaMaster.GachaType.BargainGold:
                return new GachaStatusBargainGold(gachaMaster, num);
        }

        // Any other gacha type gets null, so callers must check the result before use.
        return null;
    }

    public abstract class GachaStatus
    {
        protected GachaMaster gachaMaster;
        protected int num;
        public GachaStatus(GachaMaster gachaMaster_, int num_)
        {
            gachaMaster = gachaMaster_;
            num = num_;
        }

        public bool isGachaExec()
        {
            // A disabled master returns false before any balance is read.
            if (gachaMaster.isEnable() == false)
            {
                return false;
            }
            // The cost is the unit price times the number of draws: price 300 and num 10 need a
            // balance of at least 3000.
            var amount = gachaMaster.price * num;
            return GetUserAmount() >= amount;
        }

        abstract public int GetUserAmount();
        abstract public string GetDialogPrefabPath();
        abstract public string GetShortagePrefabPath();
        abstract public string GetVoice();
    }

    public class GachaStatusMedal : GachaStatus
    {
        public GachaStatusMedal(GachaMaster gachaMaster_, int num_) : base(gachaMaster_, num_) { }
        override public int GetUserAmount()
        {
            // Medal gachas are paid from the Medal balance.
            return (GameData.userData.GetInt(Api.Key.Medal));
        }
        override public string GetDialogPrefabPath()
        {
            // A num above 1 gets the multi-draw confirmation; 1 or less, including 0, gets the
            // single-draw one.
            if(num > 1)
            {
                return ("Gacha/GachaManyNormalConfirm");
            }
            return ("Gacha/GachaNormalConfirm");
        }
        override public string GetShortagePrefabPath()
        {
            return ("Medal/MedalShortage");
        }

        override public string GetVoice()
        {
            return AudioUtil.GetRandomAudioName(AudioUtil.Words.NormalGacha);
        }
    }

    public class GachaStatusCoin : GachaStatus
    {
        public GachaStatusCoin(GachaMaster gachaMaster_, int num_) : base(gachaMaster_, num_) { }
        override public int GetUserAmount()
        {
            // Coin gachas are paid from the CoinSum balance.
            return (GameData.userData.GetInt(Api.Key.CoinSum));
        }
        override public string GetDialogPrefabPath()
        {
            if(num > 1)
            {
                return ("Gacha/GachaManyPremiumConfirm");
            }
            return ("Gacha/GachaPremiumConfirm");
        }
        override public string GetShortagePrefabPath()
        {
            return ("Gold/GoldShortage");
        }

        override public string GetVoice()
        {
            return AudioUtil.GetRandomAudioName(AudioUtil.Words.PremiumGacha);
        }
    }

    public class GachaStatusBargainSilver : GachaStatus
    {
        public GachaStatusBargainSilver(GachaMaster gachaMaster_, int num_) : base(gachaMaster_, num_) { }
        override public int GetUserAmount()
        {
            // Both bargain types read the same BargainPoint balance, and they use BargainConfirm
            // for both the dialog and the shortage case, whatever num is.
            return (GameData.userData.GetInt(Api.Key.BargainPoint));
        }
        override public string GetDialogPrefabPath()
        {
            return ("Bargain/BargainConfirm");
        }
        override public string GetShortagePrefabPath()
        {
            return ("Bargain/BargainConfirm");
        }

        override public string GetVoice()
        {
            // An empty name is returned in place of a random voice.
            return String.Empty;
        }
    }

    public class GachaStatusBargainGold : GachaStatus
    {
        public GachaStatusBargainGold(GachaMaster gachaMaster_, int num_) : base(gachaMaster_, num_) { }
        override public int GetUserAmount()
        {
            return (GameData.userData.GetInt(Api.Key.BargainPoint));
        }
        override public string GetDialogPrefabPath()
        {
            return ("Bargain/BargainConfirm");
        }
        override public string GetShortagePrefabPath()
        {
            return ("Bargain/BargainConfirm");
        }

        override public string GetVoice()
        {
            return String.Empty;
        }
    }
}
