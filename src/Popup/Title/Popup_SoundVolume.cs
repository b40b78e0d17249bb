/*
 * Lets the player set the BGM, SE and voice volumes and a power mode, applying the volumes live
 * and saving everything on close. Load copies the SoundManager master volumes into the sliders,
 * prepares temp voice 2 for previews and waits for SoundManager.IsLoadedAll before the base load.
 * The power control is a Slider used as a two-position toggle: Load sets it to 0 when
 * Get_IsHighPower() is true and to 1 otherwise.
 */
using System.Collections;
using VoiceType = SerifVoice.VoiceType;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_SoundVolume : PopupBase
{
	[SerializeField]
	private Slider m_sliderBGM;

	[SerializeField]
	private Slider m_sliderSE;

	[SerializeField]
	private Slider m_sliderVoice;

	[SerializeField]
	private Slider m_toggleLowPower;

	private SerifVoice m_serifVoice = new SerifVoice();

	public override IEnumerator Load(params object[] _param)
	{
		m_sliderBGM.value = Singleton<SoundManager>.Instance.bgmMasterVolume;
		m_sliderSE.value = Singleton<SoundManager>.Instance.seMasterVolume;
		m_sliderVoice.value = Singleton<SoundManager>.Instance.voiceMasterVolume;
		m_serifVoice.StartReadyTempVoices(new List<int> { 2 });
		m_toggleLowPower.value = SaveDataManager.Get_IsHighPower() ? 0f : 1f;
		yield return new WaitUntil(() => SoundManager.IsLoadedAll);
		yield return base.Load(_param);
	}

	public void OnChangeValueBGM()
	{
		Singleton<SoundManager>.Instance.bgmMasterVolume = m_sliderBGM.value;
	}

	public void OnChangeValueSE()
	{
		Singleton<SoundManager>.Instance.seMasterVolume = m_sliderSE.value;
		// Playing SEs are stopped before the sample, so repeated slider moves do not pile up
		// sounds.
		SoundManager.StopSeAll();
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
	}

	public void OnChangeValueVoice()
	{
		Singleton<SoundManager>.Instance.voiceMasterVolume = m_sliderVoice.value;
		// Voice changes are previewed with the temp voice prepared in Load.
		m_serifVoice.Play(2, VoiceType.temp_voice);
	}

	public void OnPressClose()
	{
		// Releases the temp voices from Load, then saves the slider positions as the volume
		// settings.
		m_serifVoice.UnloadAll();
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		SaveDataManager.Set_VolumeData(m_sliderBGM.value, m_sliderSE.value, m_sliderVoice.value);
		// True when the slider is at or below 0.5, the position Load uses for Get_IsHighPower()
		// true; this value goes to both Set_Power and SetFrameMode.
		var lowPower = !(m_toggleLowPower.value > 0.5f);
		SaveDataManager.Set_Power(lowPower);
		SaveDataManager.WriteSettingData();
		Singleton<GameManager>.Instance.SetFrameMode(lowPower);
		PopupManager.Instance.Close(this);
	}

	public void OnPressLowPowerButton()
	{
		// Flips the slider between its two ends: at 0 it plays the cancel sound and moves to 1,
		// otherwise it plays the OK sound and moves to 0.
		var isHighPower = m_toggleLowPower.value <= 0.5f;
		SoundManager.PlaySe(isHighPower ? SoundManager.SE_IDS.SE_GENERAL_CANCEL : SoundManager.SE_IDS.SE_GENERAL_OK);
		m_toggleLowPower.value = isHighPower ? 1 : 0;
	}
}
