/*
 * Builds and runs a weighted spinning wheel and the result screens shown after it.
 * RouletteViewCircle turns a data object of weights and split counts into shuffled cells drawn as
 * radial fills. Through its Update state machine it ramps the spin up, spins, and decelerates, and
 * it maps the stop position back onto the cells to get a Fail, Success or Happening result, which
 * is reported through callbacks. The confirm components fill item or unit text and icons, with the
 * icons loaded asynchronously. They gate return and deck-change presses behind lockInput and a
 * sound effect. Their share flow hides the buttons, captures the screen asynchronously, restores
 * the buttons, and opens one of two share popups depending on the share time bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static GameDataWarehouse;

/// <summary>
/// Base result screen with return, deck-change and share handling; the item and unit confirm
/// screens below extend it with their own content.
/// </summary>
public class RouletteResultConfirm : BackButtonBaseComponent, IRouletteConfirm
{
    [SerializeField]
    private string m_openStateName;

    [SerializeField]
    private CaptureScreen m_CaptureScreen;

    [SerializeField]
    private GameObject m_ObjShareBtn;

    [SerializeField]
    private GameObject m_ObjShare;

    [SerializeField]
    private GameObject m_BtnTocontinue;

    [SerializeField]
    private GameObject m_BtnTeamFormation;

    [SerializeField]
    private ShareButton m_ShareBtn;

    /// <summary>
    /// Added to this GameObject on the first share press and reused on every later press.
    /// </summary>
    private CaptureFullScreen m_captureFullScreen;

    /// <summary>
    /// Joined to LocalSaveData.CacheDataPath to form the path handed to the share popup.
    /// </summary>
    private static readonly string CAPURE_FILE_NAME = "CaptureShareResult.png";


    /// <summary>
    /// Re-queried on every read, so the value used when the popup opens or when ChangeView runs may
    /// differ from the one passed in InitSnsBtn.
    /// </summary>
    private bool IsBonus
    {
        get
        {
            return DB.GetTimeBonusIsEnable(GameClass.eTimeType.Share);
        }
    }

    /// <summary>
    /// Wires the share button to OnPressSns and gives it the bonus flag as it stands at this
    /// moment.
    /// </summary>
    public void InitSnsBtn()
    {
        m_ShareBtn.Init(OnPressSns, IsBonus);
    }

    public string openStateName
    {
        get
        {
            return m_openStateName;
        }
    }

    public Action onPressReturn
    {
        get;
        set;
    }

    public Action onPressChangeDeck
    {
        get;
        set;
    }

    public Action onPressSns
    {
        get;
        set;
    }

    /// <summary>
    /// When true, OnPressReturn and OnPressChangeDeck return before playing the sound or invoking
    /// the callback; OnPressSns does not read it.
    /// </summary>
    public bool lockInput
    {
        get;
        set;
    }

    private Animator m_animator;
    /// <summary>
    /// Fetched lazily and cached; Unity's overloaded == makes a destroyed Animator compare as null,
    /// so it is fetched again.
    /// </summary>
    public Animator getAnimator
    {
        get
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }
    }

    /// <summary>
    /// Also reached from the back button through OnPushBackButton.
    /// </summary>
    public void OnPressReturn()
    {
        if (this.lockInput)
        {
            return;
        }
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        NullCheckUtil.Execute_Action(this.onPressReturn);
    }

    public void OnPressChangeDeck()
    {
        if (this.lockInput)
        {
            return;
        }
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        NullCheckUtil.Execute_Action(this.onPressChangeDeck);
    }

    public GameObject getGameObject
    {
        get { return this.gameObject; }
    }

    /// <summary>
    /// Switches to the share layout before the capture starts; OnCapturedFullScreen reverses each
    /// of these visibility changes once the texture arrives.
    /// </summary>
    public virtual void OnPressSns()
    {
        GameObjectUtil.SetActiveWhenNeeded(m_ObjShareBtn, false);
        GameObjectUtil.SetActiveWhenNeeded(m_BtnTocontinue, false);
        GameObjectUtil.SetActiveWhenNeeded(m_BtnTeamFormation, false);

        GameObjectUtil.SetActiveWhenNeeded(m_ObjShare, true);

        // Unity's bool conversion treats a destroyed component as false, so a new one is added in
        // that case as well.
        if (!m_captureFullScreen)
        {
            m_captureFullScreen = this.gameObject.AddComponent<CaptureFullScreen>();
        }

        // 非同期スクリーンショット取得
        m_captureFullScreen.Async_MemoryScreenShot(OnCapturedFullScreen);

    }

    /// <summary>
    /// Registers for the back button only while enabled; OnDisable removes it, so the two must stay
    /// paired.
    /// </summary>
    void OnEnable()
    {
        AddBackButton(false);
    }

    void OnDisable()
    {
        RemoveBackButton();
    }

    protected override bool OnPushBackButton()
    {
        this.OnPressReturn();
        return false;
    }

    /// <summary>
    /// Callback of the asynchronous capture: restores the buttons and hides the share object, then
    /// passes the texture and cache path to a share popup chosen by the current bonus state.
    /// </summary>
    void OnCapturedFullScreen(Texture2D _ssTexture)
    {
        GameObjectUtil.SetActiveWhenNeeded(m_BtnTocontinue, true);
        GameObjectUtil.SetActiveWhenNeeded(m_BtnTeamFormation, true);

        GameObjectUtil.SetActiveWhenNeeded(m_ObjShare, false);

        GameObjectUtil.SetActiveWhenNeeded(m_ObjShareBtn, true);

        // For example, a cache path of "C:/cache" gives "C:/cache/CaptureShareResult.png".
        string TargetPath = string.Format("{0}/{1}", LocalSaveData.CacheDataPath,CAPURE_FILE_NAME);

        if (IsBonus)
        {
            PopupManager.Instance.Open<Popup_SNSShare>(
            Popup_SNSShare.eSharetype.Unit,
            TargetPath,
            (Action)(()=> m_ShareBtn.ChangeView(IsBonus)),
                _ssTexture
        );
        }
        else
        {
            PopupManager.Instance.Open<Popup_SNSShare_NoBonus>(
            Popup_SNSShare.eSharetype.Unit,
            TargetPath,
            (Action)(() => m_ShareBtn.ChangeView(IsBonus)),
                _ssTexture
        );
        }
    }
}

/// <summary>
/// Passive holder for an effect object: exposes its open state name, a lazily cached Animator and
/// its GameObject, with no behaviour of its own.
/// </summary>
public class RouletteResultEff : MonoBehaviour, IRouletteEff
{
    [SerializeField]
    private string m_openStateName;

    public string openStateName
    { 
        get
        {
            return m_openStateName;
        }
    }

    private Animator m_animator;

    public Animator getAnimator
    {
         get
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }
    }

    public GameObject getGameObject
    {
        get { return this.gameObject; }
    }
}

/// <summary>
/// Result screen for an obtained item: fills title, description and icon from the item text table.
/// </summary>
public class RouletteResultItemConfirm : RouletteResultConfirm
{
    [SerializeField]
    private Image m_itemImage;
    [SerializeField]
    private TextMeshProUGUI m_itemTitle;
    [SerializeField]
    private TextMeshProUGUI m_itemDesc;

    /// <summary>
    /// Text is set synchronously, while the icon loads asynchronously; every branch of
    /// InitIconSprite and SetSpriteToItemImage ends by invoking _onSat, so the callback runs
    /// whether or not a sprite is set, once the load calls back.
    /// </summary>
    public void SetItem(int _itemId , int _count,Action _onSat)
    {
        var itemTextData = StaticTextLoader.GetItemText(_itemId);

        InitIconSprite(itemTextData, _onSat);

        if (m_itemTitle)
        {
            // A missing record or a null, empty or whitespace name falls back to an empty string.
            var name = (itemTextData == null || StringUtil.IsNullOrEmptyOrWhiteSpace(itemTextData.name))? string.Empty : itemTextData.name;
            var name2 = string.Empty;

            // For these three ids the item name is itself the format string, with _count as {0};
            // every other id uses the common "ItemGetName" format with name as {0} and count as
            // {1}.
            if (_itemId == 9001 || _itemId == 9003 || _itemId == 9002)
            {
                name2 = string.Format(name, _count);
            }
            else
            {
                name2 = string.Format(StaticTextLoader.GetCommonText("ItemGetName"), name, _count);
            }
            
            m_itemTitle.text = name2;
        }

        if (m_itemDesc)
        {
            // The description also serves as a format string, so a {0} in it is replaced by
            // _count.
            m_itemDesc.text = string.Format(itemTextData == null || itemTextData.description == null ? string.Empty : itemTextData.description, _count);
        }
    }

    void InitIconSprite(s_item_text.Record _itemTextData , Action _onSat)
    {
        if (m_itemImage == null)
        {
            NullCheckUtil.Execute_Action(_onSat);
            return;
        }

        // Cleared and made transparent first so a previous icon is not visible while the new one
        // loads, or when no icon is found.
        m_itemImage.sprite = null;
        m_itemImage.color = Color.clear;

        if (_itemTextData == null)
        {
            NullCheckUtil.Execute_Action(_onSat);
            return;
        }

        // A non-positive image id means no icon is loaded; the image stays transparent.
        if (_itemTextData.image_id <= 0)
        {
            NullCheckUtil.Execute_Action(_onSat);
            return;
        }

        var dt = _itemTextData;

        // アイテム画像設定
        StaticResourcePool.GetAsync_ItemSprite(dt.image_id, (_sp) =>
        {
            SetSpriteToItemImage(_sp, _onSat);
        });
    }

    /// <summary>
    /// Runs from the asynchronous load; Unity's bool conversion makes !this true once the component
    /// is destroyed, so nothing is touched then, but _onSat still runs.
    /// </summary>
    void SetSpriteToItemImage(Sprite _sprite , Action _onSat)
    {
        // 割当破棄チェック
        if (!this)
        {
            NullCheckUtil.Execute_Action(_onSat);
            return;
        }

        if (_sprite == null)
        {
            NullCheckUtil.Execute_Action(_onSat);
            return;
        }

        // Sprite Image 割当
        if (!m_itemImage)
        {
            NullCheckUtil.Execute_Action(_onSat);
            return;
        }

        // The colour is restored to white only after a sprite is assigned, pairing with the clear
        // colour set in InitIconSprite.
        m_itemImage.sprite = _sprite;
        m_itemImage.color = Color.white;

        NullCheckUtil.Execute_Action(_onSat);
    }

    void OnDestroy()
    {
        if (m_itemImage)
        {
            m_itemImage = null;
        }
    }

}

/// <summary>
/// 課金ガチャ 当たり演出のアイテム入手系の確認画面
/// </summary>
public class RouletteResultSuccessConfirm : RouletteResultConfirm
{
    [SerializeField]
    private Image m_unitImage;

    [SerializeField]
    private TextMeshProUGUI m_unitName;

    [SerializeField]
    private TextMeshProUGUI m_unitDesc;

    [SerializeField]
    private TextMeshProUGUI m_unitCorrectionValue;

    [SerializeField]
    private TextMeshProUGUI m_unitSkillName;

    [SerializeField]
    private TextMeshProUGUI m_unitSkillDesc;

    /// <summary>
    /// A non-positive id returns before anything is set, including the share button; otherwise the
    /// image load starts first, then the text, then the share button setup.
    /// </summary>
    public void Init(int _unitId)
    {
        if (_unitId <= 0)
        {
            return;
        }

        InitImage(_unitId);

        InitText(_unitId);

        InitSnsBtn();

    }
    /// <summary>
    /// The image stays cleared and transparent until SetUnitImage receives the sprite.
    /// </summary>
    void InitImage(int _unitId)
    {
        if (!m_unitImage)
        {
            return;
        }

        m_unitImage.sprite = null;
        m_unitImage.color = Color.clear;

        // データ取得
        StaticResourcePool.GetAsync_UnitSprite(_unitId, SetUnitImage);

    }

    void InitText(int _unitId)
    {

        var unitText = StaticTextLoader.GetUnitText(_unitId);

        if (m_unitName)
        {
            m_unitName.text = unitText.name;
        }

        if (m_unitDesc)
        {
            m_unitDesc.text = unitText.description;
        }

        // ユニットの補正データ
        var unitData = DB.GetUnitData(_unitId);

        // ユニットの補正
        var CorrectionType = UnitDataUtil.GetUnitCorrectionType(unitData);
        // The branch text is keyed by the correction type's name and is used below as a format
        // string with the correction value as {0}.
        var correctionValueText = StaticTextLoader.GetBranchText("UnitCorrectionValueText", CorrectionType.ToString());

        if (m_unitCorrectionValue)
        {
            m_unitCorrectionValue.text = string.Format(correctionValueText, UnitDataUtil.GetUnitCorrectionValue(unitData));
        }

        // ユニットスキル
        var unitSkill = StaticTextLoader.GetUnitSkill(unitData == null ? 0: unitData.skillId);

        if (m_unitSkillName)
        {
            m_unitSkillName.text = unitSkill == null ? string.Empty : unitSkill.name;
        }

        if (m_unitSkillDesc)
        {
            m_unitSkillDesc.text = unitSkill == null ? string.Empty : unitSkill.description;
        }
    }

    /// <summary>
    /// Asynchronous callback; each guard stops the assignment once the component, its GameObject or
    /// the image is gone.
    /// </summary>
    void SetUnitImage(Sprite _sp)
    {
        if (!this)
        {
            return;
        }

        if (!gameObject)
        {
            return;
        }

        if (!m_unitImage)
        {
            return;
        }

        m_unitImage.sprite = _sp;
        m_unitImage.color = Color.white;
    }
}

/// <summary>
/// Standalone version of the return and deck-change handling, with the callbacks as public fields
/// instead of properties.
/// </summary>
public class RouletteSuccessGet : MonoBehaviour
{
    public Action onPressReturn;
    public Action onPressChangeDeck;

    public bool lockInput { get; set; }

    Animator m_animator;
    public Animator getAnimator
    {
        get
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }
    }

    public void OnPressReturn()
    {
        if (lockInput)
        {
            return;
        }
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        NullCheckUtil.Execute_Action(onPressReturn);
    }

    public void OnPressChangeDeck()
    {
        if (lockInput)
        {
            return;
        }
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        NullCheckUtil.Execute_Action(onPressChangeDeck);
    }
}

/// <summary>
/// 課金ガチャ演出のルーレット画面
/// </summary>
public class RouletteViewCircle : MonoBehaviour
{
    /// <summary>
    /// Lower clamp for loopApplyMagnification, which keeps that divisor in RotationUpdate above
    /// zero; static and writable, so it is shared by every instance.
    /// </summary>
    public static float MIN_MAGNIFICATION = 0.3f;

    /// <summary>ルーレットの状態</summary>
    private eRouletteState rouletteState = eRouletteState.Stopped;

    /// <summary>スキップ α</summary>
    public float LOOP_MAGNIFICATION = 1.0f;
    /// <summary>スキップ α</summary>
    private float m_loopApplyMagnification = 1.0f;

    /// <summary>ルーレットの回転速度(Sec換算)</summary>
    public float ONCE_LOOP_TIME = 1.0f;

    /// <summary>ルーレットが押下可能な状態になった時の通知</summary>
    public System.Action OnBecomeCanPress;
    /// <summary>ルーレットの停止操作時の通知</summary>
    public System.Action OnPressedStop;
    /// <summary>ルーレットの結果</summary>
    public System.Action<eRouletteResult> OnStopped;

    /// <summary>
    /// The transform whose z rotation shows the wheel position.
    /// </summary>
    [SerializeField]
    Transform rotate_obj;
    /// <summary>
    /// Interactable only while the wheel is in Roaring; it is turned off on reset, start and stop.
    /// </summary>
    [SerializeField]
    Button button;
    [SerializeField]
    Button item_button;

    /// <summary>ベース部品 自体は消灯させておく</summary>
    [SerializeField]
    Image failure_circle;

    /// <summary>ルーレットセルデータ ソート後データとして持たせておく</summary>
    List<RouletteCellData> m_roulette_cell_data = new List<RouletteCellData>();

    /// <summary>ルーレットセル画像アクセス用</summary>
    List<Image> m_cell_images = new List<Image>();

    /// <summary>ハズレカラー</summary>
    readonly Color FAIL_COLOR = new Color32(177, 177, 177, 255);
    /// <summary>アイテム入手カラー</summary>
    readonly Color HAPPEN_COLOR = new Color32(105, 201, 255, 255);


    /// <summary>
    /// Scaled seconds within the current turn; wraps in RotationUpdate and restarts at 0 at the
    /// start of Stopping.
    /// </summary>
    float time;
    /// <summary>
    /// Position captured at the stop press, as a fraction of a turn; it sets both the final angle
    /// and the result.
    /// </summary>
    float resultNormal;
    /// <summary>
    /// Current position as a fraction of a turn, kept in [0,1) while spinning.
    /// </summary>
    float normalize;

    /// <summary>
    /// Speed factor ramped from 0 to 1 during Starting and used to scale the elapsed time.
    /// </summary>
    float m_time_scale;

    /// <summary>
    /// Set by OnPressStop so the first Stopping frame restarts time at 0.
    /// </summary>
    bool m_need_time_reset;

    /// <summary>セルの重みの総和</summary>
    int m_cell_sum_weight = 0;

    /// <summary>ルーレットの停止位置をランダムにするための値 総和に正規化してる</summary>
    int circle_rand = 0;

    /// <summary>ルーレットの停止位置をランダムにするための例のオフセット</summary>
    float weight_offset_rand = 0;

    public eRouletteState getRouletteState
    {
        get
        {
            return this.rouletteState;
        }
    }

    /// <summary>
    /// Clamped to [0.3, 100]; for example, setting 0 stores 0.3, which caps the spin at a little
    /// over three times slower than normal.
    /// </summary>
    public float loopApplyMagnification
    {
        get
        {
            return m_loopApplyMagnification;
        }

        set
        {
            m_loopApplyMagnification = UnityEngine.Mathf.Clamp(value, MIN_MAGNIFICATION, 100.0f);
        }
    }

    /// <summary>
    /// Only meaningful after a stop press, because resultNormal is 0 until then.
    /// </summary>
    public eRouletteResult getResult
    {
        get
        {
            return GetResult(resultNormal);
        }
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// StartWait has no case, so nothing moves until OnPressScreen starts the wheel;
    /// NormalCircleViewUpdate is empty, so Roaring is plain rotation.
    /// </summary>
    void Update()
    {
        switch (rouletteState)
        {
            // 配置済み
            case eRouletteState.Stopped:
                break;

            // ボタン押下後のスピードアップ
            case eRouletteState.Starting:
                StartCircleViewUpdate();
                RotationUpdate();
                break;

            // ルーレットが回ってる
            case eRouletteState.Roaring:
                NormalCircleViewUpdate();
                RotationUpdate();
                break;

            // 停止演出中
            case eRouletteState.Stopping:
                StopRotationUpdate();
                break;
        }
    }

    #region Each Progress
    /// <summary>
    /// 回転処理
    /// </summary>
    void RotationUpdate()
    {
        time += UnityEngine.Time.deltaTime * m_time_scale;
        // Seconds per turn; for example, ONCE_LOOP_TIME 1 with LOOP_MAGNIFICATION 1 and
        // loopApplyMagnification 2 gives 0.5 seconds.
        float divTime = LOOP_MAGNIFICATION == 0 ? 0 : ONCE_LOOP_TIME / LOOP_MAGNIFICATION / loopApplyMagnification;
        normalize = divTime == 0 ? 0 : time / divTime;

        // Timeが時間を超えたときに適当な値で戻してあげる
        normalize = normalize * 10000 % 10000 / 10000; // 一応float誤差で1.01fとかになったときような保険
        // The same 0.6 becomes 6000 % 5000 / 10000 = 0.1, so time stays within one turn.
        time = divTime == 0 ? 0 : time * 10000 % (divTime * 10000) / 10000; // 打ち切り誤差対策を兼ねて0.01秒分ズレるのは許容
        CircleViewUpdate(normalize);
    }
    void StartDrum()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCOUT_DRUM_IN);
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCOUT_DRUM_LOOP);
    }
    /// <summary>
    /// StopSeAll also ends the looping drum started by StartDrum before the finish sound plays.
    /// </summary>
    void StopDrum()
    {
        SoundManager.StopSeAll();
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCOUT_DRUM_FINISH);
    }
    /// <summary>
    /// 結果が出た際の停止演出処理
    /// 停止位置に対してゆっくり近づいて行く
    /// </summary>
    void StopRotationUpdate()
    {
        if (m_need_time_reset)
        {
            m_need_time_reset = false;
            time = 0;
        }

        // 停止までの所要時間
        float moveTime = (ONCE_LOOP_TIME / LOOP_MAGNIFICATION / loopApplyMagnification) * m_time_scale * 2;
        if (time >= moveTime || moveTime <= 0.01f)
        {
            CircleViewUpdate(resultNormal);
            OnRouletteStop();
            return;
        }

        time += UnityEngine.Time.deltaTime * m_time_scale;
        // Clamped to [0, resultNormal+1]: the wheel makes one more full turn and lands on the same
        // angle as resultNormal.
        normalize = UnityEngine.Mathf.Max(0, UnityEngine.Mathf.Min(resultNormal + 1, StoppingNormal(moveTime, time)));
        CircleViewUpdate(normalize);
    }

    /// <summary>
    /// Decelerating ease from resultNormal to resultNormal+1: at _now 0 it adds 0, and at _now
    /// equal to _need_time it adds 1; with _need_time 2 and _now 1 it adds (4-1+1)*1/2 / 3 = 0.67,
    /// so two thirds are covered in half the time.
    /// </summary>
    float StoppingNormal(float _need_time, float _now)
    {
        return resultNormal + ((resultNormal + 1 - resultNormal) * (2 * _need_time - _now + 1) * _now / 2 / ((_need_time + 1) * _need_time / 2));
    }
    /// <summary>
    /// ボタン押下直後に呼ばれる
    /// </summary>
    void StartCircleViewUpdate()
    {
        // Adds 0.1 per frame, so from the 0 set by ResetRoulette the wheel reaches full speed
        // after about ten frames, accelerating as it goes.
        m_time_scale = UnityEngine.Mathf.Min(1.0f, m_time_scale + 0.1f);

        // １になったらTimeScale処理終了
        if (m_time_scale >= 1.0f)
        {
            OnStartedRoulette();
        }
    }

    /// <summary>
    /// 通常のルーレット処理
    /// </summary>
    void NormalCircleViewUpdate()
    {
    }

    /// <summary>
    /// 円状のルーレットの回転処理
    /// </summary>
    void CircleViewUpdate(float _normalize)
    {
        // The negative angle makes a growing fraction turn the wheel clockwise on screen.
        rotate_obj.localRotation = Quaternion.Euler(0, 0, _normalize * -360);
    }


    #endregion



    /// <summary>
    /// データ作成用
    /// </summary>
    public void SetCirclePercent(ScoutCircleData _data)
    {
        // The template is hidden before cloning, so clones start inactive until
        // CreateViewFromCellData activates those with a visible cell.
        failure_circle.gameObject.SetActive(false);

        // Weightに合わせて分割點データ作成
        int sumWeight = CreateCellData(_data);

        // ランダムに並び変える
        RandomSortCellData();

        // 必要個数分のセルを生成
        for (int i = 0, iMax = m_roulette_cell_data.Count - m_cell_images.Count; i < iMax; i++)
        {
            var obj = Instantiate<Image>(failure_circle, failure_circle.transform.parent);
            m_cell_images.Add(obj);   
        }

        // 作成したデータからViewを作成する
        CreateViewFromCellData(sumWeight);

        // Viewにランダムで回転を入る
        AddViewRandomRotate(sumWeight);
    }

    /// <summary>
    /// 作成済みセルのWeightだけ更新する
    /// </summary>
    public void UpdateCirclePercent(ScoutCircleData _data)
    {
        failure_circle.gameObject.SetActive(false);

        // Dataを更新
        int sumWeight = UpdateCreatedCellData(_data);

        // 作成したデータからViewを作成する
        CreateViewFromCellData(sumWeight);

        // Viewにランダムで回転を入る
        ApplyViewRandomRotate(sumWeight);
    }

    /// <summary>
    /// Returns to StartWait at angle 0 with both buttons disabled; speed and magnification are
    /// reset so the next start ramps up again.
    /// </summary>
    public void ResetRoulette()
    {
        this.time = 0;
        this.normalize = 0;
        this.resultNormal = 0;
        this.m_time_scale = 0;
        loopApplyMagnification = 1.0f;
        CircleViewUpdate(normalize);
        rouletteState = eRouletteState.StartWait;
		if(button != null) button.interactable = false;
		if(item_button != null) item_button.interactable = false;
    }

    /// <summary>
    /// The button stays disabled through the ramp-up and is re-enabled in OnStartedRoulette.
    /// </summary>
    public void StartRoulette()
    {
		if(button != null ) button.interactable = false;
        rouletteState = eRouletteState.Starting;

        StartDrum();
    }

    /// <summary>
    /// ルーレット部分が押下された際の処理 中央押下
    /// </summary>
    public void OnPressScreen()
    {
        // Presses during Starting, Stopping or Stopped are ignored.
        switch (rouletteState)
        {
            case eRouletteState.StartWait:
                StartRoulette();
                break;

            case eRouletteState.Roaring:
                OnPressStop();
                break;
        }
    }

    /// <summary>
    /// アイテム取得を押下した際の処理
    /// </summary>
    public void OnPressItem()
    {
        if (rouletteState != eRouletteState.Stopped)
        {
            return;
        }
    }


    /// <summary>
    /// 停止ボタン処理
    /// これ以上は検出しない
    /// </summary>
    void OnPressStop()
    {
        if (rouletteState != eRouletteState.Roaring)
        {
            return;
        }

        StopDrum();

        // The outcome is fixed here; the stop animation only adds one full turn before landing on
        // this position.
        resultNormal = normalize;
		if(button!=null) button.interactable = false;
        rouletteState = eRouletteState.Stopping;

        NullCheckUtil.Execute_Action(OnPressedStop);

        // The time reset is deferred to the first Stopping frame in StopRotationUpdate.
        m_need_time_reset = true;
    }

    /// <summary>
    /// ルーレットデータから円のセルデータを作成する
    /// </summary>
    int CreateCellData(ScoutCircleData _data)
    {
        // Null input is replaced by a new default instance.
        ScoutCircleData copy = _data ?? new ScoutCircleData();

        // The turn duration comes from the data and overwrites any value set in the inspector.
        ONCE_LOOP_TIME = copy.onceLoopSec;

        int totalWeight = 0;
        m_roulette_cell_data.Clear();

        // 成功
        if (copy.successSplit > 0 && copy.resultSuccess > 0)
        {
            // Integer division drops remainders: resultSuccess 1000 over 3 splits gives three
            // cells of 333, yet the returned total still adds 1000.
            int weight = copy.resultSuccess / copy.successSplit;
            for (int i = 0; i < copy.successSplit; i++)
            {
                m_roulette_cell_data.Add(new RouletteCellData() { state = eRouletteResult.Success, weight = weight });
            }

            totalWeight += copy.resultSuccess;
        }

        // アイテム
        if (copy.itemSplit > 0 && copy.resultItem > 0)
        {
            int weight = copy.resultItem / copy.itemSplit;
            for (int i = 0; i < copy.itemSplit; i++)
            {
                m_roulette_cell_data.Add(new RouletteCellData() { state = eRouletteResult.Happening, weight = weight });
            }

            totalWeight += copy.resultItem;
        }

        // Failは成功 アイテムで补充できない分を挿入する
        int failWeight = 10000 - totalWeight;
        if (failWeight > 0)
        {
            // A fail split of zero or less still yields one Fail cell.
            int splitCount = copy.failSplit <= 0 ? 1 : copy.failSplit;
            int weight = failWeight / splitCount;

            for (int i = 0; i < splitCount; i++)
            {
                m_roulette_cell_data.Add(new RouletteCellData() { state = eRouletteResult.Fail, weight = weight });
            }

            totalWeight += failWeight;
        }

        return totalWeight;
    }

    /// <summary>
    /// 成功、アイテム、失敗の重みだけ更新する
    /// 完全にViewとは分離しておく
    /// </summary>
    int UpdateCreatedCellData(ScoutCircleData _data)
    {
        ScoutCircleData copy = _data ?? new ScoutCircleData();

        ONCE_LOOP_TIME = copy.onceLoopSec;

        // セルごとの重み = 結果 / 分割数
        int weightSuccess = _data == null || _data.successSplit == 0 || _data.resultSuccess == 0 ? 0: _data.resultSuccess / _data.successSplit;
        int weightItem = _data == null || _data.itemSplit == 0 || _data.resultItem == 0? 0 : _data.resultItem / _data.itemSplit;
        int weightFailure = _data == null || _data.failSplit == 0 || _data.resultFail == 0 ? 0: _data.resultFail / _data.failSplit;

        for (int i = 0; i < m_roulette_cell_data.Count; i++)
        {
            var dt = m_roulette_cell_data[i];

            switch(m_roulette_cell_data[i].state)
            {
                case eRouletteResult.Fail:
                    dt.weight = weightFailure;
                    break;

                case eRouletteResult.Success:
                    dt.weight = weightSuccess;
                    break;

                case eRouletteResult.Happening:
                    dt.weight = weightItem;
                    break;
            }

            // 新データに上書き
            m_roulette_cell_data[i] = dt;
        }

        // Unlike CreateCellData, the sum is not padded to 10000; null data gives 0.
        return _data == null ? 0 : _data.resultSuccess + _data.resultItem + _data.resultFail;
    }

    /// <summary>
    /// ばらばらに作成した要素をランダムにソートしてあげる
    /// </summary>
    void RandomSortCellData()
    {
        // A copy is needed because OrderBy is lazy and is only enumerated in AddRange, after the
        // source list has been cleared.
        var tempData = new List<RouletteCellData>();
        tempData.AddRange(m_roulette_cell_data);

        // LINQ computes each key once per element, so this shuffles the cells; equal keys keep
        // their insertion order.
        var orderData = tempData.OrderBy((RouletteCellData _item) => UnityEngine.Random.Range(0, 10000));
        m_roulette_cell_data.Clear();
        m_roulette_cell_data.AddRange(orderData);
    }

    /// <summary>
    /// 円状にある項目をデータに当てはめて変更する
    /// 分割セルたちのデータ
    /// </summary>
    void CreateViewFromCellData(int _sumWeight)
    {
       int totalWeight = 0;
        for (int i = 0; i < m_cell_images.Count; i++)
        {
            RouletteCellData cellData = NullCheckUtil.GetDataFromList(m_roulette_cell_data, i);
            Image targetImage = NullCheckUtil.GetDataFromList(m_cell_images, i);

            // 見つからない場合は何もしない
            if (targetImage == null)
            {
                continue;
            }

            // Success cells and zero-weight cells are never shown; the Success share of the circle
            // is left without an image.
            targetImage.gameObject.SetActive(cellData.weight > 0 && cellData.state != eRouletteResult.Success);

            targetImage.fillOrigin = (int)Image.Origin360.Top;

            // 正規化値に直して0の開始位置を作成しそこからform weightだけ回転させた位置を作成する
            float weightNormal = MathUtil.Map(totalWeight, 0, _sumWeight, 0, 1000);
            // Rounded up to the next thousandth of a turn.
            weightNormal = Mathf.CeilToInt(weightNormal) / 1000.0f;
            targetImage.transform.localRotation = Quaternion.Euler(0, 0, 360.0f * weightNormal);

            // 量を変更する
            float percent = MathUtil.Map(cellData.weight, 0, _sumWeight, 0, 1000);
            // A weight of 3500 out of 10000 gives a fill of 0.35.
            percent = Mathf.CeilToInt(percent) / 1000.0f;
            targetImage.fillAmount = percent;

            totalWeight += cellData.weight;

            // 状態に応じて色を変更する
            switch(cellData.state)
            {
                case eRouletteResult.Fail:
                    targetImage.color = FAIL_COLOR;
                    break;
                case eRouletteResult.Happening:
                    targetImage.color = HAPPEN_COLOR;
                    break;
            }
        }        
    }

    /// <summary>
    /// データ作成が完了した最後に呼び出す
    /// 成功分を含まない相対区間にランダムに回転を入れるために調整する
    /// 重みではとりあえ尽くせないので記録しておく
    /// </summary>
    void  AddViewRandomRotate(int _sumWeight)
    {
        // 一周分1万に正規化して実際の回転を変換する
        circle_rand = 0;
        float appendPos = MathUtil.Map(circle_rand, 0, 10000, 0, 170);
        failure_circle.transform.parent.localRotation = Quaternion.Euler(0, 0, appendPos);

        weight_offset_rand = MathUtil.Map(
            appendPos,
            0,
            360,
            0,
            _sumWeight
            );

        m_cell_sum_weight = _sumWeight;
    }


    /// <summary>
    /// データ作成が完了した最後に呼び出す
    /// 成功分を含まない相対区間にランダムに回転を入れるために調整する
    /// 重みではとりあえ尽くせないので記録しておく
    /// </summary>
    void ApplyViewRandomRotate(int _sumWeight)
    {
        // Reuses the stored circle_rand but leaves weight_offset_rand unchanged.
        float appendPos = MathUtil.Map(circle_rand, 0, 10000, 0, 170);
        failure_circle.transform.parent.localRotation = Quaternion.Euler(0, 0, appendPos);

        m_cell_sum_weight = _sumWeight;
    }

    void OnStartedRoulette()
    {
        if (button != null) button.interactable = true;
        rouletteState = eRouletteState.Roaring;
        NullCheckUtil.Execute_Action(OnBecomeCanPress);
    }

    void OnRouletteStop()
    {
        rouletteState = eRouletteState.Stopped;

        // Reports the result computed from resultNormal once the wheel has come to rest.
        NullCheckUtil.Execute_Action(OnStopped, getResult);
    }

    bool IsInRouletteRange(float _min, float _max,float _value)
    {
        // When _max is not above _min, the range wraps past 1 back to 0; for example, min 0.9 and
        // max 0.1 include 0.95 and 0.05.
        if (_max <= _min)
        {
            return (_min <=  _value && _value <= 1) || (0 <= _value && _value <= _max);
        }
        else
        {
            return _min <= _value && _value <= _max;
        }
    }
    /// <summary>
    /// 現在位置の正規化値を総和Weight上の位置にマッピングし
    /// オフセットを考慮して該当するセルの結果を探してあげる
    /// </summary>
    eRouletteResult GetResult(float _normalize)
    {
        eRouletteResult result = eRouletteResult.Fail;

        // 総和Weightと現在位置から現在位置のWeightを出してあげる
        float weight = MathUtil.Map(_normalize, 0, 1, m_cell_sum_weight - weight_offset_rand, 0 - weight_offset_rand);
        if (weight < 0)
        {
            weight = m_cell_sum_weight + weight;
        }

        float totalWeight = 0;
        for (int i = 0;i < m_roulette_cell_data.Count; i++)
        {
            RouletteCellData cellData = NullCheckUtil.GetDataFromList(m_roulette_cell_data, i);
            totalWeight += cellData.weight;

            // The first cell whose cumulative weight reaches the target wins, so cells [Fail 5000,
            // Happening 2000, Fail 3000] at 7500 give the third cell; the last cell is the
            // fallback when rounding leaves the target above the total.
            if (totalWeight >= weight || i >= m_roulette_cell_data.Count - 1)
            {
                result = cellData.state;
                break;
            }
        }

        // An empty cell list returns Fail.
        return result;
    }

    /// <summary>
    /// 円状のルーレットの1セル
    /// </summary>
    struct RouletteCellData
    {
        /// <summary>セルの結果</summary>
        public eRouletteResult state;
        /// <summary>重み　自分の持つ大きさ</summary>
        public int weight;
    }

    /// <summary>
    /// ルーレットの結果
    /// </summary>
    public enum eRouletteResult
    {
        /// <summary>ハズレ</summary>
        Fail,
        /// <summary>成功</summary>
        Success,
        /// <summary>アイテム入手</summary>
        Happening,
    }

    /// <summary>ルーレットの状態</summary>
    public enum eRouletteState
    {
        /// <summary>ボタン押下待ち</summary>
        StartWait,
        /// <summary>ボタン押下後のスピードアップ演出</summary>
        Starting,
        /// <summary>ルーレットが回ってる</summary>
        Roaring,
        /// <summary>ルーレットの停止演出中</summary>
        Stopping,

        /// <summary>
        /// Initial state, and the state reached when the stop animation ends; only here does
        /// OnPressItem pass its guard.
        /// </summary>
        Stopped,
    }
}
