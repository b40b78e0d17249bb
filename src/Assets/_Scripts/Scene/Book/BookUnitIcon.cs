/*
 * Sets one picture-book grid icon from a unit's state, checked in order: owned, then encountered,
 * else unknown. It then requests the matching sprite asynchronously and shows either the check
 * mark or the unknown cover. The image stays transparent until its sprite arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using static GameData;
using static UserData;
using System.Linq;

public class BookUnitIcon : MonoBehaviour
{
	public enum eIconState
	{
		Have,			//所持
		Encounter,		//遭遇
		Empty,			//不明
	}

	[SerializeField] private Image	mUnitImg;
	[SerializeField] private GameObject	mCheckMark;
	[SerializeField] private GameObject	mEmpty;
	private int						m_viewListIndex;
	[SerializeField] private int		m_unit_id;
	
	private eIconState m_eIconState;
	public int GetUnitDataIndex { get { return m_viewListIndex; } }
	public int GetUnitId { get { return m_unit_id; } }
	public eIconState GetIconState { get { return m_eIconState; } }

	public void Init(int index, UnitData unit_data)
	{
		//----------------------
		m_viewListIndex = index;
		m_unit_id = unit_data.unitId;

		// A null owned-unit table is replaced by an empty array, so the lookup finds nothing and
		// falls through to the encounter check.
		if (DB.mUserUnit == null)
			DB.mUserUnit = new UserUnit[0];

		UserUnit retValue = DB.mUserUnit.FirstOrDefault(x => x.unitId == unit_data.unitId);
		if(retValue != null)
		{
			m_eIconState = eIconState.Have;
		}
		else
		{
			SystemData.EncounterUnit retEncValue = DB.GetEncounterUnit(unit_data.unitId);
			if(retEncValue != null)
			{
				m_eIconState = eIconState.Encounter;
			}
			else
			{
				m_eIconState = eIconState.Empty;
			}
		}

		//-------------------------------------------
		mCheckMark.SetActive(false);
		mEmpty.SetActive(m_eIconState == eIconState.Empty);

		//----------------------------
		int setUnitId = m_unit_id;

		if (mUnitImg)
		{
			// Made transparent so a reused icon shows nothing until its new sprite loads.
			mUnitImg.color = Color.clear;

			switch(m_eIconState)
			{
				case eIconState.Have:
				{
					StaticResourcePool.GetAsync_UnitIconSprite(unit_data.unitId,
						_asset =>
						{
							if (!this) { return; }
							if (!gameObject) { return; }
							if (mUnitImg == null) { return; }
							// Drops the sprite if the icon was destroyed or re-initialised for
							// another unit before loading finished, by comparing against the id
							// captured when the request was made.
							if (setUnitId != m_unit_id) { return; }

							mUnitImg.sprite = _asset;
							mUnitImg.color = Color.white;
						}
					);
					mCheckMark.SetActive(true);	//所持していればチェックマーク表示
					break;
				}

				case eIconState.Encounter:
				{
					EnemyData enemyData = DB.GetEnemyDataByUnitId(unit_data.unitId);

					s_enemy_text.Record textEnemyData =
						StaticTextLoader.GetEnemyText(enemyData.enemyId);

					// An encountered unit gets its enemy icon only when its enemy id is positive.
					if (enemyData.enemyId > 0)
					{
						StaticResourcePool.GetAsync_EnemyIconSprite(textEnemyData.image_id,
							_asset =>
							{
								if (!this) { return; }
								if (!gameObject) { return; }
								if (mUnitImg == null) { return; }
								if (setUnitId != m_unit_id) { return; }

								mUnitImg.sprite = _asset;
								mUnitImg.color = Color.white;
							}
						);
					}
					break;
				}

				case eIconState.Empty:
					break;

				default:
					m_eIconState = eIconState.Empty;
					break;
			}
		}

		// Set again after the switch because the default case can demote the state to Empty.
		mEmpty.SetActive(m_eIconState == eIconState.Empty);
	}


}
