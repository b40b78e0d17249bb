/*
 * Runs the gacha screen as a state machine held in m_eState, driven by button handlers, coroutines
 * and per-frame polling in Update. Load makes sure DB.mGachaData is usable, refetching it when it
 * is empty or when any entry's event has ended, and waits on mIsReqFinish. Init then chooses
 * Standby or MoviePopup. ReqDrawGacha checks the currency, sends the draw request and waits for
 * it, then builds the result eggs and shows the effect in the Draw state. A tap moves to Effect,
 * and Update follows the animators through the result states while GachaResultNext advances
 * mResulIndex until ResultFinish. OnPressGachaEffectFinish tears the results down and returns to
 * Standby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameClass;
using static GameData;

public class GachaController : MonoBehaviour {
  /// <summary>
  /// Draw, rotation, home and offer-wall buttons only act in Standby; in a multi draw, ResultAnim
  /// and ResultAnimWait alternate once for each egg.
  /// </summary>
  private enum eState {
    None,
    Standby,    //ガチャ準備状態
    Draw,       //ガチャ抽選開始
    Effect,     //演出中
    ResultPop,  //抽出結果表示(単発)
    ResultAnim, //抽出結果表示(複数)
    ResultAnimWait, //抽出結果表示(複数)
    ResultFinish,   //抽出結果終了
    RotationGacha,  //ガチャ切替中
    MovieFinish,    //動画見たから演出指定(ただしプレミアム限定)
    MoviePopup,     //動画見れるよポップアップ
    OfferWall,      //オファーウォール表示中
  }

  [SerializeField]
  private GachaUI mGachaUi = null;
  [SerializeField]
  private GachaChikinsObj m_GachaChikinsObj = null;
  
  [SerializeField]
  private GameObject mGachaEffect = null;

  [SerializeField]
  private SpriteRenderer mGachaEffect_ChikinBody = null;
  [SerializeField]
  private Sprite mNormalChikin = null;
  [SerializeField]
  private Sprite mBrownChikin = null;

  [SerializeField]
  private GameObject mGachaResultFinish = null;
  /// <summary>
  /// Indexed in step with mGachaResultAsset by CreateMultipleIcon and the result states, so it
  /// needs at least as many entries as a multi draw returns.
  /// </summary>
  [SerializeField]
  private List<Animator> mGachaResultEgg = null;
  /// <summary>
  /// Per-egg colour setters matched to result indices; SetEggColor skips entries that are missing
  /// or null.
  /// </summary>
  [SerializeField]
  private List<GachaEggColor> mEggColorEffect = null;
  [SerializeField]
  private List<GachaEggColor> mEggColorResult = null;


  /// <summary>
  /// Index into DB.mGachaData; the rotation handlers wrap it at both ends.
  /// </summary>
  private int mSelectGachaIndex = 0;
  
  /// <summary>
  /// False while a network request is pending. It is cleared before each request, and
  /// OnNetworkCallback sets it back; the draw buttons ignore presses while it is false.
  /// </summary>
  private bool mIsReqFinish = false;

  private Animator mGachaEffectAnim = null;

  /// <summary>
  /// Chooses the multi or single path in the effect, result and finish logic.
  /// </summary>
  private bool mIsGachaResultMultiple = false;

  /// <summary>
  /// First item with the GachaTicket use category found at Load, or null when the user has none.
  /// </summary>
  private GameData.ItemData mPonTicketItem = null;
  /// <summary>
  /// Whether a popup was open on the previous Standby frame, used to catch the frame on which it
  /// closes.
  /// </summary>
  private bool mIsEnablePop = false;

  private SerifVoice m_system_voice = new SerifVoice();
  
  //--------------------------------------------

  public SystemData.GachaData mSelectGacha;
  
  //ガチャ結果カウンタ
  int mResulIndex = 0;
  //ガチャ複数結果のオブジェクト
  private List<GameObject> mGachaResultIcons = null;
  //ガチャ結果のアイテムの参照
  UserData.AssetData[] mGachaResultAsset = null;

  /// <summary>
  /// Starts at None; the first Init call moves it to Standby.
  /// </summary>
  private eState m_eState = eState.None;

  //--------------------------------------------

  public IEnumerator Load() {
    // Cached once here; Update and the tap and skip handlers read this animator's layer 0 state.
    this.mGachaEffectAnim = mGachaEffect.GetComponent<Animator>();
    
    //キャッシュデータがあるかどうか確認する
    if (DB.mGachaData != null && DB.mGachaData.Length > 0) {
      // Drops the whole cached list as soon as one entry's event is no longer enabled, which
      // forces the GET_GACHA request below.
      for (int i = 0; i < DB.mGachaData.Length; i++) {
        if (!EventCalendar.IsEnableEvent(DB.mGachaData[i].eventId)) {
          DB.mGachaData = null;
          break;
        }
      }
    }

    // Assumes no request is needed. If one is sent, the flag drops to false until
    // OnNetworkCallback sets it, which ends the WaitUntil.
    this.mIsReqFinish = true;
    //ガチャ登場するキャラや、エッグの情報を取る
    if (DB.mGachaData == null || DB.mGachaData.Length <= 0) {
      this.mIsReqFinish = false;
      ConnectionRequest conn = new ConnectionRequest(CONNECTION_TYPE.GET_GACHA, true);
      conn.postAction = POST_ACTION_TYPE.CALLBACK;
      conn.postTarget = this.transform;
      Singleton<NetManager>.Instance.RequestConnection(conn);
    }
    yield return new WaitUntil(() => this.mIsReqFinish);

    // The list is still empty after the request, so there is nothing to show.
    if (DB.mGachaData == null || DB.mGachaData.Length <= 0) {
      //ホームに戻る
      Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
      yield break;
    }

    //表示するガチャを選択状態にしておく
    this.mSelectGachaIndex = 0;
    this.mSelectGacha = DB.mGachaData[this.mSelectGachaIndex];

    //ガチャ画像を表示する
    m_GachaChikinsObj.InitCreateChikins();

    //複数チケットを持っていないかチェックする
    this.mPonTicketItem = DB.mItemData.FirstOrDefault(x => x.useCategory == GameClass.eItemUseCategory.GachaTicket);


    yield break;
  }

  //StateChangeAnimationで呼ばれる処理
  public IEnumerator Init() {
    // Only the first call leaves None; later calls keep whatever state is current.
    if (m_eState == eState.None) {
      m_eState = eState.Standby;
    }
    //専用プレミアムガチャなら演出を見たかチェックする
    for (int i = 0; i < DB.mGachaData.Length; i++) {
      // Selects the first GOLD_EGG_ONLY gacha whose nextMovieTime has passed and switches to
      // MoviePopup, which OnEndFadeIn turns into the lucky-chance popup.
      if (DB.mGachaData[i].gachaType == eGatchaType.GOLD_EGG_ONLY) {
        //今日見ているかチェック
        if (DB.mGachaData[i].nextMovieTime <= TimeManager.serverTime) {
          //未視聴
          this.mSelectGachaIndex = i;
          this.mSelectGacha = DB.mGachaData[i];
          m_eState = eState.MoviePopup;
          break;
        }
      }
    }

    mGachaUi.Init(this);
    
    //ヘッダー表示
    Singleton<GameManager>.Instance.GetHeader().Open();
    // フッター 強制的に表示
    BannerManager.Instance.SetFooterBannerActive(true);

    yield break;
  }

  //フェードイン終了後の処理
  public void OnEndFadeIn() {
    // Shows the lucky-chance popup only when Init picked a gold-egg gacha whose movie time has
    // come.
    if (m_eState == eState.MoviePopup) {
      CheckLuckyChance();
    }
  }

  private void OnNetworkCallback() {
    this.mIsReqFinish = true;
  }

  /// <summary>
  /// チャンス入ったかなポップアップをチェックして、表示したり
  /// </summary>
  public void CheckLuckyChance() {
    PopupQueHander handler = new PopupQueHander();
    // The first action draws a free single with the movie flag set. The second dismisses the popup
    // and returns to Standby.
    var popup = PopupManager.Instance.Open<Popup_LuckyChance>(
      new Action(() => {
        //ガチャ

        //popupを閉じる
        PopupManager.Instance.Close(handler);

        // Cleared before the coroutine starts so that the draw buttons are ignored from this point
        // on.
        this.mIsReqFinish = false;

        //動画を見たってことでフラグをとる
        StartCoroutine(this.ReqDrawGacha(false, 0, true));
      }),
      new Action(() => {
        //放置
        //popupを閉じる
        PopupManager.Instance.Close(handler);

        // Leaves MoviePopup so that the normal Standby buttons work again.
        m_eState = eState.Standby;
      }), true);

    handler.OverrideQue(popup);
  }

  /// <summary>
  /// Switches between the draw effect view (true) and the normal selection screen (false), toggling
  /// the header, UI objects, character display and footer banner in opposite directions.
  /// </summary>
  private void SetGachaEffect_SetActive(bool is_enable) {
    if (is_enable) {
      // GOLD_EGG_ONLY uses mNormalChikin and every other gacha type uses mBrownChikin.
      mGachaEffect_ChikinBody.sprite = (this.mSelectGacha.gachaType == eGatchaType.GOLD_EGG_ONLY ? mNormalChikin : mBrownChikin);
    }

    mGachaEffect.SetActive(is_enable);
    mGachaUi.SetActiveUiObj(!is_enable, !is_enable);
    m_GachaChikinsObj.gameObject.SetActive(!is_enable);

    if (is_enable) {
      Singleton<GameManager>.Instance.GetHeader().Close();
    } else {
      Singleton<GameManager>.Instance.GetHeader().Open();
      // Refreshes the header and UI on the way back, so balances changed by the draw are shown.
      Singleton<GameManager>.Instance.GetHeader().SetHeaderUserParam();

      mGachaUi.UpdateUi();
    }

    BannerManager.Instance.SetFooterBannerActive(!is_enable);
  }

  /// <summary>
  /// Validates the event and the balance, sends DRAW_GACHA, waits for mIsReqFinish, stores the
  /// results and starts the effect. A positive ticket_id or is_movie_ad skips the gold-egg balance
  /// check.
  /// </summary>
  private IEnumerator ReqDrawGacha(bool is_multiple, int ticket_id, bool is_movie_ad) {
    s_window_text.Record window_txt = null;

    // The selected gacha's event has ended, so the popup restarts the game instead of drawing.
    if (!EventCalendar.IsEnableEvent(this.mSelectGacha.eventId)) {
      //このガチャ無くなっているので、戻す
      //エラー文言
      window_txt = StaticTextLoader.GetWindowText("DataUpdate");

      //OKのみ   OKボタン押したら、戻す
      PopupManager.Instance.CreateCommonPopup(
          window_txt,
          Popup_Common.eButtonType.OkOnly,
          () => {
            Singleton<GameManager>.Instance.ReStart(false);
          });

      yield break;
    }
    switch (this.mSelectGacha.gachaType) {
      case eGatchaType.GOLD_EGG_ONLY:
        // Compares against multiplePrice or singlePrice. For example, with multiplePrice 50 and
        // gold_egg_sum 40, a multi draw shows GoldEggShortage.
        if (!is_movie_ad && ticket_id <= 0) {
          double cost = is_multiple ? this.mSelectGacha.multiplePrice : this.mSelectGacha.singlePrice;
          if (DB.mUser.gold_egg_sum < cost) {
            window_txt = StaticTextLoader.GetWindowText("GoldEggShortage");
          }
        }
        break;
      // The GP price grows with today's count: singlePrice 100 and toDayGpDrawCount 2 require at
      // least 300 GP.
      case eGatchaType.GP_ONLY: {
          //GPがなかった場合は即リターンっしょ
          if (DB.mUser.gp < (this.mSelectGacha.singlePrice * (this.mSelectGacha.toDayGpDrawCount + 1))) {
            window_txt = StaticTextLoader.GetWindowText("GpShortage");
          }
        }
        break;
    }

    // Any shortage stops the draw here. For gold eggs, the OK button opens the gold egg shop.
    if (window_txt != null) {
      SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
      //表示用データがあるならエラー表示
      PopupManager.Instance.CreateCommonPopup(
          window_txt,
          (this.mSelectGacha.gachaType == eGatchaType.GOLD_EGG_ONLY ? Popup_Common.eButtonType.OkCancel : Popup_Common.eButtonType.OkOnly),
          () => {
            if (this.mSelectGacha.gachaType == eGatchaType.GOLD_EGG_ONLY) {
              PopupManager.Instance.Open<Popup_Shop_Goldegg>();
            }
          });
      yield break;
    }

    SoundManager.PlaySe(SoundManager.SE_IDS.SE_TAMAGOPON_START);

    m_eState = eState.Draw;
    // Clears the previous draw so that stale results cannot be read before the response arrives.
    DB.mAssetData = null;
    this.mGachaResultAsset = null;
    this.mResulIndex = 0;
    this.mIsGachaResultMultiple = is_multiple;

    Singleton<GameManager>.Instance.GetHeader().Close();

    //ガチャ引くのをリクエストする↓↓↓
    this.mIsReqFinish = false;

    //API通信
    ConnectionRequest conn = new ConnectionRequest(CONNECTION_TYPE.DRAW_GACHA, true);
    conn.postAction = POST_ACTION_TYPE.CALLBACK;
    conn.postTarget = this.transform;
    // The request inputs go in this order: gachaId, serverTime, today's GP draw count, the multi
    // flag (1 or 0), ticket_id, and the movie flag (1 or 0).
    conn.input.Add(this.mSelectGacha.gachaId);
    conn.input.Add(TimeManager.serverTime);
    //今日引いたGP限定ガチャの回数
    conn.input.Add(this.mSelectGacha.toDayGpDrawCount);
    //複数抽選なら1
    conn.input.Add(is_multiple ? 1 : 0);
    //抽選券を使ったかどうか
    conn.input.Add(ticket_id);
    //プレミアム限定の動画を見たかどうか
    conn.input.Add(is_movie_ad ? 1 : 0);

    Singleton<NetManager>.Instance.RequestConnection(conn);
    yield return new WaitUntil(() => this.mIsReqFinish);



    // Takes the results that the request left in DB.mAssetData.
    this.mGachaResultAsset = DB.mAssetData;

    // 現在見してるガチャIDが変わってしまってるとダメ
    this.mSelectGacha = DB.mGachaData[this.mSelectGachaIndex];

    //演出だす前にガチャ結果セットしておく
    if (this.mIsGachaResultMultiple) {
      // A fresh list collects the spawned icons so that OnPressGachaEffectFinish can destroy them.
      this.mGachaResultIcons = new List<GameObject>();
      //アイコンだす
      for (int i = 0; i < this.mGachaResultAsset.Length; i++) {
        this.CreateMultipleIcon(i, this.mGachaResultAsset[i]);
      }
    } else {
      //複数じゃないなら職業キャラのスプライト読み込み
      if (this.mGachaResultAsset.Length > 0 && this.mGachaResultAsset[0].type == eAssetType.Job) {
        // Preloads the job sprite for a single job result, so it is ready for the result popup.
        StaticResourcePool.GetAsync_JobSprite(this.mGachaResultAsset[0].id, null);
      }
    }
    // Egg colours are set before the effect starts, so the effect eggs already show them.
    SetEggColor();

    //演出開始
    SetGachaEffect_SetActive(true);

    yield break;
  }


  /// <summary>
  /// Polls each frame: in Standby it refreshes the ticket UI, and during the effect and results it
  /// advances the state from animator progress.
  /// </summary>
  private void Update() {
    switch (m_eState) {
      case eState.Standby: {
          //アイテム値更新
          if (this.mSelectGacha.gachaType == eGatchaType.GOLD_EGG_ONLY && mPonTicketItem != null) {
            // Sets the flag on the frame a popup appears. On the first frame with no popup, it
            // clears the flag and refreshes the UI once.
            if (PopupManager.Instance.GetCurrent() != null && !mIsEnablePop) {
              mIsEnablePop = true;
            } else if (PopupManager.Instance.GetCurrent() == null && mIsEnablePop) {
              mIsEnablePop = false;
              mGachaUi.UpdateUi();
            }
          }
        }
        break;
      case eState.Effect: {
          //演出終了
          if (this.mGachaEffectAnim.GetCurrentAnimatorStateInfo(0).IsName("GachaEffect_10shot_01") || this.mGachaEffectAnim.GetCurrentAnimatorStateInfo(0).IsName("GachaEffect_Single_01")) {
            // normalizedTime above 1.1 means the effect clip has played a little past one full
            // loop.
            if (this.mGachaEffectAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.1f) {
              //結果出す
              if (this.mIsGachaResultMultiple) {
                mGachaUi.SetActiveGachaResult(true);
                m_eState = eState.ResultAnim;
              } else {
                // A single result opens one popup, and closing it calls GachaResultNext.
                GetPopupOpenner.Open(mGachaResultAsset[mResulIndex], () => {
                  GachaResultNext();
                });
                m_eState = eState.ResultPop;
              }
            }
          }
        }
        break;
      case eState.ResultAnim: {
          // The trigger fires only if this egg is not already in its open state; the next frame
          // waits for it to finish.
          if (!mGachaResultEgg[mResulIndex].GetCurrentAnimatorStateInfo(0).IsName("Gacha10Result_Egg_Open")) {
            mGachaResultEgg[mResulIndex].SetTrigger("Gacha10Result_Egg_Open");
          }

          m_eState = eState.ResultAnimWait;
        }
        break;
      case eState.ResultAnimWait: {
          // While the egg still reports Wait, the trigger has not taken effect yet, so progress is
          // not checked.
          if (mGachaResultEgg[mResulIndex].GetCurrentAnimatorStateInfo(0).IsName("Wait")) {
            break;
          }

          //モーション終了
          if (mGachaResultEgg[mResulIndex].GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f) {
            //新キャラの表示だし
            if (mGachaResultAsset[mResulIndex].type == eAssetType.Job) {
              // Job results get a popup before advancing; any other result type moves straight to
              // the next egg.
              GetPopupOpenner.Open(mGachaResultAsset[mResulIndex], () => {
                GachaResultNext();
              });

              m_eState = eState.ResultPop;
            } else {
              //次の抽選へ
              GachaResultNext();
            }
          }
        }
        break;
    }
  }

  /// <summary>
  /// Advances to the next result. With 10 results, the step from index 9 to 10 ends the multi
  /// reveal and shows the finish object; a single draw finishes at once.
  /// </summary>
  public void GachaResultNext() {
    //次の抽選結果へ
    mResulIndex++;

    //複数抽選の場合は、10連回したら抜ける
    if (this.mIsGachaResultMultiple && mResulIndex < mGachaResultAsset.Length) {
      m_eState = eState.ResultAnim;
    } else {
      if (this.mIsGachaResultMultiple) {
        mGachaResultFinish.SetActive(true);
        m_eState = eState.ResultFinish;
      } else {
        // The state is set first so that the ResultFinish guard in OnPressGachaEffectFinish lets
        // the call through.
        m_eState = eState.ResultFinish;
        //終了処理
        OnPressGachaEffectFinish();
      }
    }
  }


  /// <summary>
  /// 複数結果出力時のアイコン表示
  /// </summary>
  /// <param name="index"></param>
  /// <param name="_asset_data"></param>
  private void CreateMultipleIcon(int index, UserData.AssetData _asset_data) {
    // Hides the finish object while a new set of eggs is prepared.
    mGachaResultFinish.SetActive(false);

    // Looks up the icon parent and rainbow light under this egg's animator object; a missing
    // rainbow is skipped in the callbacks.
    Transform parent = mGachaResultEgg[index].transform.Find("IconAttach");
    Transform ts_rainbow = mGachaResultEgg[index].transform.Find("Light_Rainbow/Light_Rainbow_Image");

    switch (_asset_data.type) {
      //アイテムの場合
      case eAssetType.Money:
      case eAssetType.GoldEgg:
      case eAssetType.Item:
      case eAssetType.SilverEgg:
      {
          // Loads asynchronously, so each icon is added to mGachaResultIcons when its own load
          // completes. Item results hide the rainbow light.
          StaticResourcePool.GetAsync_UiIconObject(
            StaticResourcePool.eIconResourceType.IconItem,
            (asset) => {
              //アイテムIDの変換
              _asset_data.id = Constants.GetSystemItemId(_asset_data.type, _asset_data.id);
              UIIcon.IconItem item_view = GameObject.Instantiate(asset, parent).GetComponent<UIIcon.IconItem>();
              this.mGachaResultIcons.Add(item_view.gameObject);
              StartCoroutine(item_view.InitIcon(new UIIcon.IconItem.IconItemData() { itemId = _asset_data.id, itemCount = _asset_data.num }));
              item_view.SetActiveMask(false);
              item_view.SetEnableButton(false);
              item_view.gameObject.SetActive(true);

              if (ts_rainbow != null) {
                ts_rainbow.gameObject.SetActive(false);
              }
            }
          );
        }
        break;
      case eAssetType.Job: {
          //キャラのスプライトは複数の場合は先に落とす↓
          //キャラのスプライト落とし
          StaticResourcePool.GetAsync_JobSprite(_asset_data.id, null);

          // Job results show the rainbow light and a New badge when newLevel is 0.
          StaticResourcePool.GetAsync_UiIconObject(
            StaticResourcePool.eIconResourceType.IconJob,
            (asset) => {
              GameData.JobUnitData unit = DB.GetJobUnitData(_asset_data.id);

              UIIcon.IconJob job_view = GameObject.Instantiate(asset, parent).GetComponent<UIIcon.IconJob>();
              this.mGachaResultIcons.Add(job_view.gameObject);
              StartCoroutine(job_view.InitIcon(new UIIcon.IconJob.IconJobData() { jobId = _asset_data.id, job_data = unit }));
              job_view.SetEnableButton(false);
              job_view.SetEnableFontNew(_asset_data.newLevel == 0);
              job_view.gameObject.SetActive(true);

              if (ts_rainbow != null) {
                ts_rainbow.gameObject.SetActive(true);
              }
            }
          );
        }
        break;
    }
  }

  /// <summary>
  /// Each result defaults to colour 1 when its type is unmatched or no text record is found.
  /// </summary>
  private void SetEggColor() {
    for (int i = 0; i < mGachaResultAsset.Length; i++) {
      int egg_color = 1;
      switch (mGachaResultAsset[i].type) {
        //アイテムの場合
        case eAssetType.Money:
        case eAssetType.GoldEgg:
        case eAssetType.Item:
        case eAssetType.SilverEgg: {
            s_item_text.Record data = StaticTextLoader.GetItemText(Constants.GetSystemItemId(mGachaResultAsset[i].type, mGachaResultAsset[i].id));
            if (data != null) {
              egg_color = data.egg_color;
            }
          }
          break;
        case eAssetType.Job: {
            s_job_text.Record data = StaticTextLoader.GetJobText(mGachaResultAsset[i].id);
            if (data != null) {
              egg_color = data.egg_color;
            }
          }
          break;
      }

      // Colours are applied only where a setter exists at the same index, so shorter lists are
      // tolerated.
      if (mEggColorEffect.Count > i && mEggColorEffect[i] != null) {
        mEggColorEffect[i].SetEggColor(egg_color);
      }
      if (mEggColorResult.Count > i && mEggColorResult[i] != null) {
        mEggColorResult[i].SetEggColor(egg_color);
      }
    }
  }
    
    

  /// <summary>
  /// Moving left from index 0 wraps to the last gacha, and moving right from the last wraps to 0.
  /// The state stays RotationGacha until the rotation animation calls OnFinishGachaChange.
  /// </summary>
  public void OnPressGachaRotationLeft() {
    if (m_eState != eState.Standby) { return; }
    m_eState = eState.RotationGacha;

    //ガチャの選択切替
    this.mSelectGachaIndex--;
    if (this.mSelectGachaIndex < 0) {
      this.mSelectGachaIndex = DB.mGachaData.Length - 1;
    }
    this.mSelectGacha = DB.mGachaData[this.mSelectGachaIndex];

    //消す
    mGachaUi.SetActiveUiObj(false, true);


    //回転
    m_GachaChikinsObj.UpdatePosLeft(this.OnFinishGachaChange);

    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
  }
  public void OnPressGachaRotationRight() {
    if (m_eState != eState.Standby) { return; }
    m_eState = eState.RotationGacha;

    //ガチャの選択切替
    this.mSelectGachaIndex++;
    if (this.mSelectGachaIndex >= DB.mGachaData.Length) {
      this.mSelectGachaIndex = 0;
    }
    this.mSelectGacha = DB.mGachaData[this.mSelectGachaIndex];

    //消す
    mGachaUi.SetActiveUiObj(false, true);

    //回転
    m_GachaChikinsObj.UpdatePosRight(this.OnFinishGachaChange);

    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
  }

  /// <summary>
  /// Completion callback for the rotation animation; it redraws the UI for the new selection and
  /// re-enables input.
  /// </summary>
  private void OnFinishGachaChange() {
    mGachaUi.UpdateUi();

    m_eState = eState.Standby;
  }

  /// <summary>
  /// 壱連ボタン押下
  /// </summary>
  public void OnPressDrawSingle() {
    // Ignored while any request is still pending.
    if (!mIsReqFinish) {
      return;
    }

    //ガチャ抽選中なら現状きかない
    if (m_eState != eState.Standby) { return; }

    //GP限定ガチャは1日の上限回数に達していたら引けない
    if (this.mSelectGacha.gachaType == eGatchaType.GP_ONLY &&
      this.mSelectGacha.toDayGpDrawCount >= this.mSelectGacha.oneDayGpDrawMax) {
      return;
    }

    //ガチャ抽選
    StartCoroutine(this.ReqDrawGacha(false, mGachaUi.GetIsEnableSingleticket, false));
  }

  /// <summary>
  /// 十連ボタン押下
  /// </summary>
  public void OnPressDrawMultiple() {
    if (!mIsReqFinish) {
      return;
    }

    //ガチャ抽選中なら現状きかない
    if (m_eState != eState.Standby) { return; }

    //GP限定ガチャは十連不可
    if (this.mSelectGacha.gachaType == eGatchaType.GP_ONLY) {
      // GP-only gachas have no multi draw.
      return;
    }

    //ガチャ抽選
    StartCoroutine(this.ReqDrawGacha(true, mGachaUi.GetIsEnableMultipeTicket, false));
  }
  
  /// <summary>
  /// ガチャ演出タップでエフェクト開始
  /// </summary>
  public void OnPressGachaEffectTap() {
    // A tap only starts the effect while waiting in Draw; the trigger name matches the clip that
    // Update and the skip handler poll.
    if (m_eState != eState.Draw) {
      return;
    }

    if (this.mIsGachaResultMultiple) {
      this.mGachaEffectAnim.SetTrigger("GachaEffect_10shot_01");
    } else {
      this.mGachaEffectAnim.SetTrigger("GachaEffect_Single_01");
    }

    m_eState = eState.Effect;
  }

  /// <summary>
  /// ガチャ演出スキップでオブジェクト表示
  /// </summary>
  public void OnPressGachaEffectSkip() {
    // Acts only while one of the two effect clips is playing. It jumps straight to the results the
    // same way Update does and hides the effect object.
    SoundManager.StopSeAll();
    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

    if (this.mGachaEffectAnim.GetCurrentAnimatorStateInfo(0).IsName("GachaEffect_10shot_01") || this.mGachaEffectAnim.GetCurrentAnimatorStateInfo(0).IsName("GachaEffect_Single_01")) {
      //結果出す
      if (this.mIsGachaResultMultiple) {
        mGachaUi.SetActiveGachaResult(true);
        m_eState = eState.ResultAnim;
      } else {
        GetPopupOpenner.Open(mGachaResultAsset[mResulIndex], () => {
          GachaResultNext();
        });
        m_eState = eState.ResultPop;
      }

      mGachaEffect.SetActive(false);
    }
  }

  public void OnPressMultipleGachaFinish() {
    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    // Relies on the ResultFinish guard below, so it does nothing before the multi reveal ends.
    OnPressGachaEffectFinish();
  }

  /// <summary>
  /// 演出終了時、
  /// </summary>
  public void OnPressGachaEffectFinish() {
    // Only the end of a reveal may close the effect view.
    if (m_eState != eState.ResultFinish) {
      return;
    }

    m_eState = eState.Standby;

    SetGachaEffect_SetActive(false);
    mGachaUi.SetActiveGachaResult(false);

    m_eState = eState.Standby;

    // Destroys the spawned icons, skipping any already gone, and drops the list so the next multi
    // draw starts empty.
    if (this.mGachaResultIcons != null) {
      for (int i = 0; i < this.mGachaResultIcons.Count; i++) {
        if (this.mGachaResultIcons[i] == null) { continue; }
        Destroy(this.mGachaResultIcons[i]);
      }
      this.mGachaResultIcons = null;
    }
    // Clears both references to the results so a later read cannot pick up old data.
    DB.mAssetData = null;
    this.mGachaResultAsset = null;
  }

  /// <summary>
  /// Opens the offer wall only in Standby, only when ad settings enable it, and only when it is
  /// ready.
  /// </summary>
  public void OnPressGetGoldEgg() {
    if (m_eState != eState.Standby) { return; }
    // OfferWall非表示
    if (DB.mAdSetting == null || !DB.mAdSetting.isOfferWallTapjoy) {
      return;
    }
    if (!TapJoyHelper.IsOfferWallReady(0)) {
      return;
    }

    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

    // OfferWall is entered only when play starts, and either callback returns to Standby.
    if (TapJoyHelper.OfferWallPlay(0, (_skipped) => {
        m_eState = eState.Standby;
      },
      (_is_pause_ad) => {
        m_eState = eState.Standby;
      })
    ) {
      m_eState = eState.OfferWall;
    }
  }

  public void OnPressGachaDetail() {
    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    // The selected gachaId is appended to the configured URL; with an empty URL nothing opens.
    string url = StaticTextLoader.GetCommonText("GachaDetailURL");
    if (!string.IsNullOrEmpty(url)) {
      BannerManager.Instance.SetFooterBannerActive(false);
      // WebView Open
      WebViewTagCallBackReceiver callback = new WebViewTagCallBackReceiver();
      Action<string> finish_close_event = (string _s) => {
        BannerManager.Instance.SetFooterBannerActive(true);
      };
      callback.SetCallBack(WebViewTagCallBackReceiver.eCallBackType.Close, finish_close_event);
      callback.SetCallBack(WebViewTagCallBackReceiver.eCallBackType.Accept, finish_close_event);
      callback.SetCallBack(WebViewTagCallBackReceiver.eCallBackType.Refuse, finish_close_event);

      PopupManager.Instance.Open<Popup_FullScreenWeb>(url + mSelectGacha.gachaId, callback);
    }
  }

  public void OnPressHomeBack() {
    if (m_eState != eState.Standby) { return; }

    // None blocks the other Standby-only handlers while the scene changes.
    m_eState = eState.None;
    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);


    //プレイ中のステージから来ていたら、ステージに戻る
    if (DB.IsStagePlaying && Singleton<SceneManager>.Instance.PrevScene == SceneManager.eScene.MainGame) {
      // Returns to the stage only when a stage is in progress and the previous scene was MainGame.
      Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.MainGame);
    } else {
      Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
    }

  }
  
  //アンドロイドの戻るボタン
  public bool OnPushBackButton() {
    // Acts only in Standby, which leaves the scene like OnPressHomeBack, and in ResultFinish,
    // which closes the results. It always returns false.
    switch (m_eState) {
      case eState.Standby:
        if (DB.IsStagePlaying && Singleton<SceneManager>.Instance.PrevScene == SceneManager.eScene.MainGame) {
          Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.MainGame);
        } else {
          Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
        }
        break;
      case eState.ResultFinish:
        this.OnPressGachaEffectFinish();
        break;
    }

    return false;
  }

}
