/*
 * Fills the unit detail panel. SetData chooses a page from ownership. Owned units get the unit
 * page: portrait, name, description, skill, correction text and party marker. Other units get the
 * enemy page: enemy sprite, up to two stages where it appears and its GP drop. Only owned units
 * get the view switch, which lets OnPressViewChange flip between the two pages. PlayVoice loads
 * the voice through SerifVoice, waits for all sounds to load, plays it and then calls showSerif.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static GameData;
using GameClass;
using static UserData;

public class BookUnitInfo : MonoBehaviour
{
	private enum eViewState
	{
		Unit,
		Enemy
	}

	private eViewState m_eView;
	[SerializeField] private BookContoroller m_BookContoroller;

	[SerializeField] private Image		mUnitImg;
	[SerializeField] private GameObject	m_objIsPatryJoin;
	[SerializeField] private TextMeshProUGUI	mUnitName;
	[SerializeField] private GameObject	m_objStatus01;
	[SerializeField] private TextMeshProUGUI	mUnitDesc;
	[SerializeField] private TextMeshProUGUI	m_txtCorrection;
	[SerializeField] private TextMeshProUGUI	m_txtskillName;
	[SerializeField] private TextMeshProUGUI	m_txtskillDesc;

	[SerializeField] private GameObject	m_objStatus02;
	[SerializeField] private GameObject	m_enemySwithInfo;
	[SerializeField] private TextMeshProUGUI	m_txtEncounterStage;
	[SerializeField] private TextMeshProUGUI	m_txtDropGp;

	private UnitData	m_unitData;	
	/// <summary>
	/// Ownership is cached in SetData and decides whether the enemy page may switch back to the
	/// unit page.
	/// </summary>
	private bool m_isHave = false;
	private SerifVoice m_unit_voice = new SerifVoice();

	public delegate void ShowSerif();
	public ShowSerif showSerif;

	public int UnitId
	{
		get
		{
			if(m_unitData != null)
				return m_unitData.unitId;

			return 0;
		}
	}

	// セットされたデータ表示
	public void SetData(UnitData unit_data)
	{
		// Voices loaded for the previous unit are released before the new one is shown.
		m_unit_voice.UnloadAll();

		m_unitData = unit_data;

		m_isHave = DB.GetUserUnit(m_unitData.unitId) != null;

		if (m_isHave)
			SetHaveUnitInfo();
		else
			SetEnemyUnitInfo();

		m_enemySwithInfo.SetActive(m_isHave);
	}

	public void SetHaveUnitInfo()
	{
		m_objStatus01.SetActive(true);
		m_objStatus02.SetActive(false);

		// The portrait stays hidden until the async sprite arrives, so the previous unit's image
		// is not shown meanwhile.
		mUnitImg.gameObject.SetActive(false);
		StaticResourcePool.GetAsync_UnitSprite(m_unitData.unitId,
			_asset =>
			{
				if (mUnitImg == null) { return; }
				mUnitImg.sprite = _asset;
				mUnitImg.gameObject.SetActive(true);
			}
		);

		s_unit_text.Record textUnitData =
			StaticTextLoader.GetUnitText(m_unitData.unitId);

		mUnitName.text =  textUnitData.name;
		mUnitDesc.text =  textUnitData.description;

		UnitSkill unitSkillData = StaticTextLoader.GetUnitSkill(m_unitData.skillId);
		// If no skill record is found, the skill texts keep whatever they held before.
		if(unitSkillData != null)
		{
			m_txtskillName.text = unitSkillData.name;
			m_txtskillDesc.text = unitSkillData.description;
		}

		SetCorrectionText(m_unitData);

		// The party marker shows when the unit's id is among the deck unit ids.
		m_objIsPatryJoin.SetActive((System.Array.IndexOf(DB.GetDeckUnitIds(), m_unitData.unitId) >= 0));

		m_eView = eViewState.Unit;
	}

	/// <summary>
	/// キャラの特徴テキストセット
	/// </summary>
	private void SetCorrectionText(UnitData _unitData)
	{
		if (m_txtCorrection == null)
			return;

		if (_unitData == null)
		{
			m_txtCorrection.text = string.Empty;
			return;
		}

		// NONE clears the text; any other type formats its template with the value, which fills
		// the {0} placeholder.
		eUnitCorrectionType correctionType = UnitDataUtil.GetUnitCorrectionType(_unitData);
		if (correctionType == eUnitCorrectionType.NONE)
		{
			m_txtCorrection.text = string.Empty;
			return;
		}

		string correctionText = StaticTextLoader.GetUnitCorrectionText(correctionType);
		float correctionValue = UnitDataUtil.GetUnitCorrectionValue(_unitData, correctionType);

		m_txtCorrection.text = string.Format(correctionText, correctionValue);
	}
	
	public void SetEnemyUnitInfo()
	{
		m_objStatus01.SetActive(false);
		m_objStatus02.SetActive(true);

		EnemyData enemyData = DB.GetEnemyDataByUnitId(m_unitData.unitId);

		s_enemy_text.Record textEnemyData =
			StaticTextLoader.GetEnemyText(enemyData.enemyId);

		mUnitImg.gameObject.SetActive(false);
		StaticResourcePool.GetAsync_EnemySprite(textEnemyData.image_id,
			_asset =>
			{
				if (mUnitImg == null) { return; }
				mUnitImg.sprite = _asset;
				mUnitImg.gameObject.SetActive(true);
			}
		);

		s_enemy_text.Record textUnitData =
			StaticTextLoader.GetEnemyText(enemyData.enemyId);

		mUnitName.text =  textUnitData.name;
		mUnitDesc.text =  textUnitData.description;

		//出現ステージ
		int encountCount = 0;
		string stageName = string.Empty;
		// Lists stages whose enemy list holds this enemy, one "area-chapter-stage" line each, and
		// stops after two. Stages whose text id is not positive are skipped and not counted.
		for(int i = 0; i < DB.mStageData.Length; ++i)
		{
			if(System.Array.IndexOf(DB.mStageData[i].enemyIds, enemyData.enemyId) < 0)
				continue;

			s_stage_text.Record textStageData = StaticTextLoader.GetStageText(DB.mStageData[i].stageId);
			s_chapter_text.Record textChapterData = StaticTextLoader.GetChapterText(DB.mStageData[i].chapterId);
			s_area_text.Record textAreaData = StaticTextLoader.GetAreaText(DB.mStageData[i].areaId);
			
			if(textStageData.id > 0)
			{
				stageName += textAreaData.id_name + "-" + textChapterData.id_num + "-" + textStageData.id_num + "\n";
				++encountCount;
			}
			if(encountCount >= 2)
				break;
		}
		m_txtEncounterStage.text = stageName;

		m_txtDropGp.text = string.Format(StaticTextLoader.GetCommonText("Preset_Gp"), enemyData.dropGp);

		m_objIsPatryJoin.SetActive(false);

		m_eView = eViewState.Enemy;
	}

	public void OnPressViewChange()
	{
		// From the enemy page, only owned units may switch back; owned units toggle both ways.
		if(m_eView == eViewState.Enemy)
		{
			if(m_isHave == false)
				return;
		}

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		switch(m_eView)
		{
			case eViewState.Unit:
				SetEnemyUnitInfo();
				break;

			case eViewState.Enemy:
				SetHaveUnitInfo();
				break;			
		}
	}


	public void PlayVoice()
	{
		StartCoroutine(_PlayVoice());
	}

	private IEnumerator _PlayVoice()
	{
		int unit_voice_id = StaticTextLoader.GetSameSoundBossInfo(m_unitData.unitId);
		if(unit_voice_id == 0)
			unit_voice_id = m_unitData.unitId;

		m_unit_voice.StartReadyUnitVoices(new List<int> { unit_voice_id });

		// Waits at least one frame, then until SoundManager reports every sound loaded.
		yield return null;
		while (!SoundManager.IsLoadedAll)
		{
			yield return null;
		}

		// The serif is shown only when a voice file exists for the chosen id.
		if (m_unit_voice.IsExistUnitVoiceFile(unit_voice_id))
		{
			m_unit_voice.Play(unit_voice_id, SerifVoice.VoiceType.unit_voice);

			if (showSerif != null)
				showSerif();
		}
	}
}
