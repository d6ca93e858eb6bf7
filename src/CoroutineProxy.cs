using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Coroutineの実行、中断制御を記述するクラス。
/// </summary>
public class CoroutineProxy : MonoBehaviour
{
	/// <summary>
	/// シーン変更検知用コリーチン起動オブジェクトの名前定義
	/// </summary>
	private const string dummyObjectName = "CoroutineProxy__for_notice_of_scene_changed__";
	/// <summary>
	/// 常時存在させるコリーチン起動オブジェクトを検知する為の名前定義
	/// </summary>
	private const string selfObjectName = "CoroutineProxy__";
	/// <summary>
	/// 実行時に未指定であった場合に使用するデフォルトのコルーチンID
	/// </summary>
	private const string defaultCoroutineID = "UNTITLED__";

	/// <summary>
	/// 常時存在させるコリーチン起動オブジェクト
	/// </summary>
	private static GameObject self;
	
	/// <summary>
	/// シーン変更検知用コリーチン起動オブジェクト
	/// </summary>
	private static GameObject dummy;

	/// <summary>
	/// シングルトン的にインスタンスを１つだけ取得する静的プロパティ
	/// </summary>
	private static CoroutineProxy proxy;

	/// <summary>
	/// シーンとともに破棄するCoroutineを管理するタグ用リスト
	/// </summary>
	private static Dictionary<string, Tag> sceneOnlyTags = new Dictionary<string, Tag>();

	/// <summary>
	/// シーンとは切り離すCoroutineを管理するタグ用リスト
	/// </summary>
	private static Dictionary<string, Tag> beyondSceneTags = new Dictionary<string, Tag>();
	
	/// <summary>
	/// 指定されたIDとタグを記憶するクラス
	/// </summary>
	private class Tag
	{
		public string value;

		public Tag (string value)
		{
			this.value = value;
		}
	}

	/// <summary>
	/// シーン変更を感知して破棄される際に起動時のGameObjectと紐付けられているタグを削除する
	/// </summary>
	private void OnDestroy ()
	{
		// Runs for every CoroutineProxy component, including the persistent one. Clearing dummy
		// makes the next Execution create a new watcher in the new scene.
		CancelImplements (sceneOnlyTags);
		dummy = null;
	}

	/// <summary>
	/// 引数に指定されたcoroutineを実行する。実行中に切り替わった場合破棄される
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="coroutine">Coroutine.</param>
	/// <param name="completed">Coroutine complete callback.</param>
	public static Coroutine Execution (IEnumerator coroutine, Action completed = null)
	{
		// Every call without an id shares this tag. A scene change, or Cancel with this id, stops
		// all of them together.
		return Execution (coroutine, defaultCoroutineID, completed);
	}

	/// <summary>
	/// 引数に指定されたcoroutineを実行する。実行中に切り替わった場合破棄される
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="coroutine">Coroutine.</param>
	/// <param name="completed">Coroutine complete callback.</param>
	public static Coroutine Execution (IEnumerator coroutine, string id, Action completed = null)
	{
		// This object is not kept across loads. Its destruction on a scene change triggers
		// OnDestroy, which cancels everything in sceneOnlyTags.
		if (dummy == null) {
			dummy = new GameObject (dummyObjectName);
			dummy.AddComponent <CoroutineProxy> ();
		}
		return ExecutionImplements (coroutine, id, sceneOnlyTags, completed);
	}

	/// <summary>
	/// 引数に指定されたcoroutineを実行する。実行中に切り替わっても破棄されない
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="coroutine">Coroutine.</param>
	/// <param name="completed">Coroutine complete callback.</param>
	public static Coroutine ExecutionBeyondScene(IEnumerator coroutine, Action completed = null)
	{
		// No scene watcher is created here, so these coroutines stop only through Cancel.
		return ExecutionImplements (coroutine, defaultCoroutineID, beyondSceneTags, completed);
	}

	/// <summary>
	/// 引数に指定されたcoroutineを実行する。実行中に切り替わっても破棄されない
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="coroutine">Coroutine.</param>
	/// <param name="completed">Coroutine complete callback.</param>
	public static Coroutine ExecutionBeyondScene(IEnumerator coroutine, string id, Action completed = null)
	{
		return ExecutionImplements (coroutine, id, beyondSceneTags, completed);
	}

	/// <summary>
	/// 引数に指定したIDのCoroutineが起動中であれば実行を中断する
	/// </summary>
	/// <param name="id">Identifier.</param>
	public static void Cancel (string id)
	{
		CancelImplements (id, sceneOnlyTags);
		CancelImplements (id, beyondSceneTags);
	}

	/// <summary>
	/// 渡されたcoroutineをタグの設定状況に従って実行する。また、指定されたIDが未登録のものであればリストに登録する
	/// 登録済みのタグに登録済みのIDで渡された場合は最も新しく実行したものを優先する
	/// </summary>
	/// <returns>起動したCoroutine</returns>
	/// <param name="coroutine">Coroutine.</param> 起動するCoroutine
	/// <param name="id">Identifier.</param> タグ用ID
	/// <param name="tags">Object Tags.</param> 実行するScene用タグ格納リスト
	/// <param name="completed">Coroutine complete callback.</param>
	private static Coroutine ExecutionImplements (IEnumerator coroutine, string id , Dictionary<string, Tag> tags, Action completed)
	{
		// All coroutines, scene-bound or not, run on this one persistent object. Scene-bound ones
		// are stopped through their tags, not by destroying their host.
		if (self == null) {
			self  = new GameObject (selfObjectName);
			proxy = self.AddComponent <CoroutineProxy> ();
			DontDestroyOnLoad (self);
		}

		// A running id reuses its existing Tag, so earlier coroutines with the same id keep
		// running alongside the new one. One Cancel stops them all.
		if (!tags.ContainsKey (id)) {
			tags.Add (id, new Tag (id));
		}
		
		// The Tag must be registered before StartCoroutine, because the first step runs straight
		// away inside this call.
		return proxy.CallStartCoroutine (ExecutionCoroutine (coroutine, id, tags [id], completed));
	}

	/// <summary>
	/// 引数に指定されたcoroutineを実行する。タグの復帰不能な書き換えが検知された場合に破棄される
	/// </summary>
	/// <returns>実行するcoroutine</returns>
	/// <param name="coroutine">Coroutine.</param>
	/// <param name="completed">Completed.</param>
	private static IEnumerator ExecutionCoroutine (IEnumerator coroutine, string id, Tag tag ,Action completed)
	{
		// Cancellation is checked before each step. A yield instruction already handed to Unity,
		// such as a wait, still finishes before the coroutine stops.
		while (id.Equals(tag.value))
		{
			if (!coroutine.MoveNext ()) {
				break;
			}
			// Passes the inner coroutine's yield values to Unity unchanged, so nested waits behave
			// as if started directly.
			yield return coroutine.Current;
		}
		
		// Called both on normal completion and after cancellation. An exception thrown by the
		// inner coroutine skips it.
		if (completed != null) {
			completed ();
		}
		
		coroutine = null;
		tag = null;
		completed = null;
		
		yield break;
	}

	/// <summary>
	/// 引数に指定されたCoroutineを実行する
	/// </summary>
	/// <returns>The coroutine.</returns>
	private Coroutine CallStartCoroutine (IEnumerator coroutine)
	{
		return base.StartCoroutine (coroutine);
	}
	
	/// <summary>
	/// 引数に指定したIDのCoroutineが起動中であれば実行を中断する
	/// </summary>
	/// <param name="id">ID</param>
	/// <param name="tags">リソースを実行するタグ格納リスト</param>
	private static void CancelImplements (string id, Dictionary<string, Tag> tags)
	{
		if (tags.ContainsKey (id)) {
			// Running coroutines hold this Tag object. Changing its value, for example "Load" to
			// "_Load", makes their loop test fail. Removing it afterwards lets a new run under the
			// same id get a fresh Tag.
			tags [id].value = string.Format ("_{0}", id);
			tags.Remove (id);
		}
	}
	
	/// <summary>
	/// 各シーンで実行したCoroutineの内、渡された連想配列に格納されているIDのCoroutineの実行を中止する
	/// </summary>
	/// <param name="tags">Tags. この配列に格納されているものが起動中であれば起動直後のフレームから実行しない</param>
	private static void CancelImplements (Dictionary<string, Tag> tags)
	{
		// Tags are rewritten first and the dictionary is cleared after the loop, because removing
		// entries during foreach would throw.
		foreach( KeyValuePair<string, Tag> tag in tags) {
			tag.Value.value = string.Format ("_{0}", tag.Key);
		}
		tags.Clear ();
	}
}
