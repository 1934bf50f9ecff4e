using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.IO;

using GXGraphicsLibrary;
using HekkusNet;

namespace ncircle
{
	
	public partial class Game : IDisposable
	{
		#region Variables
		/// <summary>
		/// ready accepts taps, and flipping is one tile turning. dropping and adding are the fall
		/// and column-by-column refill after a loop.
		/// </summary>
		private enum GameState
		{
			ready,
			dropping,
			adding,
			flipping,
			paused
		}
		
		public enum GameType
		{
			standard,
			practice,
			mayhem
		};
		
		private const int boardWidth = 6;
		private const int boardHeight = 6;
		public const int tileGameSize = 39;
		public const int spacing = 39;
		public const int prizeSize = 30;
		private const int topx = 3;
		private const int topy = 3;
		/// <summary>
		/// 200 frames is 8 s at 25 fps.
		/// </summary>
		private const int clockPause = 200;		// in frames
		
		//timer constants
		private const int practiceTimer = 12;
		private const int mayhemTimer = 3;
		private const int standardTimer = 6;
		private const int minTimerInterval = 1;
		
		
		//prize constants
		private const int minPrizeBlock = 20;
		
		//other
		private const int timeOver = 300;
		/// <summary>
		/// The alarm sounds once the timer passes 250 of 300.
		/// </summary>
		private const int timeAlarm = 50;
		
		//php
		private const int tileBonus = 5;
		/// <summary>
		/// loopBonus also sets mayhem's starting level and the base of the locked-tile chance in
		/// newTile.
		/// </summary>
		private const int loopBonus = 10;
		private const int straightBonus = 20;
		private const int lockedBonus = 20;
		
		//constants
		private const double d = 8.0;

		
		//Controller objects
		public mainForm controller;
		
		private int timerInterval;
		
		//theme
		private string tileTheme;
		private string defaultTheme;
		
		//game state and type
		private GameState gameState;
		public GameType gameType;
		
		//board
		public Tile[,] tiles;
		private Tile currentFlipTile;
		
		//images
		public GXBitmap flatTileImages;
		public GXBitmap tileAnim;
		public GXBitmap tileRot;
		public GXBitmap prizeImage;
		private GXBitmap bonusImages;
		private GXBitmap timerBarImage;
		private GXBitmap padlock;
		private GXBitmap scoreBoard;
		private GXBitmap screenGrab;
		
		//animation
		private GXAnimation loadTile;
		
		//buttons
		private Button[] gameControlBtns = new Button[2];

		//fonts
		private GXFont scoreFont;
		
		//sound stuff				
		public HekkusSound Sound;
		public HekkusSoundFX dropSound;
		private HekkusSoundFX loopSound;
		private HekkusSoundFX prizeSound;
		private HekkusSoundFX levelSound;
		private HekkusSoundFX clockSound;
		private HekkusSoundFX skullSound;
		private HekkusSoundFX spinSound;
		private HekkusSoundFX alarmSound;
		public HekkusSoundFX unlockSound;
		
		//graphics
		private GXGraphics gx;
		
		//threads
		private Thread drawThread;

		
		//dispose
		private bool disposed = false;
		
		//good variables
		private  int prizeBlock = 180;
		private int maxPrizes = 6;
		private int straightTileLevel = 5;
		private int lockedTileLevel = 3;
		private int doubleTileLevel = 2;
		private int straightCount = 0;
		public int lockedCount = 0;
		private int lockedAllowed = 0;
		private int lockedTileIncFactor = 3;
		private int maxLockedTiles = 5;
		private int straightTileIncFactor = 4;
		private int maxStraightTiles = 8;
		
		//bad variables
		private bool inPlay = true;
		private bool prizeInMotion = false;
		public bool initOk = true;
		
		//global local variables
		private int addProgress = 0;
		private int frameCount = 0;
		private bool clockOn = false;
		private int clockAttack = 0;
		
		//more bad
		private int timer = 1;
		private int prizeCount = 0;
		private int[] loopCount = new int[5];
		private int totalRemoved = 0;
		private int totalTileCount = 0;
		private int level = 1;
		private int score = 0;
		private int loopScore = 0;
		/// <summary>
		/// Chain counter for loops found by scanBoard; 1 means no chain.
		/// </summary>
		private int renzoku = 1;
		
		//prize specific flags
		private bool skullFlag = false;
		
		//location globals
		private int[] msgLocation = {80,100};
		private int[] lastClick = {50,50};
		
		//more objects
		public Utils myMath = new Utils();
		
		//tile collections
		public ArrayList moving = new ArrayList();
		/// <summary>
		/// Cells {i,j} queued for the next scan. Empty means the scan covers all 36.
		/// </summary>
		private ArrayList checkSet = new ArrayList();
		public ArrayList scannedTiles = new ArrayList();
		public ArrayList prizes = new ArrayList();
		private ArrayList bonuses = new ArrayList();

		//thread variables
		private bool loading = true;
		#endregion

		//other globals
		private Random random = new Random();

		/// <summary>
		/// Create a new instance of the Game class
		/// </summary>
		/// <param name="gType">This value is taken from the Gametype enum, to decide what sort of game is being played.</param>
		/// <param name="theme">The name of the theme to use.</param>
		/// <param name="controlHandle">Should be a reference to the Form instance that created this game.</param>
		public Game(GameType gType, string theme, mainForm controlHandle)
		{
			//get the basic settings for the game
			gameType = gType;
			defaultTheme = tileTheme = theme;
			controller = controlHandle;
			
			switch(gameType)
			{
				case GameType.practice:
					timerInterval = practiceTimer;
					break;
				case GameType.standard:
					timerInterval = standardTimer;
					break;
				case GameType.mayhem:
					// Mayhem starts at level 10 (loopBonus) with every tile threshold at 0. id 1,
					// id 2 and locked tiles can appear from the first fill, and four locked tiles
					// are allowed.
					level = loopBonus;
					straightTileLevel = 0;
					lockedTileLevel = 0;
					doubleTileLevel = 0;
					timerInterval = mayhemTimer;
					lockedAllowed = 4;
					lockedTileIncFactor = 2;
					straightTileIncFactor = 3;
					break;
			}
			
			//create the board and set the game state to ready
			tiles = new Tile[boardWidth,boardHeight];
			gameState = GameState.ready;	
			
			//set the tool bar buttons
			gameControlBtns[0] = new Button(9,291,36,316);
			gameControlBtns[1] = new Button(208,291,228,316);
			
			// INIT CODE
			// The GX.dll is used for fast double buffered rendering.  If it fails then we need to exit.
			try
			{
				gx = new GXGraphics(controller, GXGraphics.DisplayBufferModes.DoubleBuffered);			

				//get the assembly
				Assembly assem = Assembly.GetExecutingAssembly();

				//draw the black screen so that something Appears
				gx.BeginDraw();
				gx.DrawFilledRect(new Rectangle(0,0,240,320),Color.Black);
				gx.EndDraw();

				Stream init = assem.GetManifestResourceStream("ncircle.graphics.tileanim.bmp");
				loadTile = new GXAnimation(init,gx,1,10,0,56,56,10,0);

				loadTile.StartTime = Environment.TickCount;

				// The loading animation draws on a second thread while the remaining bitmaps load.
				// It stops when loading is cleared at the end of the constructor.
				drawThread = new Thread(new ThreadStart(DrawLoading));
				drawThread.Priority = ThreadPriority.Normal;
				drawThread.Start();
	
				Stream p = assem.GetManifestResourceStream("ncircle.graphics.lock.bmp");
				padlock = new GXBitmap(p,gx);
	
				//Draw the scoring images
				p = assem.GetManifestResourceStream("ncircle.graphics.msg.bmp");
				bonusImages = new GXBitmap(p,gx);
				
				//Draw all the Game images
				LoadGameGraphics(tileTheme);
				
				
			}
			catch
			{
				MessageBox.Show("Failed to create GXGraphics object. Check that GX.dll is present in your application directory.");
				initOk = false;
			}
			
			// Sound is set up only if graphics started. If it fails, GameSound is cleared, so
			// every later PlaySfx call is skipped.
			if(initOk & controller.GameSound)
			{
				try
				{					
					Sound = new HekkusSound();
					Sound.Open(44100,1,4,true);
					LoadGameSounds();
				}
				catch
				{
					MessageBox.Show("Error opening sound library - continuing without audio.  Make sure that HekkusSS.dll is in the application directory");
					controller.GameSound = false;
				}
			}
			loading = false;
		}
		
		private void LoadGameSounds()
		{
			dropSound = new HekkusSoundFX();
			dropSound.LoadFile(controller.appPath + @"blockdrop.wav");
			loopSound = new HekkusSoundFX();
			loopSound.LoadFile(controller.appPath + @"makeloop.wav");
			prizeSound = new HekkusSoundFX();
			prizeSound.LoadFile(controller.appPath + @"prizeget.wav");
			levelSound = new HekkusSoundFX();
			levelSound.LoadFile(controller.appPath + @"levelup.wav");
			clockSound = new HekkusSoundFX();
			clockSound.LoadFile(controller.appPath + @"clockget.wav");
			skullSound = new HekkusSoundFX();
			skullSound.LoadFile(controller.appPath + @"skullget.wav");
			spinSound = new HekkusSoundFX();
			spinSound.LoadFile(controller.appPath + @"spin.wav");
			alarmSound = new HekkusSoundFX();
			alarmSound.LoadFile(controller.appPath + @"alarm.wav");
			unlockSound = new HekkusSoundFX();
			unlockSound.LoadFile(controller.appPath + @"unlock.wav");
		}
		
		private void LoadGameGraphics(string theme)
		{
			Assembly assem = Assembly.GetExecutingAssembly();
			
			Stream p = assem.GetManifestResourceStream("ncircle.graphics." + theme + ".o.bmp");
			flatTileImages = new GXBitmap(p,gx);

			p = assem.GetManifestResourceStream("ncircle.graphics." + theme + ".r.bmp");
			tileAnim = new GXBitmap(p,gx);

			p = assem.GetManifestResourceStream("ncircle.graphics." + theme + ".rs.bmp");
			tileRot = new GXBitmap(p,gx);

			p = assem.GetManifestResourceStream("ncircle.graphics." + theme + ".prize.bmp");
			prizeImage = new GXBitmap(p,gx);

			p = assem.GetManifestResourceStream("ncircle.graphics." + theme + ".scoreboard.bmp");
			scoreBoard = new GXBitmap(p,gx);

			p = assem.GetManifestResourceStream("ncircle.graphics." + theme + ".timer.bmp");
			timerBarImage = new GXBitmap(p,gx);
		}
		
		//Methods
		/*
		Inital setup of the board and score
		*/
		
		private void setBoard()
		{
			//create a new Board
			for (int i=0; i < boardWidth; i++)
			{
				for(int j=0; j < boardHeight; j++)
				{
					newTile(i,j,0);
				}//end for j
			}//end for i
		}//end board
		
		
	
		/// <summary>
		/// Creates the tile at column i, row j. newSpot 0 puts it on its own cell. A negative
		/// newSpot starts it that many cells above the board so it drops in; newSpot -2 gives y =
		/// -78.
		/// </summary>
		private void newTile(int i, int j, int newSpot)
		{
			int id = 0;					// 0 is the basic tile id
			bool locked = false;		// a tile can be "locked" and cannot be moved

			// find out which x and y coords to use
			int myX = i*tileGameSize ;
			int myY = (newSpot == 0) ? (j*tileGameSize) : (newSpot*tileGameSize) ; 

			
			//if the level is high enough we introduce new tiles
			if(level > doubleTileLevel)
			{
				// the id is set to 1 or 2 randomly - tweak this to vary the probability of occurrance
				int rand = 15-level < 5  ? 5 : 15-level;	
				// id is 0 to rand-1 with equal odds. At level 3 rand is 12, giving id 1 a 1 in 12
				// chance. From level 10 on rand is 5, so id 1 and id 2 get 1 in 5 each.
				id = random.Next(rand); 
				// check for a straight line tile and decrease the probability
				if(level >= straightTileLevel && j < boardHeight - 1)
				{
					if(id > 2)
					{
						id = 0;
					}
				}
				else
				{
					if(id > 1)
					{
						id = 0;
					}
				}
				
				//check that there are not too many groups of straight tiles 
				if(id == 2 && straightCount < (level-straightTileLevel)/straightTileIncFactor + 2 )
				{
					straightCount = (straightCount+1 > maxStraightTiles) ? maxStraightTiles : straightCount + 1;
				}
				else
				{
					if(id == 2)
					{
						id = 0;
					}
				}
				
				//now assign wether or not this new tile is a "locked"
				if(level >= lockedTileLevel && i > 0 && i < boardWidth - 1 && j < boardHeight - 1 && lockedCount < lockedAllowed && id != 2)
				{
					bool noLockInColumn = true;
					// At most one locked tile per column.
					for(int k = 0; k < boardHeight; k++)
					{
						if(tiles[i,k] != null && tiles[i,k].immovable)
						{
							noLockInColumn = false;
							break;
						}
					}
					if(noLockInColumn)
					{
						int randLockFactor = (loopBonus-level < 3) ? 3 : loopBonus-level;
						// The chance is 1 in max(3, 10 - level): 1 in 5 at level 5, and 1 in 3
						// from level 7 on, which includes all of mayhem.
						if(random.Next(randLockFactor) == 1)
						{
							locked = true;
							lockedCount++;
						}
					}
				}
				
			}
			
			//Now get the orientation of the new tile and set orient to a straight line if needed
			int orient = (id == 0) ? random.Next(1,5) : random.Next(1,3);	

			//Now create the new Tile
			tiles[i,j] = new Tile(id,myX,myY,i,j,orient,newSpot != 0,locked,this);

		}
		
		private void newPrize()
		{
			int x = 0;
			int y = 0;
			
			//get the prize type and reset it to 0 if it's not a good prize
			int newType = 0;
			if(level > 3)
			{
				newType = random.Next(5);
				newType = (newType  > 2) ? 0 : newType;
			}
			else
			{
				newType = random.Next(4);
				newType = (newType  > 1) ? 0 : newType;
			}

			//find a location that doesn't already have a prize
			bool badCoords = true;
			// Retries until the spot is free. Only 6 of the 16 spots can hold prizes, because
			// gamePlayHandler adds none at maxPrizes.
			while(badCoords)
			{
				x = random.Next(4)+1; 		//value 1-4
				y = random.Next(4)+1;		//value 1-4
				badCoords = false;
				foreach(Prize pr in prizes)
				{
					if(pr.I == x && pr.J == y)
					{
						badCoords = true;
						break;
					}
				}
			} 
			
			//find out which x and y corods to use
			int myX = x * tileGameSize;
			int myY = y * tileGameSize;
			
			//maintain the count
			prizeCount++;
			
			//create the new one
			Prize newPrize = new Prize(x,y,myX,myY,newType,this);
			prizes.Add(newPrize);
			
			//start the animation
			prizeInMotion = true;
		}
		
		
		
		/*
		
		Recursive scan of the board
		
		*/
		private void scanBoard()
		{
			ArrayList removeResult = new ArrayList();
			if(checkSet.Count == 0)
			{
				for( int i = 0; i < boardWidth; i++ )
				{
					for( int j = 0; j < boardHeight; j++ )
					{
						int[] newCoords = {i,j};
						checkSet.Add(newCoords);
					}
				}
			}
			bool foundMatch = false;
			for(int r = 0; r < checkSet.Count && !foundMatch; r++)
			{
				int[] cell = (int[])checkSet[r];

				if(!(scannedTiles.Contains(tiles[cell[0],cell[1]])))
				{
					removeResult = checkBoard(cell);
					if(removeResult.Count == 0)
					{
						// Entries tried before the loop are dropped, but entry r is kept. The rest
						// are scanned again after the refill, together with the landed tiles that
						// dropCount adds.
						checkSet.RemoveRange(0,r);
						foundMatch = true;
					}
					else
					{
						scannedTiles.AddRange(removeResult); 
					}
				}
			}
			scannedTiles.Clear();
			// checkBoard returns an empty list exactly when it cleared a loop, so this branch is
			// the chain case. Each loop found by a scan raises renzoku: the first scores 30*1*1 =
			// 30 and the second 30*2*2 = 120. The label grade stops at 3 once renzoku passes 4.
			if(removeResult.Count == 0)		// no loops are made
			{
				renzoku++;
				if(renzoku > 1)
				{
					// Staggers later score labels 20 px down per combo and wraps to 13 near the
					// bottom: 100 becomes 120, and 200 becomes 13.
					lastClick[1] = ((lastClick[1] + 40) < (spacing * boardHeight)) ? lastClick[1] + 20 : 13;  
					bonuses.Add(new BonusLabel(msgLocation[0],msgLocation[1],BonusLabel.BonusType.combo,(renzoku > 4) ? 3 : renzoku-1,this));
					updateScore(prizeSize * (renzoku-1) * (renzoku-1),false);
				}
			}
			else							//loops are made, increase the level/score etc
			{
				// No loop anywhere in the queued cells ends the chain. The queue is emptied, so
				// the next scan covers all 36 cells. If a chain ran, the timer drops by 20 per
				// renzoku step with a floor of 1; renzoku 3 takes 60 off.
				checkSet.Clear();
				if(renzoku > 1)
					timer = ((timer - (20 * renzoku)) < 1) ? 1 : timer-(20 * renzoku);
				renzoku = 1;
			}
		}//end board_check
		
		/// <summary>
		/// Follows the path from startTile one neighbour at a time. It returns an empty list only
		/// when it found a closed loop and removed it. Otherwise it returns the tiles walked, or
		/// the single sentinel {6,6} if none were walked, so callers can read an empty result as
		/// "loop cleared".
		/// </summary>
		public ArrayList checkBoard(int[] startTile)
		{
			ArrayList result = new ArrayList();
			ArrayList removeResult = new ArrayList();
			
			//check the starting tile first
			int flow = 0;
			bool isLoop = false;
			// Two passes happen only when the start tile has id 1: pass one leaves it to the left,
			// pass two to the right. Any other start tile sets passesLeft to 0, so there is a
			// single pass.
			int passesLeft = 2;
			while(passesLeft > 0)
			{
				result.Clear();
				
				//current tile
				int[] thisTile = startTile;
				
				//remember the last tile for consistency check
				int[] lastTile = {-10,-10};
				
				//initialise next tile
				int[] nextTile = new int[2];

				//remember the 2nd tile
				int[] startNextTile = {-10,-10};

				bool generatingFlow = true;							//are we making a loop
				bool recalcNext = false;							//has the game started falling?

				//reset the loop flags for the prize
				foreach(Prize p in prizes)
				{
					// Prize edge flags are rebuilt on every pass, so only edges crossed by the
					// current path can complete a prize.
					p.isLooped =  new bool[4] {false, false, false, false};
				}

				while(generatingFlow && !recalcNext)
				{
					//first consider straight lines
					if(tiles[thisTile[0],thisTile[1]].id == 1)
					{
						//test straight lines
						if(thisTile == startTile)
						{
							if(passesLeft == 2)
							{
								nextTile[0] = thisTile[0] - 1;
								nextTile[1] = thisTile[1];
								if(tiles[thisTile[0],thisTile[1]].Orient != 1)
								{
									startNextTile[0] = thisTile[0];
									startNextTile[1] = thisTile[1] - 1;
								}
								else
								{
									startNextTile[0] = thisTile[0];
									startNextTile[1] = thisTile[1] + 1;
								}
							}
							else
							{
								nextTile[0] = thisTile[0] + 1;
								nextTile[1] = thisTile[1];
								if(tiles[thisTile[0],thisTile[1]].Orient != 1)
								{
									startNextTile[0] = thisTile[0];
									startNextTile[1] = thisTile[1] + 1;
								}
								else
								{
									startNextTile[0] = thisTile[0];
									startNextTile[1] = thisTile[1] - 1;
								}
							}
							passesLeft--;
						}
						else if(lastTile[0] < thisTile[0])
						{
							if(tiles[thisTile[0],thisTile[1]].Orient != 1)
							{
								nextTile = new int[] {thisTile[0], thisTile[1] - 1};
							}
							else
							{
								nextTile = new int[] {thisTile[0], thisTile[1] + 1};
							}
						}
						else if(lastTile[0] > thisTile[0])
						{
							if(tiles[thisTile[0],thisTile[1]].Orient != 1)
							{
								nextTile = new int[] {thisTile[0], thisTile[1] + 1};
							}
							else
							{
								nextTile = new int[] {thisTile[0], thisTile[1] - 1};
							}
						}
						else if(lastTile[1] < thisTile[1])
						{
							if(tiles[thisTile[0],thisTile[1]].Orient != 1)
							{
								nextTile = new int[] {thisTile[0] - 1, thisTile[1]};
							}
							else
							{
								nextTile = new int[] {thisTile[0] + 1, thisTile[1]};
							}
						}
						else
						{
							if(tiles[thisTile[0],thisTile[1]].Orient != 1)
							{
								nextTile = new int[] {thisTile[0] + 1, thisTile[1]};
							}
							else
							{
								nextTile = new int[] {thisTile[0] - 1, thisTile[1]};
							}
						}
						
						//now check that we didn't fall off the edge of the baord
						generatingFlow = ((nextTile[0] < 0 || nextTile[0] > boardWidth-1 || nextTile[1] < 0 || nextTile[1] > boardHeight-1)? false : true);

					}
					else	//now do small loops
					{
						int[][] possibles = tiles[thisTile[0],thisTile[1]].getLinkTiles();

						if(thisTile == startTile)
						{
							generatingFlow = true;		//temp value overriden later
							passesLeft = 0;
						}
						else
						{
							generatingFlow = false;
						}
						
						//Test High Curve
						foreach(int[] p in possibles)
						{
							// A link that points off the board breaks the path. The tile is still
							// recorded, so the caller can mark it as scanned.
							if(p[0] < 0 || p[0] > boardWidth-1 || p[1] < 0 || p[1] > boardHeight-1)
							{
								//the tile was off the grid
								generatingFlow = false;
								result.Add(thisTile);
								break;
							}
							if(p[0] != lastTile[0] || p[1] != lastTile[1])
							{
								nextTile = p;
								if(thisTile == startTile && startNextTile[0] == -10)
								{
									startNextTile = p;
								}
							}
							else
							{
								generatingFlow = true;
							}
						}
					}//end else - testing for loops


					//Now check if we're generating a flow, and add the current tile if so
					if(generatingFlow)
					{
						result.Add(thisTile);
						flow++;
					}

					//now check if the loop is complete
					if(nextTile[0] == startTile[0] && nextTile[1] == startTile[1])
					{
						// Reaching the start counts as a loop only if the flow is unbroken and the
						// current tile is startNextTile, the start's other exit. Arriving from any
						// other side just ends this pass.
						if(generatingFlow && (startNextTile[0] == thisTile[0] && startNextTile[1] == thisTile[1]))
						{
							// Merge without duplicates, since the two passes can walk the same
							// tile.
							foreach(int[] r in result)
							{
								bool alreadyadded = false;
								foreach(int[] h in removeResult)
								{
									if(h[0] == r[0] && h[1] == r[1])
									{
										alreadyadded = true;
									}
								}
								if(!alreadyadded)
								{
									removeResult.Add(r);
								}
							}
							isLoop = true;
							checkPrizesDyn(thisTile,nextTile);
							break;
						}
						else
						{
							break;
						}
					}
					else
					{
						checkPrizesDyn(thisTile,nextTile);
						//throw some statements around to keep track of the tiles
						lastTile = thisTile;
						thisTile = nextTile;
						if(generatingFlow)
						{
							// Walking into an already scanned tile ends the pass, except for id 1
							// tiles, which this walk may cross more than once.
							recalcNext = (scannedTiles.Contains(tiles[thisTile[0],thisTile[1]]) && tiles[thisTile[0],thisTile[1]].id != 1) ? true : false;
						}
					}
				}//end WHILE - looking for connections & loops
			}//end WHILE - POSSIBLE LOOPS
			
			//Now we've finished looking, remove the loop if there is one
			if(isLoop)
			{
				// totalRemoved is the number of cells to refill, and addTiles counts it back down
				// to 0. totalTileCount keeps the running total used for levelling.
				totalRemoved = removeResult.Count;
				totalTileCount += totalRemoved;
				removeLoop(removeResult);
				result.Clear();
			}
			else if (result.Count == 0)
			{
				result.Add(new int[2] {boardWidth,boardHeight});
			}
			
			return result;
		}//end board_check
		
		/// <summary>
		/// Marks the edge between two adjacent tiles on every prize lying on it. A prize with J=2
		/// lies on the line between rows 1 and 2. A step from (3,1) to (3,2) gives mEdge 1.5, which
		/// matches J-0.5. Halves compare exactly as doubles.
		/// </summary>
		private void checkPrizesDyn(int[] t1 , int[] t2)
		{
			// which index is the same for both of the tiles
			int sameIndex = (t1[0] == t2[0]) ? 1 : 0;
			
			//get the edge index
			double mEdge = (t1[sameIndex] + t2[sameIndex])/2.0;

			foreach(Prize p in prizes)
			{
				switch(sameIndex)
				{
					case 0:
						if(p.I - 0.5 == mEdge)
						{
							//check against the border
							p.addEdge(sameIndex,t1[1]);
						}
						break;
					case 1:
						if(p.J - 0.5 == mEdge)
						{
							p.addEdge(sameIndex,t1[0]);
						}
						break;
				}
			}
		}
		
		private int checkPrizes(ArrayList theTiles)
		{
			//collect the ones that have made a loop
			ArrayList removePrizes = new ArrayList();
			foreach(Prize p in prizes)
			{
				if(p.looped())
				{
					removePrizes.Add(p);
				}
			}
			
			//remove the prizes that have made a loop
			foreach(Prize p in removePrizes)
			{
				removePrize(p);
			}
			
			//return the count of the number removed
			return removePrizes.Count;
		}
		
		/// <summary>
		/// Type 2 sets skullFlag. Type 1 freezes the timer for clockPause frames and adds 20 to
		/// loopScore. Type 0 takes 15 off the timer, with a floor of 1, and adds 40.
		/// </summary>
		private void removePrize(Prize myPrize)
		{
			//get the bonus
			switch(myPrize.Id)
			{	
				case 2:						//skull
					if(controller.GameSound)
						Sound.PlaySfx(skullSound);
					skullFlag = true;
					break;
				case 1:						//clock
					if(controller.GameSound)
						Sound.PlaySfx(clockSound);
					clockOn = true;
					this.clockAttack = 0;
					loopScore += loopBonus*2;
					break;
				case 0:						//apple
					if(controller.GameSound)
						Sound.PlaySfx(prizeSound);
					timer = ((timer-15) < 1) ? 1 : timer - 15;
					loopScore += prizeSize+10;
					break;
			}

			//remove the prize
			prizes.Remove(myPrize);
		}
		
		/// <summary>
		/// Refills one column per call, starting at addProgress and skipping full columns. New
		/// tiles take rows 0 to added-1, so the column's empty cells are expected to be its top
		/// ones. With 2 empty cells, row 1 gets newSpot -1 and row 0 gets -2.
		/// </summary>
		private void addTiles()
		{
			//has a tile been added?
			int added = 0;
			
			//continue while tiles are still being added
			while(added == 0)
			{
				//count the empty spots in this column
				for(int i = 0; i < boardHeight; i++)
				{
					if(tiles[addProgress,i] == null)
					{
						added++;
					}
				}
				if(added > 0)
				{
					//Add any new tiles needed
					for(int i = added - 1; i >= 0; i--)
					{
						newTile(addProgress,i,i-added);
					}
					// dropCount keeps calling this until totalRemoved reaches 0.
					totalRemoved -= added;
				}
				addProgress++;
			}//end while
		}//end board_add

		/// <summary>
		/// Runs once every moving tile has landed. Their cells are queued so the next scan starts
		/// from them. From dropping it starts the refill. In adding it fills the next column until
		/// totalRemoved reaches 0, then returns to ready, may level up, and rescans, which can
		/// chain further loops.
		/// </summary>
		public void dropCount()
		{
			foreach(Tile t in moving)
			{
				checkSet.Add(t.coords);
			}
			
			//clear the control
			moving.Clear();
			
			//use the state of the game to decide which methods to call
			switch(gameState)
			{
				case GameState.dropping:
					//call the adding method to make new tiles, canging the state
					addTiles();
					gameState = GameState.adding;
					break;
				case GameState.adding:
					//was the board complete?
					if(totalRemoved <= 0)
					{
						addProgress = 0;
						gameState = GameState.ready;
						// move up a level if needs be
						if(gameType != GameType.mayhem && (totalTileCount >= (35 + level)*level))
						{
							levelUp();
						}
						this.scanBoard();
					}
					else
					{
						addTiles();
					}
					break;
			}
			
		}//end tile_Drop
		
		private void levelUp()
		{
			level++;
			
			if(controller.GameSound)
				Sound.PlaySfx(levelSound);
			this.bonuses.Add(new BonusLabel(msgLocation[0]-15,msgLocation[1]-20,BonusLabel.BonusType.level,1,this));
			
			//easier to get prizes
			prizeBlock = ((prizeBlock - 5) < minPrizeBlock) ? minPrizeBlock : prizeBlock - 5;
			
			//slightlydid faster to fill the timer
			if(level % 4 == 0)
			{
				timerInterval = ((timerInterval - 1) < minTimerInterval) ? minTimerInterval : timerInterval - 1;
			}
			
			//give bonuses to higher levels
			switch(gameType)
			{
				case GameType.practice:
					// Practice ends on reaching level 4, before any theme change.
					if(level > 3)
					{
						inPlay = false;
						return;
					}
					break;
				case GameType.standard:
					// With lockedTileIncFactor 3, the allowance rises at levels 3, 8, 15, 24 and
					// 35. Standard has no upper limit, and mayhem stops at maxLockedTiles.
					if(level % ((lockedTileIncFactor + lockedAllowed) * (lockedAllowed + 1)) == 0)
					{
						lockedAllowed++;
					}
					break;
				case GameType.mayhem:
					if(level % ((lockedTileIncFactor + lockedAllowed) * (lockedAllowed + 1)) == 0)
					{
						lockedAllowed = ((lockedAllowed + 1) <= maxLockedTiles) ? lockedAllowed+1 : lockedAllowed;
					}
					break;
			}
			
			
		
			//change the background of the game
			if(level == 10)
			{
				gx.BeginDraw();
				gx.DrawText("Ghost level reached:",Color.Yellow,60,100,scoreFont);
				gx.DrawText("LOADING.....",Color.Yellow,75,117,scoreFont);
				gx.EndDraw();
				Thread.Sleep(3000);
				
				//load in the ghost_b images
				tileTheme = "ghost_b";
				LoadGameGraphics(tileTheme);
				
				DrawAll();
			}
			else if(level == 11)
			{
				gx.BeginDraw();
				gx.DrawText("Ghost level complete:",Color.Yellow,60,100,scoreFont);
				gx.DrawText("RETURNING.....",Color.Yellow,75,117,scoreFont);
				gx.EndDraw();
				
				//back to default
				tileTheme = defaultTheme;
				LoadGameGraphics(tileTheme);
				
				DrawAll();
			}
			else if(level == 25)
			{
				gx.BeginDraw();
				gx.DrawText("Ghost level reached:",Color.Yellow,60,100,scoreFont);
				gx.DrawText("LOADING.....",Color.Yellow,75,117,scoreFont);
				gx.EndDraw();
				
				//last one
				tileTheme = "ghost_g";
				LoadGameGraphics(tileTheme);
				
				DrawAll();
			}
			else if(level == 26)
			{
				gx.BeginDraw();
				gx.DrawText("Ghost level complete:",Color.Yellow,60,100,scoreFont);
				gx.DrawText("RETURNING.....",Color.Yellow,75,117,scoreFont);
				gx.EndDraw();
				
				//back to default
				tileTheme = defaultTheme;
				LoadGameGraphics(tileTheme);
				
				DrawAll();
			}
		}//end level_Up()
		
		private void updateScore(int addOn, bool toScreen)
		{
			updateScore(addOn,toScreen, lastClick[0], lastClick[1]);
		}
		private void updateScore(int addOn, bool toScreen, int x , int y)
		{
			score += addOn;
			
			if(toScreen)
			{
				// Keeps the score label on screen. A tap with x+40 beyond 237 moves the label to x
				// 207, and y is clamped to 23-217.
				x = ((x + 40) > (spacing * boardWidth) + topx) ? 207 : x;
				if(y < 23)
				{
					y = 23; 
				}
				else if(y > 217)
				{
					y = 217;
				}
				bonuses.Add(new BonusLabel(x,y,BonusLabel.BonusType.score,addOn,this));
			}
		}//end score_Update

		/// <summary>
		/// dropCount runs only after every moving tile reports it has stopped.
		/// </summary>
		private void moveTimer_Tick()
		{
			bool allLanded = true;
			foreach(Tile t in moving)
			{
				if(!t.moveTile())
				{
					allLanded = false;
				}						
			}
			if(allLanded)
			{
				if(controller.GameSound)
					Sound.PlaySfx(dropSound);
				this.dropCount();
				
			}
		}//end move_Timer
		#region Gameplay Methods
		/// <summary>
		/// This is the core method behind the game.  It is called from a a thread that is initialised from the statement below.<br></br>
		/// {<b>Example: </b>
		/// <br>&#x09;Game = new Game(t,th,this);</br>
		/// <br>&#x09;gameThread = new Thread(new ThreadStart(Game.gamePlayHandler));</br>
		/// <br>&#x09;gameThread.Start();</br>
		/// }
		/// </summary>
		public void gamePlayHandler()
		{
			setBoard();	
			Assembly assem = Assembly.GetExecutingAssembly();
			
			// init the font
			Stream file = assem.GetManifestResourceStream(assem.GetName().Name + ".font.fnt");
			scoreFont = new GXFont(file);			
			
			// Spin until DrawLoading ends. It clears drawThread only after the constructor clears
			// loading, so the loading animation has stopped drawing before the board is drawn.
			while(drawThread != null)
			{
				;
			}
			
			DrawAll();
            // Clears any loops in the starting board before play.
            scanBoard();
			
			int nextFrame = Environment.TickCount;
			int fps = 25;
			int lastClockTick = 0;
			
			// GAMEPLAY LOOP
			while(inPlay)
			{
				
				
				// The timer and prize spawning run only in ready and flipping. Drops, refills and
				// pause freeze them.
				if(gameState == GameState.ready || gameState == GameState.flipping)
				{
					if(!clockOn)
					{
						// Standard ticks every 6 frames, so going from 1 to timeOver 300 takes
						// about 1800 frames, or 72 s at 25 fps. Practice takes 144 s and mayhem 36
						// s, before apples and chains take time off.
						if(frameCount % timerInterval == 0)
							timer++;
						if(timer >= timeOver)
						{
							inPlay = false;
							break;
						}
					}
					else
					{
						// A clock prize holds the timer for clockPause (200) frames, 8 s at 25
						// fps.
						clockAttack++;
						if(clockAttack >= clockPause)
						{
							clockAttack = 0;
							clockOn = false;
						}
					}
					// frameCount starts at 0, so a prize appears on the first frame. There is at
					// most one prize per level and never more than 6, with one added every
					// prizeBlock frames (180 frames, 7.2 s, at the start).
					if(frameCount % prizeBlock == 0 && prizes.Count < level && prizes.Count < maxPrizes)
					{
						newPrize();
					}
					frameCount++;
				}//end run stuff
				
				this.renderScreen();
				this.Draw();					
				
				// sound an alarm if needed
				if(controller.GameSound && timer > timeOver - timeAlarm && Environment.TickCount - lastClockTick > 1000)
				{
					Sound.PlaySfx(alarmSound);
					lastClockTick = Environment.TickCount;
				}
				
				//handle the frame rate
				int timeOfDay = Environment.TickCount;
				// Sleeps the rest of the 40 ms frame, measured from the end of the last sleep, so
				// the frame's work counts toward it.
				int haltTime = ((nextFrame + 1000/fps) - timeOfDay);
				if(haltTime > 0)
				{
					Thread.Sleep(haltTime);
				}
				nextFrame = Environment.TickCount;
				Application.DoEvents();
			}//end WHILE
			// Score and level go back to the form when the loop ends by time out, practice
			// finishing or quit.
			controller.score = score;
			controller.level = level;
		}//end mainLoop
		
		private void renderScreen()
		{
			switch(gameState)
			{
				case GameState.flipping:
					this.DoFlip();
					break;
				case GameState.dropping:
					this.moveTimer_Tick();
					break;
				case GameState.adding:
					this.moveTimer_Tick();
					break;
			}
			
			//do prizes

			if(prizeInMotion)
			{
				this.DoPrizes();
			}

			//do bonuses
			DoBonusMsg();
		}
		
		/// <summary>
		/// Advances prizes that are still entering. A skull prize is dropped from the list once
		/// enter() returns false. prizeInMotion clears when no prize is still entering.
		/// </summary>
		private void DoPrizes()
		{
			bool noneEntering = true;
			ArrayList diePrize = new ArrayList();
			foreach(Prize p in prizes)
			{
				//if the p is moving, then move the p, else remove it if need be
				if(p.isMoving)
				{
					if(!p.enter())
					{
						if(p.Id == 2)
						{
							diePrize.Add(p);
						}
					}
					else
					{
						noneEntering = false;
					}
				}
			}
			
			foreach(Prize p in diePrize)
			{
				prizes.Remove(p);
			}

			if(noneEntering)
			{
				prizeInMotion = false;
			}

		}

		private void DoBonusMsg()
		{
			ArrayList badMsg = new ArrayList(bonuses.Count);
			
			//animate the label
			foreach(BonusLabel b in bonuses)
			{
				if(!b.animate())
				{
					badMsg.Add(b);
				}
			}
			
			//remove dead labels
			if(badMsg.Count > 0)
			{
				foreach(BonusLabel b in badMsg)
				{
					bonuses.Remove(b);
				}
			}
		}

		/// <summary>
		/// Once the flip has ended, taps are accepted again and only this tile's path is checked,
		/// so a loop made by a tap is removed at once. manageTile still runs this frame.
		/// </summary>
		private void DoFlip()
		{
			if(currentFlipTile.tileState != Tile.TileState.flipping )
			{
				gameState = GameState.ready;
				this.checkBoard(currentFlipTile.coords);
			}
			currentFlipTile.manageTile();
		}
		#endregion

		/// <summary>
		/// Runs on its own thread until loading is false. Clearing drawThread is the signal
		/// gamePlayHandler waits for.
		/// </summary>
		private void DrawLoading()
		{
			// do the loading animation until the g object is ready
            while(loading)
            {
	            gx.BeginDraw();
	            
	            loadTile.Update(Environment.TickCount);
	            gx.DrawAnimation(92,132,loadTile);
	            
	            gx.EndDraw();
            }
            
            drawThread = null;
            loadTile.Dispose();
            loadTile = null;
		}
		
		/// <summary>
		/// Blacks out the removed cells, then redraws every visible prize, since prizes lie on the
		/// lines between cells and would be cut by the fill.
		/// </summary>
		private void DrawRemove(ArrayList setToRemove, bool toScreen)
		{
			gx.BeginDraw();
			
				foreach(int[] theTile in setToRemove)
				{
					gx.DrawFilledRect(new Rectangle(theTile[0]*spacing + topx, theTile[1]*spacing + topy , spacing , spacing),Color.Black);
				}
				gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
				gx.SetSourceKey(prizeImage.GetPixel(0,0));
				foreach(Prize p in prizes)
				{
					if(p.vis)
					{
						gx.DrawBitmap(p.X+topx , p.Y+topy , new Rectangle(p.imgSource,0,prizeSize,prizeSize),prizeImage);
					}
				}
				gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
			
			gx.EndDraw();
		}
		
		/// <summary>
		/// Repaints from screenGrab. When not paused it is a one-time restore, so the grab is
		/// disposed. When paused the grab is kept for resume and the pause screen is drawn over it.
		/// </summary>
		public void DrawRefresh()
		{
			if(gameState != GameState.paused)
			{
				if(screenGrab != null)
				{
					gx.BeginDraw();
					gx.DrawBitmap(0,0,screenGrab);
					screenGrab.Dispose();
					screenGrab = null;
					gx.EndDraw();
				}
			}
			else
			{
				if(screenGrab != null)
				{
					gx.BeginDraw();
					gx.DrawBitmap(0,0,screenGrab);
					
					gx.DrawFilledRect(new Rectangle(topx,topy,boardWidth*spacing,boardHeight*spacing),Color.Black);
		
					Assembly assem = Assembly.GetExecutingAssembly();
					Stream p = assem.GetManifestResourceStream("ncircle.graphics.ncircle.bmp");
					GXBitmap pauseImage = new GXBitmap(p,gx);
					gx.DrawBitmap(80,104,pauseImage);
					pauseImage.Dispose();
					p.Close();
		
					p = assem.GetManifestResourceStream("ncircle.graphics." + tileTheme + ".pause_d.bmp");
					pauseImage = new GXBitmap(p,gx);
					gx.DrawBitmap(gameControlBtns[0].X,gameControlBtns[0].Y,pauseImage);
					pauseImage.Dispose();
					p.Close();
					
					gx.EndDraw();
				}
			}
		}
		
		/// <summary>
		/// Full repaint. Every tile must exist, so this runs only after setBoard. When paused it
		/// draws the score, timer and pause screen instead of tiles.
		/// </summary>
		public void DrawAll()
		{
			gx.BeginDraw();
			// draw the background grid image
			Stream p = Assembly.GetExecutingAssembly().GetManifestResourceStream("ncircle.graphics." + tileTheme + ".gamescreen.bmp");
			GXBitmap background = new GXBitmap(p,gx);
			gx.DrawBitmap(0,0,background);
			background.Dispose();
			p.Close();
			gx.DrawBitmap(0,spacing*boardHeight+topx,scoreBoard);

			//Now draw the tiles
			if(gameState != GameState.paused)
			{
				gx.DrawFilledRect(new Rectangle(topx,topy,boardWidth*spacing,boardHeight*spacing),Color.Black);
				for( int i = 0; i <= tiles.GetUpperBound(0); i++)
				{
					for(int j = 0; j <= tiles.GetUpperBound(1); j++)
					{								//THIS IS THE MAN!!!!!
						gx.DrawBitmap(tiles[i,j].x+topx , tiles[i,j].y+topy
							, new Rectangle(tiles[i,j].imageSource[0],tiles[i,j].imageSource[1],tileGameSize,tileGameSize),flatTileImages);
						if(tiles[i,j].immovable)
						{
							//draw the fucking thing
							gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
							gx.SetSourceKey(padlock.GetPixel(16,0));
							gx.DrawBitmap(tiles[i,j].x+topx
								, tiles[i,j].y+topy
								, new Rectangle(0,0,tileGameSize,tileGameSize),padlock);
							gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
						}
					}
				}
			}
			else
			{
				//draw the timer
				gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
				gx.SetSourceKey(timerBarImage.GetPixel(timerBarImage.Width,0));
				int xPos = timer*timerBarImage.Width/timeOver;
				gx.DrawBitmap(practiceTimer,262,new Rectangle(xPos,0,timerBarImage.Width-xPos,timerBarImage.Height),timerBarImage);
				gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);

				gx.DrawText(score.ToString(),(tileTheme != "hull") ? Color.White : Color.Black,50,298,scoreFont);
				gx.DrawText(level.ToString(),(tileTheme != "hull") ? Color.White : Color.Black,170,298,scoreFont);
				
				gx.DrawFilledRect(new Rectangle(topx,topy,boardWidth*spacing,boardHeight*spacing),Color.Black);
				
				Assembly assem = Assembly.GetExecutingAssembly();
				p = assem.GetManifestResourceStream("ncircle.graphics.ncircle.bmp");
				GXBitmap pauseImage = new GXBitmap(p,gx);
				gx.DrawBitmap(80,104,pauseImage);
				pauseImage.Dispose();
				p.Close();

				p = assem.GetManifestResourceStream("ncircle.graphics." + tileTheme + ".pause_d.bmp");
				pauseImage = new GXBitmap(p,gx);
				gx.DrawBitmap(gameControlBtns[0].X,gameControlBtns[0].Y,pauseImage);
				pauseImage.Dispose();
				p.Close();
			}
			gx.EndDraw();
		}

		private void Draw()
		{
			if(gameState == GameState.paused)
			{
				return;
			}
			gx.BeginDraw();

			//draw the prizes that are on their move
			foreach(Prize p in prizes)
			{
				if(p.isMoving)
				{
					int xIndex = p.X/spacing;
					int yStart = p.oldY/spacing < 0 ? 0 : p.oldY/spacing;
					int yEnd = (p.oldY+prizeSize)/spacing < 0 ? 0 : (p.oldY+prizeSize)/spacing;
					
					int xFin = (p.X + prizeSize)/spacing;
					
					//drawe improved
					for(int i = xIndex; i <= xFin; i++)
					{
						for(int j = yStart; j <= yEnd; j++)
						{
							//bunch of ifs
							if(tiles[i,j] == null || tiles[i,j].y < j * spacing)
							{
								gx.DrawFilledRect(new Rectangle(i * spacing + topx, j * spacing + topy,tileGameSize,tileGameSize),Color.Black);
							}
							else if(tiles[i,j].tileState == Tile.TileState.flipping)
							{
								gx.DrawBitmap(tiles[i,j].x + topx, tiles[i,j].y + topy
									, new Rectangle(tiles[i,j].imageSource[0],tiles[i,j].imageSource[1],tileGameSize,tileGameSize),(tiles[i,j].id == 2 ? tileRot : tileAnim));
							}
							else
							{
								gx.DrawBitmap(tiles[i,j].x + topx , tiles[i,j].y + topy
									, new Rectangle(tiles[i,j].imageSource[0],tiles[i,j].imageSource[1],tileGameSize,tileGameSize),flatTileImages);
								if(tiles[i,j].immovable)
								{
									//draw the fucking thing
									gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
									gx.SetSourceKey(padlock.GetPixel(16,0));
									gx.DrawBitmap(tiles[i,j].x + topx , tiles[i,j].y + topy
										, new Rectangle(0,0,tileGameSize,tileGameSize),padlock);
									gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
								}
							}
						}//j for
					}//end for
				}//end if
			}//end foreach
			
			//redraw the tiles behind the bonus labels
			foreach(BonusLabel b in bonuses)
			{
				int xIndex = (b.X-2)/spacing;
				int yStart = (b.oldY-2)/spacing;
				int yEnd = (b.oldY+b.height+2)/spacing;
				
				int xFin = (b.X + b.width+2)/spacing;
				//drawe improved
				for(int i = xIndex; i <= xFin && i < boardWidth; i++)
				{
					for(int j = yStart; j <= yEnd && j < boardHeight; j++)
					{
						//bunch of ifs
						if(tiles[i,j] == null || tiles[i,j].y < j * spacing)
						{
							gx.DrawFilledRect(new Rectangle(i * spacing + topx, j * spacing + topy,tileGameSize,tileGameSize),Color.Black);
						}
						else if(tiles[i,j].tileState == Tile.TileState.flipping)
						{
							gx.DrawBitmap(tiles[i,j].x + topx , tiles[i,j].y + topy
								, new Rectangle(tiles[i,j].imageSource[0],tiles[i,j].imageSource[1],tileGameSize,tileGameSize),(tiles[i,j].id == 2 ? tileRot : tileAnim));
						}
						else
						{
							gx.DrawBitmap(tiles[i,j].x + topx , tiles[i,j].y + topy
								, new Rectangle(tiles[i,j].imageSource[0],tiles[i,j].imageSource[1],tileGameSize,tileGameSize),flatTileImages);
							if(tiles[i,j].immovable)
							{
								//draw the fucking thing
								gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
								gx.SetSourceKey(padlock.GetPixel(16,0));
								gx.DrawBitmap(tiles[i,j].x + topx , tiles[i,j].y + topy
									, new Rectangle(0,0,tileGameSize,tileGameSize),padlock);
								gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
							}
						}
					}//end for
				}//j for
			}//end foreach
			
			//First we draw the flip and move, we need to leave the flip a while if needed to animate
			switch(gameState)
			{
				case GameState.flipping:
					if(currentFlipTile.tileState == Tile.TileState.flipping)
					{
						gx.DrawBitmap(currentFlipTile.x + topx , currentFlipTile.y + topy
							, new Rectangle(currentFlipTile.imageSource[0],currentFlipTile.imageSource[1],tileGameSize,tileGameSize),(currentFlipTile.id == 2 ? tileRot : tileAnim));
					}
					else
					{
						gx.DrawBitmap(currentFlipTile.x + topx , currentFlipTile.y + topy
							, new Rectangle(currentFlipTile.imageSource[0],currentFlipTile.imageSource[1],tileGameSize,tileGameSize),flatTileImages);
					
					}
					break;
				case GameState.dropping:
					//we draw from oldY to the new Y drawung the background when the old Y value leaves block
					foreach(Tile t in moving)
					{
						if(t.y > -tileGameSize)
						{
							// For a tile partly above the board, drawLimit is its negative y,
							// which clips off the part above the top edge. At y -10 the lower 29
							// px are drawn at the board top. Tiles with y at -39 or less are not
							// drawn.
							int drawLimit = t.y < 0 ? t.y : 0;
							if(t.oldY >= 0)
							{
								gx.DrawFilledRect(new Rectangle(t.x + topx , t.oldY + topy - drawLimit
									,tileGameSize,tileGameSize + drawLimit),Color.Black);
							}
							gx.DrawBitmap(t.x + topx , t.y + topy - drawLimit
								, new Rectangle(t.imageSource[0],t.imageSource[1]-drawLimit,tileGameSize,tileGameSize + drawLimit),flatTileImages);
							if(t.immovable)
							{
								//draw the fucking thing
								gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
								gx.SetSourceKey(padlock.GetPixel(16,0));
								gx.DrawBitmap(t.x + topx, t.y + topy - drawLimit
									,new Rectangle(0,-drawLimit,tileGameSize,tileGameSize + drawLimit),padlock);
								gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
							}
						}
					}
					break;
				case GameState.adding:
					foreach(Tile t in moving)
					{
						if(t.y > -tileGameSize)
						{
							int drawLimit = t.y < 0 ? t.y : 0;
							gx.DrawBitmap(t.x + topx , t.y + topy - drawLimit
								, new Rectangle(t.imageSource[0],t.imageSource[1]-drawLimit,tileGameSize,tileGameSize + drawLimit),flatTileImages);
							if(t.immovable)
							{
								//draw the fucking thing
								gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
								gx.SetSourceKey(padlock.GetPixel(16,0));
								gx.DrawBitmap(t.x + topx, t.y + topy - drawLimit
									,new Rectangle(0,-drawLimit,tileGameSize,tileGameSize + drawLimit),padlock);
								gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
							}
						}
					}
					break;
			}

			//draw the prizes from their new locations
			gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
			gx.SetSourceKey(prizeImage.GetPixel(0,0));
			foreach(Prize p in prizes)
			{
				if(p.vis)
				{
					gx.DrawBitmap(p.X + topx , p.Y + topy , new Rectangle(p.imgSource,0,prizeSize,prizeSize),prizeImage);
				}
			}
			
			//Bonus Labels
			gx.SetSourceKey(bonusImages.GetPixel(0,0));
			foreach(BonusLabel b in bonuses)
			{
				if(!b.last)
				{
					if(b.bonusType == BonusLabel.BonusType.score)
					{
						gx.DrawText(b.text,Color.Yellow,b.X,b.Y,scoreFont);
					}
					else
					{
						gx.DrawBitmap(b.X+topx , b.Y+topy , new Rectangle(b.labelImg[0],b.labelImg[1],b.width,b.height),bonusImages);
					}
				}
			}
			//CLEAR THE DRAW MODES BECAUSE BLT CAN'T HANDLE GX AND GAPI IMAGES AT THE SAME TIME
			gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
			
			//draw the score if needed
			if(gameState != GameState.adding && gameState != GameState.dropping)
			{
				
				//draw the score board
				gx.DrawBitmap(0,spacing*boardHeight+topx,new Rectangle(0,0,scoreBoard.Width,scoreBoard.Height),scoreBoard);
				
				//draw the timer
				gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
				gx.SetSourceKey(timerBarImage.GetPixel(timerBarImage.Width,0));
				// The bar shrinks as the timer rises: at timer 150 only the right half is drawn.
				int xPos = timer*timerBarImage.Width/timeOver;
				gx.DrawBitmap(practiceTimer,262,new Rectangle(xPos,0,timerBarImage.Width-xPos,timerBarImage.Height),timerBarImage);
				gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
				
				//the score and the level
				gx.DrawText(score.ToString(),(tileTheme != "hull") ? Color.White : Color.Black,50,298,scoreFont);
				// Mayhem shows no level number.
				if(gameType != GameType.mayhem)
					gx.DrawText(level.ToString(),(tileTheme != "hull") ? Color.White : Color.Black,170,298,scoreFont);
			}
			
			gx.EndDraw();
		}
		
		#region Tink events
		/// <summary>
		/// Board taps act only in ready. The cell comes from integer division: a tap at x 100 gives
		/// realX 97, column 2, with a 19 px offset passed to TileClick.
		/// </summary>
		public void tileClick(int eX, int eY)
		{
			//there are a bunch of things we need to check:
			//is the game in progress:  gameState == GameState.ready
			//if so, is this the first click?
			//if the click is on the tool bar, handle that click
			
			//are we on the board?
			if(eX >= topx && eX < boardWidth*tileGameSize + topx && eY >= topy && eY < boardHeight*tileGameSize + topy)
			{
				//if the game isn't ready, move along
				if(gameState != GameState.ready)
				{
					return;
				}
				
				//remember the last known tap for use with score animation
				lastClick = new int[2] {eX, eY};
				
				//now work out which tile was clicked
				int realX = eX - topx;
				int realY = eY - topy;
				int iDX = realX/spacing;
				int iDY = realY/spacing;
				
				// Locked tiles don't turn. The padlock's second frame, from x 39, is flashed
				// instead.
				if(!tiles[iDX,iDY].immovable)
				{				
					//carry on as peviously
					currentFlipTile = tiles[iDX,iDY];
					tiles[iDX,iDY].TileClick(realX -(iDX*spacing),realY - (iDY*spacing));
					gameState = GameState.flipping;
					if(controller.GameSound)
						Sound.PlaySfx(spinSound);
				}	
				else
				{
					//display the padlock
					gx.BeginDraw();
					gx.SetDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
					gx.SetSourceKey(padlock.GetPixel(16,0));
					gx.DrawBitmap(iDX*spacing+topx,iDY*spacing+topy,new Rectangle(tileGameSize,0,padlock.Width,padlock.Height),padlock);
					gx.ClearDrawModes(GXGraphics.DrawFlags.TransKeyEnabled);
					gx.EndDraw();
				}
			}
			else
			{
				for(int i = 0; i < gameControlBtns.Length; i++)
				{
					if(gameControlBtns[i].wasClicked(eX, eY))
					{
						this.toolBar_Click(i);
					}
				}
			}//end else
			
		}//end board_Click
		
		public void toolBar_Click(int id)
		{
			//use the id to determine wahj the suser clicked
			switch(id)
			{
				case 0:
					if(gameState == GameState.paused)
					{
						gameState = GameState.ready;
						gx.BeginDraw();
						gx.DrawBitmap(0,0,screenGrab);
						screenGrab.Dispose();
						screenGrab = null;
						gx.EndDraw();
					}
					else if (gameState == GameState.ready)
					{
						// Pause is entered only from ready, so a flip or drop is never frozen
						// partway. The screen is captured before the board is blanked so resume
						// can paint it back.
						gameState = GameState.paused;
						screenGrab = new GXBitmap(gx.ScreenWidth,gx.ScreenHeight);
						gx.CaptureScreen(screenGrab);
						gx.BeginDraw();
						gx.DrawFilledRect(new Rectangle(topx,topy,boardWidth*spacing,boardHeight*spacing),Color.Black);
		
						Assembly assem = Assembly.GetExecutingAssembly();
						Stream file = assem.GetManifestResourceStream("ncircle.graphics." + tileTheme + ".pause_d.bmp");
						GXBitmap pauseImage = new GXBitmap(file,gx);
						gx.DrawBitmap(gameControlBtns[0].X,gameControlBtns[0].Y,pauseImage);
						pauseImage.Dispose();
						file.Close();
						gx.EndDraw();
					}
					break;
				case 1:			//exit if the player wishes
					// The capture lets DrawRefresh repaint the game after the dialog closes. Any
					// answer other than No ends the game.
					screenGrab = new GXBitmap(gx.ScreenWidth,gx.ScreenHeight);
					gx.CaptureScreen(screenGrab);
					if(MessageBox.Show("Are you sure you want to exit this game?" , "nCircle" , MessageBoxButtons.YesNo
						, MessageBoxIcon.Question , MessageBoxDefaultButton.Button1) != DialogResult.No)
					{
						inPlay = false;
					}
					break;
				case 2:			//don't do anything
					break;
			}//end SWITCH - element clicked
		}//end toolBar_Click
		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}


		protected virtual void Dispose(bool disposing)
		{
			if(!this.disposed)
			{
				// Bitmaps are disposed only if gx was created, and sounds only if Sound was.
				if(gx != null)
				{
					gx.Dispose();
					
					flatTileImages.Dispose();
					tileAnim.Dispose();
					tileRot.Dispose();
					prizeImage.Dispose();
					bonusImages.Dispose();
					timerBarImage.Dispose();
					padlock.Dispose();
					scoreBoard.Dispose();
					
					gx = null;
					
					flatTileImages = null;
					tileAnim = null;
					tileRot = null;
					prizeImage = null;
					bonusImages = null;
					timerBarImage = null;
					padlock = null;
					scoreBoard = null;
				}
				
				if(Sound != null)
				{
					Sound.Dispose();

					dropSound.Dispose();
					loopSound.Dispose();
					prizeSound.Dispose();
					levelSound.Dispose();
					clockSound.Dispose();
					skullSound.Dispose();
					spinSound.Dispose();
					alarmSound.Dispose();
					unlockSound.Dispose();
					
					Sound = null;
					
					dropSound = null;
					loopSound = null;
					prizeSound = null;
					levelSound = null;
					clockSound = null;
					skullSound = null;
					spinSound = null;
					alarmSound = null;
					unlockSound = null;
				}
			}
			disposed = true;
		}

		#endregion
		
		~Game()
		{
			this.Dispose(false);
		}
	}
}
