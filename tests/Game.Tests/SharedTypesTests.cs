/*
 * Checks the popup queue and the back key on a booted game, then plain utility types with no boot
 * at all. The popup tests open popups through PopupManager, pump at most 30 frames per state
 * change with RunUntilState, and reach a popup's parts by child object name with Part. The utility
 * tests build their input in place; the lottery seeds the random generator so its counts repeat on
 * every run. The component search resets the engine so no object from another test is found.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's shared types: the popup queue and the back button on the booted
/// game, the weighted lottery, the data branch, the component search and the full-width check.
/// </summary>
public class SharedTypesTests
{
	static GameHost BootToTitle()
	{
		var host = new GameHost().Start();
		Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
		return host;
	}

	/// <summary>
	/// Returns false rather than asserting, so callers wrap it in Assert.True; it pumps at most 30
	/// frames.
	/// </summary>
	static bool RunUntilState(PopupQueHander _handler, PopupQue.eState _state)
	{
		return Engine.RunUntil(() => _handler.GetState() == _state, 30);
	}

	static T Part<T>(PopupBase _popup, string _field) where T : Component
	{
		// Child objects carry the popup's field names; Find gives null for a missing one and the
		// GetComponent call then throws.
		return _popup.transform.Find(_field).GetComponent<T>();
	}

	[Fact]
	public void CommonPopupOpensAndItsOkRunsTheCallbackThenClosesAndDestroysIt()
	{
		using (BootToTitle())
		{
			int oks = 0;
			bool? closedWithOk = null;
			// Declared first so the OK lambda can close its own handler, which only Open's return
			// assigns.
			PopupQueHander handler = null;
			handler = PopupManager.Instance.Open<Popup_Common>(new Popup_Common.PopupCommonParam
			{
				title = "確認",
				content = "アプリを終了しますか？",
				buttonType = Popup_Common.eButtonType.OkOnly,
				onPressOk = () => { oks++; PopupManager.Instance.Close(handler); },
				onClosed = _isOk => closedWithOk = _isOk,
			});
			Assert.True(RunUntilState(handler, PopupQue.eState.Running));
			var popup = handler.GetPopup<Popup_Common>();
			Assert.Equal("確認", Part<TMPro.TextMeshProUGUI>(popup, "m_titleText").text);
			// OkOnly hides the cancel button, and onClosed has not run while the popup is up.
			Assert.False(Part<CustomUButton>(popup, "m_cancelButton").gameObject.activeSelf);
			Assert.Null(closedWithOk);

			Part<CustomUButton>(popup, "m_okButton").OnPointerClick(null);
			Assert.True(RunUntilState(handler, PopupQue.eState.End));
			// One more frame after End lets the destroy take effect, so Unity's == then reports
			// the popup as null.
			Engine.Frame();

			Assert.Equal(1, oks);
			Assert.True(closedWithOk);
			Assert.True(popup == null);
			Assert.Null(PopupManager.Instance.GetCurrent());
		}
	}

	[Fact]
	public void BackButtonClosesOnlyTheTopPopup()
	{
		using (BootToTitle())
		{
			var cancels = new List<string>();
			var handlers = new List<PopupQueHander>();
			foreach (string key in new[] { "AppQuitConfirm", "WabPageConfirm" })
			{
				// Each confirm records its key on cancel; right after creation the current handler
				// is the new popup's.
				PopupManager.Instance.CreateCommonPopup(StaticTextLoader.GetWindowText(key), Popup_Common.eButtonType.OkCancel, null, () => cancels.Add(key));
				handlers.Add(PopupManager.Instance.GetCurrent());
				Assert.True(RunUntilState(handlers.Last(), PopupQue.eState.Running));
			}

			// Escape reaches the top popup only: the second closes through its cancel, while the
			// first keeps running until a second press.
			Input.SetKeyDown(KeyCode.Escape);
			Assert.True(RunUntilState(handlers[1], PopupQue.eState.End));
			Assert.Equal(new[] { "WabPageConfirm" }, cancels);
			Assert.Equal(PopupQue.eState.Running, handlers[0].GetState());

			Input.SetKeyDown(KeyCode.Escape);
			Assert.True(RunUntilState(handlers[0], PopupQue.eState.End));
			Assert.Equal(new[] { "WabPageConfirm", "AppQuitConfirm" }, cancels);
		}
	}

	[Fact]
	public void LotteryDrawsEachKeyInProportionToItsWeightAndNeverAZeroWeight()
	{
		// With a fixed seed the 4000 draws repeat exactly; weights 1, 0, 1, 2 sum to 4, so keys 1
		// and 3 expect about 1000 each and key 4 about 2000, with 150 allowed either way.
		Random.InitState(3);
		var lottery = new WeightLottery();
		lottery.SetTable(new Dictionary<int, int> { { 1, 1 }, { 2, 0 }, { 3, 1 }, { 4, 2 } });
		var counts = new Dictionary<int, int> { { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 } };
		for (int i = 0; i < 4000; i++) counts[lottery.Lottery()]++;

		Assert.Equal(0, counts[2]);
		Assert.InRange(counts[1], 850, 1150);
		Assert.InRange(counts[3], 850, 1150);
		Assert.InRange(counts[4], 1850, 2150);
	}

	[Fact]
	public void LotteryOfAnEmptyOrAllZeroTableGivesMinusOne()
	{
		var lottery = new WeightLottery();
		Assert.Equal(-1, lottery.Lottery());
		lottery.SetTable(new Dictionary<int, int> { { 5, 0 } });
		Assert.Equal(-1, lottery.Lottery());
		lottery.SetTable(new Dictionary<int, int> { { 5, 3 } });
		// SetTable(null) drops the earlier table of weight 3, so the draw gives -1 again.
		lottery.SetTable(null);
		Assert.Equal(-1, lottery.Lottery());
	}

	[Fact]
	public void DataBranchFindsValuesByTheirWholePathOnlyAndClearsThemAll()
	{
		var branch = new DataBranch<string, string>();
		// Add takes the value first and then the path, so LoseTip becomes a node with children 1
		// and 2, and LoseTipTitle a leaf beside it.
		DataBranchUtil.Add(branch, "tip 1", "LoseTip", "1");
		DataBranchUtil.Add(branch, "tip 2", "LoseTip", "2");
		DataBranchUtil.Add(branch, "title", "LoseTipTitle");

		Assert.Equal("tip 2", DataBranchUtil.Get(branch, "LoseTip", "2"));
		Assert.Equal("title", DataBranchUtil.Get(branch, "LoseTipTitle"));
		Assert.Null(DataBranchUtil.Get(branch, "LoseTip"));					// a node with only children
		Assert.Null(DataBranchUtil.Get(branch, "LoseTip", "9"));
		Assert.Null(DataBranchUtil.Get(branch, "NoSuchKey", "1"));
		Assert.Null(DataBranchUtil.Get(branch, "LoseTipTitle", "1"));		// past a leaf
		Assert.Null(DataBranchUtil.GetBranchData(branch, "NoSuchKey"));
		// GetBranchData returns the node itself, whose children hold their values in the order
		// they were added.
		Assert.Equal(new[] { "tip 1", "tip 2" }, DataBranchUtil.GetBranchData(branch, "LoseTip").branches.Values.Select(b => b.value));

		// ToList flattens every leaf into a pair of its path array and its value.
		var all = DataBranchUtil.ToList(branch);
		Assert.Equal(new[] { "tip 1", "tip 2", "title" }, all.Select(p => p.Value).OrderBy(v => v));
		Assert.Equal(new[] { "LoseTip", "2" }, all.Single(p => p.Value == "tip 2").Key);

		// Clear removes every node, so later lookups miss.
		DataBranchUtil.Clear(branch);
		Assert.Empty(DataBranchUtil.ToList(branch));
		Assert.Null(DataBranchUtil.Get(branch, "LoseTip", "1"));
	}

	[Fact]
	public void ComponentSearchWithSelfTakesTheRootFirstAndInactiveChildrenOnlyWhenAsked()
	{
		Engine.Reset();
		var root = new GameObject("root");
		var rootAnimator = root.AddComponent<Animator>();
		var child = new GameObject("child");
		child.transform.SetParent(root.transform);
		var childAnimator = child.AddComponent<Animator>();
		var hidden = new GameObject("hidden");
		hidden.transform.SetParent(child.transform);
		var body = hidden.AddComponent<Rigidbody2D>();
		// The hidden object is inactive, so its Rigidbody2D is found only when the
		// include-inactive flag is true.
		hidden.SetActive(false);

		// The root's own Animator is returned ahead of the child's, as the root is searched first.
		Assert.Same(rootAnimator, root.transform.FindComponentChildrenWithSelf<Animator>());
		Assert.Null(TransformUtil.FindComponentChildrenWithSelf<Rigidbody2D>(root.transform));
		Assert.Same(body, TransformUtil.FindComponentChildrenWithSelf<Rigidbody2D>(root.transform, true));
		// The list puts the root's component before its child's.
		Assert.Equal(new[] { rootAnimator, childAnimator }, TransformUtil.FindComponentsInChildrenWithSelf<Animator>(root.transform, true));
		Assert.Empty(TransformUtil.FindComponentsInChildrenWithSelf<Rigidbody2D>(root.transform));
	}

	[Fact]
	public void FullWidthCharactersAreTwoByteAndAsciiAndHalfWidthKanaAreNot()
	{
		// the nickname takes only two-byte characters, the data-moving password none
		Assert.All("ぐでたまＧ漢ー", c => Assert.True(Constants.IsChar2Byte(c), c.ToString()));
		// Half-width katakana and its marks count as single-byte like ASCII, while the full-width
		// Latin letter counts as two-byte.
		Assert.All("Gude1234~ ｸﾞﾃﾞ｡ﾟ", c => Assert.False(Constants.IsChar2Byte(c), c.ToString()));
	}
}
