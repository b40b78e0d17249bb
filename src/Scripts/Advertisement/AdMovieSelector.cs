/*
 * Chooses one of up to three video ad networks by a weighted random draw over the rates in
 * DB.mAdSetting. The others follow in falling rate order. Play walks that list and passes each
 * name to PlayWith, stopping at the first network that starts playing. PlayWith initialises the
 * network's helper when needed and plays only if that helper reports an ad ready for the zone. An
 * exception from one network is logged and counted as not played, so the next network is still
 * tried.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 動画広告の振り分け
/// 広告設定 (DB.mAdSetting) の再生割合で Nend・maio・Tapjoy から抽選し、
/// 再生できなければ残りを割合の大きい順に試す
/// </summary>
public static class AdMovieSelector
{
	/// <summary>
	/// ゾーン（各ヘルパーのゾーン番号）
	/// </summary>
	public enum eZone
	{
		TestMovie = 0,
	}

	/// <summary>
	/// 視聴完了時 (スキップされたならtrue)
	/// </summary>
	public delegate void OnAdFinishDelegate(bool isSkipped);

	/// <summary>
	/// 視聴中止時
	/// </summary>
	public delegate void OnAdPauseDelegate(bool isPaused);

	//広告判別用文字列
	private const string AD_NAME_NEND = "Nend";
	private const string AD_NAME_MAIO = "Maio";
	private const string AD_NAME_TAPJOY = "Tapjoy";

	/// <summary>
	/// 動画広告を再生する
	/// </summary>
	/// <returns>いずれかの広告の再生を始めたら true</returns>
	public static bool Play(eZone zone, OnAdFinishDelegate onFinish = null, OnAdPauseDelegate onPause = null)
	{
		int zoneNo = (int)zone;

		foreach (string ad_name in GetSelectList())
		{
			bool is_play = false;
			try
			{
				is_play = PlayWith(ad_name, zoneNo, onFinish, onPause);
			}
			catch (System.Exception e)
			{
				//例外出てもキルしたくないのでcatchする
				Debug.LogWarning("AdMovieSelector/Play " + ad_name + " : " + e.Message);
			}

			if (is_play)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 試す順に広告を並べる（先頭は重み抽選の当たり、残りは重みの降順）
	/// </summary>
	private static List<string> GetSelectList()
	{
		//割合を格納
		List<KeyValuePair<string, int>> _rateList = new List<KeyValuePair<string, int>>();
		// If the setting is null or every rate is zero or below, the list stays empty, so no
		// network is tried and Play returns false.
		if (DB.mAdSetting != null)
		{
			if (DB.mAdSetting.movieRateNend > 0)
			{
				_rateList.Add(new KeyValuePair<string, int>(AD_NAME_NEND, DB.mAdSetting.movieRateNend));
			}
			if (DB.mAdSetting.movieRateMaio > 0)
			{
				_rateList.Add(new KeyValuePair<string, int>(AD_NAME_MAIO, DB.mAdSetting.movieRateMaio));
			}
			if (DB.mAdSetting.movieRateTapjoy > 0)
			{
				_rateList.Add(new KeyValuePair<string, int>(AD_NAME_TAPJOY, DB.mAdSetting.movieRateTapjoy));
			}
		}

		// 値の強い順に並び替え
		_rateList.Sort((a, b) => b.Value - a.Value);

		// 重みの合算を取得
		int _sum = 0;
		_rateList.ForEach(obj => _sum += obj.Value);

		//重み抽選
		string _selectKey = null;
		// Example with Nend 50, Maio 30 and Tapjoy 20: the sum is 100. If rand is 65, it is not
		// below 50, so it becomes 15; 15 is below 30, so Maio wins. The order tried is then Maio,
		// Nend, Tapjoy.
		int rand = Random.Range(0, _sum);
		foreach (var rate in _rateList)
		{
			if (rand < rate.Value)
			{
				// 選抜確定
				_selectKey = rate.Key;
				break;
			}
			rand -= rate.Value;
		}

		//選抜されるキー順に格納するリスト生成
		List<string> selectList = new List<string>();

		//当たり確保
		if (_selectKey != null)
		{
			selectList.Add(_selectKey);
			// Removes the winner so it is not tried a second time in the descending tail.
			_rateList.RemoveAll(obj => obj.Key == _selectKey);
		}

		//残りは重みの降順で格納
		_rateList.ForEach(obj => selectList.Add(obj.Key));

		return selectList;
	}

	/// <summary>
	/// 指定の広告で再生する（未初期化なら初期化して、用意ができていれば再生）
	/// </summary>
	private static bool PlayWith(string _adName, int _zoneNo, OnAdFinishDelegate _onFinish, OnAdPauseDelegate _onPause)
	{
		switch (_adName)
		{
		case AD_NAME_NEND:
			if (!NendMovieHelper.Inited)
			{
				NendMovieHelper.Init();
			}
			return NendMovieHelper.IsAdPlayable(_zoneNo) && NendMovieHelper.Play(_zoneNo, _onFinish, _onPause);

		case AD_NAME_MAIO:
			if (!MaioHelper.IsInitialized())
			{
				MaioHelper.Init();
			}
			// Wraps the callbacks in Maio's own delegate types. A null callback stays null instead
			// of becoming a wrapper around nothing.
			return MaioHelper.IsAdPlayable(_zoneNo) && MaioHelper.Play(_zoneNo,
				_onFinish == null ? null : new MaioHelper.OnAdFinishDelegate(_onFinish),
				_onPause == null ? null : new MaioHelper.OnAdPauseDelegate(_onPause));

		case AD_NAME_TAPJOY:
			// Tapjoy はユーザーIDが必要なため初期化はログイン側で行う
			if (!TapJoyHelper.IsInitialized())
			{
				// An uninitialised Tapjoy counts as not played, so Play moves on to the next
				// network.
				return false;
			}
			return TapJoyHelper.IsAdPlayable(_zoneNo) && TapJoyHelper.Play(_zoneNo,
				_onFinish == null ? null : new TapJoyHelper.OnAdFinishDelegate(_onFinish),
				_onPause == null ? null : new TapJoyHelper.OnAdPauseDelegate(_onPause));
		}
		// Any other name counts as not played.
		return false;
	}
}
