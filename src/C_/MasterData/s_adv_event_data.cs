using System;
using UnityEngine;

/// <summary>
/// マスターデータ: アドベンチャーイベントの処理 (1行がイベントの1ステップ)
/// StaticTextLoader が ab_game_data/text_datas/s_adv_event_data から読む
/// </summary>
public class s_adv_event_data : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// イベントID
		/// </summary>
		public int event_id;

		/// <summary>
		/// イベント内のメッセージID (開始は最小のID)
		/// </summary>
		public int message_id;

		/// <summary>
		/// 処理の種類 (AdventureEventData.eProcessType)
		/// </summary>
		public int event_type;

		/// <summary>
		/// 話し手 (s_talker_data の talker_id。0 はなし)
		/// </summary>
		public int talker_id;

		/// <summary>
		/// メッセージ (string.Format の引数は AdventureTextArgData.eFormatArg の並び)
		/// </summary>
		public string message;

		/// <summary>
		/// IF で調べるフラグ名
		/// </summary>
		public string flag_check;

		/// <summary>
		/// 立てるフラグ名
		/// </summary>
		public string set_flag_target;

		/// <summary>
		/// フラグに入れる値 (0 より大きければ true)
		/// </summary>
		public int set_flag;

		/// <summary>
		/// Wait の秒数
		/// </summary>
		public float wait_sec;

		/// <summary>
		/// 次のメッセージID (Message・Wait はこれ。IF は真のとき)
		/// </summary>
		public int select_msg_id_1;

		/// <summary>
		/// 選択肢2・IF が偽のときの次のメッセージID
		/// </summary>
		public int select_msg_id_2;

		/// <summary>
		/// 選択肢3の次のメッセージID
		/// </summary>
		public int select_msg_id_3;

		/// <summary>
		/// 選択肢4の次のメッセージID
		/// </summary>
		public int select_msg_id_4;

		/// <summary>
		/// 選択肢1の文言
		/// </summary>
		public string select_msg_1;

		/// <summary>
		/// 選択肢2の文言
		/// </summary>
		public string select_msg_2;

		/// <summary>
		/// 選択肢3の文言
		/// </summary>
		public string select_msg_3;

		/// <summary>
		/// 選択肢4の文言
		/// </summary>
		public string select_msg_4;
	}
}
