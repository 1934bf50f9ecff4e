using System;
using System.Collections;

namespace ncircle
{
	public partial class Game
	{
		/// <summary>
		/// Takes away a closed loop. Each tile scores by its kind (tileBonus, straightBonus for id
		/// 2, lockedBonus for a locked one), a loop of more than four tiles adds loopBonus, and the
		/// prizes it encloses add their loopScore; a trapped skull leaves the loop scoring nothing.
		/// The timer goes back by the loop's size times d. The loop's cells are left null, and the
		/// tiles above them fall into place, so the refill (addTiles) fills rows from the top.
		/// </summary>
		private void removeLoop(ArrayList cells)
		{
			int points = 0;
			
			foreach(int[] cell in cells)
			{
				Tile t = tiles[cell[0],cell[1]];
				if(t.immovable)
				{
					points += lockedBonus;
					lockedCount--;
				}
				else if(t.id == 2)
				{
					points += straightBonus;
					straightCount--;
				}
				else
				{
					points += tileBonus;
				}
				t.tileState = Tile.TileState.removed;
				tiles[cell[0],cell[1]] = null;
			}
			
			if(cells.Count > 4)
			{
				points += loopBonus;
			}
			
			//collect the enclosed prizes
			loopScore = 0;
			skullFlag = false;
			checkPrizes(cells);
			points = skullFlag ? 0 : points + loopScore;
			
			//the bigger the loop, the more time is earned
			int timeBack = (int)(cells.Count * d);
			timer = ((timer - timeBack) < 1) ? 1 : timer - timeBack;
			
			if(controller.GameSound)
				Sound.PlaySfx(loopSound);
			
			updateScore(points, true);
			DrawRemove(cells, true);
			
			//let the tiles above the gaps fall
			for(int i = 0; i < boardWidth; i++)
			{
				int gap = 0;
				for(int j = boardHeight - 1; j >= 0; j--)
				{
					if(tiles[i,j] == null)
					{
						gap++;
					}
					else if(gap > 0)
					{
						Tile t = tiles[i,j];
						t.drop(gap);
						tiles[i,j + gap] = t;
						tiles[i,j] = null;
						moving.Add(t);
					}
				}
			}
			
			gameState = GameState.dropping;
		}
	}
}
