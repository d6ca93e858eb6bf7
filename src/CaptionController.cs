/*
 * Reveals tutorial captions one character at a time. Start loads the localised lines.
 * StartPage(int) picks a page and resets the reveal. Each LateUpdate plays that page's voice once
 * and adds a character every waitTime seconds until the whole line shows. When timeScale is zero,
 * elapsed time comes from real time instead, and the pause and focus handlers reset the real-time
 * reference so time spent away is not counted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CaptionController : MonoBehaviour {
	[SerializeField] public float waitTime = 0.1225f;

	public List<string> words;
	private int length = 0;
	private float elapsed = 0;
	private float previous = 0;
	private bool pageEnd = true;
	private bool paused = false;
	private int voicePage;

	public string text { get; private set; }
	public int page { get; private set; }
	public bool started { get; private set; }

	void Start() {
		var texts = Resources.Load<TutorialText>("TextXLS/TutorialText");
		var list = texts.sheets[0].list;
		words = list.ConvertAll<string>(l => L10n.Get(l.words));
		voicePage = 0;
		// The tick becomes a third of the inspector value, so 0.1225 turns into about 0.041
		// seconds per character.
		waitTime /= 3;
	}

	void LateUpdate() {
		UpdatePage();
	}

	void OnApplicationPause(bool pauseStatus) {
		paused = pauseStatus;
		if (!paused) {
			previous = Time.realtimeSinceStartup;
		}
	}

	void OnApplicationFocus(bool focusStatus) {
		paused = !focusStatus;
		if (!paused) {
			previous = Time.realtimeSinceStartup;
		}
	}

	public void StartPage() {
		if (page < words.Count) {
			started = true;
			elapsed = 0;
			length = 0;
			pageEnd = false;
			text = string.Empty;
		}
	}

	public void StartPage(int page) {
		this.page = page;
		// Resetting previous here keeps time from before the page started out of the real-time
		// fallback.
		previous = Time.realtimeSinceStartup;
		StartPage();
	}

	public bool IsPageEnd() {
		return pageEnd;
	}

	public void JumpPageEnd() {
		if (!pageEnd) {
			text = words[page];
			// With length at the full length, the next tick shows the whole line and then marks
			// the page ended, because length moves past it.
			length = words[page].Length;
		}
	}

	void UpdatePage() {
		if (!started) {
			return;
		}
		if (pageEnd || page >= words.Count) {
			previous = Time.realtimeSinceStartup;
			return;
		}

		// voicePage holds the highest one-based page whose voice has started, so each page's voice
		// plays once and going back to an earlier page does not replay it.
		if (voicePage < page + 1) {
			voicePage = page + 1;
			AudioUtil.PlaySingleVoice(string.Format("tutorial_{0}", page + 1));
		}

		if (Time.timeScale > 0) {
			previous = Time.realtimeSinceStartup;
			elapsed += Time.deltaTime;
		} else {
			var now = Time.realtimeSinceStartup;
			elapsed += (now - previous);
			previous = now;
		}

		if (elapsed < waitTime) {
			return;
		}

		// Post-increment shows length characters and then advances, so the first tick shows an
		// empty string; for a 3-character line, ticks show "", 1, 2 and 3 characters, and pageEnd
		// turns true on that last tick as length reaches 4.
		text = words[page].Substring(0, length++);
		pageEnd = words[page].Length < length;
		// Subtracting instead of zeroing carries leftover time forward, though at most one
		// character is added per frame.
		elapsed -= waitTime;
	}
}
