/*
 * Shows the rank-up screen: Awake fills the medal amount, rank bonus and new rank from RefCache,
 * names the object and plays a random rank-up voice. When the level label's alpha tween finishes,
 * a flash behind the level spins without end. The buttons reopen the run dialog or share a rank-up
 * message to LINE, Twitter or Facebook.
 */
using UnityEngine;
using System.Collections;

public class RankUpController : MonoBehaviour
{
	public const string RankUpModalName = "rankUpModalName";

    private const float RotateDuration = 6f;
    private const float DegreePerSec = 60f;

	void Awake()
	{
		InitializeMedal();
		InitializeRank();
		// Renamed so other code can find this modal by name.
		gameObject.name = RankUpModalName;
		AudioUtil.RandomPlaySingleVoice (AudioUtil.Words.RankUp);

        StartCoroutine("ResourcesUnloadUnusedAssets");
	}

    // Use this for initialization
    void Start()
    {
        TweenAlpha alpha = transform.Find("level").GetComponent<TweenAlpha>();
        // The flash starts spinning only after the level fade-in ends.
        alpha.SetOnFinished(Rotation360);
    }

    public void OnClickButton1()
    {
        RunDialogController.ShowDialog(gameObject);
    }

    public void OnClickButton2()
    {
        SnsPlugin.LineStart(SNSMessage.GetRankUpSNSMessage(SNSMessage.SNSType.Line));
    }

    public void OnClickButton3()
    {
        SnsPlugin.TwitterStart(SNSMessage.GetRankUpSNSMessage(SNSMessage.SNSType.Twitter));
    }

    public void OnClickButton4()
    {
        SnsPlugin.FacebookStart(SNSMessage.GetRankUpSNSMessage(SNSMessage.SNSType.Facebook));
    }

	private void InitializeMedal()
	{
		SpriteNumber spriteNumber = transform.Find ("Reward/list1/medalAmount").GetComponent<SpriteNumber> ();
		spriteNumber.number = RefCache.Get<object>("runRankUpMedalAmount").ToInt();
    }

    private void InitializeRank()
    {
        SpriteNumber spriteNumberRankBonus = transform.Find("Reward/list3/rankBonus").GetComponent<SpriteNumber>();
        spriteNumberRankBonus.number = RefCache.Get<object>("runRankUpRankBonusRate").ToInt();

        SpriteNumber spriteNumber = transform.Find("level/levelNum").GetComponent<SpriteNumber>();
        int rank = RefCache.Get<object>("runRankUpRank").ToInt();
        spriteNumber.number = rank;

        // Recentres the number by digit count: ranks 1 to 9 at x = -20 and ranks 10 to 99 at x =
        // 2; ranks of 100 or more keep the prefab position.
        if (rank < 10)
        {
            spriteNumber.transform.localPosition = new Vector3(-20, 0, 0);
        }
        else if(rank < 100)
        {
            spriteNumber.transform.localPosition = new Vector3(2, 0, 0);
        }
    }

    private void Rotation360()
    {
        // Stops any earlier spin first, so a repeated finish callback cannot run two loops on the
        // same transform.
        StopCoroutine("Rotation360Impl");
        Transform flash = transform.Find("level/flash");
        flash.gameObject.SetActive(true);
        // Started by name with the transform as its argument, which is the only way to pass a
        // parameter to a coroutine started by name.
        StartCoroutine("Rotation360Impl", flash);
    }

    private IEnumerator Rotation360Impl(Transform flash)
    {
        while (true)
        {
            // 1秒間に60度回転
            var angle = DegreePerSec * Time.realtimeSinceStartup;
            flash.localRotation = Quaternion.Euler(0, 0, angle);
            // Loops until the object is disabled or destroyed, which stops its coroutines.
            yield return null;
        }
    }

    IEnumerator ResourcesUnloadUnusedAssets()
    {
        // Waits eight frames and skips the sweep if one is already running.
        for (int i = 0; i < 8; i++) yield return null;
        if (AssetSweeper.isRunning) yield break;
        AssetSweeper.UnloadUnusedAssets();
    }
}
