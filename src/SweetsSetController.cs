/*
 * Adds up the scores of sweets registered through CountUpChild; once just as many have been
 * counted down, it gives the total to the run scene as a set bonus with the sweets count.
 * Disabling resets all counts.
 */
using UnityEngine;

/// <summary>
/// スイーツをセットで操作(生成・削除)する際に使用するコントローラー
/// </summary>
public class SweetsSetController : MonoBehaviour
{
	//スイーツのセットで獲得できるスコア
	private int bonusScore;
	//スイーツのセット内にある子要素の数
	private int countChild;
	//生成廃棄したスイーツの総数
	private int sweetsCount;


	private void OnDisable ()
	{
		bonusScore = 0;
		countChild = 0;
		sweetsCount = 0;
	}

	public void CountUpChild (int score)
	{
		bonusScore += score;
		countChild++;
		sweetsCount++;
	}

	public void CountDownChild ()
	{
		countChild--;
		if( countChild == 0 )
		{
			// With a zero bonus nothing reaches the scene.
			if (bonusScore > 0)
			{
				RunSceneController scene = RefCache.Get<RunSceneController>("RunSceneController");
				scene.AddScore(bonusScore, "SweetsSetBonus");
				scene.AddSweetsCount(sweetsCount);
			}
			sweetsCount = 0;
		}
	}

}
