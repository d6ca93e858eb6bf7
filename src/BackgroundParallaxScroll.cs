using UnityEngine;

/// <summary>
/// Keeps this object level with the camera in x. It scrolls each named child layer by sending an
/// offset to that layer's material, not by moving the layer.
/// </summary>
public class BackgroundParallaxScroll : MonoBehaviourExtends
{


    public string[] backgroundNames; //スクロールする背景の名前

    public string cameraTag = "SubCamera"; //カメラにつけたタグ

    public float parallaxScale = 0.5f; //移動する比率

    public float parallaxReductionFactor = 3f; //背景が動く影響を抑える変数

    public float smoothing = 8f; //背景が滑らかに動くための補間値

    public float tileInterval = 34.134f; //背景サイズ*scale-誤差

    /// <summary>
    /// Start multiplies this by tileInterval, so with the defaults the wrap point is 128 × 34.134 ≈
    /// 4369.2. Because that is a whole multiple of the tile, wrapping causes no jump.
    /// </summary>
    double adjustInterval = 128; //補正間隔 tileInterval * 2^n
    Vector4[] parameters; // シェーダに渡すパラメータ(x:scale.x,y:scale.y,z:offset,w:interval)
    Material[] materials;              // 素材(背景)
    double[] scrollXs;     //X軸のスクロール量
    double[] coefficients;

    private Vector3 previousPosition = Vector3.zero; //背景の前の位置

    Transform runCamera; //動いているカメラ

    // Use this for initialization
    void Start()
    {
        //タグからカメラオブジェクトを取得
        runCamera = GameObject.FindWithTag(cameraTag).transform;

        //最初はカメラの座標のｘから始めるため、事前に代入
        previousPosition = transform.position;
        previousPosition.x = runCamera.transform.position.x;
        this.transform.position = previousPosition;

        // 背景の個数を取得(親に関係するscrollベクトルの配列サイズ兼反映させた引数の分)
        var length = backgroundNames.Length;

        // 各リストのサイズを背景の個数に設定
        parameters = new Vector4[length];
        materials = new Material[length];
        scrollXs = new double[length];
        coefficients = new double[length];

        for (int i = 0; i < length; ++i)
        {
            var trans = this.transform.Find(backgroundNames[i]);

            parameters[i].x = trans.localScale.x;
            parameters[i].y = trans.localScale.y;
            parameters[i].z = 0f;
            parameters[i].w = 0f;

            materials[i] = trans.GetComponent<SpriteRenderer>().material;

            scrollXs[i] = 0d;

            // Later layers scroll faster. With the defaults, layer 0 gets 0.5 × 8 × 1 = 4 and
            // layer 1 gets 0.5 × 8 × 4 = 16.
            coefficients[i] = parallaxScale * smoothing * ((float)i * parallaxReductionFactor + 1d);
        }

        adjustInterval *= tileInterval;
    }

    // Update is called once per frame
    void Update()
    {

        //移動した量を取得
        var runCameraPosition = runCamera.transform.position; //カメラの座標
        // Camera movement since the last frame, at the run's 60 frames a second, so the scroll
        // does not follow the frame time.
        var move = (runCameraPosition.x - previousPosition.x) / 60f;

        for (int i = 0; i < scrollXs.Length; ++i)
        {
            scrollXs[i] += move * coefficients[i];

            // 補正
            if (scrollXs[i] >= adjustInterval)
            {
                // Stops the double from growing without limit. Subtracting a multiple of
                // tileInterval leaves the Repeat result below unchanged.
                scrollXs[i] = scrollXs[i] - adjustInterval;
            }

            // Offset as a fraction of one tile, in the range 0 to 1.
            parameters[i].z = Mathf.Repeat((float)scrollXs[i], tileInterval) / tileInterval;

            materials[i].SetVector("_Params", parameters[i]);
        }

        // 移動した先の次の現在地点を代入
        previousPosition.x = runCamera.transform.position.x;

        // 移動
        this.transform.position = previousPosition;
    }
}
