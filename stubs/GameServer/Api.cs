// Stand-in for the game's server: what each url does. Every handler reads the request's fields
// (named as NetManager adds them), changes the player's state and writes the blocks that the
// request's callback in NetManager reads, in its order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public sealed class Api
	{
		private readonly PlayerState m_state;
		private readonly Func<int> m_clock;
		private readonly Dictionary<string, Action<Request, Answer, int>> m_routes;
		private readonly object m_lock = new object();

		public PlayerState State { get { return m_state; } }

		public Api(PlayerState _state, Func<int> _clock)
		{
			m_state = _state;
			m_clock = _clock;
			m_routes = new Dictionary<string, Action<Request, Answer, int>>(StringComparer.OrdinalIgnoreCase)
			{
				{ "app/initialize", Initialize },
				{ "app/get_all", GetAll },
				{ "app/set_user_name", SetUserName },
				{ "app/get_info", GetInfo },
				{ "app/exchange_item", ExchangeItem },
				{ "app/data_move_register_pass", DataMoveRegisterPass },
				{ "app/data_move_check_pass", DataMoveCheckPass },
				{ "app/data_move_execute", DataMoveExecute },
				{ "app/resume_app", ResumeApp },
				{ "stage/begin_stage", BeginStage },
				{ "stage/update_stage", UpdateStage },
				{ "stage/finish_stage", FinishStage },
				{ "stage/get_field_box", GetFieldBox },
				{ "stage/use_field_item", UseFieldItem },
				{ "stage/revival_stage", RevivalStage },
				{ "gacha/get_gacha", GetGacha },
				{ "gacha/draw", DrawGacha },
				{ "present/present_recieve", PresentReceive },
				{ "present/present_recieve_all", PresentReceiveAll },
				{ "present/present_condition", PresentCondition },
				{ "present/present_tv", PresentTv },
				{ "present/present_login_bonus", PresentLoginBonus },
				{ "present/present_sns_share", PresentSnsShare },
				{ "shop/purchase_shop", PurchaseShop },
				{ "shop/purchase_before", PurchaseBefore },
				{ "shop/purchase", Purchase },
				{ "ad/get_interstitial", GetInterstitial },
				{ "event/get_boss_event", GetBossEvent },
				{ "event/get_all_ranking", GetAllRanking },
				{ "event/get_event_reward", GetEventReward },
			};
		}

		public IEnumerable<string> Urls { get { return m_routes.Keys; } }

		public bool Knows(string _url)
		{
			return m_routes.ContainsKey(_url);
		}

		// answers one request; a refusal becomes an error answer (header only)
		public byte[] Handle(string _url, Request _request)
		{
			lock (m_lock)
			{
				int now = m_clock();
				Answer answer = new Answer
				{
					AppVersion = m_state.Seed.app_version,
					ServerTime = now,
					AbVersion = m_state.Seed.ab_version,
					AbSizeMb = m_state.Seed.ab_size_mb,
				};
				string guid = _request.Str("guid");
				// a device whose data moved to another one learns it from the header
				answer.DataMove = !string.IsNullOrEmpty(guid) && m_state.MovedUids.Contains(guid);
				try
				{
					Action<Request, Answer, int> route;
					if (!m_routes.TryGetValue(_url, out route))
					{
						throw new Refusal("エラー", "知らないURLです: " + _url, ErrorCode.CLOSE);
					}
					m_state.DropExpiredPresents(now);
					route(_request, answer, now);
				}
				catch (Refusal refusal)
				{
					answer = new Answer
					{
						AppVersion = answer.AppVersion,
						ServerTime = now,
						AbVersion = answer.AbVersion,
						AbSizeMb = answer.AbSizeMb,
						Error = refusal.Code,
						ErrorTitle = refusal.Title,
						ErrorMessage = refusal.Message,
					};
				}
				return answer.ToBytes();
			}
		}

		// SetDefaultAsset in NetManager: user, jobs, units, items
		private void DefaultAsset(Answer _answer)
		{
			_answer.Add(Blocks.User(m_state));
			_answer.Add(Blocks.UserJobs(m_state));
			_answer.Add(Blocks.UserUnits(m_state));
			_answer.Add(Blocks.UserItems(m_state));
		}

		private List<SeedGacha> OpenGachas(int _now)
		{
			return m_state.Seed.gachas.Where(g => m_state.IsEventOpen(g.event_id, _now)).ToList();
		}

		private List<SeedNotice> LiveNotices(int _now, HashSet<int> _exclude)
		{
			return m_state.Seed.notices
				.Where(n => m_state.TimeAt(n.start_days) <= _now && _now < m_state.TimeAt(n.end_days))
				.Where(n => _exclude == null || !_exclude.Contains(n.id))
				.ToList();
		}

		// exclusion_notice: {"0":{"noticeId":1,"startTime":..,"endTime":..},...}: the notices the client has
		private static HashSet<int> ExcludedNotices(Request _request)
		{
			HashSet<int> ids = new HashSet<int>();
			foreach (Dictionary<string, object> notice in Request.JsonObjects(_request.Str("exclusion_notice")))
			{
				object id;
				if (notice.TryGetValue("noticeId", out id))
				{
					ids.Add(Request.ToInt(id));
				}
			}
			return ids;
		}

		#region app

		// app/initialize: os, model → initialize, user
		private void Initialize(Request _request, Answer _answer, int _now)
		{
			Seed seed = m_state.Seed;
			_answer.Add(Blocks.Initialize(m_state.Uid, seed.app_version, seed.app_store_url, seed.ab_dl_url));
			_answer.Add(Blocks.User(m_state));
		}

		// app/get_all: data_versions, exclusion_notice → get_all, gacha, job, unit, item, stage, presents,
		// shop, deck, tv, time bonus, notice, banner, stage progress
		private void GetAll(Request _request, Answer _answer, int _now)
		{
			HashSet<ServerDataType> send = new HashSet<ServerDataType>
			{
				ServerDataType.ConstantParams, ServerDataType.Shop, ServerDataType.PresentCondition,
			};
			Dictionary<string, object> versions = Request.JsonObject(_request.Str("data_versions"));
			ServerDataType[] versioned = { ServerDataType.AdSetting, ServerDataType.Job, ServerDataType.Unit, ServerDataType.Item, ServerDataType.Stage, ServerDataType.Enemy };
			foreach (ServerDataType type in versioned)
			{
				object version;
				string key = ((int)type).ToString();
				if (versions == null || !versions.TryGetValue(key, out version) || Request.ToInt(version) != m_state.Seed.data_version)
				{
					send.Add(type);
				}
			}
			_answer.Add(Blocks.GetAll(m_state, send, _now));
			_answer.Add(Blocks.Gachas(m_state, OpenGachas(_now), _now));
			_answer.Add(Blocks.UserJobs(m_state));
			_answer.Add(Blocks.UserUnits(m_state));
			_answer.Add(Blocks.UserItems(m_state));
			_answer.Add(Blocks.UserStages(m_state));
			_answer.Add(Blocks.Presents(m_state.Presents));
			_answer.Add(Blocks.UserShops(m_state));
			_answer.Add(Blocks.Deck(m_state));
			_answer.Add(Blocks.UserTv(m_state));
			_answer.Add(Blocks.TimeBonus(m_state));
			_answer.Add(Blocks.Notices(m_state, LiveNotices(_now, ExcludedNotices(_request))));
			_answer.Add(Blocks.AdBanners(m_state.Seed.ad_banners));
			_answer.Add(Blocks.Progress(m_state.Progress));
		}

		// app/set_user_name: user_name → user
		private void SetUserName(Request _request, Answer _answer, int _now)
		{
			string name = (_request.Str("user_name") ?? string.Empty).Trim();
			if (name.Length == 0)
			{
				throw new Refusal("名前を入力してください", "名前が空です。");
			}
			if (name.Length > 6)
			{
				throw new Refusal("名前が長すぎます", "名前は6文字までです。");
			}
			m_state.NickName = name;
			_answer.Add(Blocks.User(m_state));
		}

		// app/get_info: present_ids (the ones the client has), exclusion_notice → presents (new ones), notices
		private void GetInfo(Request _request, Answer _answer, int _now)
		{
			HashSet<int> known = new HashSet<int>(Request.JsonInts(_request.Str("present_ids")));
			_answer.Add(Blocks.Presents(m_state.Presents.Where(p => !known.Contains(p.Id)).ToList()));
			_answer.Add(Blocks.Notices(m_state, LiveNotices(_now, ExcludedNotices(_request))));
		}

		// app/exchange_item: item_id, content_type, amount → asset, user, jobs, units, items.
		// Popup_ItemGet puts the asset type first and the item id second, so "item_id" holds the type
		// and "content_type" the id. Silver eggs turn into gold eggs, ticket pieces into tickets.
		private void ExchangeItem(Request _request, Answer _answer, int _now)
		{
			AssetType type = (AssetType)_request.Int("item_id");
			int id = _request.Int("content_type");
			SeedConstantParam c = m_state.Seed.constant_param;
			List<AssetResult> results = new List<AssetResult>();
			if (type == AssetType.SilverEgg)
			{
				int rate = Math.Max(1, c.silver_egg_exchange_num);
				int num = m_state.SilverEgg / rate;
				if (num <= 0)
				{
					throw new Refusal("交換できません", "銀のたまごが " + rate + " こ必要です。");
				}
				m_state.SpendSilverEgg(num * rate);
				results.Add(m_state.Grant(AssetType.GoldEgg, 0, num));
			}
			else if (type == AssetType.Item && m_state.ItemData(id) != null && m_state.ItemData(id).use_category == ItemUseCategory.PonTicketSpare)
			{
				int rate = Math.Max(1, c.pon_ticket_spare_exchange_num);
				int num = m_state.ItemAmount(id) / rate;
				if (num <= 0 || c.pon_ticket_item <= 0)
				{
					throw new Refusal("交換できません", "交換に " + rate + " こ必要です。");
				}
				m_state.SpendItem(id, num * rate);
				results.Add(m_state.Grant(AssetType.Item, c.pon_ticket_item, num));
			}
			else
			{
				throw new Refusal("交換できません", "このアイテムは交換できません。");
			}
			_answer.Add(Blocks.Assets(results));
			DefaultAsset(_answer);
		}

		// app/data_move_register_pass: input_pass → user (with the password)
		private void DataMoveRegisterPass(Request _request, Answer _answer, int _now)
		{
			string pass = _request.Str("input_pass") ?? string.Empty;
			if (pass.Length == 0)
			{
				throw new Refusal("パスワードを入力してください", "パスワードが空です。");
			}
			m_state.Password = pass;
			_answer.Add(Blocks.User(m_state));
		}

		private bool IsMoveTarget(Request _request)
		{
			string pass = _request.Str("input_pass") ?? string.Empty;
			string code = _request.Str("input_user_pass") ?? string.Empty;
			return m_state.Password.Length > 0 && pass == m_state.Password
				&& string.Equals(code, m_state.UserCode, StringComparison.OrdinalIgnoreCase);
		}

		// app/data_move_check_pass: input_pass (password), input_user_pass (user code) → that user,
		// or an empty user when none matches (the client then says "not found")
		private void DataMoveCheckPass(Request _request, Answer _answer, int _now)
		{
			_answer.Add(IsMoveTarget(_request) ? Blocks.User(m_state) : Blocks.NoUser());
		}

		// app/data_move_execute: os, model, input_pass, input_user_pass → user. The account gets a new
		// uid, the old one is told its data moved, and so is this answer: the client restarts and
		// its next app/initialize hands it the account.
		private void DataMoveExecute(Request _request, Answer _answer, int _now)
		{
			if (!IsMoveTarget(_request))
			{
				throw new Refusal("引き継ぎできません", "ユーザーコードかパスワードが違います。");
			}
			m_state.MovedUids.Add(m_state.Uid);
			m_state.Uid = Guid.NewGuid().ToString("N");
			m_state.Password = string.Empty;
			_answer.DataMove = true;
			_answer.Add(Blocks.User(m_state));
		}

		// app/resume_app: header only
		private void ResumeApp(Request _request, Answer _answer, int _now)
		{
		}

		#endregion

		#region stage

		private StageProgress RequireProgress()
		{
			if (m_state.Progress == null)
			{
				throw new Refusal("ステージがありません", "プレイ中のステージがありません。");
			}
			return m_state.Progress;
		}

		private static int ClampHp(int _hp)
		{
			return Math.Max(0, Math.Min(StageProgress.FULL, _hp));
		}

		// skill_points: [{"unit_id":1001,"points":[0]},...]
		private static List<UnitSkillPoints> ReadSkillPoints(string _json)
		{
			List<UnitSkillPoints> list = new List<UnitSkillPoints>();
			foreach (Dictionary<string, object> entry in Request.JsonObjects(_json))
			{
				object unitId, points;
				UnitSkillPoints sp = new UnitSkillPoints();
				if (entry.TryGetValue("unit_id", out unitId)) { sp.UnitId = Request.ToInt(unitId); }
				if (entry.TryGetValue("points", out points) && points is List<object>)
				{
					sp.Points = ((List<object>)points).Select(Request.ToInt).ToArray();
				}
				list.Add(sp);
			}
			return list;
		}

		// use_items: [{"itemId":1,"amount":2},...]: the items used in battle, taken from the state
		private void SpendUsedItems(Request _request)
		{
			Dictionary<int, int> used = new Dictionary<int, int>();
			foreach (Dictionary<string, object> entry in Request.JsonObjects(_request.Str("use_items")))
			{
				object id, amount;
				if (!entry.TryGetValue("itemId", out id) || !entry.TryGetValue("amount", out amount))
				{
					continue;
				}
				int itemId = Request.ToInt(id);
				used[itemId] = (used.ContainsKey(itemId) ? used[itemId] : 0) + Request.ToInt(amount);
			}
			foreach (KeyValuePair<int, int> pair in used)
			{
				if (m_state.ItemAmount(pair.Key) < pair.Value)
				{
					throw new Refusal("アイテムが足りません", "使ったアイテム " + pair.Key + " が足りません。");
				}
			}
			foreach (KeyValuePair<int, int> pair in used)
			{
				m_state.SpendItem(pair.Key, pair.Value);
			}
		}

		// deck_data: JsonUtility's {"jobId":1,"unitIds":[1001,1002,0,0]}
		private void ReadDeck(Request _request)
		{
			Dictionary<string, object> deck = Request.JsonObject(_request.Str("deck_data"));
			if (deck == null)
			{
				return;
			}
			object jobId, unitIds;
			if (deck.TryGetValue("jobId", out jobId))
			{
				int id = Request.ToInt(jobId);
				if (id > 0 && !m_state.Jobs.ContainsKey(id))
				{
					throw new Refusal("編成できません", "持っていない職業です: " + id);
				}
				m_state.DeckJobId = id;
			}
			if (deck.TryGetValue("unitIds", out unitIds) && unitIds is List<object>)
			{
				int[] ids = ((List<object>)unitIds).Select(Request.ToInt).ToArray();
				foreach (int id in ids)
				{
					if (id > 0 && !m_state.Units.Contains(id))
					{
						throw new Refusal("編成できません", "持っていない仲間です: " + id);
					}
				}
				m_state.DeckUnitIds = ids;
			}
		}

		// stage/begin_stage: stage_id, deck_data → progress, stages, items
		private void BeginStage(Request _request, Answer _answer, int _now)
		{
			int stageId = _request.Int("stage_id");
			SeedStage stage = m_state.StageData(stageId);
			if (stage == null)
			{
				throw new Refusal("ステージがありません", "ステージ " + stageId + " はありません。");
			}
			StageClearState state = m_state.StageState(stageId);
			// a stage entered with an item (a map) is opened by that item, not by the stage before it
			if (state == StageClearState.Unknown && stage.item_id <= 0)
			{
				throw new Refusal("まだ遊べません", "ステージ " + stageId + " はまだ開いていません。");
			}
			if (m_state.Level < stage.need_level)
			{
				throw new Refusal("まだ遊べません", "レベル " + stage.need_level + " から遊べます。");
			}
			if (!m_state.IsEventOpen(stage.event_id, _now))
			{
				throw new Refusal("イベントは終わりました", "このステージは遊べません。");
			}
			ReadDeck(_request);
			if (stage.item_id > 0)
			{
				m_state.SpendItem(stage.item_id, 1);
			}

			StageProgress p = new StageProgress { StageId = stageId, IsFirstStage = state == StageClearState.New };
			for (int i = 0; i < stage.enemy_ids.Count; i++)
			{
				int enemyId = stage.enemy_ids[i];
				// the boss: the ids the stage names, or else the last enemy
				bool isBoss = stage.boss_enemy_ids != null ? stage.boss_enemy_ids.Contains(enemyId) : i == stage.enemy_ids.Count - 1;
				p.Enemies.Add(NewEnemy(enemyId, isBoss));
			}
			foreach (SeedBox box in stage.boxes)
			{
				p.Boxes.Add(new StageBox { BoxId = box.id, Type = box.type, IsCanOpen = true });
			}
			m_state.Progress = p;
			if (state == StageClearState.New)
			{
				m_state.Stages[stageId] = StageClearState.NotCleared;
			}

			_answer.Add(Blocks.Progress(p));
			_answer.Add(Blocks.UserStages(m_state));
			_answer.Add(Blocks.UserItems(m_state));
		}

		private StageEnemy NewEnemy(int _enemyId, bool _isBoss)
		{
			SeedEnemy data = m_state.EnemyData(_enemyId);
			if (data == null)
			{
				throw new Refusal("エラー", "敵 " + _enemyId + " がありません。", ErrorCode.CLOSE);
			}
			return new StageEnemy
			{
				EnemyId = _enemyId,
				IsBoss = _isBoss,
				IsScout = data.can_scout && !_isBoss,
				DropGp = data.drop_gp,
				State = EnemyState.None,
			};
		}

		// stage/update_stage: number_of_step, player_hp, shield_hp, skill_points, enemy_num, enemy_id,
		// enemy_state, roulette_result, is_add_enemy, use_items, unix_time
		//   → progress, asset, user, jobs, units, items.
		// The enemy at enemy_num (of the added enemies when is_add_enemy is 1) takes enemy_state:
		// a dead one drops its GP, a scouted one (or a roulette success) joins as a unit, and a roulette
		// happening draws one of the seed's happening rewards.
		private void UpdateStage(Request _request, Answer _answer, int _now)
		{
			StageProgress p = RequireProgress();
			List<StageEnemy> list = _request.Int("is_add_enemy") == 1 ? p.AddEnemies : p.Enemies;
			int index = _request.Int("enemy_num");
			if (index < 0 || index >= list.Count)
			{
				throw new Refusal("エラー", "敵の番号 " + index + " がありません。", ErrorCode.CLOSE);
			}
			StageEnemy enemy = list[index];
			int enemyId = _request.Int("enemy_id");
			if (enemy.EnemyId != enemyId)
			{
				throw new Refusal("エラー", "敵 " + enemyId + " はその番号にいません。", ErrorCode.CLOSE);
			}
			SpendUsedItems(_request);

			p.NumberOfStep = _request.Int("number_of_step");
			p.PlayerHp = ClampHp((int)_request.Float("player_hp"));
			p.ShieldHp = ClampHp((int)_request.Float("shield_hp"));
			p.SkillPoints = ReadSkillPoints(_request.Str("skill_points"));
			p.EnemyHp = StageProgress.FULL;

			EnemyState state = (EnemyState)_request.Int("enemy_state");
			RouletteResult roulette = (RouletteResult)_request.Int("roulette_result");
			enemy.State = state;
			SeedEnemy data = m_state.EnemyData(enemyId);
			List<AssetResult> results = new List<AssetResult>();
			if (data != null)
			{
				m_state.Encounters.Add(data.unit_id);
				if (state == EnemyState.Dead && enemy.DropGp > 0)
				{
					results.Add(m_state.Grant(AssetType.Money, 0, enemy.DropGp));
				}
				bool scouted = state == EnemyState.ScoutSuccess || roulette == RouletteResult.Success;
				if (scouted && enemy.IsScout && !m_state.Units.Contains(data.unit_id))
				{
					results.Add(m_state.Grant(AssetType.Unit, data.unit_id, 1));
				}
				if (state == EnemyState.ScoutItem && m_state.Seed.happening_rewards.Count > 0)
				{
					results.Add(m_state.Grant(m_state.DrawFrom(m_state.Seed.happening_rewards)));
				}
			}

			_answer.Add(Blocks.Progress(p));
			_answer.Add(Blocks.Assets(results));
			DefaultAsset(_answer);
		}

		// stage/finish_stage: stage_result, deck_data, use_items → stages, items.
		// A clear marks the stage cleared, opens the next one and grants the clear rewards.
		private void FinishStage(Request _request, Answer _answer, int _now)
		{
			StageProgress p = RequireProgress();
			ReadDeck(_request);
			SpendUsedItems(_request);
			StageResult result = (StageResult)_request.Int("stage_result");
			SeedStage stage = m_state.StageData(p.StageId);
			if (result == StageResult.Clear && stage != null)
			{
				bool first = m_state.StageState(stage.id) != StageClearState.Cleared;
				m_state.Stages[stage.id] = StageClearState.Cleared;
				if (stage.clear_open_stage_id > 0 && m_state.StageState(stage.clear_open_stage_id) == StageClearState.Unknown)
				{
					m_state.Stages[stage.clear_open_stage_id] = StageClearState.New;
				}
				if (first)
				{
					foreach (SeedAsset reward in stage.first_clear_rewards) { m_state.Grant(reward); }
				}
				foreach (SeedAsset reward in stage.clear_rewards) { m_state.Grant(reward); }
				if (stage.event_id > 0 && stage.event_id == m_state.Seed.boss_event.event_id)
				{
					m_state.EventPoint += stage.event_point;
				}
			}
			m_state.Progress = null;

			_answer.Add(Blocks.UserStages(m_state));
			_answer.Add(Blocks.UserItems(m_state));
		}

		// stage/revival_stage: plan, number_of_step, enemy_hp, player_hp, shield_hp, skill_points,
		// use_items, unix_time → progress, asset, user, jobs, units, items.
		// Plans A, B, C cost the constant params' gold eggs and give back the seed's HP; 0 or Quit: no revival.
		private void RevivalStage(Request _request, Answer _answer, int _now)
		{
			StageProgress p = RequireProgress();
			RevivalPlan plan = (RevivalPlan)_request.Int("plan");
			SeedConstantParam c = m_state.Seed.constant_param;
			SeedRevival r = m_state.Seed.revival;
			int cost = 0;
			int hp = -1;
			switch (plan)
			{
			case RevivalPlan.A: cost = c.revival_need_gold_egg_a; hp = r.plan_a_hp; break;
			case RevivalPlan.B: cost = c.revival_need_gold_egg_b; hp = r.plan_b_hp; break;
			case RevivalPlan.C: cost = c.revival_need_gold_egg_c; hp = r.plan_c_hp; break;
			}
			m_state.SpendGoldEgg(cost);
			SpendUsedItems(_request);
			p.NumberOfStep = _request.Int("number_of_step");
			p.EnemyHp = ClampHp((int)_request.Float("enemy_hp"));
			p.PlayerHp = hp >= 0 ? ClampHp(hp) : ClampHp((int)_request.Float("player_hp"));
			p.ShieldHp = ClampHp((int)_request.Float("shield_hp"));
			p.SkillPoints = ReadSkillPoints(_request.Str("skill_points"));

			_answer.Add(Blocks.Progress(p));
			_answer.Add(Blocks.Assets(new List<AssetResult>()));
			DefaultAsset(_answer);
		}

		// stage/get_field_box: number_of_step, box_id, unix_time → progress, asset, user, jobs, units, items.
		// A red box takes one of the constant params' red box key.
		private void GetFieldBox(Request _request, Answer _answer, int _now)
		{
			StageProgress p = RequireProgress();
			int boxId = _request.Int("box_id");
			StageBox box = p.Boxes.FirstOrDefault(b => b.BoxId == boxId);
			if (box == null || !box.IsCanOpen)
			{
				throw new Refusal("開けられません", "宝箱 " + boxId + " はありません。");
			}
			SeedStage stage = m_state.StageData(p.StageId);
			SeedBox data = stage == null ? null : stage.boxes.FirstOrDefault(b => b.id == boxId);
			if (box.Type == StageBoxType.RedBox)
			{
				m_state.SpendItem(m_state.Seed.constant_param.red_box_open_item_id, 1);
			}
			box.IsCanOpen = false;
			p.NumberOfStep = _request.Int("number_of_step");
			List<AssetResult> results = new List<AssetResult>();
			if (data != null)
			{
				foreach (SeedAsset content in data.contents) { results.Add(m_state.Grant(content)); }
			}

			_answer.Add(Blocks.Progress(p));
			_answer.Add(Blocks.Assets(results));
			DefaultAsset(_answer);
		}

		// stage/use_field_item: number_of_step, use_item_id, client_item_num, unix_time → progress, items.
		// Heals heal by effect_value percent; an AddEnemy item brings one more (non-boss) stage enemy.
		private void UseFieldItem(Request _request, Answer _answer, int _now)
		{
			StageProgress p = RequireProgress();
			int itemId = _request.Int("use_item_id");
			SeedItem item = m_state.ItemData(itemId);
			if (item == null)
			{
				throw new Refusal("使えません", "アイテム " + itemId + " はありません。");
			}
			m_state.SpendItem(itemId, 1);
			p.NumberOfStep = _request.Int("number_of_step");
			switch (item.use_category)
			{
			case ItemUseCategory.BattleAndFieldHeal:
				p.PlayerHp = ClampHp(p.PlayerHp + item.effect_value * 100);
				break;
			case ItemUseCategory.BattleAndFieldShieldHeal:
				p.ShieldHp = ClampHp(p.ShieldHp + item.effect_value * 100);
				break;
			case ItemUseCategory.AddEnemy:
				List<StageEnemy> normal = p.Enemies.Where(e => !e.IsBoss).ToList();
				if (normal.Count > 0)
				{
					StageEnemy pick = normal[m_state.Random.Next(normal.Count)];
					p.AddEnemies.Add(NewEnemy(pick.EnemyId, false));
				}
				break;
			}

			_answer.Add(Blocks.Progress(p));
			_answer.Add(Blocks.UserItems(m_state));
		}

		#endregion

		#region gacha

		// gacha/get_gacha → gacha
		private void GetGacha(Request _request, Answer _answer, int _now)
		{
			_answer.Add(Blocks.Gachas(m_state, OpenGachas(_now), _now));
		}

		// gacha/draw: gacha_id, track_num, gacha_draw_count, is_multiple, ticket_id, is_movie_ad
		//   → asset, gacha, user, jobs, units, items.
		// The price: a ticket (ticket_id > 0), a movie ad (once per movie_interval_sec), or the gacha's
		// single/multiple price in gold eggs (GOLD_EGG_ONLY) or GP (GP_ONLY, up to its draws a day).
		// Each draw picks one pool entry by weight and grants it.
		private void DrawGacha(Request _request, Answer _answer, int _now)
		{
			int gachaId = _request.Int("gacha_id");
			SeedGacha gacha = m_state.GachaData(gachaId);
			if (gacha == null || !m_state.IsEventOpen(gacha.event_id, _now))
			{
				throw new Refusal("ガチャがありません", "このガチャは引けません。");
			}
			GachaState gs = m_state.GachaStateOf(gachaId, _now);
			bool multiple = _request.Int("is_multiple") == 1;
			int ticketId = _request.Int("ticket_id");
			bool movie = _request.Int("is_movie_ad") == 1;
			int draws = multiple ? Math.Max(1, gacha.multiple_draw_num) : 1;
			if (ticketId > 0)
			{
				SeedItem ticket = m_state.ItemData(ticketId);
				if (ticket == null || ticket.use_category != ItemUseCategory.GachaTicket)
				{
					throw new Refusal("使えません", "アイテム " + ticketId + " はチケットではありません。");
				}
				m_state.SpendItem(ticketId, 1);
			}
			else if (movie)
			{
				if (gacha.movie_interval_sec <= 0 || _now < gs.NextMovieTime)
				{
					throw new Refusal("まだ引けません", "動画で引けるのは " + Blocks.DateString(gs.NextMovieTime) + " からです。");
				}
				draws = 1;
				gs.NextMovieTime = _now + gacha.movie_interval_sec;
			}
			else if (gacha.type == GachaType.GOLD_EGG_ONLY)
			{
				m_state.SpendGoldEgg(multiple ? gacha.multiple_price : gacha.single_price);
			}
			else
			{
				if (gacha.one_day_gp_draw_max > 0 && gs.TodayGpDrawCount + draws > gacha.one_day_gp_draw_max)
				{
					throw new Refusal("今日はもう引けません", "このガチャは1日 " + gacha.one_day_gp_draw_max + " 回までです。");
				}
				m_state.SpendGp(multiple ? gacha.multiple_price : gacha.single_price);
				gs.TodayGpDrawCount += draws;
				gs.LastGpDrawDate = _now;
			}

			List<AssetResult> results = new List<AssetResult>();
			for (int i = 0; i < draws; i++)
			{
				results.Add(m_state.Grant(m_state.DrawFrom(gacha.pool)));
			}

			_answer.Add(Blocks.Assets(results));
			_answer.Add(Blocks.Gachas(m_state, OpenGachas(_now), _now));
			DefaultAsset(_answer);
		}

		#endregion

		#region present

		// present/present_recieve: user_present_id → asset, user, jobs, units, items
		private void PresentReceive(Request _request, Answer _answer, int _now)
		{
			int id = _request.Int("user_present_id");
			Present present = m_state.Presents.FirstOrDefault(p => p.Id == id);
			if (present == null)
			{
				throw new Refusal("受け取れません", "プレゼント " + id + " はありません。");
			}
			List<AssetResult> results = new List<AssetResult>();
			m_state.ReceivePresent(present, results);
			_answer.Add(Blocks.Assets(results));
			DefaultAsset(_answer);
		}

		// present/present_recieve_all: user_present_ids ([1,2,..]) → presents (those left), asset, user, jobs, units, items
		private void PresentReceiveAll(Request _request, Answer _answer, int _now)
		{
			List<int> ids = Request.JsonInts(_request.Str("user_present_ids")).ToList();
			List<AssetResult> results = new List<AssetResult>();
			foreach (int id in ids)
			{
				Present present = m_state.Presents.FirstOrDefault(p => p.Id == id);
				if (present != null)
				{
					m_state.ReceivePresent(present, results);
				}
			}
			if (results.Count == 0)
			{
				throw new Refusal("受け取れません", "受け取れるプレゼントがありません。");
			}
			_answer.Add(Blocks.Presents(m_state.Presents));
			_answer.Add(Blocks.Assets(results));
			DefaultAsset(_answer);
		}

		// present/present_condition: present_condition_ids ([1,..]) → asset, user, jobs, units, items.
		// A UnitGet condition is met when the player has as many units as its amount.
		private void PresentCondition(Request _request, Answer _answer, int _now)
		{
			List<AssetResult> results = new List<AssetResult>();
			foreach (int id in Request.JsonInts(_request.Str("present_condition_ids")))
			{
				SeedPresentCondition condition = m_state.Seed.present_conditions.FirstOrDefault(x => x.id == id);
				if (condition == null || m_state.ReceivedConditions.Contains(id))
				{
					throw new Refusal("受け取れません", "報酬 " + id + " は受け取れません。");
				}
				if (condition.type == ConditionPresentType.UnitGet && m_state.Units.Count < condition.amount)
				{
					throw new Refusal("受け取れません", "仲間が " + condition.amount + " 人必要です。");
				}
				m_state.ReceivedConditions.Add(id);
				results.Add(m_state.Grant(condition.content));
			}
			_answer.Add(Blocks.Assets(results));
			DefaultAsset(_answer);
		}

		// present/present_tv: play_count, track_num → asset, tv, user, jobs, units, items.
		// One reward (by weight) per movie, up to the ad setting's tv_day_limit a day. The tv's
		// updateSec is the moment the day's count resets (the next day's start), as HomeUI and
		// Popup_LuckyChance_TV_Inactive read it; once it has passed, the count starts again.
		private void PresentTv(Request _request, Answer _answer, int _now)
		{
			if (m_state.TvUpdateSec < _now)
			{
				m_state.TvPlayCount = 0;
			}
			int limit = m_state.Seed.ad_setting.tv_day_limit;
			if (limit > 0 && m_state.TvPlayCount >= limit)
			{
				throw new Refusal("今日はもう見られません", "動画のごほうびは1日 " + limit + " 回までです。");
			}
			List<AssetResult> results = new List<AssetResult>();
			if (m_state.Seed.tv_rewards.Count > 0)
			{
				results.Add(m_state.Grant(m_state.DrawFrom(m_state.Seed.tv_rewards)));
			}
			m_state.TvPlayCount++;
			m_state.TvUpdateSec = PlayerState.NextDayStart(_now);
			_answer.Add(Blocks.Assets(results));
			_answer.Add(Blocks.UserTv(m_state));
			DefaultAsset(_answer);
		}

		private AssetResult TakeTimeBonus(TimeType _type, int _now)
		{
			SeedTimeBonus bonus = m_state.Seed.time_bonus.FirstOrDefault(x => x.type == _type);
			if (bonus == null)
			{
				throw new Refusal("受け取れません", "このボーナスはありません。");
			}
			if (m_state.TimeBonusUpdateTime(_type) >= _now)
			{
				throw new Refusal("受け取れません", "次のボーナスは " + Blocks.DateString(m_state.TimeBonusUpdateTime(_type)) + " からです。");
			}
			m_state.TimeBonusUpdate[_type] = _now + bonus.interval_sec;
			return m_state.Grant(bonus.content_type, bonus.content_id, bonus.num);
		}

		// present/present_login_bonus: track_num → asset, time bonus, user, jobs, units, items
		private void PresentLoginBonus(Request _request, Answer _answer, int _now)
		{
			List<AssetResult> results = new List<AssetResult> { TakeTimeBonus(TimeType.LoginBonus, _now) };
			_answer.Add(Blocks.Assets(results));
			_answer.Add(Blocks.TimeBonus(m_state));
			DefaultAsset(_answer);
		}

		// present/present_sns_share: type, track_num → asset, time bonus, user, jobs, units, items.
		// type 4 is the home screen's share (HomeController), the others a share after a get (Share).
		private void PresentSnsShare(Request _request, Answer _answer, int _now)
		{
			TimeType type = _request.Int("type") == 4 ? TimeType.HomeShare : TimeType.Share;
			List<AssetResult> results = new List<AssetResult> { TakeTimeBonus(type, _now) };
			_answer.Add(Blocks.Assets(results));
			_answer.Add(Blocks.TimeBonus(m_state));
			DefaultAsset(_answer);
		}

		#endregion

		#region shop

		// shop/purchase_shop: shop_id, use_contnt_num → asset, shops, user, jobs, units, items
		private void PurchaseShop(Request _request, Answer _answer, int _now)
		{
			int shopId = _request.Int("shop_id");
			SeedShop shop = m_state.ShopData(shopId);
			if (shop == null || !m_state.IsEventOpen(shop.event_id, _now))
			{
				throw new Refusal("購入できません", "商品 " + shopId + " はありません。");
			}
			int bought;
			m_state.Shops.TryGetValue(shopId, out bought);
			if (shop.limit > 0 && bought >= shop.limit)
			{
				throw new Refusal("購入できません", "この商品は " + shop.limit + " 回までです。");
			}
			m_state.Pay(shop.payment_type, shop.payment_id, shop.price);
			m_state.Shops[shopId] = bought + 1;
			List<AssetResult> results = new List<AssetResult>();
			foreach (SeedAsset content in shop.content) { results.Add(m_state.Grant(content)); }

			_answer.Add(Blocks.Assets(results));
			_answer.Add(Blocks.UserShops(m_state));
			DefaultAsset(_answer);
		}

		private SeedPaymentShop PaymentProduct(Request _request)
		{
			string productId = _request.Str("product_id") ?? string.Empty;
			SeedPaymentShop product = m_state.Seed.payment_shop.FirstOrDefault(x => x.product_id == productId);
			if (product == null)
			{
				throw new Refusal("購入できません", "商品 " + productId + " はありません。");
			}
			return product;
		}

		// Shop/purchase_before: product_id → header only
		private void PurchaseBefore(Request _request, Answer _answer, int _now)
		{
			PaymentProduct(_request);
		}

		// Shop/purchase: product_id, receipt → asset, user. A receipt counts once; the eggs bought
		// are paid eggs, the bonus ones free.
		private void Purchase(Request _request, Answer _answer, int _now)
		{
			SeedPaymentShop product = PaymentProduct(_request);
			string receipt = _request.Str("receipt") ?? string.Empty;
			if (receipt.Length == 0 || m_state.UsedReceipts.Contains(receipt))
			{
				throw new Refusal("購入できません", "レシートが正しくありません。");
			}
			m_state.UsedReceipts.Add(receipt);
			m_state.GoldEgg = Math.Min(short.MaxValue - m_state.FreeGoldEgg, m_state.GoldEgg + product.gold_egg_num);
			List<AssetResult> results = new List<AssetResult>
			{
				new AssetResult { Type = AssetType.GoldEgg, Id = 0, Num = product.gold_egg_num },
			};
			if (product.bonus_gold_egg_num > 0)
			{
				results.Add(m_state.Grant(AssetType.GoldEgg, 0, product.bonus_gold_egg_num));
			}
			_answer.Add(Blocks.Assets(results));
			_answer.Add(Blocks.User(m_state));
		}

		#endregion

		#region ad

		// ad/get_interstitial: is_first_load → interstitial (id 0: none)
		private void GetInterstitial(Request _request, Answer _answer, int _now)
		{
			_answer.Add(Blocks.AdInterstitial(m_state.Seed.ad_interstitial));
		}

		#endregion

		#region event

		private void RequireBossEvent(Request _request, int _now)
		{
			int eventId = _request.Int("eventId");
			if (eventId != m_state.Seed.boss_event.event_id || !m_state.IsEventOpen(eventId, _now))
			{
				throw new Refusal("イベントは終わりました", "イベント " + eventId + " は開かれていません。");
			}
		}

		// event/get_boss_event: eventId → boss stages, my point
		private void GetBossEvent(Request _request, Answer _answer, int _now)
		{
			RequireBossEvent(_request, _now);
			_answer.Add(Blocks.BossEventStages(m_state));
			_answer.Add(Blocks.MyEventPoint(m_state));
		}

		// event/get_all_ranking: eventId → ranking, my point
		private void GetAllRanking(Request _request, Answer _answer, int _now)
		{
			RequireBossEvent(_request, _now);
			_answer.Add(Blocks.EventRanking(m_state));
			_answer.Add(Blocks.MyEventPoint(m_state));
		}

		// event/get_event_reward: eventId → rewards, my point
		private void GetEventReward(Request _request, Answer _answer, int _now)
		{
			RequireBossEvent(_request, _now);
			_answer.Add(Blocks.BossEventRewards(m_state));
			_answer.Add(Blocks.MyEventPoint(m_state));
		}

		#endregion
	}
}
