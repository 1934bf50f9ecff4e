/*
 * Draws the high-score table for one game type onto the form's graphics surface and lets the
 * player switch between the standard and mayhem lists. It starts with the form's current game mode
 * and reads entries from GameSettings as {name, level, score} arrays. Four Button hit areas,
 * indexed by mainForm.menuArray values, either route back through exitMenu or flip the list being
 * shown and redraw it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using HekkusNet;

namespace ncircle
{
    public class HighScores : IDisposable
    {
        private mainForm game;
        private ArrayList scoreList;
        private Game.GameType displayStatus;

        /// <summary>
        /// Holds one slot for each of the four menuArray values used as indexes below; every slot
        /// must be filled, or MenuItem_Click throws on the empty one.
        /// </summary>
        private Button[] menuItemLoc = new Button[4];

        /// <summary>
        /// Top-left corner of the first row as {x, y}; each following row is drawn 15 pixels lower.
        /// </summary>
        private int[] startPoint = {20, 40};

        private Font scoreFont = new Font("Arial", 10, FontStyle.Bold);
        private Brush scoreBrush = new SolidBrush(Color.White);

        public HighScores(mainForm gameHandle)
        {
            game = gameHandle;

            // set up button locations
            menuItemLoc[(int)mainForm.menuArray.exitBtn] = new Button(23, 279, 45, 302);
            menuItemLoc[(int)mainForm.menuArray.playBtn] = new Button(109, 278, 137, 304);
            menuItemLoc[(int)mainForm.menuArray.titleBtn] = new Button(204, 279, 229, 302);
            menuItemLoc[(int)mainForm.menuArray.gameList] = new Button(109, 218, 132, 241);
            
            scoreList = game.gameSettings.GetAllScores(game.gameMode);
            displayStatus = game.gameMode;

            renderList(displayStatus, scoreList);
        }

        private void renderList(Game.GameType gameType, ArrayList scores)
        {
            // draw the background
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // The background resource is chosen by the name of displayStatus, for example
            // "ncircle.graphics.highScore_standard.png", so a matching image must exist for every
            // mode that can be shown. This reads the field displayStatus rather than the gameType
            // parameter; both callers pass the same value.
            Bitmap background = new Bitmap(myAssembly.GetManifestResourceStream("ncircle.graphics." + "highScore_" + displayStatus.ToString() + ".png"));
            game.grfx.DrawImage(background, 0, 0);
            background.Dispose();

            for (int i = 0; i < scores.Count; i++)
            {
                string[] score = (string[])scores[i];
                // Names are cut to their first ten characters, so an eleven-character name loses
                // its final letter.
                game.grfx.DrawString(
                    score[0].Substring(0, score[0].Length > 10 ? 10 : score[0].Length), scoreFont, scoreBrush,
                    new Rectangle(startPoint[0],
                                  startPoint[1] + (15 * i),
                                  195, 100));

                // The level column, drawn at x 120, appears only on the standard list.
                if (displayStatus == Game.GameType.standard)
                {
                    game.grfx.DrawString(
                        "(" + score[1] + ")", scoreFont, scoreBrush,
                        new Rectangle(startPoint[0] + 100,
                                      startPoint[1] + (15*i),
                                      195, 100));
                }

                game.grfx.DrawString(
                    score[2], scoreFont, scoreBrush,
                    new Rectangle(startPoint[0] + 150,
                                  startPoint[1] + (15 * i),
                                  195, 100));
            }
        }

        public void MenuItem_Click(int x, int y)
        {
            for (int i = 0; i < menuItemLoc.Length; i++)
            {
                if (menuItemLoc[i].wasClicked(x, y))
                {
                    switch (i)
                    {
                        case (int)mainForm.menuArray.exitBtn:
                            game.exitMenu("setup");
                            break;
                        case (int)mainForm.menuArray.playBtn:
                            game.exitMenu("play");
                            break;
                        case (int)mainForm.menuArray.titleBtn:
                            game.exitMenu("title");
                            break;
                        case (int)mainForm.menuArray.gameList:
                            // From mayhem the toggle goes to standard; from any other mode,
                            // practice included, it goes to mayhem. The matching list is then
                            // reloaded and the table redrawn.
                            displayStatus = (displayStatus == Game.GameType.mayhem ? Game.GameType.standard : Game.GameType.mayhem);
                            scoreList = game.gameSettings.GetAllScores(displayStatus);
                            renderList(displayStatus, scoreList);
                            break;
                    }
                }
            }
        }

        public void Dispose()
        {
            // kill off the resources that have Dispose() in their class
            scoreFont.Dispose();
            scoreBrush.Dispose();
        }
    }
}
