/*
 * Maps string keys, sent from animation events, to sound tasks supplied by a subclass and plays or
 * stops them through SoundManager. PlaySound_Animation and StopSound_Animation look a task up by
 * key and dispatch on its SoundType. SE tasks play their SE and, when voice ids exist, a random
 * system voice. BGM tasks either play the lose track with intro or ask the main game scene to play
 * battle BGM. SoundTaskSeKeys and SoundTaskBgmKeys list the keys the tasks refer to.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static SoundManager;

/// <summary>
/// アニメで呼ばれる音のスクリプト
/// 継承したクラスで呼び出したいアニメから関数を呼んでください
/// </summary>
public abstract class AnimationSound : BackButtonBaseComponent, IAnimationSoundCaller
{
	protected abstract Dictionary<string, SoundTask> SoundTasks { get; }

	private SerifVoice m_system_voice = new SerifVoice();

	public IEnumerable<string> SoundTaskSeKeys
	{
		get
		{
			if (SoundTasks == null)
				return new string[0];
			// SE tasks give their Key, and BGM tasks give their IntroKey only when it is
			// non-empty; e.g. a BGM task with Key A and IntroKey B yields B here and A in
			// SoundTaskBgmKeys.
			return SoundTasks
				.Where(_item => _item.Value.SoundType == SoundManager.eType.Se || (_item.Value.SoundType == eType.Bgm && !string.IsNullOrEmpty(_item.Value.IntroKey)))
				.Select(_item => _item.Value.SoundType == eType.Bgm ? _item.Value.IntroKey : _item.Value.Key);
		}
	}
	public IEnumerable<string> SoundTaskBgmKeys
	{
		get
		{
			if (SoundTasks == null)
				return new string[0];
			return SoundTasks
				.Where(_item => _item.Value.SoundType == SoundManager.eType.Bgm)
				.Select(_item => _item.Value.Key);
		}
	}

	/// <summary>
	/// 再生
	/// </summary>
	public virtual void PlaySound_Animation(string _key)
	{
		// If the lookup gives null, PlaySound returns without playing anything.
		SoundTask task = SoundTasks.GetDataFromDictionary(_key);
		PlaySound(task);
	}

	/// <summary>
	/// 停止
	/// </summary>
	public virtual void StopSound_Animation(string _key)
	{
		SoundTask task = SoundTasks.GetDataFromDictionary(_key);
		StopSound(task);
	}

	/// <summary>
	/// 音を鳴らす
	/// </summary>
	protected virtual void PlaySound(SoundTask _soundTask)
	{
		if (_soundTask == null)
			return;
		if (_soundTask.SoundType == SoundManager.eType.Bgm)
			PlayBgm(_soundTask);
		else if (_soundTask.SoundType == SoundManager.eType.Se)
			PlaySe(_soundTask);
		else
			Debug.LogError("使用方法未定義の音タイプ");
	}

	/// <summary>
	/// 音を停止する
	/// </summary>
	protected virtual void StopSound(SoundTask _soundTask)
	{
		if (_soundTask == null)
			return;
		if (_soundTask.SoundType == SoundManager.eType.Bgm)
			StopBgm(_soundTask);
		else if (_soundTask.SoundType == SoundManager.eType.Se)
			StopSe(_soundTask);
		else
			Debug.LogError("使用方法未定義の音タイプ");
	}

	/// <summary>
	/// Seを鳴らす
	/// </summary>
	private void PlaySe(SoundTask _soundTask)
	{
		SoundManager.PlaySe(_soundTask.SeId);
		if (_soundTask.VoiceIds != null && _soundTask.VoiceIds.Count > 0)
			m_system_voice.PlayRandom(_soundTask.VoiceIds, SerifVoice.VoiceType.system_voice);
	}
	/// <summary>
	/// Bgmを鳴らす
	/// </summary>
	private void PlayBgm(SoundTask _soundTask)
	{
		// Only LOSE plays a fixed track; NONE and BATTLE both fall through to the main game
		// scene's battle BGM, and nothing plays when that scene is not found under the
		// GameManager.
		if (_soundTask.BgmType == SoundTask.BGM_TYPE.LOSE)
            SoundManager.PlayBgmWithIntro(BGM_IDS.LOSE);
		else
		{
			var sceneMainGame = Singleton<GameManager>.Instance.transform.FindComponentChildrenWithSelf<Scene_MainGame>(true);
			if (sceneMainGame != null)
				sceneMainGame.PlayBattleBgm();
		}
	}

	/// <summary>
	/// Bgmを停止する
	/// </summary>
	private void StopBgm(SoundTask _soundTask)
	{
		// The task is not consulted: whatever BGM is playing is stopped, with 0.5 passed to
		// SoundManager.
		SoundManager.StopBgm(0.5f);
	}
	/// <summary>
	/// Seを停止する
	/// </summary>
	private void StopSe(SoundTask _soundTask)
	{
		SoundManager.StopSe(_soundTask.SeId);
	}

	protected class SoundTask
	{
		public enum BGM_TYPE
		{
			NONE,
			BATTLE,
			LOSE
		}

		public string Name
		{
			get;
			set;
		}
		public float Volume
		{
			get;
			set;
		}
		public float IntroVolume
		{
			get;
			set;
		}
		public string Key
		{
			get;
			set;
		}
		public string IntroKey
		{
			get;
			set;
		}
		public SoundManager.eType SoundType
		{
			get;
			set;
		}
		public BGM_TYPE BgmType
		{
			get;
			set;
		}
		private SoundManager.SE_IDS m_se_id;
		public SoundManager.SE_IDS SeId
		{
			get { return m_se_id; }
			set { m_se_id = value; }
		}
		public List<SoundManager.VOICE_IDS> VoiceIds
		{
			get;
			set;
		}
		/// <summary>
		/// -1 is the value when no channel has been assigned.
		/// </summary>
		private int m_channel = -1;
		public int Channel
		{
			get { return m_channel; }
			set { m_channel = value; }
		}
	}
}
