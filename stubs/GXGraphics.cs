// Stand-in for GXGraphicsLibrary, the double-buffered Pocket PC graphics library (a renderer).
// It draws with System.Drawing into an off-screen bitmap of the device's 240x320 screen, and
// EndDraw copies that bitmap onto the control, so the game shows in its window.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace GXGraphicsLibrary
{
	public class GXGraphics : IDisposable
	{
		public enum DisplayBufferModes
		{
			DoubleBuffered
		}

		[Flags]
		public enum DrawFlags
		{
			TransKeyEnabled = 1
		}

		private const int screenWidth = 240;
		private const int screenHeight = 320;

		private Bitmap buffer;
		private Graphics bufferGraphics;
		private Graphics screen;
		private DrawFlags drawModes = 0;
		private Color sourceKey = Color.Black;
		// A frame is drawn by one thread at a time: BeginDraw takes it and EndDraw hands it back.
		private object frameLock = new object();

		public GXGraphics(Control control, DisplayBufferModes mode)
		{
			buffer = new Bitmap(screenWidth, screenHeight);
			bufferGraphics = Graphics.FromImage(buffer);
			screen = control.CreateGraphics();
		}

		public int ScreenWidth
		{
			get { return screenWidth; }
		}

		public int ScreenHeight
		{
			get { return screenHeight; }
		}

		public void BeginDraw()
		{
			Monitor.Enter(frameLock);
		}

		public void EndDraw()
		{
			try
			{
				screen.DrawImage(buffer, 0, 0);
			}
			finally
			{
				Monitor.Exit(frameLock);
			}
		}

		public void DrawFilledRect(Rectangle rect, Color color)
		{
			using (SolidBrush brush = new SolidBrush(color))
			{
				bufferGraphics.FillRectangle(brush, rect);
			}
		}

		public void DrawBitmap(int x, int y, GXBitmap bitmap)
		{
			DrawBitmap(x, y, new Rectangle(0, 0, bitmap.Width, bitmap.Height), bitmap);
		}

		/// <summary>
		/// Draws the source rectangle of the bitmap at (x, y). With TransKeyEnabled set, pixels of
		/// the source key colour are left out.
		/// </summary>
		public void DrawBitmap(int x, int y, Rectangle source, GXBitmap bitmap)
		{
			ImageAttributes attributes = new ImageAttributes();
			if ((drawModes & DrawFlags.TransKeyEnabled) != 0)
			{
				attributes.SetColorKey(sourceKey, sourceKey);
			}
			bufferGraphics.DrawImage(bitmap.Image, new Rectangle(x, y, source.Width, source.Height),
				source.X, source.Y, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
			attributes.Dispose();
		}

		public void SetDrawModes(DrawFlags flags)
		{
			drawModes |= flags;
		}

		public void ClearDrawModes(DrawFlags flags)
		{
			drawModes &= ~flags;
		}

		public void SetSourceKey(Color key)
		{
			sourceKey = key;
		}

		public void DrawText(string text, Color color, int x, int y, GXFont font)
		{
			using (SolidBrush brush = new SolidBrush(color))
			{
				bufferGraphics.DrawString(text, font.Font, brush, x, y);
			}
		}

		public void DrawAnimation(int x, int y, GXAnimation animation)
		{
			DrawBitmap(x, y, animation.FrameSource, animation.Frames);
		}

		/// <summary>
		/// Copies what the screen shows into the bitmap.
		/// </summary>
		public void CaptureScreen(GXBitmap target)
		{
			lock (frameLock)
			{
				using (Graphics g = Graphics.FromImage(target.Image))
				{
					g.DrawImage(buffer, 0, 0);
				}
			}
		}

		public void Dispose()
		{
			bufferGraphics.Dispose();
			buffer.Dispose();
			screen.Dispose();
		}
	}

	public class GXBitmap : IDisposable
	{
		private Bitmap image;

		/// <summary>
		/// Kept as 32-bit ARGB, so that pixels of a source key colour draw as transparent.
		/// </summary>
		public GXBitmap(Stream stream, GXGraphics gx)
		{
			using (Bitmap loaded = new Bitmap(stream))
			{
				image = new Bitmap(loaded);
			}
		}

		public GXBitmap(int width, int height)
		{
			image = new Bitmap(width, height);
		}

		internal Bitmap Image
		{
			get { return image; }
		}

		public int Width
		{
			get { return image.Width; }
		}

		public int Height
		{
			get { return image.Height; }
		}

		/// <summary>
		/// A point past an edge reads the nearest pixel inside it.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Math.Max(0, Math.Min(x, image.Width - 1));
			y = Math.Max(0, Math.Min(y, image.Height - 1));
			return image.GetPixel(x, y);
		}

		public void Dispose()
		{
			image.Dispose();
		}
	}

	/// <summary>
	/// A strip of frames, rows by columns, each frameWidth by frameHeight, shown at
	/// framesPerSecond from StartTime.
	/// </summary>
	public class GXAnimation : IDisposable
	{
		private GXBitmap frames;
		private int columns;
		private int frameCount;
		private int firstFrame;
		private int frameWidth;
		private int frameHeight;
		private int framesPerSecond;
		private int currentFrame;

		public int StartTime;

		public GXAnimation(Stream stream, GXGraphics gx, int rows, int columns, int firstFrame,
			int frameWidth, int frameHeight, int framesPerSecond, int flags)
		{
			frames = new GXBitmap(stream, gx);
			this.columns = columns;
			this.frameCount = rows * columns;
			this.firstFrame = firstFrame;
			this.frameWidth = frameWidth;
			this.frameHeight = frameHeight;
			this.framesPerSecond = framesPerSecond;
			currentFrame = firstFrame;
		}

		internal GXBitmap Frames
		{
			get { return frames; }
		}

		internal Rectangle FrameSource
		{
			get
			{
				return new Rectangle((currentFrame % columns) * frameWidth, (currentFrame / columns) * frameHeight,
					frameWidth, frameHeight);
			}
		}

		public void Update(int tickCount)
		{
			int elapsed = Math.Max(0, tickCount - StartTime);
			currentFrame = (firstFrame + (int)((long)elapsed * framesPerSecond / 1000)) % frameCount;
		}

		public void Dispose()
		{
			frames.Dispose();
		}
	}

	/// <summary>
	/// The font file here is plain text: a family name and a point size, such as "Arial 10".
	/// </summary>
	public class GXFont : IDisposable
	{
		private Font font;

		public GXFont(Stream stream)
		{
			string line;
			using (StreamReader reader = new StreamReader(stream))
			{
				line = reader.ReadLine().Trim();
			}
			int split = line.LastIndexOf(' ');
			font = new Font(line.Substring(0, split), float.Parse(line.Substring(split + 1),
				System.Globalization.CultureInfo.InvariantCulture));
		}

		internal Font Font
		{
			get { return font; }
		}

		public void Dispose()
		{
			font.Dispose();
		}
	}
}
