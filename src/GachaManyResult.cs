/*
 * Builds and plays a multi-card gacha result screen. makePrefab is called once per drawn card to
 * spawn a named result panel. initWithPosition then collects those panels in creation order and
 * lays them out, and startPlay shows them and starts the frame-driven reveal in Update. Update
 * starts each panel in turn once the previous panel's resultEnd returns false. After the last
 * panel it enables the badges, the back key, the closing buttons and a rarity sound. When
 * startBool is false, Update closes the screen as soon as isApplyGachaData becomes true.
 */
using System;
using UnityEngine;

public class GachaManyResult : GachaDialog {

	public UnityEngine.GameObject parentObject;
	public GachaMaster gachaMaster;
	public int gachaNum;
	public ClickCloseGachaResult clickCloseGachaResult;
	public ViewGachaRetry viewGachaRetry;
	public GameObject resultPrefab;
	/// <summary>
	/// Incremented by each makePrefab call; initWithPosition uses it both to size resultChild and
	/// to choose the layout.
	/// </summary>
	private int maxResult;   
	private UIPanel thisPa;                                                              
	private GameObject[] resultChild;
	private bool startBool;
	/// <summary>
	/// Incremented once per Update call, so wait is measured in frames, not seconds; nothing here
	/// resets it, so once it reaches wait the check runs on every later frame.
	/// </summary>
	private float timeCount;
	public float wait = 3;	
	/// <summary>
	/// Index of the next panel to start, which also equals the number already started, since
	/// resultStart increments it.
	/// </summary>
	private int count;
	private GameObject close;
	private GameObject repeat;
	private GameObject detail;
	private UISprite btnOkSp;
	private UIButton btnOkBtn;
	/// <summary>
	/// Largest rare_id among the started panels; rareVoice uses it to pick the sound after the last
	/// reveal.
	/// </summary>
	private int highestRare;

	/// <summary>
	/// The index c becomes the name suffix GachaResult{c}, and initWithPosition looks panels up as
	/// GachaResult1 to GachaResult{maxResult}, so c must run from 1 without gaps or the Find there
	/// returns null.
	/// </summary>
	public void makePrefab(int c, int rank, int kind, int pid, int rid, int lv, int before_lv, string txt, bool firstGetFlg = false)
	{

		GameObject card = UnityEngine.Object.Instantiate(resultPrefab) as GameObject;
		card.transform.parent = base.gameObject.transform;
		card.transform.localPosition = new Vector3(0f, 0f, 0f);
		card.transform.localScale = new Vector3(1f, 1f, 1f);
		card.name = string.Format("GachaResult{0}", c);
		GachaResultPanel res = card.GetComponent<GachaResultPanel>();
		res.init(c, rank, kind, pid, rid, lv, before_lv, txt, firstGetFlg);
		maxResult ++;
	}

	public void initWithPosition()
	{
		resultChild = new GameObject[maxResult];		
		for (int i = 0; i < maxResult; i ++) 
		{
			GameObject child = base.gameObject.transform.Find(string.Format("GachaResult{0}", i + 1)).gameObject;
			resultChild[i] = child;
			Vector3 v3;
			// Up to five panels form one row centred on x 0, with 204 units between centres; with
			// two panels, i=0 gives 204-306=-102 and i=1 gives 408-306=102.
			switch(maxResult)
			{
			case 1:
				v3 = new Vector3(0f, 0f, 0f);
				break;
			case 2:
				v3 = new Vector3((204 * (i + 1)) - 306, 0f, 0f);
				break;
			case 3:
				v3 = new Vector3((204 * (i + 1)) - 408, 0f, 0f);
				break;
			case 4:
				v3 = new Vector3((204 * (i + 1)) - 510, 0f, 0f);
				break;
			case 5:
				v3 = new Vector3((204 * (i + 1)) - 612, 0f, 0f);
				break;
			// With six or more panels, the first five form a top row at y 106 from x -408 to 408,
			// and indices from 5 restart at x -408 on a second row at y -104.
			default:
				if(i <= 4)
				{
					v3 = new Vector3((204 * (i + 1)) - 612, 106f, 0f);
				}
				else
				{
					v3 = new Vector3((204 * (i + 1 - 5)) - 612, -104, 0f);
				}
				break;
			}
			resultChild[i].transform.localPosition = v3;
		}
	}

	// Use this for initialization
	protected override void Start ()
	{
		this.highestRare    = 0;
		this.close   = base.gameObject.transform.Find("BtnOk").gameObject;
		this.repeat  = base.gameObject.transform.Find("BtnRepeat").gameObject;
		this.detail  = base.gameObject.transform.Find("BtnDetail").gameObject;
		UIEventListener.Get(this.close).onClick = Close;
		UIEventListener.Get(this.repeat).onClick = this.pushRepeat;
		UIEventListener.Get(this.detail).onClick = this.makeDetail;
		this.close.SetActive(false);
		this.repeat.SetActive(false);
		this.detail.SetActive(false);
		
	}

	protected override void Update()
	{
		if(startBool)
		{
			timeCount ++;
			if(timeCount >= wait)
			{
				// The first panel starts as soon as the wait is reached, with no earlier panel to
				// check.
				if(count == 0)
				{
					resultStart(count);
				}
				else
				{			
					// Each later panel waits until the previously started panel's resultEnd
					// returns false.
					GachaResultPanel res = resultChild[count - 1].GetComponent<GachaResultPanel>();
					bool r = res.resultEnd();
					if(!r)
					{
						if(resultChild.Length > count)
						{
							resultStart(count);
						}
						else
						{
							// Clearing startBool ends the reveal; from the next frame Update runs
							// the else branch instead.
							startBool = false;
							BadgeAnimationStart();
							BackKeyValid();
							if(viewGachaRetry != null && viewGachaRetry(this.gachaMaster))
							{
								detail.SetActive(true);
								close.SetActive(true);  
								repeat.SetActive(true); 
							} else  {
								// Without the retry button, the two remaining buttons are moved to
								// x 193 and -163.
								close.transform.localPosition = new Vector3(193f, close.transform.localPosition.y, 1f);
								detail.transform.localPosition = new Vector3(-163f, detail.transform.localPosition.y, 1f);
								detail.SetActive(true);
								close.SetActive(true);  
							}
							rareVoice(highestRare);
						}
					}
				}
			}						
		}
		else
		{
			// This branch also runs before startPlay sets startBool, so the screen closes as soon
			// as isApplyGachaData is true, whether or not the reveal has started.
			if(!isApplyGachaData)
			{
				return;
			}
			GachaDialog.RefreshGacha();
			
			Close(base.gameObject);
		}
	}

	// バックキーを有効にする
	private void BackKeyValid()
	{
		GameObject UI_ROOT = GameObject.Find("UI Root");
		MenuSceneQuit template_script = UI_ROOT.GetComponent<MenuSceneQuit>();
		template_script.quitStop = false;
	}

	private void BadgeAnimationStart()
	{
		for (int i = 0; i < maxResult; i ++) 
		{
			if(resultChild[i] == null)
			{
				continue;
			}
			GameObject result = resultChild[i].transform.FindChild("result").gameObject;
			GameObject badge = result.transform.FindChild("badge").gameObject;
			if(badge.activeSelf) {
				TweenScale ts = badge.GetComponent<TweenScale>();
				ts.enabled = true;
			}
		}
	}

	/// <summary>
	/// SSR and SR share the same sounds; a value outside the four cases, including the initial 0,
	/// plays nothing.
	/// </summary>
	private void rareVoice(int rare)
	{
		switch(rare)
		{
		case (int)CosplayBase.Rare.SSR:
			AudioPlayer.PlaySE("GachaSR");
			AudioUtil.PlayDelayedVoice("garapon_rank_1", 1.0f);
			break;
		case (int)CosplayBase.Rare.SR:
			AudioPlayer.PlaySE("GachaSR");
			AudioUtil.PlayDelayedVoice("garapon_rank_1", 1.0f);
			break;
		case (int)CosplayBase.Rare.R:
			AudioPlayer.PlaySE("GachaR");
			AudioUtil.PlayDelayedVoice("garapon_rank_2", 1.0f);
			break;
		case (int)CosplayBase.Rare.N:
			AudioPlayer.PlaySE("GachaN");
			AudioUtil.PlayDelayedVoice("say_hit_normal", 0.8f);
			break;
		}	
	}

	/// <summary>
	/// Needs initWithPosition to have run first, because it walks resultChild.
	/// </summary>
	public void startPlay()
	{
		foreach(GameObject obj in resultChild)
		{
			GachaResultPanel res = obj.GetComponent<GachaResultPanel>();
			res.cardView(true);
		}
		startBool = true;
	}

	private void resultStart(int i)
	{
		GachaResultPanel res = resultChild[i].GetComponent<GachaResultPanel>();
		res.startPlay();
		if(this.highestRare < res.rare_id)
		{
			this.highestRare = res.rare_id;
		}
		AudioPlayer.PlaySE("HeadButt");
		count ++; 
	}



	// 自分自身を隠すClickCloseGachaResult
	public override void Close(GameObject go)
	{
		if (clickCloseGachaResult != null) {
			clickCloseGachaResult();
		}
		// Unlike CloseGachaResult, this path runs the clickCloseGachaResult callback and plays the
		// cancel sound.
		AudioPlayer.PlaySE("Cancel");
		base.Close(go);
	}

	// ガチャを回すクリックイベント 
	private void pushRepeat(GameObject go)
	{
		// Stops if CheckGachaTimeOver returns false; otherwise the confirm dialog gets
		// CloseGachaResult, which closes through base.Close and so skips the callback and sound in
		// Close.
		if (!CheckGachaTimeOver(this.gachaMaster, base.gameObject)) return;

		OpenDialogGachaConfirm(parentObject, gachaMaster, gachaNum, CloseGachaResult, false);
	}	

	// 再度ガチャを回すときに結果画面を閉じるclickCloseGachaResult 
	private void CloseGachaResult() {
		// 自分自身を隠す
		base.Close( base.gameObject );
	}
}
