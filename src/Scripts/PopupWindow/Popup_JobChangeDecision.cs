/*
 * A yes/no popup for changing to a job. `Load` takes the job id, a select callback, a close-start
 * callback, and a `SerifVoice` player, then shows the job's status and the player's name and
 * level. Once the popup starts, `PlayVoice` waits for the job's voice to load and, if a voice file
 * exists, plays it, shows its line, and triggers the `show` animation. Yes passes the job id to
 * the select callback without closing the popup, while No closes it. The close-start callback runs
 * as soon as closing begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Popup_JobChangeDecision : PopupBase
{
	[SerializeField] private JobStatus m_jobStatus;
	[SerializeField] private TextMeshProUGUI m_playerName;
	[SerializeField] private TextMeshProUGUI m_playerLevel;
	[SerializeField] private TextMeshProUGUI m_serif;
	[SerializeField] private Animator m_serifAnimation;

	private System.Action<int>	m_onSelect;
	private System.Action 		m_onCloseStart;

	private int m_jobId;
	private SerifVoice m_job_voice;

	public override IEnumerator Load( params object[] _param )
	{
		m_jobId			= NullCheckUtil.GetDataFromObjectArray<int>( _param, 0 );
		m_onSelect		= NullCheckUtil.GetDataFromObjectArray<System.Action<int>>( _param, 1 );
		m_onCloseStart	= NullCheckUtil.GetDataFromObjectArray<System.Action>( _param, 2 );
		m_job_voice		= NullCheckUtil.GetDataFromObjectArray<SerifVoice>( _param, 3 );

		UpdateJobView();
		if ( m_playerName )
		{
			m_playerName.text = DB.GetPlayerName();
		}
		if ( m_playerLevel )
		{
			m_playerLevel.text = string.Format( GameDataWarehouse.LEVEL_TEMPLATE, DB.GetPlayerLevel() );
		}
		
		return base.Load( _param );
	}

	public override void PopupStart()
	{
		base.PopupStart();
		// The voice coroutine starts only after the base start logic has run, so it is not
		// triggered during `Load`.
		StartCoroutine( PlayVoice( m_jobId ) );
	}

	private void UpdateJobView()
	{
		if ( !m_jobStatus ) return;
		var userData	= DB.GetUserJobUnit( m_jobId );
		// A job the user has no record for is shown with unit id 0 and level 0.
		var job_unit_id = userData == null ? 0 : userData.jobUnitId;
		var job_level	= userData == null ? 0 : userData.level;
		m_jobStatus.UpdateView( job_unit_id, job_level, DB.GetPlayerLevel() );
	}

	/// <summary>
	/// 「はい」を押した時
	/// </summary>
	public void OnPressYes()
	{
		m_serifAnimation.SetTrigger("hide");
		SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
		// Yes hides the voice line and reports the choice but leaves this popup open.
		NullCheckUtil.Execute_Action( m_onSelect, m_jobId );
	}

	/// <summary>
	/// 「いいえ」を押した時
	/// </summary>
	public void OnPressNo()
	{
		m_serifAnimation.SetTrigger("hide");
		SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );
		PopupManager.Instance.Close( this );
	}

	public override void OnPopupCloseBegin()
	{
		// This runs when closing begins, before the base close handling.
		NullCheckUtil.Execute_Action( m_onCloseStart );
		base.OnPopupCloseBegin();
	}

	IEnumerator PlayVoice( int job_id )
	{
		// Loading of this job's voice is requested first. The coroutine then waits a frame and
		// polls every frame until `SoundManager` reports that all sounds are loaded.
		m_job_voice.StartReadyJobVoicesAdd( new List<int>() { job_id } );
		yield return null;
		while ( !SoundManager.IsLoadedAll )
		{
			yield return null;
		}
		
		// Without a voice file for the job, no voice plays, the line text is left unchanged, and
		// the `show` trigger is not set.
		if ( m_job_voice.IsExistJobVoiceFile( job_id ) )
		{
			m_job_voice.Play( job_id, SerifVoice.VoiceType.job_voice, false );
			m_serif.text = StaticTextLoader.GetJobVoice( job_id ).message;
			m_serifAnimation.SetTrigger("show");
		}
	}
}
