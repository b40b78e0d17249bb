using System;
using UnityEngine;

/// <summary>
/// マスターデータ: キーの並びで引くテキスト (DataBranch に積む)
/// StaticTextLoader が ab_game_data/text_datas/s_branch_table_text から読む
/// </summary>
public class s_branch_table_text : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// キー
		/// </summary>
		public string key;

		/// <summary>
		/// サブキー1 (空ならここまで)
		/// </summary>
		public string subKey_1;

		/// <summary>
		/// サブキー2
		/// </summary>
		public string subKey_2;

		/// <summary>
		/// サブキー3
		/// </summary>
		public string subKey_3;

		/// <summary>
		/// サブキー4
		/// </summary>
		public string subKey_4;

		/// <summary>
		/// テキスト
		/// </summary>
		public string content;
	}
}
