/*
 * Keeps an item icon above the local player and shows the sprite for the item that ItemButton
 * currently reports. Until setup succeeds, each frame tries to find the button and the player
 * controller whose slot matches myStatus.slot. After that, the icon follows the player's position
 * and changes sprite once the button's animation has ended.
 */
using UnityEngine;

public class BattleItemIcon : MonoBehaviour {
	public GameObject itemButton;
	public Sprite[] itemSprites;
	private int beforeItem;
	private int currentItem;
	private BattlePlayerController player;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if(!innerAwaked) {
			InnerAwake();
			return;
		}
		ItemButton get_script = itemButton.GetComponent<ItemButton>();
		this.currentItem = get_script.GetCurrentItem();
		bool animEnd = get_script.GetAnimationEnd();

		// The sprite changes only when the item differs and the button animation has finished;
		// otherwise beforeItem is kept and the check repeats next frame.
		if(currentItem != this.beforeItem){
			if(animEnd){
				this.gameObject.GetComponent<SpriteRenderer>().sprite = this.itemSprites[this.currentItem];
				this.beforeItem = this.currentItem;
			}
		}
		//位置調整
		Vector3 localpos = this.gameObject.transform.position;
		localpos.x = player.transform.position.x - 2.0f;
		localpos.y = player.transform.position.y + 3.8f;

		this.gameObject.transform.position = localpos;
	}

	bool innerAwaked = false;
	void InnerAwake() {
		itemButton = itemButton != null ? itemButton : GameObject.Find("ItemButton");

		var session = PlayersManager.instance;
		int mySlot = session.myStatus.slot;
		// Setup is retried next frame while the slot is 0 or while no player controllers are
		// registered.
		if(mySlot == 0) {
			return;
		}
		
		if(session.playerControllers.Count <= 0) {
			return;
		}

		player = session.playerControllers.Find((m) => m.Value.slot == mySlot).Value;

		if(!player) {
			return;
		}

		innerAwaked = true;
	}
}
