public class SaveData
{
	public string UserGuid;

	public enum eServerDataType
	{
		None = 0,
		ConstantParams,
		AdSetting,
		Job,
		Unit,
		Item,
		Stage,
		Enemy,
		Shop,
		PresentCondition
	}

	public SaveGameData mSaveGameData = new SaveGameData();

	[System.Serializable]
	public class SaveGameData
	{
		/// <summary>
		/// その他ゲーム定数を受け取ったときのバージョン
		/// </summary>
		public int constantParamVersion;
		/// <summary>
		/// その他ゲーム定数を保持するクラス
		/// </summary>
		public SystemData.ConstantParam constantParam;

		/// <summary>
		/// 広告設定を受け取ったときのバージョン
		/// </summary>
		public int adSettingVersion;
		/// <summary>
		/// 広告設定を保持するクラス
		/// </summary>
		public SystemData.AdSetting adSetting;

		/// <summary>
		/// 職業のデータを受け取ったときのバージョン
		/// </summary>
		public int jobUnitDataVersion;
		/// <summary>
		/// 職業のデータを保持するクラス
		/// </summary>
		public GameData.JobUnitData[] jobUnitData;

		/// <summary>
		/// ユニットのデータを受け取ったときのバージョン
		/// </summary>
		public int unitDataVersion;
		/// <summary>
		/// ユニットのデータを保持するクラス
		/// </summary>
		public GameData.UnitData[] unitData;

		/// <summary>
		/// アイテムのデータを受け取ったときのバージョン
		/// </summary>
		public int itemDataVersion;
		/// <summary>
		/// アイテムのデータを保持するクラス
		/// </summary>
		public GameData.ItemData[] itemData;

		/// <summary>
		/// フィールドのデータを受け取ったときのバージョン
		/// </summary>
		public int stageDataVersion;
		/// <summary>
		/// フィールドのデータを保持するクラス
		/// </summary>
		public GameData.StageData[] stageData;

		/// <summary>
		/// 敵のデータを受け取ったときのバージョン
		/// </summary>
		public int enamyDataVersion;
		/// <summary>
		/// 敵のデータを保持するクラス
		/// </summary>
		public GameData.EnemyData[] enamyData;

		/// <summary>
		/// ショップ一覧を受け取ったときのバージョン
		/// </summary>
		public int shopDataVersion;
		/// <summary>
		/// ショップ一覧のデータを保持するクラス
		/// </summary>
		public SystemData.ShopData[] shopData;
	}

	public SaveSettingData mSaveSettingData = new SaveSettingData();

	[System.Serializable]
	public class SaveSettingData
	{
		public float	BgmMasterVolume	= 1f;
		public float	SeMasterVolume	= 1f;
		public float	VoiceMasterVolume = 1f;

		public double lastInterstitialTime;

		// Deckセーブ用
		public	UserData.DeckData DeckData;
		public GameClass.eUnitSortType UnitSortType;	//!< ユニットソートタイプ
		public GameClass.eJobType JobSortType;			//!< 職種でソートしたときの職業

		public	bool isHighPower	= false;

		// AB バージョン
		public	int abVersion 		= -1;
	}

	public SaveNoticeData	mSaveNoticeData = new SaveNoticeData();
	[System.Serializable]
	public class SaveNoticeData
	{
		// 制限時間の切迫通知
		public SystemData.Notice[]	noticeDatas;
	}
}
