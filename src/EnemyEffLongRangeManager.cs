/*
 * Loads enemy long-range effect prefabs from a resource path and keeps one inactive instance per
 * effect name under m_eff_parent. Each instance is indexed by effect name and animation state name
 * so that Play can find it. ReadyEffect starts loads through ResourceManager and tracks each
 * name's progress in shared dictionaries, so requests for the same name from several calls are
 * merged into one load and one instance. Play shows an instance, forwards its attack and circle
 * events to this manager's delegates, and hides it when its animation ends. The timeScale property
 * pushes a speed to active animators, and Clear destroys instances, unloads bundles and resets all
 * tracking state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 敵の遠距離演出を管理するクラス
/// </summary>
public class EnemyEffLongRangeManager : MonoBehaviour
{
	#region フィールド
	/// <summary>
	/// Until the property is set, Play writes this default of 1 to each effect's "timeScale"
	/// animator parameter.
	/// </summary>
	private float m_timeScale = 1.0f;
	#endregion

	#region プロパティ
	/// <summary>
	/// アニメーション時間の倍率を割り当てる/取得
	/// </summary>
	public float timeScale
	{
		get { return m_timeScale; }
		set
		{
			m_timeScale = value;

			// Only animators that are already active receive the value here; inactive pooled
			// effects get it when Play next starts them.
			this.SetTimeScaleToAllEff();

			NullCheckUtil.Execute_Action(this.onChangeEffTimeScale, this.m_timeScale);
		}
	}
	#endregion

	#region デリゲート
	/// <summary>
	/// 敵の攻撃演出のあるフレームで呼ばれるデリゲート
	/// </summary>
	public Action<GameObject, string> onAttack;
	/// <summary>
	/// 敵の円形演出のあるフレームで呼ばれるデリゲート
	/// </summary>
	public Action<GameObject, string> onCircle;

	/// <summary>
	/// アニメーション時間の倍率が変更された際に呼ばれるデリゲート
	/// </summary>
	public Action<float> onChangeEffTimeScale;
	#endregion

	#region インスペクタ情報
	/// <summary>
	/// Parent transform under which every loaded effect is instantiated.
	/// </summary>
	[SerializeField] private Transform m_eff_parent;
	#endregion

	#region 内部データ
	readonly string LONG_RANGE_EFF_AB_PATH = "Prefabs/EnemyLongRangeEff";
	/// <summary>
	/// The effect name fills {0}, so a name "Beam" requests the asset "EnemyLongRangeEff_Beam".
	/// </summary>
	readonly string LONG_RANGE_EFF_AB_NAME_TEMPLATE = "EnemyLongRangeEff_{0}";

	/// <summary>
	/// Pooled instances indexed by effect name, then state name; several state names of one effect
	/// name point at the same instance.
	/// </summary>
	DataBranch<string, EnemyEffLongRange> m_eff_pool_branch = new DataBranch<string, EnemyEffLongRange>();
	/// <summary>
	/// Every load queue started, kept so that Clear can unload each bundle by the path and name it
	/// was requested with.
	/// </summary>
	List<ResourceManager.ResourceLoadQue<EnemyEffLongRange>> m_eff_load_pool = new List<ResourceManager.ResourceLoadQue<EnemyEffLongRange>>();
	/// <summary>
	/// Per effect name, no entry means never requested, a non-null delegate means the load is in
	/// progress, and null means the load has finished; ReadyEffect branches on this three-way
	/// meaning.
	/// </summary>
	Dictionary<string, Action<EnemyEffLongRange>> m_eff_end_load_actions = new Dictionary<string, Action<EnemyEffLongRange>>();
	/// <summary>
	/// Actions from calls that asked for a name while its load was in progress; they run, and are
	/// cleared, when that load finishes.
	/// </summary>
	Dictionary<string, Action> m_eff_end_load_sub_actions = new Dictionary<string, Action>();
	/// <summary>
	/// Maps an effect name to a loaded flag that IsReadied reads; a name is added as false when
	/// first requested and becomes true once its instance exists.
	/// </summary>
	Dictionary<string, bool> m_ready_eff_key_dic = new Dictionary<string, bool>();
	#endregion

	#region public メソッド
	/// <summary>
	/// 使用する敵の遠距離演出をロードする
	/// </summary>
	/// <param name="_data">遠距離演出の情報</param>
	/// <param name="_onEnd">ロードが完了した際に呼ばれる関数</param>
	public void ReadyEffect(
		EnemyLongRangeEffectDataObject _data,
		Action _onEnd
	)
	{
		// A null asset yields an empty list, which reaches the completion check with nothing
		// pending, so _onEnd is called at once.
		var eff_key_value_list = new List<KeyValuePair<string, string>>();
		if(_data != null)
		{
			foreach (var item in _data.Datas)
			{
				eff_key_value_list.Add(new KeyValuePair<string, string>(item.EffectName, item.StateName));
			}
		}
		this.ReadyEffect(eff_key_value_list, _onEnd);
	}

	/// <summary>
	/// 使用する敵の遠距離演出をロードする
	/// </summary>
	/// <param name="_eff_datas">"エフェクト名"と"エフェクト内でのアニメーションステートの名前"のペアのコレクション</param>
	/// <param name="_onEnd">ロードが完了した際に呼ばれる関数</param>
	public void ReadyEffect(
		IEnumerable<KeyValuePair<string, string>> _eff_datas,
		Action _onEnd
	) {

		// 読み取り失敗
		if (_eff_datas == null) { return; }

		// ロード完了後の処理を導線
		Action onEndedLoad = _onEnd;

		// ロードが完了したエフェクトを監視する用の辞書
		Dictionary<string, bool> loaded_check = new Dictionary<string, bool>();

		// loaded_check is local to this call, so _onEnd fires only when every name in this request
		// is loaded, whatever other callers are waiting on.
		foreach(var pair in _eff_datas)
		{
			// キーとステート名
			var key = pair.Key;
			var state_name = pair.Value;

			// 監視用辞書に要素を追加
			if (!loaded_check.ContainsKey(key))
			{
				// A name listed twice with different states gets a single flag; for example,
				// ("A","Shot") and ("A","Burst") both wait on one load of A.
				loaded_check.Add(key, false);
			}
			if (!m_ready_eff_key_dic.ContainsKey(key))
			{
				m_ready_eff_key_dic.Add(key, false);
			}

			// "_key"に相当するプレファブの取得後に実行する処理のリストが既に存在する = "_key"の読込が概ね完了している
			if (m_eff_end_load_actions.ContainsKey(key)) 
			{
				// プレファブを"エフェクト管理"に格納する処理
				Action AddLoadedEffToBranch = CreateAction_AddLoadedEffToBranch(key, state_name);

				// プレファブの取得後に実行する処理が登録されていない = 読込が完了している
				if (m_eff_end_load_actions[key] == null)
				{
					// プレファブを"エフェクト管理"に格納する
					NullCheckUtil.Execute_Action(AddLoadedEffToBranch);

					// 既に"_key"に相当するエフェクトが読込済みの状態にする
					loaded_check[key] = true;
					// The name is already loaded, so the existing instance is registered under
					// this state name right away and counted as done, with no new load.
					m_ready_eff_key_dic[key] = true;

				} else  // プレファブの取得後に実行する処理が登録されている = 読込中
				{
					// 読込が完了するまで"_key"に相当するプレファブの格納を遅らせる
					if (!m_eff_end_load_sub_actions.ContainsKey(key))
					{
						m_eff_end_load_sub_actions.Add(key, null);
					}
					// Deferred until the loading lambda has created the instance, so that
					// CreateAction_AddLoadedEffToBranch can find it.
					m_eff_end_load_sub_actions[key] += () => {
						NullCheckUtil.Execute_Action(AddLoadedEffToBranch);
						// The flag can already be true when this call also started the load,
						// because the loading lambda sets it before running these actions. For
						// ("A","Shot"),("A","Burst") in one call, the first pair starts the load,
						// the second lands here, and only the loading lambda calls _onEnd.
						if (loaded_check[key]) { return; }
						loaded_check[key] = true;
						if (this.IsTargetLoaded(loaded_check))
						{
							NullCheckUtil.Execute_Action(onEndedLoad);
						}
					};
				}

			} else // 初読込である
			{
				// 読込が完了した際の処理リストを設定
				m_eff_end_load_actions.Add(pair.Key, null);
				// This lambda captures this call's loaded_check and _onEnd, so only the first
				// requester of a name completes through it; later requesters complete through sub
				// actions.
				m_eff_end_load_actions[key] += (_asset) => {

					// エフェクトを"エフェクト管理"に格納
					var eff = GameObject.Instantiate(_asset, m_eff_parent);
					// The effect stays hidden until Play activates it.
					eff.gameObject.SetActive(false);
					DataBranchUtil.Add(m_eff_pool_branch, eff, key, state_name);
					
					// 読込が完了した事をチェックリストに登録
					loaded_check[key] = true;
					m_ready_eff_key_dic[key] = true;

					// このエフェクト読込中に読込完了した同一エフェクト名の取得後処理を実行し削除
					if (m_eff_end_load_sub_actions.ContainsKey(key))
					{
						// Set to null after running so that the queued actions run only once.
						NullCheckUtil.Execute_Action(m_eff_end_load_sub_actions[key]);
						m_eff_end_load_sub_actions[key] = null;
					}

					// エフェクトロードに使用したアセットバンドルのロードが終わっていないエフェクトはないか？
					var is_target_loaded = this.IsTargetLoaded(loaded_check);

					// 読込が完了した
					if (is_target_loaded)
					{
						NullCheckUtil.Execute_Action(onEndedLoad);
					}

				};

				// 演出アセットロードの申請に使用するクラスを作成
				var que = new ResourceManager.ResourceLoadQue<EnemyEffLongRange>(
					LONG_RANGE_EFF_AB_PATH,
					string.Format(LONG_RANGE_EFF_AB_NAME_TEMPLATE, key),
					(_asset) => {
						
						// 参照切れチェック:取得後に実行する処理が破棄されている
						if (!m_eff_end_load_actions.ContainsKey(key))
						{ return; }

						// 取得後に実行する処理を実行
						NullCheckUtil.Execute_Action(m_eff_end_load_actions[key], _asset);

						// 取得後に実行する処理を空にする(プレファブの取得後に実行する処理が登録されている -> 読込中のチェックに使用しているため)
						m_eff_end_load_actions[key] = null;
					}
				);
				// The completion callback above does nothing when Clear has emptied
				// m_eff_end_load_actions before the asset arrives; otherwise it sets the entry to
				// null, so later requests treat the name as loaded.
				m_eff_load_pool.Add(que);

				// ロード開始
				Singleton<ResourceManager>.Instance.Load(que);

			}
		}

		// 全ての演出が初読込の場合、それかメモリ上に既に演出が読込込まれている場合、この処理がここまで呼ばれる

		// エフェクトロードに使用したアセットバンドルのロードが終わっていないエフェクトはないか？
		var _is_target_loaded = this.IsTargetLoaded(loaded_check);

		// 読込が完了した
		if (_is_target_loaded)
		{
			// Names still loading are false in loaded_check, so this fires only when the request
			// is empty or every name was already loaded; otherwise a loading lambda or a sub
			// action calls _onEnd later.
			NullCheckUtil.Execute_Action(onEndedLoad);
		}
	}

	/// <summary>
	/// ヘルパーメソッド：演出プレファブを取得後、"board"へ格納する処理を作る
	/// </summary>
	/// <param name="_key">格納に使用するキー</param>
	/// <param name="_state_name">格納に使用するキー</param>
	Action CreateAction_AddLoadedEffToBranch(string _key, string _state_name)
	{
		// These copies are captured so that the returned action still has these values when it
		// runs later.
		var key = _key;
		var state_name = _state_name;
		// Takes the first non-null instance already stored under any state of the key and stores
		// it again under the new state name, so all states of one name share one instance.
		return (() => {
			
			// キーに対応しているエフェクト一覧を取得
			var branch = DataBranchUtil.GetBranchData(m_eff_pool_branch, key);

			// キーに対応するエフェクトのうち、最初に見つかったものを取得
			var eff = branch.branches.FirstOrDefault((_item) => _item.Value.value != null).Value.value;

			// 見つからない場合はエラーログ
			if (eff == null)
			{
				// Reached when the name has no live instance stored; nothing is registered for the
				// state.
				Debug.LogError("ロード完了済みの敵遠距離演出が見つかりません。");
				return;
			}

			// "board"へ格納
			DataBranchUtil.Add(m_eff_pool_branch, eff, key, state_name);
		});
	}

	/// <summary>
	/// 指定遠距離演出がプール済みか調べる
	/// </summary>
	/// <param name="_data"> 遠距離演出の情報</param>
	public bool IsReadied(EnemyLongRangeEffectDataObject _data)
	{
		// A null asset counts as not ready, while an asset with no entries counts as ready.
		if (_data == null)
		{ return false; }

		// Null or Empty：常にTrue
		if (NullCheckUtil.IsNullOrEmpty_Collection(_data.Datas))
		{ return true; }

		// プール済みで無ければfalseを上げて処理を抜ける
		foreach (var eff_key in _data.Datas.Select((_item) => _item.EffectName))
		{
			// Any single name that is not yet loaded makes the whole asset not ready.
			if (!this.IsReadied(eff_key))
			{ return false; }
		}

		// 全て存在した
		return true;
	}
	
	/// <summary>
	/// プール済みのエフェクトがあるか調べる
	/// </summary>
	/// <param name="_key">プール済みのエフェクト名</param>
	public bool IsReadied(string _key)
	{
		// The flags are set true only inside ReadyEffect, once the name's instance exists, and
		// Clear empties them.
		bool is_readied = NullCheckUtil.GetDataFromDictionary(m_ready_eff_key_dic, _key);
		return is_readied;
	}

	/// <summary>
	/// 監視用辞書の全てのエフェクトが読込完了になっているか調べる
	/// </summary>
	/// <param name="loaded_dic">エフェクト名と読込完了フラグの辞書</param>
	bool IsTargetLoaded(Dictionary<string, bool> loaded_dic)
	{
		// エフェクトロードに使用したアセットバンドルのロードが終わっていないエフェクトはないか？
		bool is_target_loaded = true;
		foreach (var item in loaded_dic)
		{
			// An empty dictionary yields true, which is why an empty request completes
			// immediately.
			is_target_loaded &= item.Value;
		}
		return is_target_loaded;
	}

	/// <summary>
	/// ロードされたエフェクトを全て破棄する
	/// </summary>
	public void Clear()
	{
		// ロード時に"EnemyEffLongRangeManager"へ格納した物全てを削除
		foreach (var item in DataBranchUtil.ToList(m_eff_pool_branch))
		{
			// 参照切れチェック
			if (!item.Value)
			{ continue; }

			// 破棄
			GameObject.Destroy(item.Value.gameObject);
		}
		DataBranchUtil.Clear(m_eff_pool_branch);

		// エフェクトがロードに使用したアセットバンドルを全て開放
		foreach (var item in m_eff_load_pool)
		{
			// Each bundle is unloaded with the same path and name that its queue was created with.
			Singleton<ResourceManager>.Instance.UnLoad(item.GetPath(), item.GetName());
		}
		m_eff_load_pool.Clear();
		
		// エフェクトがロードを終えた後に実行したい処理を空に
		m_eff_end_load_actions.Clear();
		// With m_eff_end_load_actions emptied, any load callback still pending returns without
		// instantiating.
		m_eff_end_load_sub_actions.Clear();
		m_ready_eff_key_dic.Clear();
	}

	/// <summary>
	/// エフェクトを再生する
	/// </summary>
	/// <param name="_eff_name">再生したいエフェクトのキー</param>
	/// <param name="_state_name">再生ステートのキー</param>
	public void Play(string _eff_name, string _state_name)
	{
		// 再生に使用するエフェクトを取得
		var eff = DataBranchUtil.Get(m_eff_pool_branch, _eff_name, _state_name);

		// 参照切れチェック
		if (!eff)
		{ return; }

		// 表示し、コールバックを設定
		eff.gameObject.SetActive(true);
		// These assignments replace callbacks from an earlier play, so events reach only this
		// manager's delegates.
		eff.onAttack = this.OnAttack;
		eff.onCircle = this.OnCircle;
		eff.onEndAnimation = (_string) => {
			// The instance stays in the pool; hiding it lets the next Play reuse it.
			eff.gameObject.SetActive(false);
		};

		// エフェクト再生開始
		eff.PlayAnimation(_state_name);
		// Applied on every play because SetTimeScaleToAllEff skips animators that are inactive.
		eff.GetAnimator().SetFloat("timeScale", m_timeScale);
	}


	/// プール済みの遠距離エフェクトを全て停止する
	public void StopAll()
	{
		// プール済みのエフェクトを非表示にし、コールバックを解除
		foreach (var item in DataBranchUtil.ToList(m_eff_pool_branch))
		{
			item.Value.gameObject.SetActive(false);
			// Clearing the callbacks stops a stopped effect from raising attack, circle or end
			// events.
			item.Value.onAttack = null;
			item.Value.onCircle = null;
			item.Value.onEndAnimation = null;
		}
	}
	#endregion

	#region private メソッド
	void OnAttack(GameObject _target, string _str)
	{
		NullCheckUtil.Execute_Action(this.onAttack, _target, _str);
	}
	void OnCircle(GameObject _target, string _str)
	{
		NullCheckUtil.Execute_Action(this.onCircle, _target, _str);
	}

	/// <summary>
	/// プール済みの倍率割り当て対象となっている、Animatorに倍率を割り当てる
	/// </summary>
	void SetTimeScaleToAllEff()
	{
		// プール済みのAnimatorを取得し、有効なものに倍率を割り当て
		foreach (var item in DataBranchUtil.ToList(m_eff_pool_branch))
		{
			// 破棄が終わっている
			if (item.Value == null)
			{
				// Unity's overloaded equality reports destroyed objects as null, so entries whose
				// instance was destroyed are skipped.
				continue;
			}

			var anim = item.Value.GetAnimator();
			if (anim.isActiveAndEnabled)
			{
				anim.SetFloat("timeScale", m_timeScale);
			}
		}
	}
	#endregion
}
