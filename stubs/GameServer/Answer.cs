// Stand-in for the game's server: an answer in the layout BinaryLoader reads (src/Scripts/System/BinaryLoader.cs).
// BinaryLoader reads an answer front to back with one pointer: first get_header, then the blocks the
// request's callback in NetManager asks for, in that order. So an answer is the header and then one
// block per get_* call of that callback. Every get_* starts with a short it skips ("コマンド数");
// the header's holds the number of blocks that follow, each block's holds 1.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public sealed class Answer
	{
		public int AppVersion;
		public int ServerTime;
		public int AbVersion;
		public int AbSizeMb;
		public bool DataMove;
		public ErrorCode Error = ErrorCode.NONE;
		public string ErrorTitle = string.Empty;
		public string ErrorMessage = string.Empty;

		private readonly List<Action<BinWriter>> m_blocks = new List<Action<BinWriter>>();

		public void Add(Action<BinWriter> _block)
		{
			m_blocks.Add(_block);
		}

		public byte[] ToBytes()
		{
			BinWriter w = new BinWriter();
			// get_header
			w.WriteShort(Error == ErrorCode.NONE ? m_blocks.Count : 0);
			w.WriteInt(AppVersion);
			w.WriteInt(ServerTime);
			w.WriteShort(AbVersion);
			w.WriteShort(AbSizeMb);
			w.WriteBool(DataMove);
			w.WriteByte((int)Error);
			w.WriteUnicode(ErrorTitle);
			w.WriteUnicode(ErrorMessage);
			// after an error the client reads no further
			if (Error == ErrorCode.NONE)
			{
				foreach (Action<BinWriter> block in m_blocks)
				{
					w.WriteShort(1);
					block(w);
				}
			}
			return w.ToArray();
		}
	}

	// one writer per BinaryLoader.get_* method; each writes the block after its leading short
	public static class Blocks
	{
		// the loader reads these counts as shorts
		private static void Count(BinWriter _w, int _count)
		{
			_w.WriteShort(_count);
		}

		private static void Enemy(BinWriter _w, StageEnemy _e)
		{
			_w.WriteInt(_e.EnemyId);
			_w.WriteBool(_e.IsBoss);
			_w.WriteBool(_e.IsScout);
			_w.WriteShort(_e.DropGp);
			_w.WriteByte((int)_e.State);
		}

		private static void PureAd(BinWriter _w, SeedPureAd _ad)
		{
			_w.WriteInt(_ad == null ? 0 : _ad.id);
			_w.WriteByte(_ad == null ? 0 : _ad.type);
			_w.WriteUnicode(_ad == null ? string.Empty : _ad.title);
			_w.WriteString(_ad == null ? string.Empty : _ad.image_path);
			_w.WriteString(_ad == null ? string.Empty : _ad.redirect_url);
		}

		// get_ad_pure_ad_banner
		public static Action<BinWriter> AdBanners(IList<SeedPureAd> _ads)
		{
			return w =>
			{
				Count(w, _ads.Count);
				foreach (SeedPureAd ad in _ads) { PureAd(w, ad); }
			};
		}

		// get_ad_pure_ad_interstitial
		public static Action<BinWriter> AdInterstitial(SeedPureAd _ad)
		{
			return w => PureAd(w, _ad);
		}

		// get_app_asset
		public static Action<BinWriter> Assets(IList<AssetResult> _assets)
		{
			return w =>
			{
				Count(w, _assets.Count);
				foreach (AssetResult a in _assets)
				{
					w.WriteByte((int)a.Type);
					w.WriteInt(a.Id);
					w.WriteInt(a.Num);
					w.WriteShort(a.Level);
					w.WriteShort(a.NewLevel);
					w.WriteShort(a.AddUserLevel);
					Count(w, a.Items.Count);
					foreach (KeyValuePair<int, int> item in a.Items)
					{
						w.WriteInt(item.Key);
						w.WriteInt(item.Value);
					}
				}
			};
		}

		// get_app_initialize
		public static Action<BinWriter> Initialize(string _uid, int _serverAppVer, string _storeUrl, string _abDlUrl)
		{
			return w =>
			{
				w.WriteString(_uid);
				w.WriteShort(_serverAppVer);
				w.WriteString(_storeUrl);
				w.WriteString(_abDlUrl);
			};
		}

		// get_app_user
		public static Action<BinWriter> User(PlayerState _s)
		{
			return w =>
			{
				w.WriteUnicode(_s.NickName);
				w.WriteByte(_s.Level);
				w.WriteInt(_s.Gp);
				w.WriteShort(_s.GoldEgg);
				w.WriteShort(_s.FreeGoldEgg);
				w.WriteShort(_s.SilverEgg);
				w.WriteUnicode(_s.Password);
				w.WriteString(_s.UserCode);
			};
		}

		// get_app_user with an empty user (userCode empty: the client keeps what it has)
		public static Action<BinWriter> NoUser()
		{
			return w =>
			{
				w.WriteUnicode(string.Empty);
				w.WriteByte(0);
				w.WriteInt(0);
				w.WriteShort(0);
				w.WriteShort(0);
				w.WriteShort(0);
				w.WriteUnicode(string.Empty);
				w.WriteString(string.Empty);
			};
		}

		// get_app_user_deck
		public static Action<BinWriter> Deck(PlayerState _s)
		{
			return w =>
			{
				w.WriteInt(_s.DeckJobId);
				Count(w, _s.DeckUnitIds.Length);
				foreach (int id in _s.DeckUnitIds) { w.WriteInt(id); }
			};
		}

		// get_app_user_item: every item the player has had, 0 included (the client merges by id)
		public static Action<BinWriter> UserItems(PlayerState _s)
		{
			return w =>
			{
				Count(w, _s.Items.Count);
				foreach (KeyValuePair<int, int> item in _s.Items)
				{
					w.WriteInt(item.Key);
					w.WriteInt(item.Value);
				}
			};
		}

		// get_app_user_job
		public static Action<BinWriter> UserJobs(PlayerState _s)
		{
			return w =>
			{
				Count(w, _s.Jobs.Count);
				foreach (KeyValuePair<int, int> job in _s.Jobs)
				{
					w.WriteInt(job.Key);
					w.WriteShort(job.Value);
				}
			};
		}

		// get_app_user_shop
		public static Action<BinWriter> UserShops(PlayerState _s)
		{
			return w =>
			{
				Count(w, _s.Shops.Count);
				foreach (KeyValuePair<int, int> shop in _s.Shops)
				{
					w.WriteInt(shop.Key);
					w.WriteInt(shop.Value);
				}
			};
		}

		// get_app_user_stage
		public static Action<BinWriter> UserStages(PlayerState _s)
		{
			return w =>
			{
				Count(w, _s.Stages.Count);
				foreach (KeyValuePair<int, StageClearState> stage in _s.Stages)
				{
					w.WriteInt(stage.Key);
					w.WriteByte((int)stage.Value);
				}
			};
		}

		// get_app_user_tv
		public static Action<BinWriter> UserTv(PlayerState _s)
		{
			return w =>
			{
				w.WriteInt(_s.TvPlayCount);
				w.WriteInt(_s.TvUpdateSec);
			};
		}

		// get_app_user_unit
		public static Action<BinWriter> UserUnits(PlayerState _s)
		{
			return w =>
			{
				Count(w, _s.Units.Count);
				foreach (int id in _s.Units) { w.WriteInt(id); }
			};
		}

		// get_app_time_bonus
		public static Action<BinWriter> TimeBonus(PlayerState _s)
		{
			return w =>
			{
				List<SeedTimeBonus> bonus = _s.Seed.time_bonus;
				Count(w, bonus.Count);
				foreach (SeedTimeBonus b in bonus)
				{
					w.WriteByte((int)b.type);
					w.WriteByte((int)b.content_type);
					w.WriteInt(b.content_id);
					w.WriteInt(b.num);
					w.WriteInt(_s.TimeBonusUpdateTime(b.type));
				}
			};
		}

		// get_app_notice
		public static Action<BinWriter> Notices(PlayerState _s, IList<SeedNotice> _notices)
		{
			return w =>
			{
				Count(w, _notices.Count);
				foreach (SeedNotice n in _notices)
				{
					w.WriteInt(n.id);
					w.WriteInt(_s.TimeAt(n.start_days));
					w.WriteInt(_s.TimeAt(n.end_days));
					w.WriteShort(n.priority);
					w.WriteUnicode(n.view_date);
					w.WriteUnicode(n.title);
					w.WriteUnicode(n.desc);
				}
			};
		}

		// get_gacha_get_gacha
		public static Action<BinWriter> Gachas(PlayerState _s, IList<SeedGacha> _gachas, int _now)
		{
			return w =>
			{
				Count(w, _gachas.Count);
				foreach (SeedGacha g in _gachas)
				{
					GachaState state = _s.GachaStateOf(g.id, _now);
					w.WriteInt(g.id);
					w.WriteUnicode(g.name);
					w.WriteByte((int)g.type);
					w.WriteInt(g.event_id);
					w.WriteShort(g.single_price);
					w.WriteShort(g.multiple_price);
					w.WriteShort(g.multiple_draw_num);
					w.WriteInt(state.NextMovieTime);
					w.WriteInt(state.LastGpDrawDate);
					w.WriteShort(state.TodayGpDrawCount);
					w.WriteShort(g.one_day_gp_draw_max);
				}
			};
		}

		// get_present_user_presents
		public static Action<BinWriter> Presents(IList<Present> _presents)
		{
			return w =>
			{
				Count(w, _presents.Count);
				foreach (Present p in _presents)
				{
					w.WriteInt(p.Id);
					w.WriteByte((int)p.Type);
					w.WriteInt(p.ContentId);
					w.WriteInt(p.Num);
					w.WriteUnicode(p.DeleteTime > 0 ? DateString(p.DeleteTime) : string.Empty);
					w.WriteUnicode(p.Description);
				}
			};
		}

		// get_stage_stage_progress; no stage being played: all zero (stageId 0)
		public static Action<BinWriter> Progress(StageProgress _p)
		{
			return w =>
			{
				if (_p == null)
				{
					w.WriteInt(0);
					w.WriteInt(0);
					w.WriteInt(0);
					w.WriteInt(0);
					w.WriteShort(0);
					Count(w, 0);
					Count(w, 0);
					Count(w, 0);
					Count(w, 0);
					w.WriteBool(false);
					return;
				}
				w.WriteInt(_p.NumberOfStep);
				w.WriteInt(_p.StageId);
				w.WriteInt(_p.PlayerHp);
				w.WriteInt(_p.EnemyHp);
				w.WriteShort(_p.ShieldHp);
				Count(w, _p.SkillPoints.Count);
				foreach (UnitSkillPoints sp in _p.SkillPoints)
				{
					w.WriteInt(sp.UnitId);
					Count(w, sp.Points.Length);
					foreach (int point in sp.Points) { w.WriteInt(point); }
				}
				Count(w, _p.Enemies.Count);
				foreach (StageEnemy e in _p.Enemies) { Enemy(w, e); }
				Count(w, _p.AddEnemies.Count);
				foreach (StageEnemy e in _p.AddEnemies) { Enemy(w, e); }
				Count(w, _p.Boxes.Count);
				foreach (StageBox b in _p.Boxes)
				{
					w.WriteInt(b.BoxId);
					w.WriteByte((int)b.Type);
					w.WriteBool(b.IsCanOpen);
				}
				w.WriteBool(_p.IsFirstStage);
			};
		}

		// get_event_get_boss_event
		public static Action<BinWriter> BossEventStages(PlayerState _s)
		{
			return w =>
			{
				SeedBossEvent ev = _s.Seed.boss_event;
				Count(w, ev.stages.Count);
				foreach (SeedBossStage st in ev.stages)
				{
					SeedEnemy enemy = _s.EnemyData(st.enemy_id);
					w.WriteInt(st.id);
					w.WriteByte((int)st.boss_type);
					w.WriteUnicode(st.stage_name);
					w.WriteInt(ev.event_id);
					w.WriteInt(st.point);
					w.WriteInt(st.recommend_level);
					Enemy(w, new StageEnemy
					{
						EnemyId = st.enemy_id,
						IsBoss = true,
						IsScout = false,
						DropGp = enemy == null ? 0 : enemy.drop_gp,
						State = EnemyState.None,
					});
				}
			};
		}

		// get_event_get_boss_event_reward
		public static Action<BinWriter> BossEventRewards(PlayerState _s)
		{
			return w =>
			{
				List<SeedBossReward> rewards = _s.Seed.boss_event.rewards;
				Count(w, rewards.Count);
				foreach (SeedBossReward r in rewards)
				{
					w.WriteByte((int)r.reward_type);
					w.WriteInt(r.need_min);
					w.WriteInt(r.need_max);
					w.WriteByte((int)r.type);
					w.WriteInt(r.id);
					w.WriteInt(r.num);
				}
			};
		}

		private static void Ranker(BinWriter _w, string _name, int _mainJobId, int _ranking, int _point)
		{
			_w.WriteUnicode(_name);
			_w.WriteInt(_mainJobId);
			_w.WriteInt(_ranking);
			_w.WriteInt(_point);
		}

		// get_event_get_event_point: the others, best first
		public static Action<BinWriter> EventRanking(PlayerState _s)
		{
			return w =>
			{
				List<SeedRanker> others = _s.Seed.boss_event.ranking.OrderByDescending(x => x.point).ToList();
				Count(w, others.Count);
				foreach (SeedRanker r in others)
				{
					int ranking = 1 + others.Count(x => x.point > r.point) + (_s.EventPoint > r.point ? 1 : 0);
					Ranker(w, r.user_name, r.main_job_id, ranking, r.point);
				}
			};
		}

		// get_event_get_my_event_point
		public static Action<BinWriter> MyEventPoint(PlayerState _s)
		{
			return w => Ranker(w, _s.NickName, _s.DeckJobId, _s.MyRanking(), _s.EventPoint);
		}

		// get_app_get_all: the master tables. A table goes out when the client's version of it
		// (data_versions) differs from the seed's; the rest of the layout is always there.
		public static Action<BinWriter> GetAll(PlayerState _s, ISet<ServerDataType> _send, int _now)
		{
			return w =>
			{
				Seed seed = _s.Seed;
				ServerDataType[] listed = { ServerDataType.ConstantParams, ServerDataType.AdSetting, ServerDataType.Job, ServerDataType.Unit, ServerDataType.Item, ServerDataType.Stage, ServerDataType.Enemy, ServerDataType.Shop, ServerDataType.PresentCondition };
				Count(w, listed.Length);
				foreach (ServerDataType type in listed)
				{
					w.WriteByte((int)type);
					w.WriteShort(seed.data_version);
				}

				SeedConstantParam c = _send.Contains(ServerDataType.ConstantParams) ? seed.constant_param : new SeedConstantParam();
				w.WriteShort(c.silver_egg_exchange_num);
				w.WriteInt(c.pon_ticket_item);
				w.WriteShort(c.pon_ticket_spare_exchange_num);
				w.WriteInt(c.job_max_exchange_item_id);
				w.WriteInt(c.red_box_open_item_id);
				w.WriteInt(c.revival_need_gold_egg_a);
				w.WriteInt(c.revival_need_gold_egg_b);
				w.WriteInt(c.revival_need_gold_egg_c);
				w.WriteInt(c.brave_item_id_1);
				w.WriteInt(c.brave_item_id_2);
				w.WriteInt(c.brave_item_id_3);
				w.WriteInt(c.brave_item_id_4);

				SeedAdSetting a = _send.Contains(ServerDataType.AdSetting) ? seed.ad_setting : new SeedAdSetting();
				w.WriteShort(a.banner_list);
				w.WriteShort(a.banner_pure);
				w.WriteShort(a.banner_nend);
				w.WriteShort(a.banner_imobile);
				w.WriteShort(a.banner_five);
				w.WriteShort(a.pure_banner_rotation);
				w.WriteShort(a.tv_day_limit);
				w.WriteShort(a.movie_rate_nend);
				w.WriteShort(a.movie_rate_maio);
				w.WriteShort(a.movie_rate_tapjoy);
				w.WriteShort(a.movie_rate_five);
				w.WriteShort(a.pure_interstitial_rate);
				w.WriteShort(a.pure_interstitial_count);
				w.WriteInt(a.interstitial_interval);
				w.WriteShort(a.interstitial_nend);
				w.WriteShort(a.interstitial_imobile);
				w.WriteShort(a.interstitial_five);
				w.WriteBool(a.is_offer_wall_tapjoy);

				List<SeedJob> jobs = _send.Contains(ServerDataType.Job) ? seed.jobs : new List<SeedJob>();
				Count(w, jobs.Count);
				foreach (SeedJob j in jobs)
				{
					w.WriteInt(j.id);
					w.WriteShort(j.rarity);
					w.WriteByte((int)j.type);
				}

				List<SeedUnit> units = _send.Contains(ServerDataType.Unit) ? seed.units : new List<SeedUnit>();
				Count(w, units.Count);
				foreach (SeedUnit u in units)
				{
					w.WriteInt(u.id);
					w.WriteShort(u.hp);
					w.WriteShort(u.attack);
					w.WriteShort(u.defence);
					w.WriteInt(u.skill_id);
					w.WriteInt(u.book_number);
				}

				List<SeedItem> items = _send.Contains(ServerDataType.Item) ? seed.items : new List<SeedItem>();
				Count(w, items.Count);
				foreach (SeedItem i in items)
				{
					w.WriteInt(i.id);
					w.WriteByte((int)i.category);
					w.WriteByte((int)i.use_category);
					w.WriteInt(i.effect_value);
					w.WriteInt(i.effect_value2);
					w.WriteInt(i.max_using);
				}

				// events are not versioned: always sent
				Count(w, seed.events.Count);
				foreach (SeedEvent e in seed.events)
				{
					w.WriteInt(e.id);
					w.WriteByte((int)e.category);
					w.WriteInt(_s.TimeAt(e.start_days));
					w.WriteInt(_s.TimeAt(e.end_days));
					Count(w, e.time_table.Count);
					foreach (int t in e.time_table) { w.WriteInt(t); }
					w.WriteString(e.banner_path);
					w.WriteByte((int)e.banner_type);
					w.WriteString(e.banner_open);
				}

				List<SeedStage> stages = _send.Contains(ServerDataType.Stage) ? seed.stages : new List<SeedStage>();
				Count(w, stages.Count);
				foreach (SeedStage st in stages)
				{
					w.WriteShort(st.world_id);
					w.WriteShort(st.area_id);
					w.WriteInt(st.chapter_id);
					w.WriteInt(st.id);
					w.WriteShort(st.need_level);
					w.WriteInt(st.clear_open_stage_id);
					w.WriteInt(st.event_id);
					w.WriteInt(st.item_id);
					w.WriteInt(st.open_days_offset == 0 ? 0 : _s.TimeAt(st.open_days_offset));
					Count(w, st.enemy_ids.Count);
					foreach (int id in st.enemy_ids) { w.WriteInt(id); }
				}

				List<SeedEnemy> enemies = _send.Contains(ServerDataType.Enemy) ? seed.enemies : new List<SeedEnemy>();
				Count(w, enemies.Count);
				foreach (SeedEnemy e in enemies)
				{
					w.WriteInt(e.id);
					w.WriteInt(e.unit_id);
					w.WriteShort(e.level);
					w.WriteShort(e.rarity);
					w.WriteInt(e.hp);
					w.WriteInt(e.atk);
					w.WriteInt(e.def);
					w.WriteInt(e.drop_gp);
					w.WriteBool(e.is_hide);
				}

				// the conditions carry the player's "received" flags: always sent
				Count(w, seed.present_conditions.Count);
				foreach (SeedPresentCondition pc in seed.present_conditions)
				{
					w.WriteShort(pc.id);
					w.WriteByte((int)pc.type);
					w.WriteShort(pc.amount);
					w.WriteByte((int)pc.content.type);
					w.WriteInt(pc.content.id);
					w.WriteInt(pc.content.num);
					w.WriteUnicode(pc.description);
					w.WriteBool(_s.ReceivedConditions.Contains(pc.id));
				}

				Count(w, _s.Encounters.Count);
				foreach (int unitId in _s.Encounters) { w.WriteInt(unitId); }

				List<SeedShop> shops = _send.Contains(ServerDataType.Shop) ? seed.shop : new List<SeedShop>();
				Count(w, shops.Count);
				foreach (SeedShop sh in shops)
				{
					w.WriteInt(sh.id);
					w.WriteUnicode(sh.title);
					w.WriteUnicode(sh.desc);
					w.WriteByte((int)sh.payment_type);
					w.WriteInt(sh.payment_id);
					w.WriteInt(sh.price);
					w.WriteShort(sh.limit);
					w.WriteBool(sh.purchase_only);
					w.WriteInt(sh.event_id);
					w.WriteInt(sh.set_item_id);
					Count(w, sh.content.Count);
					foreach (SeedAsset ct in sh.content)
					{
						w.WriteByte((int)ct.type);
						w.WriteInt(ct.id);
						w.WriteInt(ct.num);
					}
				}

				Count(w, seed.payment_shop.Count);
				foreach (SeedPaymentShop ps in seed.payment_shop)
				{
					w.WriteUnicode(ps.product_id);
					w.WriteInt(ps.price);
					w.WriteInt(ps.gold_egg_num);
					w.WriteInt(ps.bonus_gold_egg_num);
					w.WriteUnicode(ps.name);
					w.WriteUnicode(ps.description);
				}
			};
		}

		// dates the client shows as text (Japan time)
		public static string DateString(int _unixTime)
		{
			DateTimeOffset t = DateTimeOffset.FromUnixTimeSeconds(_unixTime).ToOffset(TimeSpan.FromHours(9));
			return t.ToString("yyyy/MM/dd HH:mm");
		}
	}
}
