/*
 * Shows a paged help screen by drawing straight onto the form's shared graphics surface. The page
 * index currentScreen selects both the text pair in content and the picture name in images, so
 * those two arrays must stay the same length and in the same order. The constructor loads the
 * background and button bitmaps and draws the first page. MenuItem_Click hit-tests fixed
 * rectangles, moves one page back or forward and redraws, or asks the form to leave the help
 * screen. Dispose releases the bitmaps loaded in the constructor, the font and the brush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;

namespace ncircle
{
    public class Help : IDisposable
    {
        /// <summary>
        /// OK this really only works as an enumeration when used together with the menuItemLoc array, the array indexes
        /// relate to the enumeration values
        /// </summary>
        public enum menuButtonLoc
        {
            backBtn, nextBtn, closeBtn
        }

        private mainForm game;

        private Bitmap helpBg;
        private Bitmap nextBtn;
        private Bitmap backBtn;
        private Bitmap closeBtn;

        /// <summary>
        /// Each row is {left, top, right, bottom}, with both ends inclusive; left and top also
        /// place the drawn button image. For example, the back button covers x 17 to 41 and y 276
        /// to 298.
        /// </summary>
        private int[][] menuItemLoc = {
                                          new int[] {17, 276, 41, 298},     // back button
                                          new int[] {200, 276, 231, 298},   // next button
                                          new int[] {107, 276, 133, 298}    // close button
                                      };

        /// <summary>
        /// Stays between 0 and content.Length - 1 (0 to 7), because MenuItem_Click refuses to step
        /// past either end.
        /// </summary>
        private int currentScreen = 0;

        /// <summary>
        /// Each page has two strings: the first is drawn above the picture and the second below it.
        /// </summary>
        private string[][] content = {
                                         // firstBlurb
                                         new string[] {
                                             "nCircle is simple.\r\nTap a tile on either side to flip it horizontally.",
                                             "Tap it on the top or bottom to flip it vertically."
                                         },
                                         // secondBlurb
                                         new string[] {
                                             "Earn points by making a circle. This will take a minimum of four tiles.",
                                             "Those tiles will then be replaced."
                                         },
                                         // completedLoopBlurb
                                         new string[] {
                                             "Earn extra points by trapping a ball within a circle or by making a complete loop from more than four tiles.",
                                             "If your disappearing tiles cause another loop to be formed, you will get combo bonus points."
                                         },
                                         // timeIndicatorBlurb
                                         new string[] {
                                             "You must work quickly. An indicator line at the bottom of the screen will show your time diminishing.",
                                             "Each loop you make also earns you some extra time. The bigger the loop, the more time you earn. Trap Clocks for bonus time."
                                         },
                                         // otherPrizesBlurb
                                         new string[] {
                                             "As you progress other surprises await.",
                                             "Some will help, some will hinder."
                                         },
                                         // tileTypesBlurb
                                         new string[] {
                                             "To start playing, choose a tile set by clicking on a tile in the menu screen.",
                                             "Some tile sets are harder than others."
                                         },
                                         // audioHelpBlurb
                                         new string[] {
                                             "You can turn the audio on or off by clicking in the gold audio ring.",
                                             "If there is a red ball in the ring, audio is set on."
                                         },
                                         // gameTypesBlurb
                                         new string[] {
                                             "Time to learn the basics.\r\nFor beginners only.\r\n\r\n\r\n\r\nNow you're really playing.",
                                             "Go extreme.\r\nGet a locked tile to the bottom row and it unlocks automatically."
                                         }
                                     };

        /// <summary>
        /// One picture per page, in the same order as content; each name is prefixed with
        /// "ncircle.graphics." when loaded.
        /// </summary>
        private string[] images = {
                                      "help.hull.png",
                                      "help.hull_ring.png",
                                      "help.hull_marble.png",
                                      "help.hull_clock.png",
                                      "help.skull.png",
                                      "help.four_tiles.png",
                                      "audio.png",
                                      "help.gametype.png"
                                  };

        /// <summary>
        /// Shared by every page drawn, and released only in Dispose.
        /// </summary>
        private Font helpFont = new Font("Arial", 9, FontStyle.Regular);
        private Brush helpBrush = new SolidBrush(Color.White);

        /// <summary>
        /// The first page is drawn as soon as the object is built, so no separate call is needed to
        /// show it.
        /// </summary>
        public Help(mainForm gameHandle)
        {
            game = gameHandle;

            Assembly myAssembly = Assembly.GetExecutingAssembly();
            helpBg = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics.help.help_bg.jpg"));
            nextBtn = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics.help.next_btn.png"));
            backBtn = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics.help.back_btn.png"));
            closeBtn = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics.help.x_btn.png"));

            drawScreen();
        }

        /// <summary>
        /// Repaints the whole page from scratch in a fixed order: background, the two text blurbs,
        /// the centred picture, then the buttons. Later draws cover earlier ones, so reordering the
        /// steps can hide content. Only the last page, index 7, moves its upper blurb to (60, 64)
        /// and narrows both blurbs to width 180; pages 0 to 6 use x 23 and width 195.
        /// </summary>
        private void drawScreen()
        {
            // draw the help background
            game.grfx.DrawImage(helpBg, 0, 0);

            // draw in the associated blurb for this screen
            game.grfx.DrawString(content[currentScreen][0], helpFont, helpBrush,
                (currentScreen < 7) ? new Rectangle(23, 40, 195, 100) : new Rectangle(60, 64, 180, 100));
            game.grfx.DrawString(content[currentScreen][1], helpFont, helpBrush,
                (currentScreen < 7) ? new Rectangle(23, 215, 195, 100) : new Rectangle(60, 215, 180, 100));

            // draw the associated graphic for this screen
            ImageAttributes imgAttributes = new ImageAttributes();
            // The same attributes, which make pure black transparent, are reused for the picture
            // and all three buttons.
            imgAttributes.SetColorKey(Color.Black, Color.Black);		// get made transparent
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // Loaded from the resources on every redraw and disposed at the end of this method.
            Bitmap helpGraphic = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics." + images[currentScreen]));
            // Centres the picture on the point (122, 164); for example, a 60 by 40 image is drawn
            // with its corner at (92, 144).
            game.grfx.DrawImage(helpGraphic,
                                new Rectangle(122 - (helpGraphic.Width / 2),
                                              164 - (helpGraphic.Height / 2),
                                              helpGraphic.Width,
                                              helpGraphic.Height),
                                0,
                                0,
                                helpGraphic.Width,
                                helpGraphic.Height,
                                GraphicsUnit.Pixel,
                                imgAttributes);

            // draw the buttons
            if (currentScreen > 0)
            {
                // The back button is drawn only after the first page. Its rectangle is still
                // hit-tested on page 0, where the click handler ignores it.
                game.grfx.DrawImage(backBtn,
                                    new Rectangle(menuItemLoc[(int)menuButtonLoc.backBtn][0],
                                                  menuItemLoc[(int)menuButtonLoc.backBtn][1],
                                                  backBtn.Width,
                                                  backBtn.Height),
                                    0,
                                    0,
                                    backBtn.Width,
                                    backBtn.Height,
                                    GraphicsUnit.Pixel,
                                    imgAttributes);
            }

            // The next button is hidden on the last page, where its click is likewise ignored.
            if (currentScreen < (content.Length-1))
            {
                game.grfx.DrawImage(nextBtn,
                                    new Rectangle(menuItemLoc[(int)menuButtonLoc.nextBtn][0],
                                                  menuItemLoc[(int)menuButtonLoc.nextBtn][1],
                                                  nextBtn.Width,
                                                  nextBtn.Height),
                                    0,
                                    0,
                                    nextBtn.Width,
                                    nextBtn.Height,
                                    GraphicsUnit.Pixel,
                                    imgAttributes);
            }

            game.grfx.DrawImage(closeBtn,
                                new Rectangle(menuItemLoc[(int)menuButtonLoc.closeBtn][0],
                                              menuItemLoc[(int)menuButtonLoc.closeBtn][1],
                                              closeBtn.Width,
                                              closeBtn.Height),
                                0,
                                0,
                                closeBtn.Width,
                                closeBtn.Height,
                                GraphicsUnit.Pixel,
                                imgAttributes);

            // Only the per-screen picture and attributes are released here. The fixed bitmaps live
            // until Dispose.
            helpGraphic.Dispose();
            imgAttributes.Dispose();
        }

        /// <summary>
        /// Each rectangle is tested in turn. The break only leaves the switch, so the loop keeps
        /// going, but at most one action runs because the three rectangles do not overlap.
        /// </summary>
        public void MenuItem_Click(int x, int y)
        {
            for (int i = 0; i < menuItemLoc.Length; i++)
            {
                if (x >= menuItemLoc[i][0] & x <= menuItemLoc[i][2] & y >= menuItemLoc[i][1] & y <= menuItemLoc[i][3]) 
                {
                    switch (i)
                    {
                        case (int)menuButtonLoc.backBtn:
                            // Already on the first page: the click does nothing and no redraw
                            // happens.
                            if (currentScreen <= 0)
                            {
                                return;
                            }
                            currentScreen--;
                            drawScreen();
                            break;
                        case (int)menuButtonLoc.nextBtn:
                            if (currentScreen >= (content.Length - 1))
                            {
                                return;
                            }
                            currentScreen++;
                            drawScreen();
                            break;
                        case (int)menuButtonLoc.closeBtn:
                            // Leaving through the close button hands control back to the form with
                            // the "setup" request.
                            game.exitMenu("setup");
                            break;
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the four bitmaps loaded in the constructor, and the font and brush.
        /// </summary>
        public void Dispose()
        {
            // free up resources
            helpBg.Dispose();
            nextBtn.Dispose();
            backBtn.Dispose();
            closeBtn.Dispose();
            helpFont.Dispose();
            helpBrush.Dispose();
        }
    }
}
