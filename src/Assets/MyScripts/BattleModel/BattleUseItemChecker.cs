/*
 * Predicts what using a battle item would do, from ItemData fetched with DB.GetItemData and the
 * party HP and shield read from the BattleManager. The two GetPreResult methods give before and
 * after values for heal and shield items. ItemCount_MaxUse gives how many of an item can still be
 * used, combining the owned amount, the amount already used from the callback, the item's maxUsing
 * limit, and, for heal items, how many it takes to fill up.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static GameData;
using GameClass;
using static UserData;
using UnityEngine;

/// <summary>
/// バトル内で使ったアイテムの効果予測を行うクラス
/// </summary>
public class BattleUseItemChecker : IUseBattleItemCheck
{
	private BattleManager m_battleManager;
	/// <summary>
	/// Returns running totals of items used so far; it is queried on every ItemCount_MaxUse call.
	/// </summary>
	private Func<List<UserItem>> m_cbGetSumUsedItem;

	/// <param name="_battleManager">dll内のデータを取得するために渡してほしい</param>
	/// <param name="_cbGetSumUsedItem">使ったアイテムの取得メソッド</param>
	public BattleUseItemChecker(BattleManager _battleManager, Func<List<UserItem>> _cbGetSumUsedItem)
	{
		m_battleManager = _battleManager;
		m_cbGetSumUsedItem = _cbGetSumUsedItem;
	}

	/// <summary>
	/// 回復アイテムを使うと、どう変化するかを計算し取得する
	/// </summary>
	/// <param name="_itemId">回復アイテムのID</param>
	/// <param name="_itemCount">アイテムの使用個数</param>
	/// <param name="_before">使用する前の値</param>
	/// <param name="_after">使用した後の値</param>
	public void GetPreResult_UseHealItem(int _itemId, int _itemCount, out int _before, out int _after)
	{
		// Both outputs stay 0 for an unknown id or an item of another use category.
		_before = _after = 0;

		ItemData itemData = DB.GetItemData(_itemId);
		if (itemData == null || itemData.useCategory != eItemUseCategory.BattleAndFieldHeal)
		{
			return;
		}

		// Example: effect 30, count 2, 50 of 100 HP gives before 50 and after 100, clamped down
		// from 110.
		int getHealPoint = itemData.effectValue * _itemCount;

		_before = (int)this.m_battleManager.GetPartyHp();
		_after = (int)Mathf.Clamp(this.m_battleManager.GetPartyHp() + getHealPoint, 0, this.m_battleManager.GetMaxPartyHp());
	}

	/// <summary>
	/// 盾回復アイテムを使うと、どう変化するかを計算し取得する
	/// </summary>
	/// <param name="_itemId">盾回復アイテムのID</param>
	/// <param name="_itemCount">アイテムの使用個数</param>
	/// <param name="_before">使用する前の値</param>
	/// <param name="_after">使用した後の値</param>
	public void GetPreResult_UseShieldHealItem(int _itemId, int _itemCount, out int _before, out int _after)
	{
		_before = _after = 0;

		ItemData itemData = DB.GetItemData(_itemId);
		if (itemData == null || itemData.useCategory != eItemUseCategory.BattleAndFieldShieldHeal)
		{
			return;
		}

		int getHealPoint = itemData.effectValue * _itemCount;

		_before = (int)this.m_battleManager.GetShield();
		// The upper bound is the over-max shield value from the BattleManager.
		_after = (int)Mathf.Clamp(this.m_battleManager.GetShield() + getHealPoint, 0, this.m_battleManager.GetOverMaxShield());
	}

	/// <summary>
	/// 指定したアイテムの最大使用可能個数を取得する
	/// </summary>
	public int ItemCount_MaxUse(int _itemId)
	{
		ItemData itemData = DB.GetItemData(_itemId);
		UserItem userItemData = DB.GetUserItemData(_itemId);
		List<UserItem> usedItems = null;
		m_cbGetSumUsedItem.Execute_Func<List<UserItem>>(out usedItems);

		UserItem usedItemData = usedItems.Find(_item => _item.itemId == itemData.itemId);
		int personalOwnItemsCount = userItemData == null ? 0 : userItemData.amount;
		int usedCount = usedItemData == null ? 0 : usedItemData.amount;

		// Owned amount minus the amount already used, floored at 0.
		int remainderItem = Mathf.Max(0, personalOwnItemsCount - usedCount);

		if (remainderItem <= 0)
		{
			return 0;
		}

		/* 使用可能個数の算出
			●使いすぎ対策 
			・つなぎの計算で意味不明な数になるので、計算前に「使用可能個数」を割り出してから計算を行う
		 */
		int maxUsingDif = itemData.maxUsing - usedCount;
		// A maxUsing of 0 or less means no limit on uses. Example: own 10, used 3, maxUsing 5
		// gives a remainder of 7 and 2 uses left under the limit, so 2.
		int itemCountLimitUsed = itemData.maxUsing <= 0 ? remainderItem : Mathf.Max(0, Mathf.Min(remainderItem, maxUsingDif));

		switch (itemData.useCategory)
		{
			case eItemUseCategory.BattleAndFieldHeal:
				return CountCanUseHealItem(itemCountLimitUsed, itemData);

			case eItemUseCategory.BattleAtkChange:
			case eItemUseCategory.BattleDefChange:
			case eItemUseCategory.BattleSpeedChange:
			case eItemUseCategory.BattleEnemyAtkChange:
			case eItemUseCategory.BattleEnemyDefChange:
			case eItemUseCategory.BattleEnemySpeedChange:
			case eItemUseCategory.RedBoxOpen:
			case eItemUseCategory.AddEnemy:
			case eItemUseCategory.EncounterUp:
				// These categories are used one at a time: 1 if any can still be used, otherwise
				// 0.
				return itemCountLimitUsed <= 0 ? 0 : 1;

			case eItemUseCategory.BattleAndFieldShieldHeal:
				return CountCanUseShieldHealItem(itemCountLimitUsed, itemData);

			default:
				return 0;
		}
	}

	public int MaxHp { get { return (int)this.m_battleManager.GetMaxPartyHp(); } }
	public int MaxShield { get { return (int)this.m_battleManager.GetOverMaxShield(); } }

	// 指定したアイテムIDが使用した場合に使える値
	private int CountCanUseHealItem(int _countRemain, ItemData _itemData)
	{
		float healDif = this.m_battleManager.GetMaxPartyHp() - this.m_battleManager.GetPartyHp();
		// Counts how many items cover the missing HP, rounding up so the last one may overheal.
		// Example: missing 45 with effect 20 gives 3, which is then capped by the remaining count.
		int canUseCount = Mathf.CeilToInt(healDif / _itemData.effectValue);
		return Mathf.Min(canUseCount, _countRemain);
	}

	// 指定したアイテムIDが使用した場合に使える値
	private int CountCanUseShieldHealItem(int _countRemain, ItemData _itemData)
	{
		float shieldDif = this.m_battleManager.GetOverMaxShield() - this.m_battleManager.GetShield();
		// A non-positive effect value falls back to every remaining item.
		int canUseCount = _itemData.effectValue <= 0 ? _countRemain : Mathf.CeilToInt(shieldDif / _itemData.effectValue);
		return Mathf.Min(canUseCount, _countRemain);
	}

	~BattleUseItemChecker()
	{
		m_battleManager = null;
		m_cbGetSumUsedItem = null;
	}
}
