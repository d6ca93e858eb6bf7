/*
 * Builds one user entry from the Prefabs/UserPanel resource, showing a nickname label and a
 * cosplay icon. createPanel creates the object, places it under the parent, sets the values and
 * then calls Init, which reads the "name" and "icon" children. OnButton passes the stored peer ID
 * to whoever has set onButtonPress.
 */
using UnityEngine;
using System;

public class UserPanel : MonoBehaviour {

	// set property
	public string peerID { get; private set; } 	// 表示するユーザのID	
		
	// information
	private int cosplayID;
	private UILabel nameLabel;
	private UISprite icon;
	
	private string nickName = string.Empty;
	
	/// <summary>
	/// Starts as an empty handler, so OnButton can run before anything subscribes.
	/// </summary>
	public Action<string> onButtonPress = (peer_id) => {};

	
	private void Init() {
		nameLabel = transform.Find("name").GetComponent<UILabel>();
		icon = transform.Find("icon").GetComponent<UISprite>();
		nameLabel.text = nickName;
		AtlasChangeCosplay.DrawCosplayId(icon.gameObject, cosplayID, AtlasChangeCosplay.TYPE.Icon);

		// IDs below 1000 have no icon; the sprite is cleared after the draw call.
		if (cosplayID < 1000) {
			icon.spriteName = string.Empty;
		}
	}
	
	public static GameObject createPanel(string name, int cosplayID, string peerID, GameObject parent) {
		return createPanel(name, cosplayID, peerID, parent.transform.position, parent.transform.rotation, parent);
	}
		
	public static GameObject createPanel(string name, int cosplayID, string peerID, Vector3 position, Quaternion rotation, GameObject parent) {
		GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/UserPanel"));
		// The object first takes the parent's world pose, is then parented, and finally gets the
		// given local position and rotation with a scale of 3, 3, 0.
		obj.transform.position = parent.transform.position;
		obj.transform.rotation = parent.transform.rotation;
		if(parent) {
			obj.transform.parent = parent.transform;
		}
		obj.transform.localScale = new Vector3(3, 3, 0);
		obj.transform.localPosition = position;
		obj.transform.localRotation = rotation;	
		
		UserPanel tmp = obj.GetComponent<UserPanel>();
		tmp.setName(name);
		tmp.setCosplayId(cosplayID);
		tmp.setPeerId(peerID);
		// Init must run last, because it reads the name and cosplay ID set just above.
		tmp.Init();
		return obj;
	}
	
	private void setName(string _name) {
		this.nickName = _name;
	}

	private void setPeerId(string _id) {
		this.peerID = _id;
	}


	private void setCosplayId(int _id) {
		this.cosplayID = _id;
	}

	
	// ボタン
	public void OnButton() {
		this.onButtonPress(this.peerID);
	}
	
}
