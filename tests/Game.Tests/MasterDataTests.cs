/*
 * Boots the game to the title screen and checks its master data against the JSON tables on disk
 * and against the server's seed. The first test pairs each s_*.json file with a type of the same
 * name in the game's assembly. It checks that every field in the file's rows exists on the nested
 * Record type, and compares row counts with the ScriptableObject reached through
 * StaticTextLoader's public static properties. The other tests call the loader's lookups directly,
 * so every test boots first.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Master data: the shipped s_* tables as StaticTextLoader loads them on the boot
/// (Initialize in the Announce scene, InitializeLocalData in GameManager), and the lookups the game makes.
/// </summary>
public class MasterDataTests
{
	/// <summary>
	/// Starts a fresh host and pumps up to 1000 frames until the title scene is current; callers
	/// dispose it with using.
	/// </summary>
	static GameHost BootToTitle()
	{
		var host = new GameHost().Start();
		Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
		return host;
	}

	/// <summary>
	/// Takes table files from both folders under the resource root, the bundled text_datas first
	/// and then LocalTextData; only files named s_*.json are returned.
	/// </summary>
	static string[] ShippedTables()
	{
		string root = Resources.RootPath;
		return Directory.GetFiles(Path.Combine(root, "ab_game_data", "text_datas"), "s_*.json")
			.Concat(Directory.GetFiles(Path.Combine(root, "LocalTextData"), "s_*.json"))
			.ToArray();
	}

	[Fact]
	public void EveryShippedTableLoadsWithAllItsRecordsAndEachFieldIsOneItsRecordHolds()
	{
		using (BootToTitle())
		{
			Assembly game = typeof(StaticTextLoader).Assembly;
			// Maps each table type to the instance held by a public static property of a
			// ScriptableObject type; ToDictionary throws if two such properties share one type.
			var loaded = typeof(StaticTextLoader).GetProperties(BindingFlags.Public | BindingFlags.Static)
				.Where(p => typeof(ScriptableObject).IsAssignableFrom(p.PropertyType))
				.ToDictionary(p => p.PropertyType, p => p.GetValue(null));
			string[] files = ShippedTables();
			// Without this check a wrong root would give no files, and the loop below would pass
			// on nothing.
			Assert.Contains(files, f => f.EndsWith("s_local_text.json"));
			foreach (string file in files)
			{
				string name = Path.GetFileNameWithoutExtension(file);
				// The file name, extension dropped, must equal a type name in the game's assembly,
				// with its rows nested as Record: s_local_text.json needs s_local_text and
				// s_local_text+Record.
				Type table = game.GetType(name);
				Type record = game.GetType(name + "+Record");
				Assert.True(table != null && record != null, name + " has no table class with a Record");

				using (var json = JsonDocument.Parse(File.ReadAllText(file)))
				{
					var records = json.RootElement.GetProperty("records");
					// Each JSON property name is looked up as a public or private instance field
					// of Record, row by row.
					foreach (var row in records.EnumerateArray())
						foreach (var field in row.EnumerateObject())
							Assert.True(record.GetField(field.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) != null,
								name + ": " + field.Name + " is no field of its Record, the loader drops it");

					object asset;
					// Tables with no static property on StaticTextLoader are checked for fields
					// only; for the rest, the asset's records must count as many entries as the
					// JSON array.
					if (loaded.TryGetValue(table, out asset))
					{
						Assert.True(asset != null, name + " was not loaded");
						var rows = (ICollection)table.GetField("records").GetValue(asset);
						Assert.Equal(records.GetArrayLength(), rows.Count);
					}
				}
			}
			// Besides the row counts, both battle drop collections must hold at least one entry
			// after the boot.
			Assert.NotEmpty(StaticTextLoader.s_battleDropDic);
			Assert.NotEmpty(StaticTextLoader.s_BattleDropTable);
		}
	}

	[Fact]
	public void EveryIdOfTheServersSeedHasItsTexts()
	{
		using (var host = BootToTitle())
		{
			// Every id the seed sends must resolve to a text record with the same id; a miss fails
			// on another id or throws on a null record.
			var seed = host.Server.State.Seed;
			foreach (var unit in seed.units) Assert.Equal(unit.id, StaticTextLoader.GetUnitText(unit.id).id);
			foreach (var job in seed.jobs) Assert.Equal(job.id, StaticTextLoader.GetJobText(job.id).id);
			foreach (var item in seed.items) Assert.Equal(item.id, StaticTextLoader.GetItemText(item.id).id);
			foreach (var enemy in seed.enemies) Assert.Equal(enemy.id, StaticTextLoader.GetEnemyText(enemy.id).id);
			// A stage also brings its area and chapter, each looked up in its own table.
			foreach (var stage in seed.stages)
			{
				Assert.Equal(stage.id, StaticTextLoader.GetStageText(stage.id).id);
				Assert.Equal(stage.area_id, StaticTextLoader.GetAreaText(stage.area_id).id);
				Assert.Equal(stage.chapter_id, StaticTextLoader.GetChapterText(stage.chapter_id).id);
			}
		}
	}

	[Fact]
	public void AdAndRouletteSettingsAreFoundByIdOrFallBack()
	{
		using (BootToTitle())
		{
			// The Android movie entry is found by the enum's value cast to int; id 99 has no row
			// and gives null, not a default entry.
			var movie = StaticTextLoader.GetNendAdData((int)NendAdHelper.eAdNendId.NEND_AD_MOVIE_ANDROID);
			Assert.Equal("nend-test-movie-android", movie.api_key);
			Assert.Null(StaticTextLoader.GetNendAdData(99));

			// As the comments below show, the first two arguments are compared: 5 against 5 gives
			// a difference of 0, which has its own row with level 0 and rarity 2.
			var exact = StaticTextLoader.GetRouletteSetting(5, 5, 2);
			Assert.Equal((0, 2), (exact.level, exact.rarity));
			var stronger = StaticTextLoader.GetRouletteSetting(9, 1, 3);		// no row for +8: the first one
			// Assert.Same demands the very record object held in the table, not an equal copy.
			Assert.Same(StaticTextLoader.s_mRouletteSetting.records.First(), stronger);
			var weaker = StaticTextLoader.GetRouletteSetting(1, 9, 3);		// no row for -8: the last one
			Assert.Same(StaticTextLoader.s_mRouletteSetting.records.Last(), weaker);
		}
	}

	[Fact]
	public void TextLookupsGiveTheShippedTextOrAnEmptyOneAndWindowTextsAreCopies()
	{
		using (BootToTitle())
		{
			Assert.Equal("TIPS", StaticTextLoader.GetLocalText("DefaultTipsTitle"));
			// An unknown key gives an empty string rather than null, so a caller can show the
			// result unchecked.
			Assert.Equal(string.Empty, StaticTextLoader.GetLocalText("NoSuchKey"));

			// Popup_JobGet formats the text it was given in place: the table keeps its "{0}".
			var record = StaticTextLoader.GetWindowText("GachaNewJobSet");
			record.content = string.Format(record.content, "せんし");
			Assert.Contains("{0}", StaticTextLoader.GetWindowText("GachaNewJobSet").content);
			Assert.Equal("新しい職業", record.title);
			// An unknown window key gives a record whose title is null, not a null record.
			Assert.Null(StaticTextLoader.GetWindowText("NoSuchKey").title);

			Assert.Equal("こうげき", StaticTextLoader.GetJobTypeText(GameClass.eJobType.Attack));
			// An unknown child under a known branch gives an empty string; the branch node itself
			// holds no value, only its three tips as children.
			Assert.Equal(string.Empty, StaticTextLoader.GetBranchText("LoseTip", "99"));
			var tips = StaticTextLoader.GetBranch(new[] { "LoseTip" });			// LoseTips draws one of them
			Assert.Null(tips.value);
			Assert.Equal(3, tips.branches.Count);
			// An unknown key yields a node with an empty collection of branches rather than null.
			Assert.Empty(StaticTextLoader.GetBranch(new[] { "NoSuchKey" }).branches);

			string name, description;
			// Money puts the amount into its name, so 500 gives 500GP; the description is not
			// checked.
			StaticTextLoader.GetAssetNameAndDescription(GameClass.eAssetType.Money, 0, 500, out name, out description);
			Assert.Equal("500GP", name);
		}
	}
}
