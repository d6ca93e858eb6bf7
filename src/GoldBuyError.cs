using UnityEngine;

/// <summary>
/// Purchase-failure prompt that plays the error sound whenever it is closed.
/// </summary>
public class GoldBuyError : DialogBase
{

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake ()
	{
		// The child name is looked up as written, so renaming "staring1_1" in the prefab turns
		// this into a null reference when the dialog wakes.
		UILabel commonl = transform.FindChild ("staring1_1").GetComponent<UILabel> ();
		commonl.text = L10n.Get("購入に失敗しました。\n\n通信環境のよいところで\n再度お試しください。");
	}



	//  共通のviewButtonだと色々上手くいかないので、個別に同じモノを

	/// <summary>
	/// Close the specified go.
	/// </summary>
	/// <param name="go">Go.</param>
	public override void Close (GameObject go)
	{
		SEPlay("Error");
		base.Close (go);
	}
}
