using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;

/// <summary>
/// One test's world: a fresh engine, dispatcher and data folder, the stand-in web server on a free
/// loopback port reached as the proxy, and (on demand) the example's scene. Dispose ends it all.
/// </summary>
public class TestWorld : IDisposable
{
	public const float FRAME = 1f / 30f;

	public string dataPath;
	public StandInWebServer server;
	public Scene scene;

	public TestWorld(bool p_withServer = true)
	{
		EngineLoop.Reset();
		MessageDispatcher.Instance.Destroy();
		WebServerStatsUsingPlayer.ClearCache();
		this.dataPath = Path.Combine(Path.GetTempPath(), "tilegame-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(this.dataPath);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", this.dataPath);
		if (p_withServer)
		{
			this.server = new StandInWebServer(0);
			this.server.Start();
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + this.server.Port);
		}
		else
		{
			// a closed loopback port: every request fails as with no network
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
		}
	}

	/// <summary>Builds the example's scene and runs until the last layout played is dealt.</summary>
	public Scene Start()
	{
		this.scene = Scene.Build();
		Assert(RunUntilDealt(), "the board was never dealt");
		return this.scene;
	}

	/// <summary>Runs frames until a board is dealt; false after 20 s of real time.</summary>
	public static bool RunUntilDealt()
	{
		return RunUntil(() => MahjongManager.Instance != null && MahjongManager.Instance.mahjongGrid != null
			&& MahjongManager.Instance.mahjongGrid.getCountOfTiles() > 0);
	}

	/// <summary>Runs frames until the condition holds; false after p_seconds of real time.</summary>
	public static bool RunUntil(Func<bool> p_condition, float p_seconds = 20f)
	{
		DateTime l_end = DateTime.UtcNow.AddSeconds(p_seconds);
		while (!p_condition())
		{
			if (DateTime.UtcNow > l_end)
			{
				return false;
			}
			EngineLoop.Step(FRAME);
			Thread.Sleep(1);
		}
		return true;
	}

	/// <summary>Runs the frames of p_seconds of game time.</summary>
	public static void Run(float p_seconds)
	{
		for (float l_t = 0f; l_t < p_seconds; l_t += FRAME)
		{
			EngineLoop.Step(FRAME);
		}
	}

	/// <summary>Runs p_action with the console's output and errors caught; returns what they wrote.</summary>
	public static string CaptureConsole(Action p_action)
	{
		TextWriter l_out = Console.Out;
		TextWriter l_error = Console.Error;
		StringWriter l_text = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(l_text));
		Console.SetError(Console.Out);
		try
		{
			p_action();
		}
		finally
		{
			Console.SetOut(l_out);
			Console.SetError(l_error);
		}
		return l_text.ToString();
	}

	private static void Assert(bool p_condition, string p_message)
	{
		if (!p_condition)
		{
			throw new InvalidOperationException(p_message);
		}
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		MessageDispatcher.Instance.Destroy();
		if (this.server != null)
		{
			this.server.Stop();
		}
		try
		{
			Directory.Delete(this.dataPath, true);
		}
		catch (IOException)
		{
		}
	}
}
