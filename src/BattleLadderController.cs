/*
 * Shows a ladder's sprites and colliders while any player known to PlayersManager is in ladder
 * mode, and hides them when no player is. Update first completes a two-stage setup: it finds the
 * child renderers, own colliders and the manager, then hides everything. After that it scans every
 * player each frame. A ladder-mode player switches the ladder on. While no ladder player has more
 * than one second of ladder time, the sprites blink every 0.15 s; once one passes that, blinking
 * stops and everything is held fully on.
 */
using UnityEngine;

public class BattleLadderController : MonoBehaviour
{
	private bool innerAwaked;
	private bool initialized;

	private bool activeTrigger;

	private SpriteRenderer[] renderers;
	private Collider2D[] colliders;
	private PlayersManager manager;	

	private float blinkTimer;
	private bool blinkFlg;

	private bool laddarActiveFlg;
	
	// delegates method

	void OnEnable()
	{
		// Re-runs Initialize on the next Update each time the object is enabled, so the ladder
		// starts hidden again.
		this.initialized = false;
	}

	void Update()
	{
		if (!this.innerAwaked) {
			this.InnerAwake();
			return;
		} else if (!this.initialized) {
			this.Initialize();
			return;
		}

		// Both flags are rebuilt from scratch every frame: blinking is assumed until some player
		// with more than one second on the ladder clears it.
		this.laddarActiveFlg = false;
		this.blinkFlg = true;

		foreach (var key in this.manager.playerControllers.Keys) {
			var currentPlayer = this.manager.playerControllers[key];
			
			if (currentPlayer == null) {
				continue;
			} else if (currentPlayer.isLadderMode) {
				this.Active();
				this.laddarActiveFlg = true;

				if (currentPlayer.GetLadderTime() > 1f) {
					this.blinkFlg = false;

					// Only the first renderer and the first collider are checked to decide whether
					// everything is already shown.
					if (renderers[0].enabled && colliders[0].enabled) {
						continue;
					}

					foreach (var curRenderer in renderers) {
						curRenderer.enabled = true;
					}

					foreach (var curColliders in colliders) {
						curColliders.enabled = true;
					}
				}
			}
		}

		// リターンゾーン表示
		if(this.activeTrigger && this.blinkFlg){
			// At 60 fps (deltaTime about 0.0167), nine frames reach 0.15 s, so the sprites toggle
			// about 6.7 times per second.
			this.blinkTimer += Time.deltaTime;
			if (this.blinkTimer >= 0.15f) {
				this.blinkTimer = 0;
				this.SwitchRenderer();
			}
		}

		if(this.activeTrigger && !this.laddarActiveFlg){
			this.Inactive();
		}
	}

	private void InnerAwake()
	{
		// The ?? keeps arrays found on an earlier attempt, because InnerAwake is retried every
		// frame until the manager singleton exists.
		renderers = renderers ?? GetComponentsInChildren<SpriteRenderer>();
		if (renderers == null) {
			return;
		}

		colliders = colliders ?? GetComponents<Collider2D>();
		if (colliders == null) {
			return;
		}
		
		manager = PlayersManager.instance;
		if (manager == null) {
			return;
		}

		this.innerAwaked = true;
	}

	private void Initialize()
	{
		this.activeTrigger = false;
		this.blinkTimer = 0f;
		
		this.Inactive();

		this.initialized = true;
	}

	private void Active()
	{
		// The guard stops the per-frame call from Update from re-enabling the renderers every
		// frame, which would cancel the blinking.
		if (this.activeTrigger) {
			return;
		}
		this.activeTrigger = true;

    	foreach (var curRenderer in renderers) {
			curRenderer.enabled = true;
		}

		foreach (var curColliders in colliders) {
			curColliders.enabled = true;
		}
	}

	private void SwitchRenderer()
	{
		foreach (var curRenderer in renderers) {
			curRenderer.enabled = !curRenderer.enabled;
		}
	}

	private void Inactive()
	{
		this.activeTrigger = false;

		foreach (var curRenderer in renderers) {
			curRenderer.enabled = false;
		}

		foreach (var curColliders in colliders) {
			curColliders.enabled = false;
		}
	}
}
