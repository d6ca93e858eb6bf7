/*
 * Prepares the menu scene. Awake sends the player back to the Title scene and disables itself when
 * no GameData object exists; otherwise it refreshes dialog depth and forces an atlas clean. Start
 * then sets the frame rate, sets up purchasing once, applies the saved mute settings and starts
 * the menu music.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MenuSceneController : MonoBehaviour 
{
    public int frameRate = 30;

    void Awake()
    {
        GameObject gameDataObj = GameObject.Find("GameData");
        if (gameDataObj == null)
        {
            SceneLoader.LoadLevel("Title");
            // A disabled component does not get its Start call, so none of the menu setup runs
            // without game data.
            enabled = false;
            return;
        }

        DialogController.RefreshDepth();
        AtlasCleaner.ForceClean();
    }

	// Use this for initialization  
	void Start () 
    {
        Application.targetFrameRate = frameRate;
        
        // The initialized flag skips this block on later Start calls; the product ids of all
        // payment_coin master records are collected for billing.
        if (!PurchaseController.initialized)
        {
            var payCoinList = new List<string>();
            foreach (PaymentCoin paymentCoin in GameData.masterData.GetList("payment_coin"))
                payCoinList.Add(paymentCoin.product_id); 

            StringBuilder strb = new StringBuilder(512);
            strb.Append(@"YOUR_BILLING_PUBLIC_KEY");

			PurchaseController.Initialize(payCoinList, strb.ToString());
        }

        // A setting of 0 mutes that channel, and any other value leaves it audible.
        AudioPlayer.muteBGM = (GameData.soundSetting  == 0);
        AudioPlayer.muteSE = (GameData.seSetting  == 0);
        AudioPlayer.muteVOICE = (GameData.voiceSetting == 0);

        AudioPlayer.PlayBGM("Menu");
	}
}
