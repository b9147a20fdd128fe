/*
 * xUnit tests that each open a TestWorld, build the scene, step the engine frame by frame and then
 * check what ThemeManager, the download queue and the loading panel show. The class observes
 * MessageThemeLoaded itself. Its two lists hold one test's state: loaded gets each theme load's
 * success flag and calls gets each download callback's outcome, both in the order they arrive.
 * xUnit makes a new instance for each test, so both lists start empty. Only loads finished after
 * attachObserver are recorded, so CorruptThemeIsDeletedFromDisk attaches after Start and sees only
 * the Halloween load.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Themes loaded from the stand-in server or the theme folder, the download queue with its loading
/// panel, aborts, and the removal of a corrupt theme.
/// </summary>
public class ThemeTests : IMessageObserver
{
	/// <summary>
	/// Both {0} take the theme name, so "halloween" gives
	/// .../5.6/halloween/linux/assetBundle_halloween.unity3d. The request goes through the loopback
	/// proxy that TestWorld sets.
	/// </summary>
	private const string BUNDLE_URL = "http://www.theme-files.example/mahjong2/themes/5.6/{0}/linux/assetBundle_{0}.unity3d";

	/// <summary>
	/// One entry per MessageThemeLoaded, holding that message's isSuccess.
	/// </summary>
	private readonly List<bool> loaded = new List<bool>();
	/// <summary>
	/// Entries such as "b failed", in the order the callbacks ran.
	/// </summary>
	private readonly List<string> calls = new List<string>();

	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		// The cast holds because both attachObserver calls register only MessageThemeLoaded.
		loaded.Add(((MessageThemeLoaded)p_msg).isSuccess);
	}

	// builds the scene, listens to MessageThemeLoaded and runs until the first theme load ends
	private Scene BuildAndLoad(TestWorld p_world)
	{
		p_world.scene = Scene.Build();
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageThemeLoaded));
		// Fails the test if no load ends within RunUntil's default 20 seconds of real time.
		Assert.True(TestWorld.RunUntil(() => loaded.Count > 0), "no MessageThemeLoaded");
		return p_world.scene;
	}

	private static void PlaceBundle(string p_theme, string p_subFolder, byte[] p_bytes)
	{
		// p_subFolder is either empty or ends in "/". The bundle therefore lands directly in the
		// theme folder or in its platform subfolder, and the file name is appended with no extra
		// separator.
		string l_folder = GlobalUtils.GetPersistentFullPathForTheme(p_theme) + "/" + p_subFolder;
		Directory.CreateDirectory(l_folder);
		File.WriteAllBytes(l_folder + "assetBundle_" + p_theme + ".unity3d", p_bytes);
	}

	// queues a download through GlobalFilesBehaviour, noting "<p_name> ok" or "<p_name> failed"
	private WWWIP Queue(string p_name, WWWIP p_www)
	{
		// The callbacks only record the outcome. The WWWIP is returned so a test can read its www
		// or set its abort flag.
		MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(p_www, p_done => calls.Add(p_name + " ok"), p_done => calls.Add(p_name + " failed")));
		return p_www;
	}

	private static WWWIP Web(string p_theme)
	{
		string l_url = string.Format(BUNDLE_URL, p_theme);
		return new WWWIP(WWWIP.Type.TypeWebFile, l_url, l_url);
	}

	[Fact]
	public void LoadsThemeFromServer()
	{
		using (TestWorld l_world = new TestWorld())
		{
			// as in a fresh program: none before the scene builds one
			typeof(ThemeManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			Assert.Null(ThemeManager.Instance);
			BuildAndLoad(l_world);
			ThemeManager l_themes = ThemeManager.Instance;
			Assert.Equal(new List<bool> { true }, loaded);
			Assert.True(l_themes.isThemeLoaded);
			Assert.Equal("asian", l_themes.GetThemeName());
			Assert.Equal(4, l_themes.GetThemeTexture("TILES_DIFFUSE").width);
			Assert.NotNull(l_themes.GetThemeTexture("BACKGROUND_IMAGE_1"));
			Assert.NotNull(l_themes.GetThemeMusic("BACKGROUND_MUSIC_2"));
			Assert.NotNull(l_themes.GetThemeObject("UI_ATLAS"));
			for (int l_i = 0; l_i < GlobalUtils.LAYOUT_COUNT_PER_THEME; l_i++)
			{
				// Theme layouts are indexed from 0, while ThemeBundleBuilder.Layout counts from 1.
				Assert.Equal(ThemeBundleBuilder.Layout(l_i + 1), l_themes.GetThemeLayoutDescription(l_i));
			}
			Assert.Equal("Turtle", l_themes.GetThemeLayoutName(0));
			// The lookup by name gives the position in the layout list, and an unknown name gives
			// -1.
			Assert.Equal(2, l_themes.GetThemeLayoutIndex("Song tchi ouen"));
			Assert.Equal(-1, l_themes.GetThemeLayoutIndex("Nowhere"));
			int l_count;
			float l_intensity;
			Assert.True(l_themes.GetIntValue("BACKGROUND_FX_COUNT", out l_count));
			Assert.Equal(4, l_count);
			Assert.True(l_themes.GetFloatValue("SYMBOLS_LIGHT_INTENSITY", out l_intensity));
			Assert.Equal(1.1f, l_intensity);
			// A missing key returns false instead of throwing.
			Assert.False(l_themes.GetIntValue("NO_SUCH_VALUE", out l_count));

			// the game deals the last layout played (the first) from the loaded theme
			Assert.True(TestWorld.RunUntilDealt());
			// The test expects one tile for each line of the first layout's text.
			Assert.Equal(ThemeBundleBuilder.Layout(1).Split('\n').Length, MahjongManager.Instance.mahjongGrid.getCountOfTiles());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LoadsThemeFromThemeFolderWithoutServer(bool p_inPlatformFolder)
	{
		using (TestWorld l_world = new TestWorld(false))
		{
			// With the server off, the bundle can only come from disk. The theory covers both
			// folders the loader searches.
			PlaceBundle("asian", p_inPlatformFolder ? GlobalUtils.GetPlatformSubPathForThemes() + "/" : string.Empty, ThemeBundleBuilder.Build("asian"));
			BuildAndLoad(l_world);
			Assert.Equal(new List<bool> { true }, loaded);
			Assert.Equal(ThemeBundleBuilder.Layout(50), ThemeManager.Instance.GetThemeLayoutDescription(49));
			Assert.True(TestWorld.RunUntilDealt());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ServerDownWithoutThemeFolderFailsToLoad()
	{
		using (TestWorld l_world = new TestWorld(false))
		{
			Scene l_scene = BuildAndLoad(l_world);
			// A failed load still posts exactly one message, with false.
			Assert.Equal(new List<bool> { false }, loaded);
			Assert.False(ThemeManager.Instance.isThemeLoaded);
			Assert.Equal(-1, ThemeManager.Instance.GetThemeLayoutIndex("Turtle"));
			// The loading panel must close after a failure as well.
			Assert.True(TestWorld.RunUntil(() => !l_scene.themeLoadingPanel.activeSelf));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void QueueLoadsOneFileAtATimeAndShowsItsProgress()
	{
		using (TestWorld l_world = new TestWorld())
		{
			Scene l_scene = BuildAndLoad(l_world);
			GameObject l_panel = l_scene.themeLoadingPanel;
			UILabel l_label = l_panel.GetComponentInChildren<UILabel>();
			UISlider l_slider = l_panel.GetComponentInChildren<UISlider>();
			// The first theme load must finish before the queue is used, so that its callbacks and
			// labels don't mix with this test's.
			Assert.True(TestWorld.RunUntil(() => !l_panel.activeSelf));

			WWWIP l_last = Web("halloween");
			string l_whileFirst = null;
			MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(Web("asian"),
				p_www => { calls.Add("a ok"); l_whileFirst = (l_last.www == null) + " " + l_panel.activeSelf + " " + p_www.www.bytes.Length; }, p_www => calls.Add("a failed")));
			// A missing local file fails, and the queue must then go on to c.
			Queue("b", new WWWIP(WWWIP.Type.TypeLocalMachineAbsolutePath, l_world.dataPath + "/missing.bin", null));
			Queue("c", l_last);

			List<string> l_labels = new List<string>();
			Assert.True(TestWorld.RunUntil(() =>
			{
				// The label is sampled every frame so the test can see an intermediate percentage.
				l_labels.Add(l_label.text);
				return calls.Count == 3;
			}));
			Assert.Equal(new List<string> { "a ok", "b failed", "c ok" }, calls);
			Assert.Equal("True True " + ThemeBundleBuilder.Build("asian").Length, l_whileFirst);
			// with a, then b, done, one file of three is left: 66%
			Assert.Contains(Localization.Get("loadingpercent", true).Replace("{0}", "66"), l_labels);
			Assert.True(TestWorld.RunUntil(() => !l_panel.activeSelf));
			// When the queue is done the slider is left full.
			Assert.Equal(1f, l_slider.value);
		}
	}

	[Fact]
	public void QueueGoesOnAfterAReusedBundleOrAThrowingCallback()
	{
		using (TestWorld l_world = new TestWorld())
		{
			Scene l_scene = BuildAndLoad(l_world);
			Assert.True(TestWorld.RunUntil(() => !l_scene.themeLoadingPanel.activeSelf));
			// a bundle kept with its files; then a bundle among them is taken from it, with no WWW
			List<string> l_files = new List<string> { "inner.unity3d" };
			WWWIP l_inner = new WWWIP(WWWIP.Type.TypeThemeAssetBundle, "inner.unity3d", null);
			MessageDispatcher.Instance.postMessage(MessageDownloadAssetBundle.Create(new WWWIP(WWWIP.Type.TypeThemeAssetBundle, string.Format(BUNDLE_URL, "asian"), null), p_www => calls.Add("a ok"), p_www => calls.Add("a failed"), l_files));
			// Both messages share l_files. The second bundle is taken from it, with no download.
			MessageDispatcher.Instance.postMessage(MessageDownloadAssetBundle.Create(l_inner, p_www => calls.Add("b ok"), p_www => calls.Add("b failed"), l_files));
			// a success callback that throws
			WWWIP l_throwing = Web("easter");
			// Neither of this message's callbacks adds an entry, so only three calls are expected.
			MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(l_throwing, p_www => { throw new System.InvalidOperationException(); }, p_www => calls.Add("c failed")));
			Queue("d", Web("halloween"));
			// The wait is shorter here so that a stalled queue fails the test quickly.
			Assert.True(TestWorld.RunUntil(() => calls.Count == 3, 5f));
			Assert.Equal(new List<string> { "a ok", "b ok", "d ok" }, calls);
			// After its callback throws, the throwing transfer's www is null.
			Assert.Null(l_throwing.www);
		}
	}

	[Fact]
	public void AbortedTransferCallsNeitherCallback()
	{
		using (TestWorld l_world = new TestWorld())
		{
			Scene l_scene = BuildAndLoad(l_world);
			Assert.True(TestWorld.RunUntil(() => !l_scene.themeLoadingPanel.activeSelf));
			WWWIP l_first = Queue("a", Web("asian"));
			Queue("b", Web("halloween"));
			// One frame starts a's transfer, which gives it a WWW that can be aborted.
			EngineLoop.Step(TestWorld.FRAME);
			Assert.NotNull(l_first.www);
			l_first.abortFileTransfert = true;
			Assert.True(TestWorld.RunUntil(() => calls.Count > 0));
			// An extra second of game time shows that no late callback arrives for a.
			TestWorld.Run(1f);
			Assert.Equal(new List<string> { "b ok" }, calls);
		}
	}

	[Fact]
	public void CorruptThemeIsDeletedFromDisk()
	{
		using (TestWorld l_world = new TestWorld(false))
		{
			string l_platform = GlobalUtils.GetPlatformSubPathForThemes() + "/";
			PlaceBundle("asian", l_platform, ThemeBundleBuilder.Build("asian"));
			// Three bytes are not a valid bundle, so loading Halloween must fail.
			PlaceBundle("halloween", l_platform, new byte[] { 1, 2, 3 });
			Scene l_scene = l_world.Start();
			MessageDispatcher.Instance.attachObserver(this, typeof(MessageThemeLoaded));
			Program.Execute(l_scene, "click ButtonTheme");
			// Clicks the theme button and then the Halloween entry, as a player would.
			Program.Execute(l_scene, "click ThemeHalloween");
			string l_halloween = GlobalUtils.GetPersistentFullPathForTheme("halloween");
			// The corrupt theme's folder is removed while the game keeps running.
			Assert.True(TestWorld.RunUntil(() => !Directory.Exists(l_halloween)));
			Assert.Equal(new List<bool> { false }, loaded);
			Assert.True(Directory.Exists(GlobalUtils.GetPersistentFullPathForTheme("asian")));
			Assert.Null(ThemeManager.Instance.DeleteThemeFromDisk("easter"));
			// Both themes have no folder on disk, and for each the call returns null.
			Assert.Null(ThemeManager.Instance.DeleteThemeFromDisk("nowhere"));
			// A message box is left open for the player after the failed load.
			Assert.True(l_scene.messageBoxPanel.activeSelf);
		}
	}
}
