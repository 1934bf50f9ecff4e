using System.Drawing.Imaging;
using System.Reflection;

namespace ncircle
{
	/// <summary>
	/// Provides graphical messages for bonuses earned throughout play.
	/// </summary>
	
	public class BonusLabel
	{
		private Game game;
		public int oldY;
		private int x;
		private int y;
		public int[] labelImg;				// source coordinates for GDI+ drawimage
		public string text;					// text for message
		private int[][] labelSizes;			// labels differ in size, based on content
		public int width;
		public int height;
		public bool last;					// last animation_batch done
		public int d;						// animation duration
		public int t;						// time counter
		private int b;						// initial value
		private int c;						// change in value
		public BonusType bonusType;
		
		// nested class
		public enum BonusType
		{
			combo,
			level,
			score
		}
		
		/// <summary>
		/// Row order in labelSizes and the labelImg row both come from BonusType's numeric value,
		/// so the enum order (combo, level, score) must stay as it is.
		/// </summary>
		public BonusLabel( int x, int y, BonusType thisBonus, int id, Game gameHandle )
		{
			text = null;							// used by combos
			
			labelSizes = new int[3][];
			labelSizes[0] = new int[] {72, 16};		// combo size 
			labelSizes[1] = new int[] {72, 16};		// level size
			labelSizes[2] = new int[] {30, 14};		// score size
			
			last = false;							// animation 
			d = 15;									// animation duration
			t = 0;
						
			bonusType = thisBonus;
			this.x = x;
			// b is the start value and c the total change, so the label eases from y up to y - 10
			// over d = 15 frames.
			this.y = b = y;							// for animation
			this.c = -10;
			
			game = gameHandle;						// object reference to game routine
			width = labelSizes[(int) bonusType][0];
			height = labelSizes[(int) bonusType][1];
			
			// Combo and level (values 0 and 1) take a cell from a sprite sheet; score labels draw
			// the id as text instead.
			if(((int) bonusType) < 2)
			{
				Assembly thisAssembly = Assembly.GetExecutingAssembly();
				thisAssembly.GetManifestResourceStream ("ncircle.graphics." + bonusType.ToString() + id + ".png");
				
				// Cells are 72 by 16: level bonus id 3 gives source (144, 16).
				labelImg = new int[] {(id-1)*72, ((int) bonusType)*16};
			}
			else
			{
				// score
				text =  id.ToString();
			}
		}
		
		// properties
		
		public int X
		{
			get
			{
				return x;
			}
		}

		public int Y
		{
			get
			{
				return y;
			}
		}

		
		// methods
		
		public bool animate()
		{
						
			// Returns true for calls 1 through d (15 with the default); last turns true on call d,
			// and call d + 1 returns false.
			t++;
			oldY = y;
			// ease out object movement
			y = game.myMath.EaseOutQuart(t, b, c, d);
			
			if(t == d)
			{
				last = true;
			}
		
			return (t<= d);
		}	
	}
}
