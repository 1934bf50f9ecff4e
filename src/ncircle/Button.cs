/*
 * Tests whether a tap falls inside a rectangle whose upper-left and lower-right corners both count
 * as inside, and exposes the upper-left corner as X and Y.
 */
namespace ncircle
{
	public class Button
	{		
		// upper left and lower right points
		
		private int[] boundary;
			
		public Button(int x1, int y1, int x2, int y2)
		{
			boundary = new int[] {x1, y1, x2, y2};
		}
		
		public bool wasClicked(int xClick, int yClick)
		{
			return ((xClick >= boundary[0] && xClick <= boundary[2]) &&
			        (yClick >= boundary[1] && yClick <= boundary[3]));
		}

		public int X
		{
			get
			{
				return boundary[0];
			}
		}

		public int Y
		{
			get
			{
				return boundary[1];
			}
		}
	}
}
