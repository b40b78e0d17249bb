using System;
using System.Collections.Generic;
using System.Diagnostics;


/// <summary>
/// ラップタイム計測ストップウォッチ
/// </summary>
public class LapStopWatch
{
	/// ラップ時間記録リスト
	List<long> m_lapMs = new List<long>();
	/// 合計時間(直前のラップ記録時からの経過時間は含まない)
	long m_prevTotalMs = 0;
	// 直近保存前ラップ時間
	long currentSavedLapMs = 0;
	Stopwatch m_stopwatch = new Stopwatch();

	public LapStopWatch() {}


	/// リプレイラップタイム
	public int LapDataLength { get { return m_lapMs.Count; } }


	/// <summary>
	/// 直近保存前ラップ
	/// </summary>
	/// <value>The current saved lap ms.</value>
	public long CurrentSavedLapMs
	{
		get { return this.currentSavedLapMs; }
		private set { this.currentSavedLapMs = value; }
	}


	/// <summary>
	/// 直近ラップタイム
	/// 最後に Lap が呼ばれたときの経過時間
	/// </summary>
	public long CurrentLapMs { get { return GetLap( LapDataLength - 1 ); } }



	/// <summary>
	/// 直近の経過時間
	/// 最新ラップが呼ばれてからの時間を返す
	/// CurrentLap より低精度でリアルタイムな値に
	/// </summary>
	public long CurrentElapsed
	{
		get
		{
			return this.m_stopwatch.ElapsedMilliseconds - m_prevTotalMs;
		}
	}



	/// <summary>
	/// 合計時間
	/// 最後に Lap または Stop が呼ばれたときの経過時間
	/// </summary>
	public long TotalMs { get { return m_stopwatch.ElapsedMilliseconds; } }


	/// <summary>
	/// 計測スタート
	/// </summary>
	public void Start()
	{
		m_stopwatch.Start();
	}


	/// <summary>
	/// 計測ストップ
	/// </summary>
	public void Stop()
	{
		m_stopwatch.Stop();
	}


	/// <summary>
	/// ラップストップウォッチリセット
	/// </summary>
	public void Reset()
	{
		m_lapMs.Clear();
		m_prevTotalMs = 0;
		CurrentSavedLapMs = 0;
		m_stopwatch.Reset();
	}


	/// <summary>
	/// ラップ時間記録
	/// 計測開始時記録直後にも呼ぶ
	/// </summary>
	public long Lap()
	{
		long total = m_stopwatch.ElapsedMilliseconds;
		CurrentSavedLapMs = total - m_prevTotalMs;	// ラップタイム計算
		m_lapMs.Add( CurrentSavedLapMs );
		m_prevTotalMs = total;
		return CurrentLapMs;
	}


	/// <summary>
	/// ラップタイム取得
	/// </summary>
	/// <returns>The lap.</returns>
	/// <param name="_index">Index ラップ 0~</param>
	public long GetLap( int _index )
	{
		if( ((_index) < ( 0 ) || m_lapMs.Count <= (_index)) == true )
		{
			return -1;
		}

		return m_lapMs[_index];
	}


	/// <summary>
	/// フォーマット済み文字列取得
	/// 渡したフォーマットは今取ってるラップと全体の二つの情報だけが返ってくる
	/// </summary>
	/// <returns>The formatted string.</returns>
	/// <param name="_format">Format.</param>
	public string ResultLapStrByFormat( string _format )
	{
		string format = _format ?? string.Empty;
		format = _format + "  合計ms :{1}";
		return string.Format( format, CurrentLapMs, TotalMs );
	}
}
