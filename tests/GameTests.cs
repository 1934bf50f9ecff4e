/*
 * Drives Game's board logic directly: the 6x6 tiles array is filled by hand at 39-pixel steps, and
 * checkBoard is called from a tile position to find and remove a closed loop. Private fields such
 * as score, timer and gameState are read and set by name through Priv. Settle then plays the frame
 * handler until the state is ready, which finishes the fall and refill that follow a removal. The
 * constructor fills the board so that no loop closes, so only the tiles a test places can form
 * one.
 */
using System;
using System.Collections;
using Xunit;

namespace ncircle.Tests
{
	public class GameTests : IDisposable
	{
		private TestForm form = new TestForm();
		private Game game;

		public GameTests()
		{
			game = form.NewGame(Game.GameType.standard);
			// A board of tiles that all turn right and down closes no loop.
			for (int i = 0; i < 6; i++)
				for (int j = 0; j < 6; j++)
					Put(i, j, 0, 1, false);
		}

		public void Dispose()
		{
			game.Dispose();
			form.Dispose();
		}

		/// <summary>
		/// Replaces the tile at column i, row j without touching the game's counters, so tests set
		/// lockedCount and straightCount themselves. A locked tile is one that reports immovable.
		/// </summary>
		private Tile Put(int i, int j, int id, int orient, bool locked)
		{
			return game.tiles[i, j] = new Tile(id, i * 39, j * 39, i, j, orient, false, locked, game);
		}

		/// <summary>
		/// Four curved tiles closing a ring around the corner at (col+1, row+1).
		/// </summary>
		private void Ring(int col, int row)
		{
			Put(col, row, 0, 1, false);
			Put(col + 1, row, 0, 2, false);
			Put(col, row + 1, 0, 3, false);
			Put(col + 1, row + 1, 0, 4, false);
		}

		private int Score
		{
			get { return (int)Priv.Get(game, "score"); }
		}

		/// <summary>
		/// Runs the frames of the fall and the refill, as the game loop does, until taps are taken
		/// again.
		/// </summary>
		private void Settle()
		{
			for (int frame = 0; Priv.Get(game, "gameState").ToString() != "ready"; frame++)
			{
				// The 2000-frame cap turns a board that never settles into a failure instead of a
				// hung test.
				Assert.True(frame < 2000, "the board never settled");
				Priv.Call(game, "moveTimer_Tick");
			}
		}

		[Fact]
		public void ClosedRingIsRemovedScoredAndRefilled()
		{
			Tile above = game.tiles[2, 1];
			Ring(2, 2);
			// With timer at 5, four plain tiles score 4 * 5 = 20, and the timer ends at 1.
			Priv.Set(game, "timer", 5);

			// An empty result from checkBoard means a loop was closed and removed, while an open
			// path gives a non-empty one.
			Assert.Empty(game.checkBoard(new int[] { 2, 2 }));

			Assert.Equal(4 * 5, Score);
			Assert.Equal(1, (int)Priv.Get(game, "timer"));
			// Removal runs inside checkBoard: the two tiles above each ring column move down two
			// rows in the array at once, for example (2,1) to (2,3), leaving rows 0 and 1 empty
			// until the refill.
			Assert.Null(game.tiles[2, 0]);
			Assert.Null(game.tiles[3, 1]);
			Assert.Same(above, game.tiles[2, 3]);
			Assert.Equal(new int[] { 2, 3 }, above.coords);
			// The tile's coords change at once, but its y stays at row 1 until it is moved frame
			// by frame, so it is on the moving list.
			Assert.True(game.moving.Contains(above));

			Settle();
			for (int i = 0; i < 6; i++)
				for (int j = 0; j < 6; j++)
				{
					Assert.NotNull(game.tiles[i, j]);
					Assert.Equal(new int[] { i, j }, game.tiles[i, j].coords);
					Assert.Equal(j * 39, game.tiles[i, j].y);
				}
			// The tile that fell from row 1 ends at row 3's y, 3 * 39 = 117.
			Assert.Equal(3 * 39, above.y);
		}

		[Fact]
		public void LockedAndStraightTilesScoreTheirBonusAndLeaveTheirCounts()
		{
			// a six-tile ring: corners, with a straight tile on the top and bottom sides, one
			// corner locked
			Put(2, 2, 0, 1, false);
			Put(3, 2, 2, 2, false);
			Put(4, 2, 0, 2, false);
			Put(2, 3, 0, 3, true);
			Put(3, 3, 2, 2, false);
			Put(4, 3, 0, 4, false);
			game.lockedCount = 1;
			Priv.Set(game, "straightCount", 2);
			Priv.Set(game, "timer", 100);

			Assert.Empty(game.checkBoard(new int[] { 2, 2 }));

			// three plain tiles, one locked, two straight, and the bonus for more than four
			Assert.Equal(3 * 5 + 20 + 2 * 20 + 10, Score);
			Assert.Equal(0, game.lockedCount);
			Assert.Equal(0, (int)Priv.Get(game, "straightCount"));
			// Six tiles take 6 * 8 from the timer, and removing the locked and straight tiles
			// brings both counts to zero.
			Assert.Equal(100 - 6 * 8, (int)Priv.Get(game, "timer"));
		}

		[Fact]
		public void OpenPathIsLeftInPlace()
		{
			Put(2, 2, 0, 1, false);
			Put(3, 2, 0, 2, false);
			Put(2, 3, 0, 3, false);

			Assert.NotEmpty(game.checkBoard(new int[] { 2, 2 }));
			Assert.Equal(0, Score);
			Assert.NotNull(game.tiles[2, 2]);
			Assert.Empty(game.moving);
		}

		[Fact]
		public void EnclosedPrizeIsWonAndASkullVoidsTheLoop()
		{
			Prize apple = new Prize(3, 3, 3 * 39, 3 * 39, 0, game);
			Prize outside = new Prize(1, 1, 39, 39, 0, game);
			game.prizes.Add(apple);
			game.prizes.Add(outside);
			Ring(2, 2);
			Assert.Empty(game.checkBoard(new int[] { 2, 2 }));
			// The prize inside the ring at (3,3) adds 40 to the 20, and the one at (1,1), outside
			// the ring, stays.
			Assert.Equal(4 * 5 + 40, Score);
			Assert.False(game.prizes.Contains(apple));
			Assert.True(game.prizes.Contains(outside));

			Settle();
			for (int i = 0; i < 6; i++)
				for (int j = 0; j < 6; j++)
					Put(i, j, 0, 1, false);
			// A prize whose last constructor argument is 2, inside the ring, voids the loop: the
			// score stays at 60 and skullFlag is set.
			game.prizes.Add(new Prize(3, 3, 3 * 39, 3 * 39, 2, game));
			Ring(2, 2);
			Assert.Empty(game.checkBoard(new int[] { 2, 2 }));
			Assert.Equal(4 * 5 + 40, Score);
			Assert.True((bool)Priv.Get(game, "skullFlag"));
		}

		[Fact]
		public void LevelRisesWithTilesRemovedAndPracticeEndsAtLevelFour()
		{
			// 32 plus the four ring tiles makes 36, which the test expects to raise the level from
			// 1 to 2 once settled.
			Priv.Set(game, "totalTileCount", 36 - 4);
			Ring(2, 2);
			game.checkBoard(new int[] { 2, 2 });
			Settle();
			Assert.Equal(2, (int)Priv.Get(game, "level"));

			game.Dispose();
			game = form.NewGame(Game.GameType.practice);
			for (int i = 0; i < 6; i++)
				for (int j = 0; j < 6; j++)
					Put(i, j, 0, 1, false);
			Priv.Set(game, "level", 3);
			// 114 plus four removed tiles is 118, which takes practice from level 3 to 4, and
			// reaching level 4 in practice clears inPlay.
			Priv.Set(game, "totalTileCount", (35 + 3) * 3);
			Ring(2, 2);
			game.checkBoard(new int[] { 2, 2 });
			Settle();
			Assert.Equal(4, (int)Priv.Get(game, "level"));
			Assert.False((bool)Priv.Get(game, "inPlay"));
		}

		[Fact]
		public void TapFlipsASideOrTheTopAndALockedTileStays()
		{
			Tile tile = game.tiles[1, 1];
			// right side mirrors left to right, orient 1 to 2
			game.tileClick(3 + 39 + 35, 3 + 39 + 20);
			Assert.Equal(2, tile.Orient);
			Assert.Equal(Tile.TileState.flipping, tile.tileState);

			Tile top = Put(4, 4, 0, 1, false);
			// TileClick takes coordinates inside the tile, and y = 5 near the top edge turns
			// orient 1 into 3.
			top.TileClick(20, 5);
			Assert.Equal(3, top.Orient);

			// The first flip moved gameState away from ready, so it is set back to let this tap be
			// handled. A locked tile must then keep both its orient and the ready state.
			Priv.Set(game, "gameState", Enum.Parse(Priv.Get(game, "gameState").GetType(), "ready"));
			Tile locked = Put(2, 2, 0, 1, true);
			game.tileClick(3 + 2 * 39 + 35, 3 + 2 * 39 + 20);
			Assert.Equal(1, locked.Orient);
			Assert.Equal("ready", Priv.Get(game, "gameState").ToString());
		}

		[Fact]
		public void TileFallsToItsNewRowAndAMayhemLockOpensOnTheBottomRow()
		{
			Tile tile = Put(0, 0, 0, 1, false);
			// drop(2) changes coords at once, and moveTile returns true when the tile reaches its
			// new row's y, 2 * 39 = 78.
			tile.drop(2);
			Assert.Equal(new int[] { 0, 2 }, tile.coords);
			int calls = 0;
			while (!tile.moveTile())
				Assert.True(++calls < 100);
			Assert.Equal(2 * 39, tile.y);

			Tile removed = Put(1, 0, 0, 1, false);
			removed.tileState = Tile.TileState.removed;
			// A tile already marked removed ignores drop.
			removed.drop(2);
			Assert.Equal(new int[] { 1, 0 }, removed.coords);

			game.Dispose();
			game = form.NewGame(Game.GameType.mayhem);
			// In mayhem, a locked tile dropping from row 3 to row 5, the bottom row, stops being
			// immovable and lowers lockedCount.
			Tile lockedTile = new Tile(0, 2 * 39, 3 * 39, 2, 3, 1, false, true, game);
			game.lockedCount = 1;
			lockedTile.drop(2);
			while (!lockedTile.moveTile()) { }
			Assert.False(lockedTile.immovable);
			Assert.Equal(0, game.lockedCount);
		}
	}
}
