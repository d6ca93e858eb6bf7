/*
 * Draws a horizontal percentage gauge from body, head and origin children. A small state machine
 * first stays in Construct, finding one child per frame. It then alternates between Rendering and
 * Wait, so the percent field is rechecked after a short count of frames and the gauge is redrawn
 * only when the value has changed. Drawing stretches the body to the filled width, places the body
 * and head relative to the origin, and updates the optional percent text.
 */
using System;
using UnityEngine;

public class GaugeController : MonoBehaviour {
	private enum State
	{
		Construct,
		Rendering,
		Wait
	}
	private const float PixelsPerMeter = 30f;
	public int maxWidthPixels = 280;
	public int ChipPixels = 24;
	public int percent;
	public bool viewPercentRendererFlg = true;
	private StateMachine<GaugeController.State> stateMachine;
	private Transform gaugeBody;
	private Transform gaugeHead;
	private Transform gaugeOrigin;
	private SpriteText percentRenderer;
	private float HalfChipPixels;
	private int waitCount;
	private int renderingPercent;
	private void Awake()
	{
		this.stateMachine = new StateMachine<GaugeController.State>();
		// ConstructExit is registered as the exit handler of Construct, and it draws the starting
		// percent.
		this.stateMachine.Add(GaugeController.State.Construct, null, new Action(this.ConstructUpdate), new Action(this.ConstructExit));
		this.stateMachine.Add(GaugeController.State.Rendering, null, new Action(this.RenderingUpdate), null);
		this.stateMachine.Add(GaugeController.State.Wait, new Action(this.WaitEnter), new Action(this.WaitUpdate), null);
		this.stateMachine.SetState(GaugeController.State.Construct);
	}
	private void Update()
	{
		this.stateMachine.Update();
	}
	private void ConstructUpdate()
	{
		if (this.gaugeBody == null)
		{
			// Each branch looks up one child and ends the frame; a missing child keeps
			// construction retrying that lookup.
			this.gaugeBody = base.transform.Find("GaugeBody");
		}
		else if (this.gaugeHead == null)
		{
			this.gaugeHead = base.transform.Find("GaugeHead");
		}
		else if (this.gaugeOrigin == null)
		{
			this.gaugeOrigin = base.transform.Find("GaugeOrigin");
		}
		else
		{
			if (this.viewPercentRendererFlg)
			{
				// When percent text is wanted, construction stays in this state until the
				// GaugePercentRenderer child is found, and finding it also ends the frame.
				if (this.percentRenderer == null)
				{
					Transform transform = base.transform.Find("GaugePercentRenderer");
					if (transform == null)
					{
						return;
					}
					this.percentRenderer = transform.GetComponent<SpriteText>();
					return;
				}
			}
			this.HalfChipPixels = (float)this.ChipPixels / 2f;
			if (this.viewPercentRendererFlg)
			{
				this.percentRenderer.text = "100%";
			}
			this.stateMachine.SetState(GaugeController.State.Rendering);
		}
	}
	private void ConstructExit()
	{
		this.ApplyToGauge(this.percent);
		this.renderingPercent = this.percent;
	}
	private void RenderingUpdate()
	{
		if (this.percent != this.renderingPercent)
		{
			this.ApplyToGauge(this.percent);
			this.renderingPercent = this.percent;
		}
		this.stateMachine.SetState(GaugeController.State.Wait);
	}
	private void WaitEnter()
	{
		// The number of Wait updates counted down before the next percent check.
		this.waitCount = 8;
	}
	private void WaitUpdate()
	{
		if (--this.waitCount <= 0)
		{
			this.stateMachine.SetState(GaugeController.State.Rendering);
		}
	}
	private void ApplyToGauge(int percent)
	{
		// Zero hides the body and head entirely instead of drawing a zero-width bar.
		if (percent == 0)
		{
			this.gaugeBody.gameObject.SetActive(false);
			this.gaugeHead.gameObject.SetActive(false);
			if (this.viewPercentRendererFlg)
			{
				this.percentRenderer.text = "0%";
			}
			return;
		}
		this.gaugeBody.gameObject.SetActive(true);
		this.gaugeHead.gameObject.SetActive(true);
		// Example: with maxWidthPixels 280 and percent 50, the fill is 140 px, the body x scale is
		// 140/24 ≈ 5.83, the body centre sits 70.5/30 = 2.35 units right of the origin, and the
		// head sits 152/30 ≈ 5.07 units right.
		float widthPixels = (float)this.maxWidthPixels * (float)percent / 100f;
		float halfWidthPixels = widthPixels / 2f;
		Vector3 localScale = this.gaugeBody.localScale;
		// The scale is the width measured in chips, so the body sprite is taken as one chip wide
		// at scale 1.
		localScale.x = widthPixels / (float)this.ChipPixels;
		Vector3 position = this.gaugeOrigin.position;
		// Dividing by 30 turns pixels into world units; the body is centred at half the filled
		// width from the origin.
		position.x += (halfWidthPixels + 0.5f) / 30f;
		this.gaugeBody.localScale = localScale;
		this.gaugeBody.position = position;
		position = this.gaugeOrigin.position;
		// The head's position is half a chip past the filled end.
		position.x += (widthPixels + this.HalfChipPixels) / 30f;
		this.gaugeHead.position = position;
		if (this.viewPercentRendererFlg)
		{
			this.percentRenderer.gameObject.SetActive(true);
			this.percentRenderer.text = string.Format("{0}%", percent);
		}
		else if (this.percentRenderer != null)
		{
			this.percentRenderer.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Changes the text's active state only when it differs, and does nothing before the renderer
	/// is found.
	/// </summary>
	public void SetAccivePercentRenderer(bool activeFlag)
	{
		if (this.percentRenderer != null && this.percentRenderer.gameObject.activeSelf != activeFlag)
		{
			this.percentRenderer.gameObject.SetActive(activeFlag);
		}
	}
}
