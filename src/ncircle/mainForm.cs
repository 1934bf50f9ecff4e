/*
 * Hosts the game's single window as a state machine: nonGameState decides where each tap is sent
 * and what the background paint redraws. When the window is first shown it draws the splash, loads
 * the settings, reads the device owner name and compares a code derived from that name with the
 * stored one, prompting through Form3 when they differ. exitMenu tears down any sub screen and
 * builds the requested one. doGame runs a Game and, after gamePlayHandler returns, routes to name
 * entry, the score table or the title. Closing draws an exit picture, and it confirms and saves
 * settings only after registration succeeded.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.IO;
using OpenNETCF.Win32;				        // for app registry key
using GXGraphicsLibrary;    		        // custom Pocket PC graphics library
using ExpressionParser;                     // for RPN converter

namespace ncircle
{
	public class mainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The window starts in the title state, so the first background paint redraws the title
		/// screen.
		/// </summary>
		private NonGameState nonGameState = NonGameState.title;
		/// <summary>
		/// post is set while the game-over label shows and has no case in OnMouseDown, so taps are
		/// ignored then; exit only changes what the background paint draws.
		/// </summary>
		private enum NonGameState
		{
			title,
			menu,
			playMenu,
			help,
			scores,
			post,
			inplay,
			exit
		}

		/// <summary>
		/// Slots of the high-score screen's buttons.
		/// </summary>
		public enum menuArray
		{
			exitBtn,
			playBtn,
			titleBtn,
			gameList
		}
		
		/// <summary>
		/// Reused for two keys in mainForm_Load, and closed and disposed after each one.
		/// </summary>
		private RegistryKey registryKey;
		
		public string playerName;
		/// <summary>
		/// Chooses which high-score list doGame compares against and Enter_Name inserts into;
		/// practice mode skips name entry entirely.
		/// </summary>
		public Game.GameType gameMode;
		
		/// <summary>
		/// Indexes 0, 1 and 2 are the title screen's setup, play and exit hit areas, which
		/// Menu_Click checks in that order.
		/// </summary>
		private Button[] titleMenu = new Button[3];
		
		// sub forms
		private Menu gameMenu = null;
		private Help helpMenu = null;
		private PlayMenu playMenu = null;
		private HighScores highScoreScreen = null;
		private Game ncircleGame = null;

		// app settings
		public string appPath;
		/// <summary>
		/// Created from settings.xml in mainForm_Load and saved only on a confirmed exit.
		/// </summary>
		public GameSettings gameSettings = null;
		public string gameTheme = "gold";
		private bool gameSound = true;
		
		//  graphics
		public Graphics grfx;	
		
		/// <summary>
		/// Read after a game has ended: score decides whether the player may enter a name, and
		/// level decides the practice label.
		/// </summary>
		public int score = 0;
		public int level = 0;
		
		/// <summary>
		/// Becomes true only when the stored or newly entered code matches the code derived from
		/// the owner name; it switches closing between the confirm-and-save path and the silent
		/// path.
		/// </summary>
		private bool friend = false;
		
		/// <summary>
		/// Creates one Graphics that every drawing method here reuses until closing disposes it,
		/// and gives appPath a trailing backslash so that file names can be appended directly.
		/// </summary>
		public mainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			//  graphics
			grfx = this.CreateGraphics();
			
			// paths
			appPath = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
			// streamReader expects path with trailing slash
			appPath = appPath + "\\";
			
			// The three rectangles sit at y 265 to 305 in the 240x320 client area and do not
			// overlap, so a tap in a gap between them does nothing.
			titleMenu[0] = new Button(20, 265, 42, 305);
			titleMenu[1] = new Button(108, 265, 134, 305);
			titleMenu[2] = new Button(197, 265, 221, 305);
			
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackColor = Color.Black;
			this.ClientSize = new System.Drawing.Size(240, 320);
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "ncircle";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.mainForm_Closing);
			this.Shown += new System.EventHandler(this.mainForm_Load);
		}
		#endregion

		[STAThread]
		
		private static void Main()
		{								
			// Run blocks until the form closes, so all play happens inside the form's event
			// handlers.
			Application.Run( new mainForm() );
		}

		private void DoSplashScreen()
		{
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			Bitmap imgSplash = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics.splash.jpg"));
			grfx.DrawImage(imgSplash, 0, 0);
			imgSplash.Dispose();
		}

		/// <summary>
		/// The local playerName shadows the field, and only the OK path copies it into the field,
		/// so the next Form2 is prefilled with the last name entered. An empty box and a cancelled
		/// dialog both yield "anonymous".
		/// </summary>
		private string scoreEntry()
		{
			// get player name
			
			Form2 f2 = new Form2(this);   // pass reference to mainForm
			string playerName = "";
			
			// show Form2
			f2.ShowDialog();
			if(f2.DialogResult == DialogResult.OK)
			{	
				playerName = (f2.playerName.Text == "" ? "anonymous" : f2.playerName.Text);
				f2.Dispose();
				this.playerName = playerName;

				return playerName;
			}
			else
			{
				playerName = "anonymous";	// default
				f2.Dispose();
				return playerName;
			}
		}
	
		/// <summary>
		/// Returns the typed code on OK and "Rego failed" otherwise; the caller's comparison with
		/// the derived code then decides acceptance.
		/// </summary>
		private string regoEntry()
		{
			Form3 f3 = new Form3();
			string result = "";
			
			if(f3.ShowDialog() == DialogResult.OK)
			{
				result = f3.code_tb.Text;
				f3.Dispose();
				return result;
			}
			else
			{
				return "Rego failed";
			}
		}
		
		/// <summary>
		/// Stores the current level and score under the current mode before showing the table, so
		/// the new entry appears on it.
		/// </summary>
		private void Enter_Name(string name)
		{
			gameSettings.InsertScore(gameMode, name, level, score);								

			// show highscore form
			exitMenu("scores");
		}

		/// <summary>
		/// Black in the menu strip is treated as transparent by the color key, so the strip
		/// overlays the splash at y 276 with only its non-black pixels showing.
		/// </summary>
		private void DrawTitleScreen()
		{
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			Bitmap imgSplash = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics.splash.jpg"));
			grfx.DrawImage(imgSplash, 0, 0);
			imgSplash.Dispose();
				
			Bitmap imgTitleMenu = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics.title_menu.png"));
			ImageAttributes imageAttr = new ImageAttributes();
			imageAttr.SetColorKey(Color.Black, Color.Black);
			grfx.DrawImage(imgTitleMenu, new Rectangle(0,276,imgTitleMenu.Width,imgTitleMenu.Height),0 ,0 ,imgTitleMenu.Width,imgTitleMenu.Height,
				GraphicsUnit.Pixel, imageAttr);
			imgTitleMenu.Dispose();
			imageAttr.Dispose();
		}

		/// <summary>
		/// The routing is done in finally, so the window still returns to a screen if the Game
		/// constructor throws; the exception itself is not caught and continues after that.
		/// </summary>
		private void doGame()
		{						
			try
			{
				
				ncircleGame = new Game(this.gameMode, gameTheme, this);
				
				// if sprite-engine init ok
				if(ncircleGame.initOk)
				{
					// update state
					nonGameState = NonGameState.inplay;
					// play game
					ncircleGame.gamePlayHandler();
				}
				
			}finally
			{
				// don't run game post-play code if game init not ok - code is in finally{} 
				// for return safety after Game constructor error

				if(ncircleGame == null || !ncircleGame.initOk)
				{
					// A game that failed to initialise is disposed and the window goes back to the
					// title screen without showing any post-game label.
					if(ncircleGame != null)
					{
						ncircleGame.Dispose();
						ncircleGame = null;									
					}

					exitMenu("title");
				}
				else
				{		
					// calc score and name
					
					// 'game over' label
					if(ncircleGame != null)
					{
						ncircleGame.Dispose();
						ncircleGame = null;
					}
				
					// update state
					nonGameState = NonGameState.post;

					// get name for lowly score
					string imgName;

					// Only practice mode above level 3 gets the practice label, so practice ending
					// at level 3, or any other mode, shows game_over.
					if(gameMode == Game.GameType.practice && level > 3)
					{
						imgName = "practice";
					}
					else
					{
						imgName = "game_over";
					}				
					
					Assembly thisAssembly = Assembly.GetExecutingAssembly();
					Bitmap bitmap = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics." + imgName + ".png"));
					grfx.DrawImage(bitmap, 3, 3);
					bitmap.Dispose();
					// DoEvents lets the label reach the screen before the 1.5-second sleep blocks
					// the UI thread.
					Application.DoEvents();
					System.Threading.Thread.Sleep(1500);		// label
					
					// name entry
					if(gameMode != Game.GameType.practice)
					{
						// The score must beat the lowest stored one strictly: with a lowest of
						// 500, a score of 500 goes to the table without name entry.
						if(gameSettings.GetLowestScore(gameMode) < score)
						{
							string name = scoreEntry();
							// insert score too
							Enter_Name(name);
						}
						else
						{
							exitMenu("scores");
						}
					}
					else
					{
						exitMenu("title");
					}
				}	
			}
						
		}

		/// <summary>
		/// Disposes whichever sub screens exist before building the destination, so at most one
		/// screen is live and the tap dispatch never reaches a stale one.
		/// </summary>
		public void exitMenu(string dest)
		{

			// hide all menus
			if(gameMenu != null)
			{				
				gameMenu.Dispose();
				gameMenu = null;
			}
			
			if(helpMenu != null)
			{
				helpMenu.Dispose();
				helpMenu = null;
			}
			
			if(highScoreScreen != null)
			{				
				highScoreScreen.Dispose();
				highScoreScreen = null;
			}
			
			if(playMenu != null)
			{
				playMenu = null;
				
			}
			
			// go where asked to
			switch(dest)
			{
				case "title":
				{
					nonGameState = NonGameState.title;
					DrawTitleScreen();
					break;
				}
					
				case "begin":
				{
					// hide menus
					nonGameState = NonGameState.title;
					// The title state is set before doGame, so if initialisation fails the state
					// is already right and doGame's own exitMenu call redraws the title.
					doGame();
					break;
				}
					
				case "help":
				{
					nonGameState = NonGameState.help;
					helpMenu = new Help(this);
					break;
				}
					
				case "setup":
					{
						nonGameState = NonGameState.menu;
						gameMenu = new Menu(this);
						break;
					}
				case "play":
				{
					nonGameState = NonGameState.playMenu;
					playMenu = new PlayMenu(this);
					break;
				}
				case "scores":
				{
					nonGameState = NonGameState.scores;
					highScoreScreen = new HighScores(this);
					break;
				}
					
				case "exit":
				{
					nonGameState = NonGameState.exit;
					this.Close();
					break;
				}
					
						
			}			
		}
		
		private void ClearScreen()
		{
			grfx.DrawImage(new Bitmap(240,340), 0, 0);
		}

		/// <summary>
		/// Names longer than 10 characters shrink to their first five and last five characters, so
		/// a 12-character name keeps characters 0 to 4 and 7 to 11. Each ASCII byte is then folded
		/// in as total = (5 + i) * (byte + total). The result is taken modulo 65536 and padded to
		/// five digits, so 42 becomes "00042". Any exception, including one from a null name,
		/// returns "RPN failure".
		/// </summary>
		private static string RPNString(string s)
		{	// converts a reg string to a 5-char string num
			
			try {
				if(s.Length > 10)
					s = s.Substring(0,5) + s.Substring(s.Length - 5);
					
				RPNParser RPNParsertest1 = new RPNParser();

    			ASCIIEncoding AE = new ASCIIEncoding();
    
			    byte[] values = AE.GetBytes(s);
    			
				long total = 0;
				long y = 5;
    			    
			    string xexpression = "(x+i)*(c+k)";
			    
    			// The postfix form is built once and reused for every character; only the variable
    			// bindings change on each pass.
    			ArrayList xpostfixoutput = RPNParsertest1.GetPostFixNotation(xexpression,Type.GetType("System.Int32"),true);
    			
			    string xinfix = RPNParsertest1.Convert2String(xpostfixoutput);
				
    			for(int i=0; i < values.Length; i++)
    			{
    				long xreal = (Convert.ToInt64(values[i]));
    				
					Hashtable xhashtable = new Hashtable();
					
					// k carries the previous total into the next step, so every character affects
					// all the later ones.
					xhashtable.Add("k", total);
					xhashtable.Add("i", Convert.ToInt64(i));
					xhashtable.Add("c", xreal);
	    			xhashtable.Add("x", y);
					
					total = (long) RPNParsertest1.EvaluateRPN(xpostfixoutput,Type.GetType("System.Int32"),xhashtable);
				}

				// If the result is negative, this remainder is negative too and the padding leaves
				// its minus sign in front.
				string result = (total % 65536).ToString();
				return (result.PadLeft(5, '0'));
			}
			catch{
				return "RPN failure";
			}
		}
		
		/// <summary>
		/// Clears friend before closing, so mainForm_Closing takes the path with no confirmation
		/// and no settings save.
		/// </summary>
		public void autoClose()
		{
			if(ncircleGame != null)
			{
				this.ncircleGame.Dispose();
				this.ncircleGame = null;
			}
			
			friend = false;				// don't do registration - we just want to exit!
			this.Close();
		}
		
		/// <summary>
		/// States without a case here, post and exit, ignore taps entirely.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			switch(nonGameState)
			{
				case NonGameState.inplay:
					ncircleGame.tileClick(e.X, e.Y);
					break;
					
				case NonGameState.title:
					Menu_Click(e.X, e.Y);
					break;
					
				case NonGameState.menu:
					gameMenu.MenuItem_Click(e.X, e.Y);
					break;
					
				case NonGameState.playMenu:
					playMenu.MenuItem_Click(e.X, e.Y);
					break;
					
				case NonGameState.help:
					helpMenu.MenuItem_Click(e.X, e.Y);
					break;
					
				case NonGameState.scores:
					highScoreScreen.MenuItem_Click(e.X, e.Y);
					break;
			}
			
			base.OnMouseDown(e);
		}

		/// <summary>
		/// The base class is never called, and only the title, exit, menu and in-play states redraw
		/// here; help, play menu, scores and post get no background repaint from this method.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs paintg)
		{
									
			// we don't like that stupid default gray background

			Assembly thisAssembly = Assembly.GetExecutingAssembly();

			if(nonGameState == NonGameState.title)
			{
				// only the title screen need be redrawn
				Bitmap imgSplash = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics.splash.jpg"));
				grfx.DrawImage(imgSplash, 0, 0);
				imgSplash.Dispose();
				Bitmap imgTitleMenu = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics.title_menu.png"));
				ImageAttributes imageAttr = new ImageAttributes();
				imageAttr.SetColorKey(Color.Black, Color.Black);
				grfx.DrawImage(imgTitleMenu, new Rectangle(0,276,imgTitleMenu.Width,imgTitleMenu.Height),0 ,0 ,imgTitleMenu.Width,imgTitleMenu.Height,
					GraphicsUnit.Pixel, imageAttr);
				imgTitleMenu.Dispose();
				imageAttr.Dispose();
			}
			else if(nonGameState == NonGameState.exit)
			{
				Bitmap exitPic = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics.exit.png"));
				grfx.DrawImage(exitPic, 0, 0);
				exitPic.Dispose();
			}
			else if(nonGameState == NonGameState.menu)
			{
				gameMenu.doUpdate();
			}
			else if(nonGameState == NonGameState.inplay)
			{
				ncircleGame.DrawRefresh();
			}
		}

		/// <summary>
		/// Wired to Shown instead of Load, so the splash is drawn onto a window that is already
		/// visible.
		/// </summary>
		private void mainForm_Load(object sender, System.EventArgs e)
		{
			WindowState = FormWindowState.Maximized;
			MinimizeBox = false;
			DoSplashScreen();
			
			
			string path = appPath + "settings.xml";
			gameSettings = new GameSettings(path, this);
	
			// get username currently reg'd in the machine
			registryKey = Registry.CurrentUser.CreateSubKey("ControlPanel\\Owner");

			// An Owner key with no values gives "Anonymous" without reading anything.
			if(registryKey.ValueCount == 0)
			{
				// no user string available
				playerName = "Anonymous";
			}
			else
			{
				// get the registry value as byte[]
				byte[] buffer = (byte[])registryKey.GetValue("Owner");		
				// important get exact block length - no \0 or excess spaces
				playerName = Encoding.Unicode.GetString(buffer, 0, 72).TrimEnd('\0');
			}

			// A name made only of null characters trims to empty and is treated like a missing
			// one.
			playerName = playerName == "" ? "Anonymous" : playerName;

			registryKey.Close();
			registryKey.Dispose();

			// rego string
			string testReg = RPNString(playerName);

			// get cur reg code
			string currReg = "";

			registryKey = Registry.LocalMachine.CreateSubKey("Software\\Seltato\\ncircle");
			
			if(registryKey.ValueCount != 0)
			{
				currReg = (string) registryKey.GetValue("reg");
			}
			
			// A mismatch, including a missing stored code, opens the prompt. A correct entry is
			// saved and sets friend; a wrong one closes the form with friend false, so no settings
			// are saved.
			if(currReg != testReg)
			{
				// do new registration
				currReg = regoEntry();
				
				// see if validated
				if(currReg == testReg)
				{
						// add key
						registryKey.SetValue("reg", currReg);
						MessageBox.Show("Code validated! Thanks for purchasing nCircle.");
					
						friend = true;
				}
				else
				{
					MessageBox.Show("Invalid code. Sorry...");
					
					this.Close();
				}
			}
			else
			{
				friend = true;
			}
			
			registryKey.Close();
			registryKey.Dispose();
		}

		/// <summary>
		/// friend true asks for confirmation, where No cancels the close, and Yes draws the exit
		/// picture, saves settings and pauses 3 seconds. friend false draws the picture and pauses
		/// without saving. Both paths dispose grfx and the form.
		/// </summary>
		private void mainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{

			if(friend)
			{
				DialogResult d = MessageBox.Show("Are you sure you want to exit?",
				                "nCircle", 
				                 MessageBoxButtons.YesNo, 
				                 MessageBoxIcon.Question, 
				                 MessageBoxDefaultButton.Button1);
				
				if(d == DialogResult.No)
				{
					e.Cancel = true;
				}							
				else
				{
					Assembly thisAssembly = Assembly.GetExecutingAssembly();
					Bitmap exitPic = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics.exit.png"));
					grfx.DrawImage(exitPic, 0, 0);
					// DoEvents flushes the exit picture to the screen before the save and the
					// sleep block the thread.
					Application.DoEvents();

					this.gameSettings.Save();
					
					// release resources
					
					System.Threading.Thread.Sleep(3000);
					
					gameSettings = null;
					grfx.Dispose();
					Dispose();
				}
			}
			else
			{
				Assembly thisAssembly = Assembly.GetExecutingAssembly();
				Bitmap exitPic = new Bitmap(thisAssembly.GetManifestResourceStream ("ncircle.graphics.exit.png"));
				grfx.DrawImage(exitPic, 0, 0);
				Application.DoEvents();
				
				System.Threading.Thread.Sleep(3000);
		
				// release resources
				gameSettings = null;
				grfx.Dispose();
				Dispose();
			}
		}
		
		
		/// <summary>
		/// The buttons are checked in order and the first hit wins; the setup and play branches set
		/// the state before building the screen, which then receives the taps that follow.
		/// </summary>
		private void Menu_Click(int xClick, int yClick)
		{
			if(titleMenu[0].wasClicked(xClick, yClick))
			{
				nonGameState = NonGameState.menu;				
				gameMenu = new Menu(this);
			}
			else if(titleMenu[1].wasClicked(xClick, yClick))
			{
				nonGameState = NonGameState.playMenu;
				playMenu = new PlayMenu(this);
			}
			else if(titleMenu[2].wasClicked(xClick, yClick))
			{
				this.Close();
			}
		}
		
		// properties
		
		public bool GameSound
		{
			get
			{
				return gameSound;
			}
			
			set
			{
				gameSound = value;
			}
		}
	}
}
