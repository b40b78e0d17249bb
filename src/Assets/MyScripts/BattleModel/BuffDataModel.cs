/*
 * Keeps timed buffs in a pool of reusable BuffData slots. Add fills a free slot with BuffParam
 * entries and returns an integer key. Update must run each frame: it advances every slot's elapsed
 * time and, when a slot reaches its longest param duration, it fires onEndBuff with the key and
 * frees the slot. GetEnableBuffParam picks, among active buffs for one side, the strongest param
 * for one stat, or else a zero-valued param.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// バフをバフデータコンテナ内で使いまわすために、ロジックを提供するモデルクラス.
/// </summary>
public class BuffDataModel
{
	private List<BuffData> m_buffDatas = new List<BuffData>();

	public Action<int> onEndBuff { get; set; }

	private int m_buffKey = 0;

	/// <summary>
	/// バフをセット. 戻り値はセットしたバフにアクセスするためのキー(buffキー)
	/// </summary>
	public int Add(BuffParam[] _params, BuffData.eBuffTarget _target)
	{
		// Key numbering restarts at 1 whenever no buff is active, so a key is unique only while
		// its buff is still running.
		if (!m_buffDatas.Any(_item => _item.isUsing && !_item.isEnded))
		{
			m_buffKey = 0;
		}
		m_buffKey++;
		int key = m_buffKey;

		// A slot is free once its params are null, and the list grows only when every slot is in
		// use.
		BuffData data = m_buffDatas.FirstOrDefault(_item => !_item.isUsing);
		if (data == null)
		{
			data = new BuffData();
			m_buffDatas.Add(data);
		}


		data.buffParams = _params;
		data.buffTarget = _target;
		data.buffKey = key;
		// Resetting elapsed time restarts the slot's lifetime; the buffParams setter has already
		// recomputed maxMs.
		data.timeMs = 0.0f;

		return key;
	}

	public void Clear()
	{
		foreach (var _buffData in m_buffDatas)
		{
			ClearData(_buffData);
		}
		m_buffKey = 0;
	}

	public void Update ()
	{
		float deltaMs = Time.deltaTime * 1000;

		foreach (BuffData _buffData in m_buffDatas)
		{
			// Clamping keeps elapsed time within the lifetime; unused slots have maxMs 0 and stay
			// at 0.
			_buffData.timeMs = Mathf.Clamp(_buffData.timeMs + deltaMs, 0, _buffData.maxMs);

			if (_buffData.isUsing && _buffData.isEnded)
			{
				// The key is reported before ClearData resets it to 0.
				this.onEndBuff.Execute_Action(_buffData.buffKey);
				ClearData(_buffData);
			}
		}
	}

	public BuffData GetBuffData(int _buffKey)
	{
		return m_buffDatas.FirstOrDefault(_item => _item.buffKey == _buffKey);
	}

	/// <summary>
	/// 発動しているバフの中で、最も効果の高い効果を取得し返す
	/// </summary>
	public BuffParam GetEnableBuffParam(BuffData.eBuffTarget _target, BuffParam.eBuffParamTarget _paramTarget)
	{
		var enableParams = m_buffDatas
			.Where(_item => _item.isUsing && !_item.isEnded)
			.Where(_item => _item.buffTarget == _target)
			.Select(_item => _item.GetEnableBuffParams(_paramTarget));

		BuffParam param = EnableBuffCollectionToBuffParam(enableParams);
		if (param == null)
		{
			// With no matching param, a neutral param with value 0 and timeMs 0 is returned
			// instead of null.
			param = new BuffParam(_paramTarget);
		}

		return param;
	}

	private void ClearData(BuffData _targetBuffData)
	{
		_targetBuffData.buffKey = 0;
		_targetBuffData.buffParams = null;
		_targetBuffData.buffTarget = BuffData.eBuffTarget.None;
	}

	private BuffParam EnableBuffCollectionToBuffParam(IEnumerable<IEnumerable<BuffParam>> _enableParams)
	{
		BuffParam resultParam = null;

		foreach (IEnumerable<BuffParam> _params in _enableParams)
		{
			foreach (var param in _params)
			{
				if (resultParam == null)
				{
					resultParam = param;
					continue;
				}

				if (param == null) { continue; }

				// A larger absolute value wins; otherwise the current pick is kept only if its
				// timeMs is larger. For example, a current 0.5 at 3000 ms stays against -0.5 at
				// 2000 ms but gives way to 0.2 at 5000 ms.
				if (Mathf.Abs(resultParam.value) < Mathf.Abs(param.value))
				{
					resultParam = param;
				}
				else if (resultParam.timeMs > param.timeMs) { continue; }
				else { resultParam = param; }
			}
		}
		return resultParam;
	}

	~BuffDataModel()
	{
		this.onEndBuff = null;
		this.m_buffDatas.Clear();
	}
}

/// <summary>
/// バフの単体データクラス
/// </summary>
/// <remarks> BuffDataModelクラスで、使いまわすために利用したい。 </remarks>
public class BuffData
{
	private BuffParam[] m_buffParams;

	private float m_maxMs = 0.0f;

	public enum eBuffTarget
	{
		None = 0,
		Enemy = 1,
		Player = 2,
	}

	public BuffData()
	{

	}

	public BuffData.eBuffTarget buffTarget { get; set; }
	public float timeMs { get; set; }
	public float maxMs { get { return m_maxMs; } }
	public BuffParam[] buffParams
	{
		get { return m_buffParams; }
		set
		{
			m_buffParams = value;

			// A buff lasts as long as its longest param, and an empty array makes Max throw.
			m_maxMs = m_buffParams == null ? 0 : m_buffParams.Max(_item => _item.timeMs);
		}
	}
	public bool isUsing { get { return this.buffParams != null; } }
	public bool isEnded
	{
		get
		{
			if (buffParams == null) { return true; }
			else { return this.timeMs >= maxMs; }
		}
	}
	public int buffKey { get; set; }

	public IEnumerable<BuffParam> GetEnableBuffParams(BuffParam.eBuffParamTarget? _target = null)
	{
		if (m_buffParams == null) { return new BuffParam[0]; }

		// Each param stays in effect until elapsed time passes its own timeMs. With params of 1000
		// and 3000 ms, only the 3000 ms param is returned at 1500 ms.
		IEnumerable<BuffParam> enableParams = m_buffParams.Where(_item => _item.timeMs >= timeMs);

		if (_target != null)
		{
			enableParams = enableParams.Where(_item => _item.buffParamTarget == _target.Value);
		}

		return enableParams;
	}
}

/// <summary>
/// バフをもつモデルクラスが、バフデータコンテナから受け取るバフクラス
/// </summary>
public class BuffParam
{
	// 効果対象
	public enum eBuffParamTarget
	{
		None = 0,
		Hp = 1,
		Atk = 2,
		Def = 3,
		TimeScale = 4, // タイムスケール
	}

	/// <summary>
	/// バフ効果
	/// </summary>
	/// <remarks> 倍率の場合は０～１の数値を渡してください。 </remarks>
	public float value { get; set; }
	public float timeMs { get; set; }
	public eBuffParamTarget buffParamTarget { get; set; }

	/// <summary>
	/// バフによる変更があった時、何列目処理するか(0[下括り] ~ 100[上括り])
	/// </summary>
	public int line { get; set; }

	public BuffParam() {}
	/// <summary>
	/// GetEnableBuffParam returns this neutral fallback when nothing matches.
	/// </summary>
	public BuffParam(eBuffParamTarget _target) { this.value = 0.0f; this.timeMs = 0.0f; this.line = 0; this.buffParamTarget = _target;}
}
