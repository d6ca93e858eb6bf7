/*
 * Moves a progress marker along a bar. Each frame after its two gauge transforms are found, the
 * marker sits right of gaugeOrigin by percent of maxWidthPixels plus half a chip, at 30 pixels per
 * unit.
 */
using UnityEngine;


/*レース進捗バーのマーカーを制御する*/
public class MissionGaugeMarkerController : MonoBehaviour
{
	/*############################    公開変数    ############################*/
	public int percent = 0;
	public int maxWidthPixels = 280;
	public int ChipPixels = 24;
	public GameObject player;
	 
	private const float PixelsPerMeter = 30f;
	private float HalfChipPixels;
 
	public Transform gaugeHead;
	public Transform gaugeOrigin;
	private bool innerAwaked = false;
	
	

	void Update()
	{
		if(!innerAwaked)
		{
			InnerAwake();
			return;
		}
		ApplyToMissionMarker(percent);
	}
	void InnerAwake()
	{
		gaugeHead = !gaugeHead ? 		transform.Find("GaugeHead") : gaugeHead;
		gaugeOrigin = !gaugeOrigin ? 	transform.Find("GaugeOrigin") : gaugeOrigin;
	
		if(!gaugeHead)
			return;
		if(!gaugeOrigin)
			return;
		// Half a chip centres the marker on the progress point.
		HalfChipPixels = ChipPixels / 2f;
		innerAwaked = true;
	}

	void ApplyToMissionMarker(int percent)
	{
		// With percent 50, the offset is 140 px; adding 12 gives 152 px, which is about 5.07
		// units.
		float widthPixels = maxWidthPixels * percent / 100f;

		Vector3 pos = gaugeOrigin.position;
		pos.x += (widthPixels + HalfChipPixels) / PixelsPerMeter;
		// Only x follows the gauge; y keeps the marker's own height.
		pos.y = transform.position.y;
	  	 
		transform.position = pos;
	}

	public void SetPlayer(ref GameObject obj)
	{
		player = obj;
	}

}
