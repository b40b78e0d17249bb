using System;
using UnityEngine;

/// <summary>
/// dotnet run --project host [-- --frames N] [--until-scene NAME] [--goto NAME] [--resources PATH] [--data PATH]
/// Runs the game from its start and prints its log. --until-scene stops when that scene is
/// current (exit code 0, or 1 when it isn't reached within the frames); --goto changes to that
/// scene once the title is up.
/// </summary>
static class Program
{
	static int Main(string[] args)
	{
		int frames = 100000;
		string until = null, goTo = null, resources = null, data = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--frames": frames = int.Parse(args[i + 1]); break;
				case "--until-scene": until = args[i + 1]; break;
				case "--goto": goTo = args[i + 1]; break;
				case "--resources": resources = args[i + 1]; break;
				case "--data": data = args[i + 1]; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		var target = until == null ? (SceneManager.eScene?)null : Enum.Parse<SceneManager.eScene>(until, true);
		var next = goTo == null ? (SceneManager.eScene?)null : Enum.Parse<SceneManager.eScene>(goTo, true);

		using (var host = new GameHost(resources, data).Start())
		{
			bool quit = false;
			Application.quitting += () => quit = true;
			for (int f = 0; f < frames && !quit; f++)
			{
				if (target.HasValue && GameHost.CurrentScene == target.Value)
				{
					Console.WriteLine("[host] reached " + target.Value + " after " + f + " frames");
					return 0;
				}
				if (next.HasValue && GameHost.CurrentScene == SceneManager.eScene.Title)
				{
					Singleton<SceneManager>.Instance.ChangeScene(next.Value);
					next = null;
				}
				Engine.Frame();
			}
			Console.WriteLine("[host] stopped in scene " + GameHost.CurrentScene + " at frame " + Time.frameCount);
			return target.HasValue ? 1 : 0;
		}
	}
}
