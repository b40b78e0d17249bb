using UnityEngine;
using Xunit;

/// <summary>Steps a player takes, shared by the tests that play on from the start.</summary>
public static class PlayerSteps
{
	/// <summary>Pumps frames until a T is the popup on top and running; returns it.</summary>
	public static T RunningPopup<T>() where T : PopupBase
	{
		// A T that is not running within 300 frames fails the test.
		Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() != null && PopupManager.Instance.GetCurrent().GetPopup() is T
			&& PopupManager.Instance.GetCurrent().GetState() == PopupQue.eState.Running, 300));
		return (T)PopupManager.Instance.GetCurrent().GetPopup();
	}

	/// <summary>Changes to the scene, as the game's buttons do, and pumps frames until it is current. The first entry
	/// to Home opens the sponsored interstitial (the seed's ad settings show it once a run): a player closes it with
	/// its × before pressing anything there.</summary>
	public static void EnterScene(GameHost _host, SceneManager.eScene _scene, int _maxFrames)
	{
		Singleton<SceneManager>.Instance.ChangeScene(_scene);
		Assert.True(_host.RunUntilScene(_scene, _maxFrames));
		// Only Home opens the interstitial.
		if (_scene != SceneManager.eScene.Home) return;
		RunningPopup<Popup_Interstitial>().OnPressClose();
		// The next press must not land while the closing interstitial is still current.
		Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() == null, 300));
	}

	static int s_newDataVersions;

	/// <summary>Gives the server's data, changed before the start, a version no other start in this process took, so that
	/// the client takes it: the save file (its folder is kept from the first start) holds the versions last taken.</summary>
	public static void NewDataVersion(GameServerStandIn.GameServer _server)
	{
		// Pre-increment gives each call a higher total than any before it. A data_version of 10
		// becomes 11 on the first call, and 12 on the next call from a fresh seed of 10.
		_server.State.Seed.data_version += ++s_newDataVersions;
	}
}
