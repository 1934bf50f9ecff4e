/*
 * Runs the main options screen: choosing a tile theme, toggling audio, and moving to play, help,
 * scores or the title screen. The constructor maps the form's theme name to a tile index, loads
 * the bitmaps and draws the screen. doUpdate paints the audio icon into the cached menu bitmap,
 * copies that bitmap to the form's graphics surface, then draws a highlight frame over the
 * selected tile. Theme and audio changes are written into GameSettings with SetSetting; this class
 * never calls Save.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;

namespace ncircle
{
    public class Menu : IDisposable
    {
        /// <summary>
        /// Each constant is both the row in menuItemLoc and the case in MenuItem_Click for that
        /// rectangle, so the rows and the constants must stay in step.
        /// </summary>
        private const int hull_btn = 0;
        private const int red_btn = 1;
        private const int gold_btn = 2;
        private const int purple_btn = 3;
        private const int audio_btn = 4;
        private const int begin_btn = 5;
        private const int help_btn = 6;
        private const int scores_btn = 7;
        private const int exit_btn = 8;

        private Bitmap menuScreen;
        private Bitmap tileHighlight;
        private Bitmap audioOff, audioOn;

        private mainForm game;

        /// <summary>
        /// Defaults to 0, so an unrecognised theme name highlights the hull tile.
        /// </summary>
        private int currentTile;

        /// <summary>
        /// Each row is {left, top, right, bottom}, with both ends inclusive; the audio row's left
        /// and top also place the audio icon.
        /// </summary>
        private int[][] menuItemLoc = {
                                          new int[] {78, 39, 117, 78},      // hull tile
                                          new int[] {126, 39, 165, 78},     // red tile
                                          new int[] {78, 85, 117, 124},     // gold tile
                                          new int[] {126, 85, 165, 124},    // purple tile
                                          new int[] {101, 141, 137, 177},   // audio toggle
                                          new int[] {74, 212, 99, 237},     // begin play button
                                          new int[] {141, 212, 164, 235},   // help button
                                          new int[] {75, 270, 99, 293},     // scores button
                                          new int[] {141, 270, 164, 293}    // exit button
                                      };

        public Menu(mainForm parentHandle)
        {
            game = parentHandle;

            // A theme matching none of these cases leaves currentTile at 0 but does not change
            // gameTheme.
            switch (game.gameTheme)
            {
                case "hull":
                    currentTile = hull_btn;
                    break;
                case "red":
                    currentTile = red_btn;
                    break;
                case "gold":
                    currentTile = gold_btn;
                    break;
                case "purple":
                    currentTile = purple_btn;
                    break;
            }

            Assembly myAssembly = Assembly.GetExecutingAssembly();
            menuScreen = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics.menu.jpg"));
            tileHighlight = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics.tile_select.png"));
            audioOff = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics.audio_off.png"));
            audioOn = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics.audio.png"));

            doUpdate();
        }

        public void doUpdate()
        {
            // The audio icon is drawn into the cached menuScreen bitmap itself, so it stays there,
            // and each later update draws the current state over it at the same position.
            Graphics aGraphics = Graphics.FromImage(menuScreen);

            
            if (!game.GameSound)
            {
                aGraphics.DrawImage(audioOff, menuItemLoc[audio_btn][0], menuItemLoc[audio_btn][1]);
            }
            else
            {
                aGraphics.DrawImage(audioOn, menuItemLoc[audio_btn][0], menuItemLoc[audio_btn][1]);
            }

            game.grfx.DrawImage(menuScreen, 0, 0);

            // highlight the selected tile set
            ImageAttributes imgAttributes = new ImageAttributes();
            imgAttributes.SetColorKey(Color.Black, Color.Black);

            // The highlight's corner sits 4 pixels above and to the left of the tile's corner; for
            // example, the red tile at (126, 39) gets a highlight at (122, 35). Black pixels in
            // the highlight are keyed out.
            game.grfx.DrawImage(tileHighlight,
                                new Rectangle(menuItemLoc[currentTile][0] - 4, 
                                              menuItemLoc[currentTile][1] - 4, 
                                              tileHighlight.Width, 
                                              tileHighlight.Height), 
                                0, 
                                0, 
                                tileHighlight.Width, 
                                tileHighlight.Height, 
                                GraphicsUnit.Pixel, 
                                imgAttributes);

            aGraphics.Dispose();
        }

        /// <summary>
        /// Every rectangle is tested in turn; they do not overlap, so at most one case runs per
        /// tap.
        /// </summary>
        public void MenuItem_Click(int x, int y)
        {
            for (int i = 0; i < menuItemLoc.Length; i++)
            {
                if (x >= menuItemLoc[i][0] & x <= menuItemLoc[i][2] & y >= menuItemLoc[i][1] & y <= menuItemLoc[i][3])
                {
                    switch (i)
                    {
                        case help_btn:
                            game.exitMenu("help");
                            break;
                        case hull_btn:
                            // Tapping the theme that is already selected returns at once, with no
                            // redraw and no settings write.
                            if (game.gameTheme == "hull")
                            {
                                return;
                            }
                            // currentTile is set before doUpdate so that the redraw moves the
                            // highlight to the new tile.
                            currentTile = hull_btn;
                            doUpdate();
                            game.gameTheme = "hull";
                            game.gameSettings.SetSetting("Theme", game.gameTheme);
                            break;
                        case red_btn:
                            if (game.gameTheme == "red")
                            {
                                return;
                            }
                            currentTile = red_btn;
                            doUpdate();
                            game.gameTheme = "red";
                            game.gameSettings.SetSetting("Theme", game.gameTheme);
                            break;
                        case gold_btn:
                            if (game.gameTheme == "gold")
                            {
                                return;
                            }
                            currentTile = gold_btn;
                            doUpdate();
                            game.gameTheme = "gold";
                            game.gameSettings.SetSetting("Theme", game.gameTheme);
                            break;
                        case purple_btn:
                            if (game.gameTheme == "purple")
                            {
                                return;
                            }
                            currentTile = purple_btn;
                            doUpdate();
                            game.gameTheme = "purple";
                            game.gameSettings.SetSetting("Theme", game.gameTheme);
                            break;
                        case audio_btn:
                            // The flag is stored as "True" or "False" through bool.ToString, which
                            // the GameSettings constructor reads back with bool.Parse.
                            game.GameSound = !game.GameSound;
                            game.gameSettings.SetSetting("Audio", game.GameSound.ToString());
                            doUpdate();
                            break;
                        case begin_btn:
                            game.exitMenu("play");
                            break;
                        case exit_btn:
                            game.exitMenu("title");
                            break;
                        case scores_btn:
                            game.exitMenu("scores");
                            break;
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the four bitmaps loaded in the constructor; the form referenced through game is
        /// not owned here.
        /// </summary>
        public void Dispose()
        {
            // free up resources
            menuScreen.Dispose();
            tileHighlight.Dispose();
            audioOff.Dispose();
            audioOn.Dispose();
        }
    }
}
