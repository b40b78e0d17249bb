using System;
using UnityEngine;

/// <summary>
/// マスターデータ: アドベンチャーイベントの起動条件
/// StaticTextLoader が ab_game_data/text_datas/s_adv_event_trigger から読む
/// </summary>
public class s_adv_event_trigger : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// フィールド (ステージID)
		/// </summary>
		public int field_id;

		/// <summary>
		/// トリガーID
		/// </summary>
		public int trigger_id;

		/// <summary>
		/// 起動するイベントID (s_adv_event_data)
		/// </summary>
		public int event_id;

		/// <summary>
		/// 置く場所 (マップのボックスID)
		/// </summary>
		public int box_id;

		/// <summary>
		/// 有効か (0 より大きければ有効)
		/// </summary>
		public int is_enable;

		/// <summary>
		/// 起動の種類 (AdventureEventTrigger.eTriggerType)
		/// </summary>
		public int trigger_type;

		/// <summary>
		/// 起動に要るフラグ名
		/// </summary>
		public string is_trigger_flag_on;

		/// <summary>
		/// 表示に要るフラグ名
		/// </summary>
		public string is_view_flag_on;

		/// <summary>
		/// 表示位置のずらし X
		/// </summary>
		public float pos_x_offset_view;

		/// <summary>
		/// 表示位置のずらし Y
		/// </summary>
		public float pos_y_offset_view;
	}
}
