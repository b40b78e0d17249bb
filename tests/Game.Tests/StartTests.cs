/*
 * Runs the game in a GameHost from boot to the title, then takes a new player through the
 * agreement and naming, checking server state against client data.
 */
using UnityEngine;
using Xunit;

/// <summary>The start as the host runs it: boot object, first scene, server, title.</summary>
public class StartTests
{
	[Fact]
	public void BootReachesTheTitleWithTheServersUserAndMasterData()
	{
		using (var host = new GameHost().Start())
		{
			// Fails if the title scene isn't reached within a budget of 1000.
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));

			// The client's user code must match the one the server holds.
			Assert.Equal(host.Server.State.UserCode, DB.mUser.userCode);
			Assert.False(string.IsNullOrEmpty(SaveDataManager.Get_Guid()));
			Assert.Equal("ゆうしゃ", StaticTextLoader.GetJobText(1).name);
			Assert.NotNull(Object.FindObjectOfType<Scene_Title>());
		}
	}

	[Fact]
	public void ANewPlayerAgreesNamesThemselvesAndGoesOnToTheOpening()
	{
		using (var host = new GameHost().Start())
		{
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
			Object.FindObjectOfType<Scene_Title>().OnPressStart();
			PlayerSteps.RunningPopup<Popup_Agreement>().OnPressClose();

			var naming = PlayerSteps.RunningPopup<Popup_Input_Name>();
			var input = naming.GetComponentInChildren<TMPro.TMP_InputField>(true);
			input.text = "name";
			naming.OnPressNameRequest();
			// The first name, "name", is refused: a common popup opens and the server nickname
			// stays empty.
			PlayerSteps.RunningPopup<Popup_Common>();
			Assert.Equal("", host.Server.State.NickName);

			PopupManager.Instance.Close(PopupManager.Instance.GetCurrent());
			// The naming popup must be current again before the same input field is reused.
			Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent().GetPopup() is Popup_Input_Name, 300));
			input.text = "ぐでたま";
			naming.OnPressNameRequest();

			Assert.True(host.RunUntilScene(SceneManager.eScene.Opening, 1000));
			// The accepted name must match on both server and client.
			Assert.Equal("ぐでたま", host.Server.State.NickName);
			Assert.Equal("ぐでたま", DB.mUser.nickName);
		}
	}
}
