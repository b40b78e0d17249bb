using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;

/// <summary>
/// Does what Unity does when the game starts: sets the Resources and data folders, starts the game
/// server stand-in and points the game at it, builds the boot object (GameManager and the
/// managers it holds) from its prefab, and pumps frames.
/// </summary>
public sealed class GameHost : IDisposable
{
	public const string BOOT_PREFAB = "Boot";

	readonly GameServer m_server;

	public GameServer Server { get { return m_server; } }
	public GameObject Boot { get; private set; }

	public GameHost(string resourcesPath = null, string dataPath = null)
	{
		Engine.Reset();
		if (resourcesPath != null) Resources.RootPath = resourcesPath;
		Application.SetDataFolder(dataPath ?? Path.Combine(Path.GetTempPath(), "gudetama-host-" + Guid.NewGuid().ToString("N")));
		m_server = new GameServer(0);
		m_server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_server.BaseUrl);
	}

	/// <summary>Builds the boot object; from here on the game runs as frames are pumped.</summary>
	public GameHost Start()
	{
		Boot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(BOOT_PREFAB));
		return this;
	}

	/// <summary>The scene that SceneManager has finished changing to.</summary>
	public static SceneManager.eScene CurrentScene
	{
		get { return Singleton<SceneManager>.Instance ? Singleton<SceneManager>.Instance.CurrentScene : SceneManager.eScene.None; }
	}

	/// <summary>Pumps frames until the scene is current; false when maxFrames passed first.</summary>
	public bool RunUntilScene(SceneManager.eScene scene, int maxFrames)
	{
		return Engine.RunUntil(() => CurrentScene == scene, maxFrames);
	}

	public void Dispose()
	{
		Engine.Reset();
		m_server.Dispose();
	}
}
