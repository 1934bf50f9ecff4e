using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ncircle.Tests
{
	/// <summary>
	/// The main form built without showing it, so its Load never runs: it gets its settings as
	/// Load would give them, and draws into a bitmap instead of the screen.
	/// </summary>
	internal class TestForm : mainForm
	{
		public readonly string SettingsPath = Path.Combine(Path.GetTempPath(), "ncircle-" + Guid.NewGuid().ToString("N") + ".xml");

		public TestForm()
		{
			playerName = "Anonymous";
			gameSettings = new GameSettings(SettingsPath, this);
			grfx = Graphics.FromImage(new Bitmap(240, 320));
		}

		public void Tap(int x, int y)
		{
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		public string State
		{
			get { return Priv.Get(this, "nonGameState").ToString(); }
		}

		/// <summary>
		/// A game as the play menu starts it, silent, once its loading animation has stopped.
		/// </summary>
		public Game NewGame(Game.GameType type)
		{
			GameSound = false;
			Game game = new Game(type, gameTheme, this);
			Assert.True(game.initOk);
			while (Priv.Get(game, "drawThread") != null)
				Thread.Sleep(10);
			return game;
		}
	}

	internal static class Priv
	{
		const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

		static FieldInfo Field(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, Flags);
				if (field != null)
					return field;
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		public static object Get(object o, string name)
		{
			return Field(o, name).GetValue(o);
		}

		public static void Set(object o, string name, object value)
		{
			Field(o, name).SetValue(o, value);
		}

		public static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, Flags).Invoke(o, args);
		}
	}
}
