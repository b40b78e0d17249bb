// Stand-in for the game's server: the one player's state, held in memory.
// It starts from seed.json and every request changes it through the methods here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	// a refused request: answered with the header's error code, title and message
	public sealed class Refusal : Exception
	{
		public readonly ErrorCode Code;
		public readonly string Title;

		public Refusal(string _title, string _message, ErrorCode _code = ErrorCode.CLOSE) : base(_message)
		{
			Code = _code;
			Title = _title;
		}
	}

	// one granted or spent thing, as BinaryLoader's AssetData carries it
	public sealed class AssetResult
	{
		public AssetType Type;
		public int Id;
		public int Num;
		public int Level;
		public int NewLevel;
		public int AddUserLevel;
		public List<KeyValuePair<int, int>> Items = new List<KeyValuePair<int, int>>();
	}

	public sealed class Present
	{
		public int Id;
		public AssetType Type;
		public int ContentId;
		public int Num;
		public int DeleteTime;
		public string Description = string.Empty;
	}

	public sealed class StageEnemy
	{
		public int EnemyId;
		public bool IsBoss;
		public bool IsScout;
		public int DropGp;
		public EnemyState State;
	}

	public sealed class StageBox
	{
		public int BoxId;
		public StageBoxType Type;
		public bool IsCanOpen;
	}

	public sealed class UnitSkillPoints
	{
		public int UnitId;
		public int[] Points = new int[0];
	}

	// a stage being played (begin_stage .. finish_stage); HPs are in 1/10000 as the client sends them
	public sealed class StageProgress
	{
		public const int FULL = 10000;

		public int NumberOfStep;
		public int StageId;
		public int PlayerHp = FULL;
		public int EnemyHp = FULL;
		public int ShieldHp = FULL;
		public List<UnitSkillPoints> SkillPoints = new List<UnitSkillPoints>();
		public List<StageEnemy> Enemies = new List<StageEnemy>();
		public List<StageEnemy> AddEnemies = new List<StageEnemy>();
		public List<StageBox> Boxes = new List<StageBox>();
		public bool IsFirstStage;
	}

	public sealed class GachaState
	{
		public int NextMovieTime;
		public int LastGpDrawDate;
		public int TodayGpDrawCount;
	}

	public sealed class PlayerState
	{
		public readonly Seed Seed;
		public readonly int StartTime;

		public string Uid;
		public string UserCode;
		public string NickName;
		public string Password;
		public int Gp;
		public int GoldEgg;
		public int FreeGoldEgg;
		public int SilverEgg;
		public int EventPoint;
		public readonly SortedDictionary<int, int> Jobs = new SortedDictionary<int, int>();
		public readonly List<int> Units = new List<int>();
		public readonly SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
		public readonly SortedDictionary<int, StageClearState> Stages = new SortedDictionary<int, StageClearState>();
		public readonly SortedSet<int> Encounters = new SortedSet<int>();
		public readonly SortedDictionary<int, int> Shops = new SortedDictionary<int, int>();
		public readonly List<Present> Presents = new List<Present>();
		public readonly HashSet<int> ReceivedConditions = new HashSet<int>();
		public readonly Dictionary<TimeType, int> TimeBonusUpdate = new Dictionary<TimeType, int>();
		public readonly Dictionary<int, GachaState> Gachas = new Dictionary<int, GachaState>();
		public readonly HashSet<string> MovedUids = new HashSet<string>();
		public readonly HashSet<string> UsedReceipts = new HashSet<string>();
		public int DeckJobId;
		public int[] DeckUnitIds = new int[0];
		public int TvPlayCount;
		public int TvUpdateSec;
		public StageProgress Progress;
		public int NextPresentId;
		public readonly Random Random;

		public PlayerState(Seed _seed, int _now, int _randomSeed)
		{
			Seed = _seed;
			StartTime = _now;
			Random = new Random(_randomSeed);
			SeedPlayer p = _seed.player;
			Uid = string.IsNullOrEmpty(p.uid) ? Guid.NewGuid().ToString("N") : p.uid;
			UserCode = p.user_code ?? string.Empty;
			NickName = p.nick_name ?? string.Empty;
			Password = p.password ?? string.Empty;
			Gp = p.gp;
			GoldEgg = p.gold_egg;
			FreeGoldEgg = p.free_gold_egg;
			SilverEgg = p.silver_egg;
			EventPoint = p.event_point;
			foreach (SeedUserJob j in p.jobs) { Jobs[j.id] = j.level; }
			foreach (int u in p.units) { if (!Units.Contains(u)) { Units.Add(u); } }
			foreach (SeedUserItem i in p.items) { Items[i.id] = i.amount; }
			foreach (SeedUserStage s in p.stages) { Stages[s.id] = s.state; }
			foreach (int u in p.encounter_units) { Encounters.Add(u); }
			foreach (int u in Units) { Encounters.Add(u); }
			DeckJobId = p.deck.job_id;
			DeckUnitIds = p.deck.unit_ids.ToArray();
			foreach (SeedPresent s in _seed.presents)
			{
				Presents.Add(new Present
				{
					Id = s.id,
					Type = s.type,
					ContentId = s.content_id,
					Num = s.num,
					DeleteTime = TimeAt(s.delete_days),
					Description = s.description ?? string.Empty,
				});
				NextPresentId = Math.Max(NextPresentId, s.id);
			}
			NextPresentId++;
			foreach (SeedGacha g in _seed.gachas) { Gachas[g.id] = new GachaState(); }
		}

		// a seed time given in days from the start
		public int TimeAt(double _days)
		{
			return (int)Math.Max(0, Math.Min(int.MaxValue, StartTime + _days * 86400.0));
		}

		#region derived values

		// user level: the sum of the job levels (at least 1, at most a byte as the loader reads it)
		public int Level
		{
			get { return Math.Max(1, Math.Min(byte.MaxValue, Jobs.Values.Sum())); }
		}

		public int GoldEggSum
		{
			get { return GoldEgg + FreeGoldEgg; }
		}

		public int ItemAmount(int _itemId)
		{
			int amount;
			return Items.TryGetValue(_itemId, out amount) ? amount : 0;
		}

		public StageClearState StageState(int _stageId)
		{
			StageClearState state;
			return Stages.TryGetValue(_stageId, out state) ? state : StageClearState.Unknown;
		}

		public SeedItem ItemData(int _itemId) { return Seed.items.FirstOrDefault(x => x.id == _itemId); }
		public SeedStage StageData(int _stageId) { return Seed.stages.FirstOrDefault(x => x.id == _stageId); }
		public SeedEnemy EnemyData(int _enemyId) { return Seed.enemies.FirstOrDefault(x => x.id == _enemyId); }
		public SeedGacha GachaData(int _gachaId) { return Seed.gachas.FirstOrDefault(x => x.id == _gachaId); }
		public SeedShop ShopData(int _shopId) { return Seed.shop.FirstOrDefault(x => x.id == _shopId); }

		public bool IsEventOpen(int _eventId, int _now)
		{
			if (_eventId <= 0)
			{
				return true;
			}
			SeedEvent ev = Seed.events.FirstOrDefault(x => x.id == _eventId);
			return ev != null && TimeAt(ev.start_days) <= _now && _now < TimeAt(ev.end_days);
		}

		#endregion

		#region spending

		// gold eggs: the free ones go first
		public void SpendGoldEgg(int _num)
		{
			if (_num <= 0)
			{
				return;
			}
			if (GoldEggSum < _num)
			{
				throw new Refusal("金のたまごが足りません", "金のたまごが " + _num + " こ必要です (持っているのは " + GoldEggSum + " こ)。");
			}
			int free = Math.Min(FreeGoldEgg, _num);
			FreeGoldEgg -= free;
			GoldEgg -= _num - free;
		}

		public void SpendGp(int _num)
		{
			if (_num <= 0)
			{
				return;
			}
			if (Gp < _num)
			{
				throw new Refusal("GPが足りません", "GPが " + _num + " 必要です (持っているのは " + Gp + ")。");
			}
			Gp -= _num;
		}

		public void SpendSilverEgg(int _num)
		{
			if (_num <= 0)
			{
				return;
			}
			if (SilverEgg < _num)
			{
				throw new Refusal("銀のたまごが足りません", "銀のたまごが " + _num + " こ必要です (持っているのは " + SilverEgg + " こ)。");
			}
			SilverEgg -= _num;
		}

		public void SpendItem(int _itemId, int _num)
		{
			if (_num <= 0)
			{
				return;
			}
			int have = ItemAmount(_itemId);
			if (have < _num)
			{
				throw new Refusal("アイテムが足りません", "アイテム " + _itemId + " が " + _num + " こ必要です (持っているのは " + have + " こ)。");
			}
			Items[_itemId] = have - _num;
		}

		// pays a price in the given asset
		public void Pay(AssetType _type, int _id, int _price)
		{
			switch (_type)
			{
			case AssetType.Money:
				SpendGp(_price);
				break;
			case AssetType.GoldEgg:
				SpendGoldEgg(_price);
				break;
			case AssetType.SilverEgg:
				SpendSilverEgg(_price);
				break;
			case AssetType.Item:
				SpendItem(_id, _price);
				break;
			default:
				throw new Refusal("購入できません", "この支払い方法 (" + _type + ") は使えません。");
			}
		}

		#endregion

		#region granting

		// adds one asset to the state and says what the player got
		public AssetResult Grant(AssetType _type, int _id, int _num)
		{
			AssetResult result = new AssetResult { Type = _type, Id = _id, Num = _num };
			int levelBefore = Level;
			switch (_type)
			{
			case AssetType.Money:
				Gp = (int)Math.Min(int.MaxValue, (long)Gp + _num);
				break;
			case AssetType.GoldEgg:
				FreeGoldEgg = Math.Min(short.MaxValue - GoldEgg, FreeGoldEgg + _num);
				break;
			case AssetType.SilverEgg:
				SilverEgg = Math.Min(short.MaxValue, SilverEgg + _num);
				break;
			case AssetType.Item:
				Items[_id] = ItemAmount(_id) + _num;
				break;
			case AssetType.Unit:
				if (!Units.Contains(_id))
				{
					Units.Add(_id);
				}
				Encounters.Add(_id);
				break;
			case AssetType.Job:
				GrantJob(result);
				break;
			}
			if (Level > levelBefore)
			{
				result.AddUserLevel = Level;
			}
			return result;
		}

		public AssetResult Grant(SeedAsset _asset)
		{
			return Grant(_asset.type, _asset.id, _asset.num);
		}

		// a new job comes at level 1 (level 1, newLevel 0); one already held goes up a level
		// (level = before, newLevel = after); one at the top level turns into the exchange item.
		private void GrantJob(AssetResult _result)
		{
			_result.Num = 1;
			int level;
			if (!Jobs.TryGetValue(_result.Id, out level))
			{
				Jobs[_result.Id] = 1;
				_result.Level = 1;
				_result.NewLevel = 0;
				return;
			}
			_result.Level = level;
			if (level < Seed.job_max_level)
			{
				Jobs[_result.Id] = level + 1;
				_result.NewLevel = level + 1;
				return;
			}
			_result.NewLevel = level;
			int exchangeItem = Seed.constant_param.job_max_exchange_item_id;
			if (exchangeItem > 0)
			{
				Items[exchangeItem] = ItemAmount(exchangeItem) + 1;
				_result.Items.Add(new KeyValuePair<int, int>(exchangeItem, 1));
			}
		}

		#endregion

		#region presents

		public void ReceivePresent(Present _present, List<AssetResult> _results)
		{
			Presents.Remove(_present);
			_results.Add(Grant(_present.Type, _present.ContentId, _present.Num));
		}

		// presents past their delete time are gone
		public void DropExpiredPresents(int _now)
		{
			Presents.RemoveAll(x => x.DeleteTime > 0 && x.DeleteTime <= _now);
		}

		#endregion

		#region time bonus

		public int TimeBonusUpdateTime(TimeType _type)
		{
			int time;
			return TimeBonusUpdate.TryGetValue(_type, out time) ? time : 0;
		}

		#endregion

		#region gacha

		public GachaState GachaStateOf(int _gachaId, int _now)
		{
			GachaState state;
			if (!Gachas.TryGetValue(_gachaId, out state))
			{
				state = new GachaState();
				Gachas[_gachaId] = state;
			}
			// the GP draw count is per day
			if (state.LastGpDrawDate > 0 && DayOf(state.LastGpDrawDate) != DayOf(_now))
			{
				state.TodayGpDrawCount = 0;
			}
			return state;
		}

		// a day number (the days turn at midnight, Japan time, as the game's players live)
		public static int DayOf(int _unixTime)
		{
			return (int)((_unixTime + 9L * 3600L) / 86400L);
		}

		public static int NextDayStart(int _unixTime)
		{
			return (int)((DayOf(_unixTime) + 1L) * 86400L - 9L * 3600L);
		}

		public SeedWeightedAsset DrawFrom(List<SeedWeightedAsset> _pool)
		{
			int total = _pool.Sum(x => Math.Max(0, x.weight));
			if (total <= 0)
			{
				throw new Refusal("抽選できません", "抽選の中身がありません。", ErrorCode.CLOSE);
			}
			int roll = Random.Next(total);
			foreach (SeedWeightedAsset entry in _pool)
			{
				roll -= Math.Max(0, entry.weight);
				if (roll < 0)
				{
					return entry;
				}
			}
			return _pool[_pool.Count - 1];
		}

		#endregion

		#region event

		// my place on the boss event ranking: 1 + the players with more points
		public int MyRanking()
		{
			return 1 + Seed.boss_event.ranking.Count(x => x.point > EventPoint);
		}

		#endregion
	}
}
