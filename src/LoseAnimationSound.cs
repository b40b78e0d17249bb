/*
 * Supplies the defeat sequence's sound table to the AnimationSound base through the SoundTasks
 * override. The table has seven sound-effect entries, two of which also carry a pair of voice ids,
 * plus a defeat BGM and a battle BGM. It is built once in the constructor and held in a readonly
 * field, so every read of SoundTasks returns the same dictionary.
 */
using System.Collections.Generic;

public class LoseAnimationSound : AnimationSound
{
	private readonly Dictionary<string, SoundTask> m_soundTasks;

	public LoseAnimationSound()
	{
		Dictionary<string, SoundTask> dictionary = new Dictionary<string, SoundTask>();
		dictionary.Add("drop_lose", new SoundTask
		{
			Name = "drop_lose",
			Volume = 1f,
			Key = "lose-drop",
			SoundType = SoundManager.eType.Se,
			SeId = SoundManager.SE_IDS.SE_BATTLE_LOSE_GUDE_DOWN
		});
		// This entry and "lose_get_up" are the only ones that pair their sound effect with two
		// voice ids.
		dictionary.Add("lose_down_text", new SoundTask
		{
			Name = "lose_down_text",
			Volume = 1f,
			Key = "lose-down-text",
			SoundType = SoundManager.eType.Se,
			SeId = SoundManager.SE_IDS.SE_BATTLE_LOSE_TEXT_DOWN,
			VoiceIds = new List<SoundManager.VOICE_IDS>
			{
				SoundManager.VOICE_IDS.VOICE_SYSTEM_BATTLE_LOSE1,
				SoundManager.VOICE_IDS.VOICE_SYSTEM_BATTLE_LOSE2
			}
		});
		dictionary.Add("lose_get_up", new SoundTask
		{
			Name = "lose_get_up",
			Volume = 1f,
			Key = "lose-get-up",
			SoundType = SoundManager.eType.Se,
			SeId = SoundManager.SE_IDS.SE_BATTLE_LOSE_GUDE_GET_UP,
			VoiceIds = new List<SoundManager.VOICE_IDS>
			{
				SoundManager.VOICE_IDS.VOICE_SYSTEM_BATTLE_CONTINUE1,
				SoundManager.VOICE_IDS.VOICE_SYSTEM_BATTLE_CONTINUE2
			}
		});
		dictionary.Add("lose_up_text", new SoundTask
		{
			Name = "lose_up_text",
			Volume = 1f,
			Key = "lose-up-text",
			SoundType = SoundManager.eType.Se,
			SeId = SoundManager.SE_IDS.SE_BATTLE_LOSE_TEXT_UP
		});
		// The three retry move entries share one Key and one sound effect, and their volume steps
		// down through 1, 0.7 and 0.5.
		dictionary.Add("lose_retry_move_1", new SoundTask
		{
			Name = "lose_retry_move",
			Volume = 1f,
			Key = "lose-retry-move",
			SoundType = SoundManager.eType.Se,
			SeId = SoundManager.SE_IDS.SE_BATTLE_LOSE_GUDE_MOVE
		});
		dictionary.Add("lose_retry_move_2", new SoundTask
		{
			Name = "lose_retry_move_2",
			Volume = 0.7f,
			Key = "lose-retry-move",
			SoundType = SoundManager.eType.Se,
			SeId = SoundManager.SE_IDS.SE_BATTLE_LOSE_GUDE_MOVE
		});
		dictionary.Add("lose_retry_move_3", new SoundTask
		{
			Name = "lose_retry_move_3",
			Volume = 0.5f,
			Key = "lose-retry-move",
			SoundType = SoundManager.eType.Se,
			SeId = SoundManager.SE_IDS.SE_BATTLE_LOSE_GUDE_MOVE
		});
		// The only entry with intro settings (IntroKey and IntroVolume) and an explicit Channel of
		// 2; the other entries leave these at SoundTask defaults.
		dictionary.Add("lose_bgm", new SoundTask
		{
			Name = "lose_bgm",
			Volume = 1f,
			IntroVolume = 1f,
			Channel = 2,
			Key = "lose-bgm",
			IntroKey = "lose_intro",
			BgmType = SoundTask.BGM_TYPE.LOSE,
			SoundType = SoundManager.eType.Bgm
		});
		dictionary.Add("battle_bgm", new SoundTask
		{
			Name = "battle_bgm",
			Volume = 1f,
			Key = "field-encount-bgm",
			BgmType = SoundTask.BGM_TYPE.BATTLE,
			SoundType = SoundManager.eType.Bgm
		});
		// Assigned once here; no member of this class changes the dictionary afterwards.
		m_soundTasks = dictionary;
	}

	protected override Dictionary<string, SoundTask> SoundTasks
	{
		get
		{
			return m_soundTasks;
		}
	}
}
