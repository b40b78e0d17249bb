/*
 * Loads character voice clips into SoundManager under string keys, remembers which keys were
 * requested, and reports completion through a callback. Each StartReady* method stores its ids or
 * names in a per-category list. It then calls SoundManager.LoadVoice for every entry, using a key
 * from VoiceIdToKey (or the raw name) and a resource path from VoiceIdToResName or
 * VoiceNameToResName, and finally sets the wait flag. Update must run every frame; once
 * m_waitOnceSec has passed and IsLoaded finds every tracked key loaded, it invokes
 * cb_onReadiedVoices and clears the flag. Play uses the same keys, and UnloadAll releases every
 * tracked key.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクターセリフ用音声データ
/// </summary>
public class SerifVoice
{
	/// <summary>
	/// The member name from ToString is both the key prefix and the folder name in resource paths,
	/// so renaming a member changes every key and path built for that category.
	/// </summary>
	public enum VoiceType
	{
		none = 0,			//マスターボイス
		temp_voice = 1,		//テンポラリボイス
		system_voice = 2,	//バトルセリフ
		scenario_voice = 3,	//シナリオボイス
		skill_voice = 4,	//スキルボイス
		unit_voice = 5,		//ユニットごとのボイス
		job_voice = 6,		//ジョブごと（バランス素体）のボイス
	}
	
	/// <summary>
	/// Invoked from Update when a pending load request completes; when it is null, completion goes
	/// unreported.
	/// </summary>
	public System.Action cb_onReadiedVoices{ get; set;}// セリフのロードが終わったときのコールバック
	
	/// <summary>
	/// Every non-null list below is checked by IsLoaded and released by UnloadAll. The int and
	/// VOICE_IDS lists hold ids that are turned into keys, while the string lists hold the keys
	/// themselves.
	/// </summary>
	List<int>				m_tempVoiceIdsForLoadCheck		= null;
	List<int>				m_unitVoiceIds					= null;
	List<int>				m_jobVoiceIds					= null;
	List<SoundManager.VOICE_IDS>	m_systemVoiceIdsForLoadCheck	= null;
	List<string>			m_scenarioVoiceList				= null;
	List<string>			m_skillVoiceList				= null;
	List<string>			m_unitOtherVoiceList			= null;

	/// <summary>
	/// Gates Update. Each StartReady* clears it first and sets it only after queuing loads.
	/// </summary>
	bool	m_isWaitLoadVoice	= false;
	/// <summary>
	/// Time collected toward the next IsLoaded check. Update wraps it with Mathf.Repeat, so it
	/// stays below m_waitOnceSec between checks.
	/// </summary>
	float	m_sec				= 0.0f;			// セリフの再生待ちの秒数
	float	m_waitOnceSec		= 0.2f;
	
	public const int MAX_TEMP_VOICE_INDEX = 6;

	public void StartReadyTempVoices( List<int> _voiceIds )
	{
		// With a null or empty list the method returns with the flag still false, so no callback
		// fires for this request. The stored list still replaces the earlier one.
		m_isWaitLoadVoice 				= false;
		m_tempVoiceIdsForLoadCheck 		= _voiceIds;
		if( NullCheckUtil.IsNullOrEmpty_Collection<int>( m_tempVoiceIdsForLoadCheck ) )
		{
			return;
		}

		foreach( var num in m_tempVoiceIdsForLoadCheck ) 
		{
			// For id 3 this loads key "temp_voice_3" from VOICE_PATH + "/temp_voice/3".
			SoundManager.LoadVoice( VoiceIdToKey(num, VoiceType.temp_voice), VoiceIdToResName(num, VoiceType.temp_voice) );
		}
		m_isWaitLoadVoice = true;
	}
	
	/// <summary>
	/// With is_local set, resource paths take the local folder form, for example VOICE_PATH +
	/// "/local_system_voice/" + id.
	/// </summary>
	public void StartReadySystemVoices( List<SoundManager.VOICE_IDS> _voiceIds, bool is_local = false )
	{
		m_isWaitLoadVoice 				= false;
		m_systemVoiceIdsForLoadCheck 	= _voiceIds;
		if( NullCheckUtil.IsNullOrEmpty_Collection<SoundManager.VOICE_IDS>( m_systemVoiceIdsForLoadCheck ) )
		{
			return;
		}
		
		foreach (SoundManager.VOICE_IDS num in m_systemVoiceIdsForLoadCheck) 
		{
			// The enum's numeric value serves as the voice id in both the key and the path.
			SoundManager.LoadVoice(VoiceIdToKey((int)num, VoiceType.system_voice), VoiceIdToResName((int)num, VoiceType.system_voice, is_local));
		}
		m_isWaitLoadVoice = true;
	}

	// ゲーム全般で使うであろうボイスの読み込み
	public void StartReadyGeneralSystemVoices()
	{
		m_isWaitLoadVoice = false;
		// 全般
		m_systemVoiceIdsForLoadCheck = new List<SoundManager.VOICE_IDS>(){ 
			SoundManager.VOICE_IDS.VOICE_SYSTEM_MENU,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_HOME1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_HOME2,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_ADVENTURE1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_ADVENTURE2,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_TAMAGOPON1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_TAMAGOPON2,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_SHOP1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_SHOP2,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_TOOL,
			
			SoundManager.VOICE_IDS.VOICE_SYSTEM_TREASURE_HUNT1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_TREASURE_HUNT2,
			
			SoundManager.VOICE_IDS.VOICE_SYSTEM_PARTY1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_PARTY2,
			
			SoundManager.VOICE_IDS.VOICE_SYSTEM_ILLUST1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_ILLUST2,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_SETTING,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_HELP,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_TV,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_INFO,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_PRESENT,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_EVENT,
		};

		foreach (SoundManager.VOICE_IDS num in m_systemVoiceIdsForLoadCheck) 
		{
			SoundManager.LoadVoice(VoiceIdToKey((int)num, VoiceType.system_voice), VoiceIdToResName((int)num, VoiceType.system_voice));
		}
		m_isWaitLoadVoice = true;
	}

	// バトル時で使うであろうボイス
	public void StartReadyBattleSystemVoices()
	{
		m_isWaitLoadVoice = false;
		// バトル
		m_systemVoiceIdsForLoadCheck = new List<SoundManager.VOICE_IDS>(){
			SoundManager.VOICE_IDS.VOICE_SYSTEM_STAGE_CLEAR1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_STAGE_CLEAR2,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_BATTLE_LOSE1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_BATTLE_LOSE2,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_BATTLE_CONTINUE1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_BATTLE_CONTINUE2,

			SoundManager.VOICE_IDS.VOICE_SYSTEM_APP_QUIT1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_APP_QUIT2,
		};

		foreach (SoundManager.VOICE_IDS num in m_systemVoiceIdsForLoadCheck) 
		{
			SoundManager.LoadVoice(VoiceIdToKey((int)num, VoiceType.system_voice), VoiceIdToResName((int)num, VoiceType.system_voice));
		}
		m_isWaitLoadVoice = true;
	}

	// ガチャ時で使うであろうボイス
	public void StartReadyGachaSystemVoices()
	{
		m_isWaitLoadVoice = false;
		// ガチャ
		m_systemVoiceIdsForLoadCheck = new List<SoundManager.VOICE_IDS>(){ 
			SoundManager.VOICE_IDS.VOICE_SYSTEM_GACHA_DOUBLE1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_GACHA_DOUBLE2,
		};

		foreach (SoundManager.VOICE_IDS num in m_systemVoiceIdsForLoadCheck) 
		{
			SoundManager.LoadVoice(VoiceIdToKey((int)num, VoiceType.system_voice), VoiceIdToResName((int)num, VoiceType.system_voice));
		}
		m_isWaitLoadVoice = true;
	}

	public void StartReadyScenarioVoices( List<string> _voiceList )
	{
		m_isWaitLoadVoice = false;
		// Scenario names are used directly as SoundManager keys, and the same names are later
		// passed to Play(string).
		m_scenarioVoiceList = _voiceList;

		foreach (var v in m_scenarioVoiceList) 
		{
			SoundManager.LoadVoice(v, VoiceNameToResName(v, VoiceType.scenario_voice) );
		}
		m_isWaitLoadVoice = true;
	}
	
	public void StartReadySkillVoices( List<string> _voiceList )
	{
		m_isWaitLoadVoice = false;
		m_skillVoiceList = _voiceList;
		// The reference is stored rather than copied, so the fallback name is added to the
		// caller's own list object.
		if ( m_skillVoiceList.Count == 0 )
		{
			m_skillVoiceList.Add("attack_down_little_gyude");
		}
		foreach (var v in m_skillVoiceList) 
		{
			SoundManager.LoadVoice(v, VoiceNameToResName(v, VoiceType.skill_voice) );
		}
		m_isWaitLoadVoice = true;
	}
	
	public void StartReadyAllTempVoices()
	{
		m_isWaitLoadVoice = false;
		// Ids 1 to MAX_TEMP_VOICE_INDEX are appended to any existing list. Calling twice appends
		// duplicates, which IsLoaded and UnloadAll simply process twice.
		if( m_tempVoiceIdsForLoadCheck == null ){ m_tempVoiceIdsForLoadCheck = new List<int>(); }
		
		// The range starts at 1 because VoiceIdToResName returns null for ids of 0 or below.
		for(int i=1; i <= MAX_TEMP_VOICE_INDEX; ++i)
		{
			m_tempVoiceIdsForLoadCheck.Add( i );
			SoundManager.LoadVoice( VoiceIdToKey(i, VoiceType.temp_voice), VoiceIdToResName(i, VoiceType.temp_voice) );
		}
		m_isWaitLoadVoice = true;
	}
	
	public void StartReadyUnitVoices( List<int> _unitIds )
	{
		m_isWaitLoadVoice = false;
		m_unitVoiceIds = _unitIds;
		for(int index = m_unitVoiceIds.Count - 1; index >= 0; -- index)
		{
			SoundManager.LoadVoice( VoiceIdToKey(m_unitVoiceIds[index], VoiceType.unit_voice), VoiceIdToResName(m_unitVoiceIds[index], VoiceType.unit_voice) );
		}
		m_isWaitLoadVoice = true;
	}
	
	/// <summary>
	/// New ids are merged into the tracked list without duplicates. Every id in _unitIds is still
	/// passed to LoadVoice, including ids already tracked. When nothing is tracked yet, the
	/// argument list itself becomes the tracked list.
	/// </summary>
	public void StartReadyUnitVoicesAdd( List<int> _unitIds )
	{
		m_isWaitLoadVoice = false;
		if( m_unitVoiceIds == null ){
			m_unitVoiceIds = _unitIds;
		}else{
			foreach (int id in _unitIds) {
				if(m_unitVoiceIds.IndexOf(id) < 0 ){
					m_unitVoiceIds.Add(id);
				}
			}
		}

		for(int index = _unitIds.Count - 1; index >= 0; -- index)
		{
			SoundManager.LoadVoice( VoiceIdToKey(_unitIds[index], VoiceType.unit_voice), VoiceIdToResName(_unitIds[index], VoiceType.unit_voice) );
		}
		m_isWaitLoadVoice = true;
	}
	
	/// <summary>
	/// Linear search over the ids requested through StartReadyUnitVoices or
	/// StartReadyUnitVoicesAdd. It reports only what was requested, not what has loaded.
	/// </summary>
	public bool IsExistUnitVoiceFile( int unit_id ){
		
		if( m_unitVoiceIds == null ){ return false; }
		foreach (int id in m_unitVoiceIds) {
			if(id == unit_id ){ return true; }
		}
		return false;
	}
	
	public void StartReadyJobVoices( List<int> _jobIds )
	{
		m_isWaitLoadVoice = false;
		m_jobVoiceIds = _jobIds;
		for(int index = m_jobVoiceIds.Count - 1; index >= 0; -- index)
		{
			SoundManager.LoadVoice( VoiceIdToKey(m_jobVoiceIds[index], VoiceType.job_voice), VoiceIdToResName(m_jobVoiceIds[index], VoiceType.job_voice) );
		}
		m_isWaitLoadVoice = true;
	}
	
	public void StartReadyJobVoicesAdd( List<int> _jobIds )
	{
		m_isWaitLoadVoice = false;
		if( m_jobVoiceIds == null ){
			m_jobVoiceIds = _jobIds;
		}else{
			foreach (int id in _jobIds) {
				if(m_jobVoiceIds.IndexOf(id) < 0 ){
					m_jobVoiceIds.Add(id);
				}
			}
		}
		
		for(int index = _jobIds.Count - 1; index >= 0; -- index)
		{
			SoundManager.LoadVoice( VoiceIdToKey(_jobIds[index], VoiceType.job_voice), VoiceIdToResName(_jobIds[index], VoiceType.job_voice) );
		}
		m_isWaitLoadVoice = true;
	}
	
	/// <summary>
	/// Same lookup as IsExistUnitVoiceFile, applied to job ids.
	/// </summary>
	public bool IsExistJobVoiceFile( int job_id ){
		
		if( m_jobVoiceIds == null ){ return false; }
		foreach (int id in m_jobVoiceIds) {
			if(id == job_id ){ return true; }
		}
		return false;
	}
	
	/// <summary>
	/// Each record becomes key "unit_voice_{id}_{index}", the same form PlayUnitOtherVoice builds.
	/// For id 12 and index 3 the key is "unit_voice_12_3", loaded from VOICE_PATH +
	/// "/unit_voice/unit_voice_12_3/unit_voice_12_3".
	/// </summary>
	public void StartReadyUnitOtherVoices( List<s_unit_other_voice.Record> otherVoiceInfo )
	{
		m_isWaitLoadVoice = false;
		m_unitOtherVoiceList = new List<string>();
		
		foreach( var record in otherVoiceInfo ){
			m_unitOtherVoiceList.Add( "unit_voice_" + record.id.ToString() + "_" + record.index.ToString() );
		}
		foreach (var v in m_unitOtherVoiceList) 
		{
			SoundManager.LoadVoice(v, VoiceNameToResName(v + "/" + v, VoiceType.unit_voice) );
		}
		m_isWaitLoadVoice = true;
	}

	public void Update()
	{
		if(!m_isWaitLoadVoice)
		{
			return;
		}
		
		m_sec += Time.deltaTime;
		// Because of the && short-circuit, IsLoaded runs only on frames where m_sec reaches
		// m_waitOnceSec. With 0.016 s frames that is roughly every 13th frame.
		if (m_sec >= m_waitOnceSec && IsLoaded())
		{
			// The flag is cleared after the callback returns, so a StartReady* call made from
			// inside the callback has its wait flag reset on the next line.
			if( cb_onReadiedVoices != null ){ NullCheckUtil.Execute_Action( cb_onReadiedVoices ); }
			m_isWaitLoadVoice = false;
			m_sec = 0.0f;
		}
		else
		{
			// This keeps the remainder: 0.25 becomes 0.05, so the next check comes about 0.15 s
			// later.
			m_sec = Mathf.Repeat( m_sec, m_waitOnceSec );
		}
	}
	
	/// <summary>
	/// Every key in every non-null list must be loaded, including lists left from earlier requests,
	/// so a new request also waits on them. When all lists are null the method returns true.
	/// </summary>
	bool IsLoaded()
	{
		if (SoundManager.IsLoadedAll) 
		{
			return true;
		}
		
		if( m_tempVoiceIdsForLoadCheck != null )
		{
			foreach( var id in m_tempVoiceIdsForLoadCheck )
			{
				if( !SoundManager.IsVoiceLoaded(VoiceIdToKey(id, VoiceType.temp_voice)) )
				{
					return false;
				}
			}
		}
		
		if( m_unitVoiceIds != null )
		{
			foreach (var id in m_unitVoiceIds) 
			{
				if (!SoundManager.IsVoiceLoaded(VoiceIdToKey(id, VoiceType.unit_voice))) 
				{
					return false;
				}
			}
		}

		if( m_systemVoiceIdsForLoadCheck != null )
		{
			foreach (var id in m_systemVoiceIdsForLoadCheck) 
			{
				if (!SoundManager.IsVoiceLoaded(VoiceIdToKey((int)id, VoiceType.system_voice))) 
				{
					return false;
				}
			}
		}
		
		if( m_scenarioVoiceList != null )
		{
			foreach (var v in m_scenarioVoiceList) 
			{
				if (!SoundManager.IsVoiceLoaded(v)) 
				{
					return false;
				}
			}
		}
		
		if( m_skillVoiceList != null )
		{
			foreach (var v in m_skillVoiceList) 
			{
				if (!SoundManager.IsVoiceLoaded(v)) 
				{
					return false;
				}
			}	
		}
		
		if( m_jobVoiceIds != null )
		{
			foreach (var id in m_jobVoiceIds) 
			{
				if (!SoundManager.IsVoiceLoaded(VoiceIdToKey(id, VoiceType.job_voice))) 
				{
					return false;
				}
			}
		}
		
		if( m_unitOtherVoiceList != null )
		{
			foreach( var v in m_unitOtherVoiceList )
			{
				if( !SoundManager.IsVoiceLoaded(v) ){ return false;}
			}
		}
		
		return true;
	}
	

    /// <summary>
    /// Ids of 0 or below yield null. is_local takes precedence over the unit/job layout. Unit 101
    /// maps to VOICE_PATH/unit_voice/unit_voice_101/unit_voice_101, and system 5 maps to
    /// VOICE_PATH/system_voice/5.
    /// </summary>
    string VoiceIdToResName(int _voiceId, VoiceType type, bool is_local = false)
    {
		if( _voiceId <= 0 )
		{
			return null;
		}
		
		if( is_local ){
			return GameDataWarehouse.VOICE_PATH + "/local_" + type.ToString() + "/" + _voiceId.ToString();
		}

		// ユニットボイスは個別で作られているので別途変換
		switch( type ){
		case VoiceType.unit_voice:
		case VoiceType.job_voice:
			return GameDataWarehouse.VOICE_PATH + "/" + type.ToString() + "/" + type.ToString() + "_" + _voiceId.ToString() + "/" + type.ToString() + "_" + _voiceId.ToString();
		}
		
        return GameDataWarehouse.VOICE_PATH + "/" + type.ToString() + "/" + _voiceId.ToString();
    }
	
	string VoiceNameToResName(string name, VoiceType type)
	{
		// Null, empty or whitespace names give a null path.
		if( StringUtil.IsNullOrEmptyOrWhiteSpace(name) ){ return null; }
		
		return GameDataWarehouse.VOICE_PATH + "/" + type.ToString() + "/" + name;
	}
	
	/// <summary>
	/// For job_voice 7 this returns "job_voice_7". Play only finds a clip if this matches the key
	/// used when loading.
	/// </summary>
	string VoiceIdToKey(int _voiceId, VoiceType type)
	{
		return type.ToString() + "_" + _voiceId.ToString();
	}

	public void Play(int _voiceId, VoiceType type, bool use_echo = false)
	{
		// Stopping first means at most one voice started by this class plays at a time.
		SoundManager.StopVoice();
		SoundManager.PlayVoice( VoiceIdToKey(_voiceId, type) ,0 ,1.0f, use_echo);		
	}
	public void Play( string key, bool use_echo = false)
	{
		SoundManager.StopVoice();
		SoundManager.PlayVoice( key ,0 ,1.0f, use_echo);		
	}
	
	// 指定された音声からランダムで再生
	public void PlayRandom( List<SoundManager.VOICE_IDS> voiceIdList, VoiceType type = VoiceType.system_voice)
	{
		// The integer Random.Range excludes its upper bound, so the index lies in [0, Count).
		// Callers must pass at least one id.
		int index = Random.Range(0, voiceIdList.Count);
		Play((int)voiceIdList[index], type);
	}
	
	public void PlayUnitOtherVoice( int _unit_id, int _voice_index, bool use_echo = false )
	{
		Play( "unit_voice_" + _unit_id.ToString() + "_" + _voice_index.ToString() , use_echo );		
	}

	/// <summary>
	/// Each key is released from its own category list, and afterwards every list is null, so
	/// IsLoaded and HasRequestedLoadVoice treat nothing as requested.
	/// </summary>
	public void UnloadAll()
	{
		if( m_tempVoiceIdsForLoadCheck != null )
		{
			foreach (int id in m_tempVoiceIdsForLoadCheck) 
			{
				SoundManager.UnLoadVoice( VoiceIdToKey(id, VoiceType.temp_voice) );
			}
		}
		
		if( m_unitVoiceIds != null )
		{
			foreach (int id in m_unitVoiceIds) 
			{
				SoundManager.UnLoadVoice( VoiceIdToKey(id, VoiceType.unit_voice) );
			}
		}
		
		if( m_scenarioVoiceList != null )
		{
			foreach (var v in m_scenarioVoiceList) 
			{
				SoundManager.UnLoadVoice(v);
			}
		}	
		
		if( m_skillVoiceList != null )
		{
			foreach (var v in m_skillVoiceList) 
			{
				SoundManager.UnLoadVoice(v);
			}
		}
		
		if( m_systemVoiceIdsForLoadCheck != null)
		{
			foreach (SoundManager.VOICE_IDS vid in m_systemVoiceIdsForLoadCheck) 
			{
				SoundManager.UnLoadVoice(VoiceIdToKey((int)vid, VoiceType.system_voice));
			}
		}
		
		if( m_jobVoiceIds != null )
		{
			foreach (int id in m_jobVoiceIds) 
			{
				SoundManager.UnLoadVoice( VoiceIdToKey(id, VoiceType.job_voice) );
			}
		}
		
		if( m_unitOtherVoiceList != null )
		{
			foreach( var v in m_unitOtherVoiceList )
			{
				SoundManager.UnLoadVoice(v);
			}
			
			m_unitOtherVoiceList = null;
		}
		
		m_tempVoiceIdsForLoadCheck		= null;
		m_unitVoiceIds					= null;
		m_scenarioVoiceList				= null;
		m_skillVoiceList				= null;
		m_systemVoiceIdsForLoadCheck	= null;
		m_jobVoiceIds					= null;
	}

    /// <summary>
    /// このクラスのメソッドを使用して音声ロードをリクエストしているかどうか
    /// </summary>
    public bool HasRequestedLoadVoice()
    {
        // ローカル音声
        if( m_tempVoiceIdsForLoadCheck != null && m_tempVoiceIdsForLoadCheck.Count > 0 )
        {
            return true;
        }

        // システム音声
        if( m_systemVoiceIdsForLoadCheck != null && m_systemVoiceIdsForLoadCheck.Count > 0 )
        {
            return true;
        }

        // ストーリー音声
        if( m_scenarioVoiceList != null && m_scenarioVoiceList.Count > 0 )
        {
            return true;
        }

        // スキル音声
        if( m_skillVoiceList != null && m_skillVoiceList.Count > 0 )
        {
            return true;
        }

        // The unit, job and unit-other lists are not consulted here, so requests made only through
        // those return false.
        return false;
    }
}
