/*
 * Checks GameSettings, which keeps the form's theme, sound flag and per-mode high-score tables in
 * the file at form.SettingsPath. Dispose deletes that file, so no test reads state saved by
 * another. A reload is tested by building a new GameSettings on the same path for a second form,
 * which must then show the saved theme, sound and score rows.
 */
using System;
using System.Collections;
using System.IO;
using Xunit;

namespace ncircle.Tests
{
	public class GameSettingsTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each Fact, so each test gets its own form.
		/// </summary>
		private TestForm form = new TestForm();

		public void Dispose()
		{
			form.Dispose();
			File.Delete(form.SettingsPath);
		}

		/// <summary>
		/// Each row is a string array of the name, the third InsertScore argument and the score, as
		/// the reload test shows, so cell 0 is the name.
		/// </summary>
		private static string[] Names(TestForm f, Game.GameType type)
		{
			ArrayList all = f.gameSettings.GetAllScores(type);
			string[] names = new string[all.Count];
			for (int i = 0; i < all.Count; i++)
				names[i] = ((string[])all[i])[0];
			return names;
		}

		[Fact]
		public void SavedSettingsAndTablesAreReadBackAtTheNextStart()
		{
			// Setup-menu taps pick a theme and turn sound off, and the reloaded form must show
			// hull and false.
			form.exitMenu("setup");
			form.Tap(90, 55);
			form.Tap(120, 160);
			form.gameSettings.InsertScore(Game.GameType.standard, "ann", 3, 700);
			form.gameSettings.InsertScore(Game.GameType.mayhem, "max", 10, 900);
			form.gameSettings.Save();

			TestForm next = new TestForm();
			// The new settings object is given the next form, and reading the file sets that
			// form's theme and sound, which is why the asserts read them from next.
			next.gameSettings = new GameSettings(form.SettingsPath, next);
			Assert.Equal("hull", next.gameTheme);
			Assert.False(next.GameSound);
			Assert.Equal(new string[] { "ann", "3", "700" }, (string[])next.gameSettings.GetAllScores(Game.GameType.standard)[0]);
			Assert.Equal(new string[] { "max" }, Names(next, Game.GameType.mayhem));
			next.Dispose();
		}

		[Fact]
		public void ScoresStayInOrderTiesGoAfterAndTheTableKeepsTen()
		{
			GameSettings settings = form.gameSettings;
			// Rows are kept in descending score order, and c ties b at 300 but is placed after it,
			// so an earlier entry stays ahead of a later one with the same score.
			settings.InsertScore(Game.GameType.standard, "b", 1, 300);
			settings.InsertScore(Game.GameType.standard, "a", 1, 500);
			settings.InsertScore(Game.GameType.standard, "c", 1, 300);
			settings.InsertScore(Game.GameType.standard, "d", 1, 100);
			Assert.Equal(new string[] { "a", "b", "c", "d" }, Names(form, Game.GameType.standard));
			// With fewer than ten rows the lowest score reads as -1, so any score qualifies.
			Assert.Equal(-1, settings.GetLowestScore(Game.GameType.standard));

			for (int i = 0; i < 6; i++)
				settings.InsertScore(Game.GameType.standard, "e" + i, 1, 200);
			// a, b, c, d and e0 to e5 make ten rows, so the lowest is now d's 100.
			Assert.Equal(100, settings.GetLowestScore(Game.GameType.standard));
			settings.InsertScore(Game.GameType.standard, "top", 1, 1000);
			// 1000 goes to the top and pushes d out, leaving 200 as the lowest score. 50 is below
			// that and is not kept, so e5, the last of the tied 200s, ends the table.
			settings.InsertScore(Game.GameType.standard, "low", 1, 50);
			string[] names = Names(form, Game.GameType.standard);
			Assert.Equal(10, names.Length);
			Assert.Equal("top", names[0]);
			Assert.Equal("e5", names[9]);
			// Tables are kept per mode, so inserts into standard leave mayhem empty.
			Assert.Empty(Names(form, Game.GameType.mayhem));
		}

		[Fact]
		public void MissingOrBrokenFileStartsEmpty()
		{
			// With no file the form keeps gold, the tables are empty and an unset setting reads
			// back as empty.
			Assert.Equal("gold", form.gameTheme);
			Assert.Empty(Names(form, Game.GameType.standard));
			Assert.Equal("", form.gameSettings.GetSetting("Theme"));

			// The first text is cut off mid-element, and the second is well formed but has no
			// score tables. Both must load without throwing and still accept inserts, and even the
			// red Theme in the second is not applied.
			string[] files = { "<GameSettings><Environment><Theme>red", "<GameSettings><Environment><Theme>red</Theme></Environment></GameSettings>" };
			foreach (string text in files)
			{
				File.WriteAllText(form.SettingsPath, text);
				TestForm broken = new TestForm();
				broken.gameSettings = new GameSettings(form.SettingsPath, broken);
				Assert.Equal("gold", broken.gameTheme);
				Assert.Equal(-1, broken.gameSettings.GetLowestScore(Game.GameType.mayhem));
				broken.gameSettings.InsertScore(Game.GameType.mayhem, "m", 1, 10);
				Assert.Single(broken.gameSettings.GetAllScores(Game.GameType.mayhem));
				broken.gameSettings.InsertScore(Game.GameType.standard, "s", 1, 10);
				Assert.Single(broken.gameSettings.GetAllScores(Game.GameType.standard));
				broken.Dispose();
			}
		}
	}
}
