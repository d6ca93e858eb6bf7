/*
 * Shows a multiplier such as *2 or *1.5 that rises by moveY and fades out over dulation seconds,
 * then returns its object to the prefab pool. Setting a new bonusRate or disabling the object
 * clears initialized. The next Update then rebuilds the text and restarts the animation from the
 * current position.
 */
using UnityEngine;

/// <summary>
/// スピンボーナス割合表示
/// </summary>
public class SpinBonusRate :MonoBehaviourExtends
{
	public float dulation = 1.0f;
	public float moveY = 4.0f;
	
	float bonusRate__;
	public float bonusRate
	{
		get{ return bonusRate__;}
		set
		{ 
			if(bonusRate__ != value)
			{
				bonusRate__ = value;
				initialized = false;
			}
		}
	}

	bool initialized;
	SpriteText spriteText;
	SpriteRenderer[] renderers;

	float elapsed;
	Vector3 beginPosition;
	Vector3 endPosition;
	Color beginColor;
	Color endColor;

	void Update()
	{
		
		if(!initialized)
		{
			Initialize();
			return;	
		}
		
		InnerUpdate();
	}

	void OnDisable()
	{
		initialized = false;
	}
	void Initialize()
	{
		spriteText = spriteText??transform.Find("BonusPointNumber02").GetComponent<SpriteText>();
		if(!spriteText)
		{
			return;
		}

		// Whole rates print without decimals and others with up to two: 2.0 gives 200 and *2,
		// while 1.5 gives 150 and *1.5.
		int makeNumber = Mathf.FloorToInt(bonusRate * 100);
		if(makeNumber % 100 == 0)
		{
			spriteText.text = string.Format("*{0:0}",bonusRate);
		}else{
			spriteText.text = string.Format("*{0:#0.##}",bonusRate);
		}

		renderers = spriteText.GetComponentsInChildren<SpriteRenderer>();
		if (renderers == null)
		{
			return;
		}

		// The start position is taken at initialization, so the object must be placed before its
		// first Update.
		beginPosition = transform.position;
		endPosition = beginPosition;
		endPosition.y += moveY;
		beginColor = Color.white;
		endColor = beginColor;
		endColor.a = 0;
		foreach (SpriteRenderer r in renderers)
		{
			r.color = beginColor;
		}
		elapsed = 0;
		initialized = true;
	}
	
	void InnerUpdate()
	{
		if(Time.timeScale == 0.0f)
		{
			return;
		}
		
		// elapsed does not advance while time is frozen.
		bool isDead =  UpdateBehaviour(elapsed);
		if(isDead)
		{
			PoolContainer.ReleaseToPrefabPools(gameObject);
		}else{
			elapsed += Time.deltaTime;
		}
	}

	bool UpdateBehaviour(float elapsedTime)
	{
		float dulationFactor = elapsedTime / dulation;

		if (dulationFactor >= 1.0f)
		{
			return true;
		}
		
		var nextPos = Vector3.Lerp(beginPosition, endPosition, dulationFactor);
		transform.position = nextPos;
		
		// Fading runs over the second half only: at factor 0.75 the alpha is 0.5.
		if(dulationFactor >= 0.5f)
		{
			var color = Color.Lerp(beginColor, endColor, (dulationFactor-0.5f)*2);
			foreach (SpriteRenderer r in renderers)
			{
				r.color = color;
			}
		}
		
		return false;
	}
}
