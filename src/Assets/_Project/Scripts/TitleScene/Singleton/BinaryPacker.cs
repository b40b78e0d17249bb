// BinaryPacker: 通信のリクエスト本体を作る (NetManager がフォームの "_bdi" として送る)
//
// Request layout (the body; numbers little-endian, written with BinUtils as BinaryLoader reads the answers):
//   body   = [header block] [API block]      the API block is left out for APIs without fields
//                                            (gacha/get_gacha, app/resume_app); the url names the API
//   block  = int16 field count, then each field in the order of its pack_* below:
//              name  : uint8 byte length + ASCII bytes
//              type  : uint8  1 = int32, 2 = string
//              value : int32                          (type 1)
//                      int32 UTF-16 unit count + UTF-16LE units, as BinUtils.PackBigUnicode (type 2)
//   header block = appver (int32), guid (string; empty before app/initialize gives one)
//   "_bdi" = Base64 of the body (standard alphabet, with padding), sent url-encoded in the form.
//   JSON fields (data_versions, deck_data, use_items, ...) are strings holding JSON text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// リクエスト本体のパッカー
/// AddField で値を積み、API の pack_* でその API のフィールドを決まった順と型で書き出す。
/// ヘッダーは最後に SetMode(PREPEND) → pack_header で先頭に差し込み、GetData で取り出す (取り出すと空に戻る)
/// </summary>
public static class BinaryPacker
{
	#region Define

	/// <summary>書き出し位置</summary>
	public enum PACK_MODE
	{
		APPEND = 0,		// 後ろに足す
		PREPEND,		// 先頭に差し込む
	}

	/// <summary>フィールドの型 (本体に 1 byte で書く)</summary>
	private enum FIELD_TYPE : byte
	{
		INT = 1,		// int32
		STRING = 2,		// int32 の文字数 + UTF-16LE
	}

	private struct FieldDef
	{
		public string name;
		public FIELD_TYPE type;

		public FieldDef(string _name, FIELD_TYPE _type)
		{
			name = _name;
			type = _type;
		}
	}

	private static FieldDef I(string _name) { return new FieldDef(_name, FIELD_TYPE.INT); }
	private static FieldDef S(string _name) { return new FieldDef(_name, FIELD_TYPE.STRING); }

	#endregion

	#region Field

	/// <summary>AddField で積まれ、まだ書き出していない値</summary>
	private static List<KeyValuePair<string, object>> mFields = new List<KeyValuePair<string, object>>();

	/// <summary>書き出したデータ (1 文字 = 1 byte。BinUtils の Pack* と同じ形)</summary>
	private static StringBuilder mData = new StringBuilder();

	private static PACK_MODE mMode = PACK_MODE.APPEND;

	#endregion

	#region Public

	/// <summary>
	/// フィールドの値を積む。値は次の pack_* がその API の型 (int32 / 文字列) にして書く
	/// </summary>
	public static void AddField(string _name, object _value)
	{
		mFields.Add(new KeyValuePair<string, object>(_name, _value));
	}

	/// <summary>
	/// 次からの pack_* の書き出し位置
	/// </summary>
	public static void SetMode(PACK_MODE _mode)
	{
		mMode = _mode;
	}

	/// <summary>
	/// 書き出したデータを Base64 で取り出し、パッカーを空に戻す
	/// </summary>
	public static string GetData()
	{
		byte[] bytes = new byte[mData.Length];
		for (int i = 0; i < mData.Length; i++)
		{
			bytes[i] = (byte)mData[i];
		}
		Clear();
		return Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// 積んだ値と書き出したデータを捨てる
	/// </summary>
	public static void Clear()
	{
		mFields.Clear();
		mData.Length = 0;
		mMode = PACK_MODE.APPEND;
	}

	#endregion

	#region Header

	public static void pack_header() { Pack(I("appver"), S("guid")); }

	#endregion

	#region app

	public static void pack_app_initialize() { Pack(I("os"), S("model")); }

	public static void pack_app_get_all() { Pack(S("data_versions"), S("exclusion_notice")); }

	public static void pack_app_set_user_name() { Pack(S("user_name")); }

	public static void pack_app_get_info() { Pack(S("present_ids"), S("exclusion_notice")); }

	public static void pack_app_exchange_item() { Pack(I("item_id"), I("content_type"), I("amount")); }

	public static void pack_app_data_move_register_pass() { Pack(S("input_pass")); }

	public static void pack_app_data_move_check_pass() { Pack(S("input_pass"), S("input_user_pass")); }

	public static void pack_app_data_move_execute() { Pack(I("os"), S("model"), S("input_pass"), S("input_user_pass")); }

	#endregion

	#region stage

	public static void pack_stage_begin_stage() { Pack(I("stage_id"), S("deck_data")); }

	public static void pack_stage_update_stage()
	{
		Pack(I("number_of_step"), I("player_hp"), I("shield_hp"), S("skill_points"), I("enemy_num"), I("enemy_id"),
			I("enemy_state"), I("roulette_result"), I("is_add_enemy"), S("use_items"), I("unix_time"));
	}

	public static void pack_stage_finish_stage() { Pack(I("stage_result"), S("deck_data"), S("use_items")); }

	public static void pack_stage_revival_stage()
	{
		Pack(I("plan"), I("number_of_step"), I("enemy_hp"), I("player_hp"), I("shield_hp"), S("skill_points"),
			S("use_items"), I("unix_time"));
	}

	public static void pack_stage_use_field_item() { Pack(I("number_of_step"), I("use_item_id"), I("client_item_num"), I("unix_time")); }

	public static void pack_stage_get_field_box() { Pack(I("number_of_step"), I("box_id"), I("unix_time")); }

	#endregion

	#region gacha

	public static void pack_gacha_draw()
	{
		Pack(I("gacha_id"), I("track_num"), I("gacha_draw_count"), I("is_multiple"), I("ticket_id"), I("is_movie_ad"));
	}

	#endregion

	#region present

	public static void pack_present_present_recieve() { Pack(I("user_present_id")); }

	public static void pack_present_present_recieve_all() { Pack(S("user_present_ids")); }

	public static void pack_present_present_condition() { Pack(S("present_condition_ids")); }

	public static void pack_present_present_tv() { Pack(I("play_count"), I("track_num")); }

	public static void pack_present_present_login_bonus() { Pack(I("track_num")); }

	public static void pack_present_present_sns_share() { Pack(I("type"), I("track_num")); }

	#endregion

	#region shop

	public static void pack_shop_purchase_shop() { Pack(I("shop_id"), I("use_contnt_num")); }

	public static void pack_shop_purchase_before() { Pack(S("product_id")); }

	public static void pack_shop_purchase() { Pack(S("product_id"), S("receipt")); }

	#endregion

	#region ad

	public static void pack_ad_get_interstitial() { Pack(I("is_first_load")); }

	#endregion

	#region event

	public static void pack_event_get_boss_event() { Pack(I("eventId")); }

	public static void pack_event_get_all_ranking() { Pack(I("eventId")); }

	public static void pack_event_get_event_reward() { Pack(I("eventId")); }

	#endregion

	#region Pack

	// 1 ブロックを書く: 積んだ値からフィールドを名前で取り、定義の順と型で書き出す
	private static void Pack(params FieldDef[] _defs)
	{
		StringBuilder block = new StringBuilder();
		block.Append(BinUtils.PackShort((short)_defs.Length));
		for (int i = 0; i < _defs.Length; i++)
		{
			object value = TakeField(_defs[i].name);
			block.Append(PackName(_defs[i].name));
			block.Append(BinUtils.PackByte((byte)_defs[i].type));
			if (_defs[i].type == FIELD_TYPE.INT)
			{
				block.Append(BinUtils.PackInt(ToInt(_defs[i].name, value)));
			}
			else
			{
				block.Append(BinUtils.PackBigUnicode(ToText(value)));
			}
		}
		for (int i = 0; i < mFields.Count; i++)
		{
			Debug.LogWarning("BinaryPacker: field \"" + mFields[i].Key + "\" is not part of this API; it is not sent.");
		}
		mFields.Clear();

		if (mMode == PACK_MODE.PREPEND)
		{
			mData.Insert(0, block.ToString());
		}
		else
		{
			mData.Append(block.ToString());
		}
	}

	private static object TakeField(string _name)
	{
		for (int i = 0; i < mFields.Count; i++)
		{
			if (mFields[i].Key == _name)
			{
				object value = mFields[i].Value;
				mFields.RemoveAt(i);
				return value;
			}
		}
		Debug.LogWarning("BinaryPacker: field \"" + _name + "\" was not added; it is sent empty.");
		return null;
	}

	private static string PackName(string _name)
	{
		string result = BinUtils.PackByte((byte)_name.Length);
		for (int i = 0; i < _name.Length; i++)
		{
			result += BinUtils.PackByte((byte)_name[i]);
		}
		return result;
	}

	private static int ToInt(string _name, object _value)
	{
		if (_value == null)
		{
			return 0;
		}
		if (_value is string)
		{
			int parsed;
			if (int.TryParse((string)_value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
			{
				return parsed;
			}
			Debug.LogWarning("BinaryPacker: field \"" + _name + "\" is not a number: " + _value);
			return 0;
		}
		if (_value is float || _value is double || _value is decimal)
		{
			return (int)Math.Round(Convert.ToDouble(_value, CultureInfo.InvariantCulture));
		}
		return Convert.ToInt32(_value, CultureInfo.InvariantCulture);
	}

	private static string ToText(object _value)
	{
		if (_value == null)
		{
			return string.Empty;
		}
		return _value as string ?? Convert.ToString(_value, CultureInfo.InvariantCulture);
	}

	#endregion
}
