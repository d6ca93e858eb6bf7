/*
 * Moves a decorative UFO that the emitter takes from a pool. BeginMove sets its sprite, creates
 * one of three movement strategies and registers the per-frame update. Each frame the strategy
 * advances, and its camera-relative position is offset by the camera. The object deactivates
 * itself when the strategy completes, when no strategy was chosen, or once the scene's fire mode
 * has begun and the camera fade-in has finished.
 */
using UnityEngine;

public class FeintUFOController : MonoBehaviour {
    public enum MoveType {
        Wave,
        Triangle,
        Pause,
    }

    private UFOMoveTypeBase move;

    /// <summary>
    /// Looked up on every access, and null until a CameraController is registered in RefCache.
    /// </summary>
    private Transform cameraTransform {
        get {
            if (RefCache.Contains("CameraController")) {
                return RefCache.Get<CameraController>("CameraController").transform;
            }
            return null;
        }
    }

    // プールからの再取得時の初期化
    public void BeginMove(MoveType moveType, Sprite ufoSprite)
    {
        // スプライトを変更
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null) {
            sprite.sprite = ufoSprite;
        }

        // 移動方法を切り替え
        switch (moveType) {
        case MoveType.Wave:
            move = new UFOMoveType1();
            break;
        case MoveType.Triangle:
            move = new UFOMoveType2();
            break;
        case MoveType.Pause:
            move = new UFOMoveType3();
            break;
        // An unknown type leaves move null and returns before UpdateImpl is registered.
        default:
            move = null;
            return;
        }

        // Each BeginMove creates a new strategy object, so a reused pooled instance always starts
        // its path fresh.
        move.Awake(); // 再生成

        UpdateProxy.Add(UpdateImpl);
    }
    void OnDisable()
    {
        UpdateProxy.Remove(UpdateImpl);
    }

    void UpdateImpl()
    {
        if (move == null) {
            gameObject.SetActive(false);
            return;
        }
        // Without a camera the object waits in place and the strategy does not advance.
        if (cameraTransform == null) {
            return;
        }

        // ゲーム進行状態に合わせて自分を更新する
        // ※ゲームの状態がガード専用状態からいつでも通常状態に戻れるようにした都合上、
        //    発生元で有効をするのではなく自分で無効状態になっておく。ゆえに、
        //    発生元では存在チェックまでしてアクティブ化してもらう必要はない。

        if (IsFireModeStart()) {
            gameObject.SetActive(false);
            return;
        }

        move.Update();

        transform.position = move.position + cameraTransform.position;
        if (move.completed) {
            gameObject.SetActive(false);
        }
    }

    bool IsFireModeStart()
    {
        RunSceneController scene = RefCache.Get<RunSceneController>("RunSceneController");
        // Unity's bool conversion also treats a destroyed controller as missing.
        if (!scene) {
            return false;
        }

        // シーンが「発射台モード」であるか
        if (!scene.isFireMode) {
            return false;
        }

        CameraController camera = RefCache.Get<CameraController>("CameraController");
        if (!camera) {
            return false;
        }

        // しかも、カメラが衝突点までスクロールし切っているか
        return camera.fade.IsFinishFadeIn();
    }
}
