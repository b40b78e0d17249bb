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
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));

			Assert.Equal(host.Server.State.UserCode, DB.mUser.userCode);
			Assert.False(string.IsNullOrEmpty(SaveDataManager.Get_Guid()));
			Assert.Equal("ゆうしゃ", StaticTextLoader.GetJobText(1).name);
			Assert.NotNull(Object.FindObjectOfType<Scene_Title>());
		}
	}
}
