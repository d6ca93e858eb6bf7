/*
 * Plays the pre-race intro as a fixed-step state machine. AnimationStart picks the round banner
 * and goal text and sets started. FixedUpdate then runs the phases in order: the window grows in
 * and plays the mission voice, zoom eases settle, a timer waits, the window zooms out and fades,
 * then 3, 2, 1 and the start image each zoom in, and the start image grows and fades. While the
 * timer counts, racers other than slot 1 are held at slot 1's position, and the countdown releases
 * slots 4, 3 and 2 one at a time. At the end all state is reset and getEndStartAnim reports true.
 */
using UnityEngine;
using UniLinq;

public class BattleStartController : MonoBehaviour
{
		public GameObject shoubWindow;
		public GameObject	shobu1;
		public GameObject	shobu2;
		public GameObject	shobu3;
		public GameObject	num1;
		public GameObject	num2;
		public GameObject	num3;
		public GameObject	startImg;
		public UILabel  wordLabel;
		GUIStyle  style;
		public GameObject starSet;
		GameObject sinRun;
		//開始
		private bool started = false;
		float startScaleW = 0.2f;
		float endScaleW = 1f;
		/// <summary>
		/// Serves as both the window's per-step growth and its own feedback value, so the step
		/// settles near a constant size rather than easing toward a target.
		/// </summary>
		float nowScaleW = 0.2f;
		float endScale1 = 1f;
		/// <summary>
		/// Start scale for the countdown images; setValue applies it, and countAni shrinks each
		/// image from it toward endScale1.
		/// </summary>
		float nowScale1 = 3f;
		/// <summary>
		/// Shared alpha written by outAni; each fading phase lowers it, and countAni2 ends the
		/// intro once it drops below -0.1.
		/// </summary>
		float alphaValue = 1f;
		float startStarSet = 1f;
		float endStarSet = 400f;
		float nowStarSet = 10f;
		float speedValue = 0.5f;
		bool flagWindow = true;
		bool flagWindow1 = false;
		bool flagTimer = false;
		bool flagNum1 = false;
		bool flagStarSet = false;
		/// <summary>
		/// Countdown stage: 22 zooms the window out, 1 to 4 show 3, 2, 1 and the start image, 5
		/// grows and fades the start image; other values do nothing.
		/// </summary>
		int objNum = 1;
		/// <summary>
		/// Timer target that value must equal exactly to raise flagNum1; FixedUpdate and the
		/// countdown cases overwrite it (185, 42, 55).
		/// </summary>
		int countValue = 85;
		
		bool AnimEndFlg = false;
		
		EaseTween etw;
		
		/// <summary>
		/// Indexed by missionID / 10 - 2, so mission 20 plays index 0 and mission 30 plays index 1.
		/// </summary>
		string[] voice = new string[] {
				"mission_distance",
				"mission_sweets", "mission_conpeito", "mission_candy", "mission_cookie", "mission_donut", "mission_cake", "mission_chocobi",
				"mission_enemy",
				"mission_greenpepper", "mission_carrot", "mission_doublejump", "mission_jump",
		};
		
		private int value = 0;
		string wordText = L10n.Get("[6C1700]ほかのランナーより早く\n[FF6114]こんぺんとう[-]を100こ集めよう！");
		/// <summary>
		/// Round index; the banner switch adds one, so 0 shows shobu1, 1 shows shobu2 and 2 shows
		/// shobu3.
		/// </summary>
		int shobuNum = 1;
		//対戦進行（汎用的に使用する）
		private int missionID;
		/// <summary>
		/// Speaker picked at count 3 and reused for 2, 1 and start, so one character voices the
		/// whole countdown.
		/// </summary>
		private int voiceNum=0;
		/// <summary>
		/// One-shot guards so each countdown voice and speed release happens once; Reset does not
		/// clear them.
		/// </summary>
		private bool first=false,second=false,third=false;
		private bool start=false;
		
		//*****************************************
		//■開始
		
		// スタート
		private void Start ()
		{
				Init();
		}

		/// <summary>
		/// Finds WordLabel if unassigned, sets the window to 0.2 and the stars to 1, and parks the
		/// four countdown images inactive at the origin at scale 3. FixedUpdate steps the EaseTween
		/// created here.
		/// </summary>
		public void Init(){
				
				starSet.SetActive( false );
				
				if(wordLabel == null){
						wordLabel = GameObject.Find("WordLabel").GetComponent<UILabel>();	
				}
				wordLabel.text = wordText;
				
					// shobuNum is 1 at this point, so shobu2 shows until AnimationStart chooses
					// again.
					switch (shobuNum+1) {
					case 1:
						shobu2.SetActive(false);
						shobu3.SetActive(false);
						shobu1.SetActive(true);
						break;
					case 2:
						shobu1.SetActive(false);
						shobu3.SetActive(false);
						shobu2.SetActive(true);
						break;
					case 3:
						shobu1.SetActive(false);
						shobu2.SetActive(false);
						shobu3.SetActive(true);
						break;
					}
				
				shoubWindow.transform.localScale = new Vector3(startScaleW,startScaleW,0);
				starSet.transform.localScale = new Vector3(startStarSet,startStarSet,0);
	
				setValue(num1);
				setValue(num2);
				setValue(num3);
				setValue(startImg);
				
				etw = new EaseTween(1, 1.0f, true);
				
		}
		
		/// <summary>
		/// Restores flags, counters and targets and sets the window, star and start-image alpha
		/// back to 1; object scales are left to Init.
		/// </summary>
		public void Reset(){
				started = false;
				flagWindow = true;
				AnimEndFlg = false;
				endScaleW = 1f;
				nowScaleW = 0.2f;
				endScale1 = 1f;
				nowScale1 = 3f;
				alphaValue = 1f;
				startStarSet = 1f;
				endStarSet = 400f;
				nowStarSet = 10f;
				speedValue = 0.5f;
				flagWindow1 = false;
				flagTimer = false;
				flagNum1 = false;
				flagStarSet = false;
				value = 0;
				objNum = 1;
				countValue = 85;	
				shobuNum = 1;
				AnimEndFlg = false;
				
				/////////////////
				UIWidget widget = (UIWidget)shoubWindow.GetComponent( "UIWidget" ) ;  
				Color color = widget.color;
				color.a = 1;
				widget.color = color;
				
				widget = (UIWidget)starSet.GetComponent( "UIWidget" ) ;  
				color = widget.color;
				color.a = 1;
				widget.color = color;
				
				widget = (UIWidget)startImg.GetComponent( "UIWidget" ) ;  
				color = widget.color;
				color.a = 1;
				widget.color = color;
		}
		
		public void AnimationStart(int battleNo, int missionID, int threshold)
		{
				shobuNum = battleNo;
				this.missionID = missionID;
				switch (shobuNum+1) {
						case 1:
								shobu2.SetActive(false);
								shobu3.SetActive(false);
								shobu1.SetActive(true);
								break;
						case 2:
								shobu1.SetActive(false);
								shobu3.SetActive(false);
								shobu2.SetActive(true);
								break;
						case 3:
								shobu1.SetActive(false);
								shobu2.SetActive(false);
								shobu3.SetActive(true);
								break;
				}
				
				// IDs of 5000 and up get a fixed test-stage text. Below that, the ID picks the
				// verb form, which is filled with the item name, the threshold and its unit.
				if (missionID < 5000) {
						string wordFormat;
						switch (missionID) {
								// 走れ
								case 20:
										wordFormat = L10n.Get("[6C1700]ほかのランナーより早く\n[FF6114]{0}[-]を{1}{2}走ろう！");
										break;
										
										// 集め
								case 30:
								case 40:
								case 50:
								case 60:
								case 70:
								case 80:
								case 90:
										wordFormat = L10n.Get("[6C1700]ほかのランナーより早く\n[FF6114]{0}[-]を{1}{2}集めよう！");
										break;
										
										// 撃破
								case 100:
								case 110:
								case 120:
										wordFormat = L10n.Get("[6C1700]ほかのランナーより早く\n[FF6114]{0}[-]を{1}{2}げきはしよう！");
										break;
										
										// とぼう
								case 130:
								case 140:
										wordFormat = L10n.Get("[6C1700]ほかのランナーより早く\n[FF6114]{0}[-]を{1}{2}しよう！");
										break;
								default:
										wordFormat = L10n.Get("[6C1700]ほかのランナーより早く\n[FF6114]{0}[-]を{1}{2}しよう！");
										break;
				    }
						
						wordText = string.Format(wordFormat, Util.MissionItemForBattle(missionID), threshold, Util.MissionUnitForBattle(missionID));
				} else {
						wordText = L10n.Get("テスト用ステージ開始");
				}
				
				wordLabel.text = wordText;
				
				//*****************************************
				started = true;
		}
		
		
		private void FixedUpdate() {
				// Nothing runs until AnimationStart; countAni2 clears started again at the end.
				if(!started ) return;
				
                etw.easeAnimation();
				
				//*****************************************
				//■開始
				if(flagWindow){
					windowInAni();
				}
			
				if(flagWindow1){
				    windowInAni1();
					// windowInAni1 has already cleared flagWindow1, so this runs once, making the
					// first wait 185 steps.
					countValue = 185;
				}
			
				if(flagTimer){
					value++;
					
					// カウントダウン１の前に、１位以外の待機キャラ以上に強制的に前に進める
					PlayersManager playersManager = PlayersManager.instance;
					var firstPlayer = playersManager.playerControllers.First(p => p.Value.slot == 1).Value;
					foreach (var battlePlayer in playersManager.playerControllers.Values) {
						if (battlePlayer.slot == 1) continue;
						if (battlePlayer.speedLevel == 0) continue;
						Vector3 otherPlayersPos = battlePlayer.transform.position;
						if (otherPlayersPos.x > firstPlayer.transform.position.x) {
							battlePlayer.ChangeSpeed(0);
							battlePlayer.transform.position = firstPlayer.transform.position;
						}
					}
					// Equality only, so a countValue that value has already passed is never
					// reached.
					if(value == countValue) flagNum1 = true;
				}
			
				if(flagNum1){
					PlayersManager playersManager = PlayersManager.instance;
					switch (objNum) {
					// The timer keeps counting during the zoom-out; countAni is what turns it off.
					case 22:
						windowInAni2();
				        countValue = 85;
						break;
					
					case 1://3
						countAni(num3);
						shoubWindow.SetActive(false);
				        // timerStart restarts value at 1, so the next stage begins 41 steps after
				        // this image settles.
				        countValue = 42;
				        if (!first)
				        {
				            first = true;
				            string[] arrayVoices = { "count_3", "hiroshi_count_3", "misae_count_3", "kamen_count_3" };
				            voiceNum = UnityEngine.Random.Range(0, arrayVoices.Length);
				            AudioUtil.PlayVoice(arrayVoices[voiceNum]);
				            // A missing or disconnected slot-4 racer returns from FixedUpdate for
				            // this step, which also skips starAni.
				            if (playersManager.playersStatus.Count >= 4)
				            {
				                var player4 = playersManager.playerControllers.Values.FirstOrDefault(p => p.slot == 4);
                                if (player4 == null || playersManager.disConnectedSlot.Contains(player4.slot)) return;
				                player4.ChangeSpeed(9);
				            }
				        }
				        break;
				    case 2://2
						countAni(num2);
						num3.SetActive(false);
				        countValue = 42;
						if (!second)
				        {
						    second = true;
				            string[] arrayVoices = { "count_2", "hiroshi_count_2", "misae_count_2", "kamen_count_2" };
						    AudioUtil.PlayVoice(arrayVoices[voiceNum]);
				            if (playersManager.playersStatus.Count >= 3)
				            {
				                var player3 = playersManager.playerControllers.Values.FirstOrDefault(p => p.slot == 3);
                                if (player3 == null || playersManager.disConnectedSlot.Contains(player3.slot)) return;
				                player3.ChangeSpeed(9);
				            }
				        }
				        break;
				    case 3://1
						countAni(num1);
						num2.SetActive(false);
				        countValue = 55;
				        if (!third)
				        {
                            third = true;
				            string[] arrayVoices = { "count_1", "hiroshi_count_1", "misae_count_1", "kamen_count_1" };
				            AudioUtil.PlayVoice(arrayVoices[voiceNum]);

				            // Slot 2 is released at count 1 whatever the player count.
				            var player2 = playersManager.playerControllers.Values.FirstOrDefault(p => p.slot == 2);
				            if (player2 == null || playersManager.disConnectedSlot.Contains(player2.slot)) return;
				            player2.ChangeSpeed(9);
				        }
				        break;
					// countValue stays 55 from count 1, and flagStarSet starts the star growth.
					case 4://0
						countAni(startImg);
						num1.SetActive(false);
					    alphaValue = 1f;
							flagStarSet = true;
				        if (!start)
				        {
				            start = true;
				            string[] arrayVoices = { "count_start", "hiroshi_go", "misae_go", "kamen_go" };
				            AudioUtil.PlayVoice(arrayVoices[voiceNum]);
				        }
						break;
					case 5:
						countAni2(startImg);
						endScaleW = 120;
						break;
					default:
						break;
					}
				}
				if(flagStarSet){
											
						starAni();
				}

		}
		//***************************************
		private void windowInAni(){
			// From nowScaleW 0.2 the first step is (1 - 0.2) × 0.1 = 0.08 and the next is (1 -
			// 0.08) × 0.1 = 0.092, tending toward about 0.09 per step until the scale reaches 1.1.
			if(shoubWindow.transform.localScale.x < 1.1f){
				nowScaleW = (endScaleW - nowScaleW)*0.1f;
				shoubWindow.transform.localScale += new Vector3(nowScaleW,nowScaleW,0);
			}else{
				// ミッションに応じて音声再生
				if (voice.Length > missionID / 10 - 2) {
					AudioUtil.PlayVoice(voice[missionID/10 - 2]);
				}
				flagWindow = false;
				flagWindow1 = true;
			}
		}
		/// <summary>
		/// Queues three zoom eases (1.1 to 1.0, 1.0 to 1.03, back to 1.0), starts the timer and
		/// selects stage 22 with a target of 100.
		/// </summary>
		private void windowInAni1(){
                etw.easeAdd(shoubWindow, "zoom", 0.1f, 1.1f, 1.1f, 1.0f, 1.0f, 1.0f);
                etw.easeAdd(shoubWindow, "zoom", 0.15f, 1.0f, 1.0f, 1.03f, 1.03f, 1.0f);
                etw.easeAdd(shoubWindow, "zoom", 0.25f, 1.03f, 1.03f, 1.0f, 1.0f, 1.0f);

				flagWindow1 = false;
				UnityEngine.MonoBehaviour.print("stop");
				flagTimer = true;
				objNum = 22;
				endScaleW = 100;
		}
		private void windowInAni2(){
			// With endScaleW at 100 and nowScaleW near 0.09, each step adds about (100 - 0.09) ×
			// 0.002 ≈ 0.2, so passing 10 takes roughly 45 steps. The scale then snaps to 100, and
			// the window fades by 0.08 per step throughout.
			if(shoubWindow.transform.localScale.x < 10){
				nowScaleW = (endScaleW - nowScaleW)*0.002f;
				shoubWindow.transform.localScale += new Vector3(nowScaleW,nowScaleW,0);
			}else{
				shoubWindow.transform.localScale = new Vector3(endScaleW,endScaleW,0);
				UnityEngine.MonoBehaviour.print("stop");
				flagNum1 = true;
				objNum = 1;
			}
			outAni(shoubWindow);
			alphaValue -=0.08f;
		}
		/// <summary>
		/// Halves the excess over 1 each step (3, 2, 1.5, 1.25). Once the image is no longer above
		/// 1 it is set to 1, the stage advances and resetCountNum restarts the timer.
		/// </summary>
		private void countAni(GameObject gmObjNum){
			flagTimer = false;//3
			gmObjNum.SetActive(true);
			if(gmObjNum.transform.localScale.x > 1){
				nowScale1 = (endScale1 - gmObjNum.transform.localScale.x)*speedValue;
				gmObjNum.transform.localScale += new Vector3(nowScale1,nowScale1,0);
			}else{
				gmObjNum.transform.localScale = new Vector3(endScale1,endScale1,0);
				objNum++;
				resetCountNum ();
			}
		}
		private void countAni2(GameObject gmObjNum){
			if(gmObjNum.transform.localScale.x <210){
				// After resetCountNum, nowScale1 is 3, so the first step is (1 - 3) × 0.025 =
				// -0.05; later steps settle near 0.024.
				nowScale1 = (endScale1 - nowScale1)*0.025f;
				gmObjNum.transform.localScale += new Vector3(nowScale1,nowScale1,0);
			}
			outAni(gmObjNum);
			alphaValue -=0.1f;
			// Reactivates every part so a later run finds them, hides the BattleStartAni object
			// and raises the end flag.
			if(alphaValue < -0.1f ){
				flagNum1 = false;
				flagStarSet = false;
				Reset();
				
				shoubWindow.SetActive(true);
				
				shobu1.SetActive(true);
				shobu2.SetActive(true);
				shobu3.SetActive(true);
			
				num1.SetActive(true);
				num2.SetActive(true);
				num3.SetActive(true);
				startImg.SetActive(true);
				
				starSet.SetActive(true);
				GameObject battleStartAni = GameObject.Find("BattleStartAni");	
				battleStartAni.SetActive(false);
				AnimEndFlg = true;
				started = false;
			}
		}
		
		private void outAni(GameObject gmObj){
				UIWidget widget = (UIWidget)gmObj.GetComponent( "UIWidget" ) ;  
				Color color = widget.color;
				color.a = alphaValue;
				widget.color = color;
        
		}
		
		
		private void timerStart(){
			flagTimer = true;
			value = 1;
		}
		
		private void resetCountNum(){
			flagNum1 = false;
			endScale1 = 1f;
			nowScale1 = 3;
			timerStart ();
		}
		
		
		private void starAni(){
				starSet.SetActive(true);
				Vector3 vecParent = starSet.transform.localScale;
				// From nowStarSet 10 the first step is (400 - 10) × 0.0005 = 0.195, and later
				// steps stay near 0.2.
				if(vecParent.x < 400){
					nowStarSet = ( endStarSet - nowStarSet)*0.0005f;
					starSet.transform.localScale += new Vector3(nowStarSet,nowStarSet,0);
				}else{
					starSet.transform.localScale= new Vector3(endStarSet,endStarSet,0);
					UnityEngine.MonoBehaviour.print(starSet.transform.localScale.x);
					flagStarSet = false;
					starSet.SetActive(false);
					outAni(starSet);
					alphaValue -=0.025f;
		        }
		}
		
		private void setValue(GameObject gmObj){
			// nowScale1 is 3 when Init calls this.
			gmObj.transform.localScale = new Vector3(nowScale1,nowScale1,0);	
			gmObj.transform.position = new Vector3(0,0,0);					
			gmObj.SetActive(false);
		}
		
		//開始エフェクト終了したか
		public bool setEndStartAnim(bool flg){
				// Stores and returns the flag, so callers can clear it before a new run.
				return AnimEndFlg = flg;
		}
		
		public bool getEndStartAnim(){
				return AnimEndFlg;
		}
		
		public void destroy()
		{
			Destroy(gameObject);
		}


		void OnDestroy()
		{
			Util.UnloadUnusedAssets();
		}
}
