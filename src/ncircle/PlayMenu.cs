/*
 * Draws the game-type chooser once, in the constructor, and maps taps on three stacked buttons to
 * practice, standard or mayhem. The handler sets controller.gameMode before calling
 * exitMenu("begin"), so the chosen mode is in place when the form handles that request.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ncircle
{
    public class PlayMenu
    {
        private mainForm controller;
        private Button[] menu = new Button[3];

        public PlayMenu(mainForm formHandle)
        {
            controller = formHandle;

            // (left, top, right, bottom)
            menu[0] = new Button(107, 54, 132, 80);
            menu[1] = new Button(107, 148, 132, 174);
            menu[2] = new Button(107, 234, 132, 261);

            // The background is drawn once and its bitmap released at once, so the class keeps no
            // drawing resources and needs no Dispose.
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            Bitmap playMenu = new Bitmap(myAssembly.GetManifestResourceStream(
                "ncircle.graphics.play_menu.png"));
            controller.grfx.DrawImage(playMenu, 0, 0);
            playMenu.Dispose();
        }

        public void MenuItem_Click(int xClick, int yClick)
        {
            // With the else-if chain, at most one mode is chosen per tap, and a tap outside all
            // three buttons does nothing.
            if (menu[0].wasClicked(xClick, yClick))
            {
                controller.gameMode = Game.GameType.practice;
                controller.exitMenu("begin");
            }
            else if (menu[1].wasClicked(xClick, yClick))
            {
                controller.gameMode = Game.GameType.standard;
                controller.exitMenu("begin");
            }
            else if (menu[2].wasClicked(xClick, yClick))
            {
                // mayhem
                controller.gameMode = Game.GameType.mayhem;
                controller.exitMenu("begin");
            }
        }
    }
}
