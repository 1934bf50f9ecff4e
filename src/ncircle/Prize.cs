/*
 * Moves one prize item down onto the board and tracks whether a loop has enclosed it. Each call to
 * enter advances the prize one frame: it eases from y = -20 toward yTarget - 15 over d frames
 * using EaseInCubic, and returns false once the prize should be removed. A skull (id 2) instead
 * stays on screen after landing for skullOnScreen frames and blinks during its last 20. addEdge
 * toggles four side flags, and looped reports true only when all four are set.
 */
using Microsoft.WindowsCE.Forms;
using HekkusNet;
using System.Drawing.Imaging;
using System.Timers;
using System.Windows.Forms;
using System.Resources;

namespace ncircle
{
	/// <summary>
	/// A prize object is what appears whenever the player forms a loop.
	/// </summary>
	public class Prize
	{
		Game game;

		public int oldY;

		private int x, y, i, j, id;
		private int b, c;

		public int imgSource;

		public int I { get { return i; } }
		public int J { get { return j; } }
		public int Id	{ get { return id; }}
		public int X { get { return x; } }
		public int Y {get { return y;}}

		public bool vis = true;
		public bool[] isLooped = new bool[4]; // marker to toggle direction flipped when caught looped

		public bool isMoving = true; // used by game to remove item and give creds (only true once)

		public int d = 5, t = 0;

		private int skullTime = 0;
		private int skullOnScreen = 150;

		/// <summary>
		/// The prize is drawn 15 pixels left of the x passed in. c is the total fall distance; for
		/// example, a yTarget of 100 gives an end point of 85 and c = 85 - (-20) = 105. imgSource
		/// is the id times prizeSize.
		/// </summary>
		public Prize(int i, int j, int x, int yTarget, int id, Game game)
		{
			this.game = game;

			this.i = i;
			this.j = j;
			this.id = id;

			this.b = -20;
			this.x = x - 15;
			this.y = b;
			
			int newY = yTarget - 15;
			c = newY - b;

			imgSource = id * Game.prizeSize;
			}

		/// <summary>
		/// Axis 0 compares coord with j and the other axis compares it with i; the result picks one
		/// of two flags, and that flag is toggled. Because each call toggles, two edges on the same
		/// side cancel out, so a side counts only after an odd number of edges.
		/// </summary>
		public void addEdge(int axis, int coord)
		{
			if (axis == 0)
			{
				if (coord < j) isLooped[0] = isLooped[0] ? false : true; else isLooped[1] = isLooped[1] ? false : true;
			}
			else
			{
				if (coord < i) isLooped[2] = isLooped[2] ? false : true; else isLooped[3] = isLooped[3] ? false : true;
			}
		}

		public bool looped()
		{
			bool theLoop = true;
			
			for (int i = 0; i < isLooped.Length; i++)
			{
				if (!isLooped[i]) {theLoop = false; break; }
			}
			return theLoop;
		}

		/// <summary>
		/// Before landing, each call increments t and then recomputes y, so with d = 5 the fifth
		/// call uses t = 5. The call after that takes the landed branch.
		/// </summary>
		public bool enter()
		{
			if (t >= d)
			{
                // Any prize other than the skull is removed on the first call after landing.
                if (id != 2) // no skull, destroy immediately
                {
				    isMoving = false;
				    return false;
                }
                else // is a skull
                {
                    oldY = y;
                    skullTime++;

                    // The blink starts once fewer than 20 frames remain, that is when skullTime is
                    // above 130. The skull is then hidden on frames where skullTime mod 5 is 0 or
                    // 1; for example, frames 131, 135 and 136 are hidden while frames 132 to 134
                    // are shown.
                    if (((skullOnScreen - skullTime) < 20) & ((skullTime % 5 == 1) | (skullTime % 5 == 0)))
                    {
                        vis = false;
                    }
                    else
                    {
                        vis = true;
                        imgSource = id * Game.prizeSize;
                    }

                    // On frame 150 the skull is hidden, and on frame 151 it reports removal.
                    if (skullTime > skullOnScreen)
                    {
                        isMoving = false;
                        return false;
                    }
                    else if (skullTime == skullOnScreen)
                    {
                        vis = false;
                    }
                    return true;
                }
			}
			t++;
			oldY = y;
			y = game.myMath.EaseInCubic(t, b, c, d);
			return true;
		}
	}
}
