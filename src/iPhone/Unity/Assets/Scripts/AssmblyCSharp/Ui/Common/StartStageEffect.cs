/*
 * Fills five labels from the area, chapter and stage text records: id name and name for area and
 * chapter, and name only for the stage. A null record blanks its labels, unassigned labels are
 * skipped, and _stageData is not read.
 */
using UnityEngine;
using TMPro;

public class StartStageEffect : MonoBehaviour
{
	[SerializeField]
	TextMeshProUGUI m_areaIdName;
	[SerializeField]
	TextMeshProUGUI m_areaName;
	[SerializeField]
	TextMeshProUGUI m_chapterIdName;
	[SerializeField]
	TextMeshProUGUI m_chapterName;
	[SerializeField]
	TextMeshProUGUI m_stageName;

	public void Init(GameData.StageData _stageData, s_area_text.Record _areaText, s_chapter_text.Record _chapterText, s_stage_text.Record _stageText)
	{
		if (m_areaIdName)
		{
			m_areaIdName.text = _areaText == null ? string.Empty : _areaText.id_name;
		}

		if (m_areaName)
		{
			m_areaName.text = _areaText == null ? string.Empty : _areaText.name;
		}

		if (m_chapterIdName)
		{
			m_chapterIdName.text = _chapterText == null ? string.Empty : _chapterText.id_name;
		}

		if (m_chapterName)
		{
			m_chapterName.text = _chapterText == null ? string.Empty : _chapterText.name;
		}

		if (m_stageName)
		{
			m_stageName.text = _stageText == null ? string.Empty : _stageText.name;
		}
	}
}
