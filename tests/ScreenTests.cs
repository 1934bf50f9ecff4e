/*
 * Walks the form's screens: exitMenu is called with a screen name, then Tap at screen coordinates,
 * and the test checks form.State and menu fields read by name through Priv. Dispose deletes the
 * settings file that setup taps write, so every test starts without saved settings.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ncircle.Tests
{
	public class ScreenTests : IDisposable
	{
		private TestForm form = new TestForm();

		public void Dispose()
		{
			form.Dispose();
			File.Delete(form.SettingsPath);
		}

		[Fact]
		public void TitleButtonsOpenTheSetupAndPlayMenus()
		{
			form.exitMenu("title");
			form.Tap(30, 280);
			Assert.Equal("menu", form.State);

			form.exitMenu("title");
			form.Tap(120, 280);
			Assert.Equal("playMenu", form.State);
		}

		[Fact]
		public void SetupMenuStoresTheThemeAndFlipsTheSound()
		{
			form.exitMenu("setup");
			form.Tap(140, 60);
			Assert.Equal("red", form.gameTheme);
			Assert.Equal("red", form.gameSettings.GetSetting("Theme"));
			// The menu's currentTile follows the chosen theme, and red is index 1.
			Assert.Equal(1, (int)Priv.Get(Priv.Get(form, "gameMenu"), "currentTile"));

			// The same tap toggles sound each time, and the setting is stored as the bool's text.
			form.Tap(120, 160);
			Assert.False(form.GameSound);
			Assert.Equal("False", form.gameSettings.GetSetting("Audio"));
			form.Tap(120, 160);
			Assert.True(form.GameSound);
		}

		[Fact]
		public void SetupMenuLeadsToEachScreen()
		{
			string[] expected = { "playMenu", "help", "scores", "title" };
			int[][] taps = { new int[] { 85, 225 }, new int[] { 150, 220 }, new int[] { 85, 280 }, new int[] { 150, 280 } };
			for (int i = 0; i < taps.Length; i++)
			{
				form.exitMenu("setup");
				form.Tap(taps[i][0], taps[i][1]);
				Assert.Equal(expected[i], form.State);
			}
		}

		[Fact]
		public void HelpPagesStopAtBothEndsAndCloseToTheMenu()
		{
			form.exitMenu("help");
			object help = Priv.Get(form, "helpMenu");
			form.Tap(30, 285);
			Assert.Equal(0, (int)Priv.Get(help, "currentScreen"));
			// A back tap on page 0 stays at 0, and ten forward taps stop at the last page, 7.
			for (int i = 0; i < 10; i++)
				form.Tap(210, 285);
			Assert.Equal(7, (int)Priv.Get(help, "currentScreen"));
			form.Tap(30, 285);
			Assert.Equal(6, (int)Priv.Get(help, "currentScreen"));

			form.Tap(120, 285);
			Assert.Equal("menu", form.State);
		}

		[Fact]
		public void HighScoresShowTheModeLastPlayedAndToggle()
		{
			form.gameMode = Game.GameType.practice;
			form.exitMenu("scores");
			object scores = Priv.Get(form, "highScoreScreen");
			Assert.Equal(Game.GameType.practice, Priv.Get(scores, "displayStatus"));

			// Each tap here steps the mode in turn: practice, then mayhem, then standard.
			form.Tap(120, 230);
			Assert.Equal(Game.GameType.mayhem, Priv.Get(scores, "displayStatus"));
			form.Tap(120, 230);
			Assert.Equal(Game.GameType.standard, Priv.Get(scores, "displayStatus"));

			form.Tap(120, 290);
			Assert.Equal("playMenu", form.State);
		}

		[Fact]
		public void PracticeGameFromThePlayMenuEndsOnTheTitle()
		{
			// The test relies on Tap not returning until the practice game ends. This Windows
			// Forms Timer ticks during that run and clears the game's inPlay, so the game ends and
			// the form returns to the title.
			Timer end = new Timer();
			end.Interval = 200;
			end.Tick += delegate
			{
				object game = Priv.Get(form, "ncircleGame");
				if (game != null)
					Priv.Set(game, "inPlay", false);
			};
			end.Start();
			form.GameSound = false;
			form.exitMenu("play");
			form.Tap(120, 65);
			end.Stop();

			Assert.Equal(Game.GameType.practice, form.gameMode);
			Assert.Equal("title", form.State);
			// A practice game ended this early leaves the level at 1.
			Assert.Equal(1, form.level);
		}

		[Fact]
		public void ProgramFolderHoldsTheSoundsTheGameLoads()
		{
			// appPath may end in a backslash, which is trimmed before Path.Combine.
			Assert.True(File.Exists(Path.Combine(form.appPath.TrimEnd('\\'), "makeloop.wav")));
		}
	}
}
