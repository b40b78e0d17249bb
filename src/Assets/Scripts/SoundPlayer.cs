/*
 * A MonoBehaviour that turns skill, boss, animation-event and voice requests into SoundManager
 * calls and temporarily overrides the BGM master volume. Skill, boss and last-boss ids are all
 * cast straight to SoundManager.SE_IDS, so their numbers must match the values SoundManager plays.
 * InitCommonAnimSeInfo must load the per-enemy table before animation events reach
 * PlayCommonAnimSe. ChangeBgmVolume and UndoBgmVolume work as a pair through two shared fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundPlayer : MonoBehaviour {
	//Skill
	[SerializeField] private SKILL_SE_ID[] m_skill_sound_set;

	/// <summary>
	/// Stays null until InitCommonAnimSeInfo runs, and PlayCommonAnimSe reads its Count directly.
	/// </summary>
	private List<s_common_anim_se_info.Record> commonAnimSeInfos;

	/// <summary>外からもらった名前付きの別ボイスを再生</summary>
	public System.Action<int> OnPlayUnitOtherVoice { get; set; }

	public void PlaySe(SoundManager.SE_IDS id) {
		SoundManager.PlaySe(id);
	}

	//===SkillSE=============================
	public enum SKILL_SE_ID {
		SE_SKILL_BUFF			= 4001,
		SE_SKILL_DEBUFF			= 4002,
		SE_SKILL_FLASH			= 4003,
		SE_SKILL_AURA			= 4004,
		SE_SKILL_HOLY			= 4005,
		SE_SKILL_POWER_UP		= 4006,
		SE_SKILL_RECOVER		= 4007,
		SE_SKILL_RECOVER_SHIELD	= 4008,
		SE_SKILL_HEAL			= 4009,
		SE_SKILL_HIGH_LEVEL_HEAL= 4010,
		SE_SKILL_SHOCK			= 4011,
		SE_SKILL_SCARE			= 4012,
		SE_SKILL_SMOKE			= 4013,
		SE_SKILL_SOY_SAUCE		= 4014,
		SE_SKILL_THROW_ITEM		= 4015,
		SE_SKILL_WATCH			= 4016,
		SE_SKILL_DANCE_MUSIC	= 4017,
		SE_SKILL_DANCE 			= 4018,
		SE_SKILL_SMALL_THUNDER	= 4019,
		SE_SKILL_THUNDER		= 4020,
		SE_SKILL_BIG_THUNDER	= 4021,
		SE_SKILL_GOKIGEN		= 4022,

	};

	public void PlaySkillSe(SKILL_SE_ID id) {
		SoundManager.PlaySe((SoundManager.SE_IDS)id);
	}

	public void PlaySkillSeByIndex(int index)
	{
		// With three entries set, an index of 3 or more returns without playing anything.
		if (m_skill_sound_set == null || m_skill_sound_set.Length == 0 || m_skill_sound_set.Length <= index )
			return;


		SoundManager.PlaySe ((SoundManager.SE_IDS)m_skill_sound_set [index]);
	}


	//===BossSE=============================
	public enum BOSS_SE_ID {
		SE_BOSS_BODY_ATTACK     = 5001,
		SE_BOSS_JUMP     		= 5002,
		SE_BOSS_LEVITATION     	= 5003,
		SE_BOSS_POOL_STRENGTH   = 5004,
		SE_BOSS_ROLLING    		= 5005,
		SE_BOSS_CUP_ATTACK      = 5006,
		SE_BOSS_HIT_SOFT   		= 5007,
		SE_BOSS_CUP_MOVE     	= 5008,
		SE_BOSS_THROW    		= 5009,
		SE_BOSS_RETRACT    		= 5010,
		SE_BOSS_APPEAR    		= 5011,
		SE_BOSS_JET				= 5012,
		SE_BOSS_BOAT1			= 5013,
		SE_BOSS_BOAT2			= 5014,
		SE_BOSS_HOLD_WEAPON		= 5015,
		SE_BOSS_DIVE			= 5016,
		SE_BOSS_WAVE			= 5017,
		SE_BOSS_WATER_ATTACK	= 5018,
		SE_BOSS_MOVE_SOFT		= 5019,
		SE_BOSS_OCHE_HIT1		= 5020,
		SE_BOSS_OCHE_HIT2		= 5021,
		SE_BOSS_OCHE_HIT3		= 5022,
		SE_BOSS_METAL1			= 5023,
		SE_BOSS_METAL2			= 5024,
		SE_BOSS_METAL3			= 5025,
		SE_BOSS_FALL			= 5026,
		SE_BOSS_CUTTER			= 5027,
		SE_BOSS_PAPER1			= 5028,
		SE_BOSS_PAPER2			= 5029,
		SE_BOSS_SAMLL_BALL		= 5030,
		SE_BOSS_DROP			= 5031,
		SE_BOSS_SIZZLE			= 5032,
		SE_BOSS_WIND			= 5033,
		SE_BOSS_CLOTH			= 5034,
		SE_BOSS_WEAK_WIND		= 5035,
		SE_BOSS_MACHINE			= 5036,
		SE_BOSS_FIRE			= 5037, 
		SE_BOSS_LEVITATION2		= 5038,
		SE_BOSS_LAUGH			= 5039,
		SE_BOSS_TWINKLE1		= 5040, 
		SE_BOSS_TWINKLE2		= 5041,
		SE_BOSS_STEAK_SONG		= 5042,
		SE_BOSS_XMAS1			= 5043,
		SE_BOSS_XMAS2			= 5044,
		SE_BOSS_ROCK1			= 5045,
		SE_BOSS_ROCK2			= 5046,
		SE_BOSS_ROCK3			= 5047,
		SE_BOSS_HAWAII_SONG		= 5048,
		SE_BOSS_CHICKEN			= 5049,
		SE_BOSS_SHELL			= 5050,
		SE_BOSS_WOOD			= 5051,
		SE_BOSS_TWINKLE3		= 5052,
		SE_BOSS_TWINKLE4		= 5053,
		SE_BOSS_ENEMY_VOICE1	= 5054,
		SE_BOSS_ENEMY_VOICE2	= 5055,
		SE_BOSS_ENEMY_VOICE3	= 5056,
		SE_BOSS_ENEMY_CHEER		= 5057,
		SE_BOSS_SPRING			= 5058,
		SE_BOSS_HEART			= 5059,
		SE_BOSS_KISS			= 5060,
		SE_BOSS_BOX				= 5061,
	};

	public void PlayBossSe(BOSS_SE_ID id) {
		SoundManager.PlaySe((SoundManager.SE_IDS)id);
	}

	public void StopAllSe() {
		SoundManager.StopSeAll();
	}

	public void InitCommonAnimSeInfo(int enemy_id)
	{
		commonAnimSeInfos = StaticTextLoader.GetCommonAnimSeInfos (enemy_id);
	}

	/// <summary>
	/// Meant to be called from an animation event, which supplies a clip name and an index.
	/// </summary>
	public void PlayCommonAnimSe(AnimationEvent param)
	{
		for(int i = 0;i < commonAnimSeInfos.Count; i++)
		{
			// A record matches only when both its anim_name and its index equal the event's
			// parameters. An event with "attack" and 2 plays the first record holding that pair.
			// When no record matches, nothing plays.
			if(commonAnimSeInfos[i].anim_name == param.stringParameter && commonAnimSeInfos[i].index == param.intParameter)
			{
				SoundManager.PlaySe ((SoundManager.SE_IDS)commonAnimSeInfos [i].sound_id);
				// Only the first matching record plays, even if the table holds duplicates.
				break;
			}
		}

	}

	/// <summary>
	/// The last-boss ids use the 7001 range and are cast to SE_IDS like the others.
	/// </summary>
	public enum LAST_BOSS_SE_ID 
	{
		SE_LAST_BOSS_APPROACH		= 7001,
		SE_LAST_BOSS_FLAME1			= 7002,
		SE_LAST_BOSS_FLAME2 		= 7003,
		SE_LAST_BOSS_FLAME3			= 7004,
		SE_LAST_BOSS_SCARE			= 7005,
		SE_LAST_BOSS_TELEPO			= 7006,
	};
		
	public void PlayLastBossSe(LAST_BOSS_SE_ID id) {
		SoundManager.PlaySe((SoundManager.SE_IDS)id);
	}


	/// <summary>
	/// Holds the master volume saved by the latest ChangeBgmVolume. A second change before an undo
	/// saves the already changed volume, so the undo restores that value.
	/// </summary>
	private float m_before_bgm_vol = 1.0f;
	private bool m_is_change_vol;

	/// <summary>
	/// BGM 音量を一時変更
	/// </summary>
	public void ChangeBgmVolume(float vol)
	{
		m_before_bgm_vol = Singleton<SoundManager>.Instance.bgmMasterVolume;
		Singleton<SoundManager>.Instance.bgmMasterVolume = vol;
		m_is_change_vol = true;
	}

	/// <summary>
	/// BGM 音量を元に戻す
	/// </summary>
	public void UndoBgmVolume()
	{
		// With no pending change this returns, so a second undo in a row leaves the volume alone.
		if ( !m_is_change_vol )
			return;

		m_is_change_vol = false;

		Singleton<SoundManager>.Instance.bgmMasterVolume = m_before_bgm_vol;
	}

	/// <summary>
	/// 外からもらった名前付きの別ボイスを再生
	/// </summary>
	public void PlayOtherVoice( int _voice_index )
	{
		// With no subscriber set, the request is dropped without any sound.
		if ( OnPlayUnitOtherVoice != null )
		{
			OnPlayUnitOtherVoice( _voice_index );
		}
	}
}
