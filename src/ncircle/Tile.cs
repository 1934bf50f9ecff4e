/*
 * Models one board tile: its kind (id), orientation, grid cell, pixel position and the
 * sprite-sheet frame it shows. TileClick picks a new orientation from where the tile was hit and
 * starts an animation that manageTile steps one frame per call until the tile is active again.
 * dropIn and drop set a target pixel row, and moveTile steps y toward it each call, reporting when
 * it has landed. getLinkTiles gives the two cells the tile joins, and the tile shares the game's
 * moving list, locked count and sounds.
 */
namespace ncircle
{
    public class Tile
    {
        private Game game;
        public int[] coords;
        public int id;
        public int orient;
        public int x;
        public int y;
        public int oldY;
        public bool immovable;

        public enum TileState { flipping, moving, active, removed };
        private int rot;
        private int rotState;
        private int flipState;
        private int flipAdvance;

        public int[] imageSource;
        /// <summary>
        /// Sprite-sheet x offset of each kind's first orientation, indexed by id, so id must be 0,
        /// 1 or 2.
        /// </summary>
        private int[] startPos = { 0, 156, 234 };

        /// <summary>
        /// Target y in pixels, row * tileGameSize; vel and acc drive moveTile's approach to it.
        /// </summary>
        private double c;
        private double vel = 0;
        private double acc = 1;

        public TileState tileState = TileState.active;


        public int Orient
        {
            get
            {
                return orient;
            }
        }
        public Tile(int id, int x, int y, int col, int row, int orient, bool newTile, bool immovable, Game controller)
        {
            this.game = controller;
            this.id = id;
            this.x = x;
            this.y = y;
            this.coords = new int[2];
            this.coords[0] = col;
            this.coords[1] = row;
            this.orient = orient;
            this.immovable = immovable;

            game = controller;
            // imageSource is the { x, y } of the frame in the sheet: the kind's offset plus one
            // tile width per orientation step, e.g. id 1 in orient 3 starts at 156 + 2 *
            // tileGameSize.
            this.imageSource = new int[2] { this.startPos[id] + ((this.orient - 1) * Game.tileGameSize), 0 };

            if (newTile)
            {
                this.dropIn();
            }
        }

        private void orientate(int newO, int dir)
        {
            this.tileState = Tile.TileState.flipping;
            // Only ids 0 and 1 switch sprite row for the flip: dir 0 takes row 0 and dir 1 the row
            // one tile further down the sheet.
            if (this.id < 2)
            {
                if (dir == 0)
                    this.imageSource[1] = 0;
                else
                    this.imageSource[1] = Game.tileGameSize;
            }

            this.orient = newO;
        }

        public void drop(int delta)
        {
            // A removed tile ignores drops; otherwise the row changes by delta and vel and acc
            // restart at 0, so the fall starts from rest.
            if (this.tileState != Tile.TileState.removed)
            {
                this.coords[1] += delta;
                this.c = this.coords[1] * Game.tileGameSize;
                this.vel = 0;
                this.acc = 0;
                this.tileState = Tile.TileState.moving;
            }
        }
        /// <summary>
        /// Unlike drop, this adds the tile to the game's moving list itself and keeps the row it
        /// was built with.
        /// </summary>
        private void dropIn()
        {
            this.game.moving.Add(this);
            this.c = this.coords[1] * Game.tileGameSize;
            this.vel = 0;
            this.acc = 0;
            this.tileState = Tile.TileState.moving;
        }

        public int[][] getLinkTiles()
        {
            //returns an array of tiles inputs and outputs
            int[][] tiles = new int[2][];
            // id 0 has four orientations and id 2 two; id 0 in orient 1 at (3, 2) links (4, 2) and
            // (3, 3). Other ids and orientations leave both entries null.
            switch (this.id)
            {
                case 0:
                    switch (this.orient)
                    {
                        case 1:
                            tiles[0] = new int[2] { this.coords[0] + 1, this.coords[1] };
                            tiles[1] = new int[2] { this.coords[0], this.coords[1] + 1 };
                            break;
                        case 2:
                            tiles[0] = new int[2] { this.coords[0] - 1, this.coords[1] };
                            tiles[1] = new int[2] { this.coords[0], this.coords[1] + 1 };
                            break;
                        case 3:
                            tiles[0] = new int[2] { this.coords[0], this.coords[1] - 1 };
                            tiles[1] = new int[2] { this.coords[0] + 1, this.coords[1] };
                            break;
                        case 4:
                            tiles[0] = new int[2] { this.coords[0] - 1, this.coords[1] };
                            tiles[1] = new int[2] { this.coords[0], this.coords[1] - 1 };
                            break;
                    }
                    break;
                case 2:
                    switch (this.orient)
                    {
                        case 1:
                            tiles[0] = new int[2] { this.coords[0], this.coords[1] - 1 };
                            tiles[1] = new int[2] { this.coords[0], this.coords[1] + 1 };
                            break;
                        case 2:
                            tiles[0] = new int[2] { this.coords[0] - 1, this.coords[1] };
                            tiles[1] = new int[2] { this.coords[0] + 1, this.coords[1] };
                            break;
                    }
                    break;
            }
            return tiles;
        }
        public void TileClick(int mx, int my)
        {
            int dir;
            int newOrient = 0;
            // The diagonals mx == my and mx + my == tileGameSize cut the tile into four triangles.
            // Each triangle sets dir, the rotate frame choice rot, and whether the flip runs
            // forward from frame 0 or backward from frame 3.
            if (mx > my)
            {
                if (mx + my > Game.tileGameSize)
                {
                    dir = 0;
                    this.rot = 0;
                    this.rotState = 0;
                    this.flipAdvance = 1;
                    this.flipState = 0;
                }
                else
                {
                    dir = 1;
                    this.rot = 1;
                    this.rotState = 0;
                    this.flipAdvance = 1;
                    this.flipState = 0;
                }
            }
            else
            {
                if (mx + my > Game.tileGameSize)
                {
                    dir = 1;
                    this.rot = 0;
                    this.rotState = 0;
                    this.flipAdvance = -1;
                    this.flipState = 3;
                }
                else
                {
                    dir = 0;
                    this.rot = 1;
                    this.rotState = 0;
                    this.flipAdvance = -1;
                    this.flipState = 3;
                }
            }

            // For id 0, dir 0 swaps orientations 1 and 2, and 3 and 4, while dir 1 swaps 1 and 3,
            // and 2 and 4. Other ids toggle 1 and 2, and any other orientation leaves newOrient at
            // 0.
            switch (this.id)
            {
                case 0:
                    switch (this.orient)
                    {
                        case 1:
                            newOrient = (dir == 0) ? 2 : 3;
                            break;
                        case 2:
                            newOrient = (dir == 0) ? 1 : 4;
                            break;
                        case 3:
                            newOrient = (dir == 0) ? 4 : 1;
                            break;
                        case 4:
                            newOrient = (dir == 0) ? 3 : 2;
                            break;
                    }
                    break;
                default:
                    switch (this.orient)
                    {
                        case 1:
                            newOrient = 2;
                            break;
                        case 2:
                            newOrient = 1;
                            break;
                    }
                    break;
            }
            this.orientate(newOrient, dir);
        }
        public void manageTile()
        {
            // Ids 0 and 1 show flip frame flipState, then step it. Forward runs show frames 0 to 4
            // and backward runs 3 down to -1, so both take five calls before the resting frame
            // returns as a new array.
            if (this.id < 2)
            {
                this.imageSource[0] = this.flipState * Game.tileGameSize;
                this.flipState += this.flipAdvance;
                if (this.flipState < -1 || this.flipState > 4)
                {
                    this.imageSource = new int[2] { this.startPos[this.id] + ((this.orient - 1) * Game.tileGameSize), 0 };
                    this.tileState = Tile.TileState.active;
                }
            }
            else
            {
                // Id 2 shows one in-between frame picked from the new orientation and rot, then
                // its resting frame on the second call, once rotState passes 1.
                switch (this.orient)
                {
                    case 1:
                        this.imageSource[0] = (this.rot == 0) ? 0 : Game.tileGameSize;
                        break;
                    case 2:
                        this.imageSource[0] = (this.rot == 0) ? Game.tileGameSize : 0;
                        break;
                }
                this.rotState++;
                if (this.rotState > 1)
                {
                    this.imageSource[0] = this.startPos[this.id] + ((this.orient - 1) * Game.tileGameSize);
                    this.tileState = Tile.TileState.active;
                }
            }
        }

        public bool moveTile()
        {
            bool dropped = false;
            oldY = this.y;
            // After a drop vel starts at 0 and acc grows by 1 each call, so the steps are 0, 1, 3,
            // 6, 10 pixels and so on until y would pass c.
            this.vel += this.acc;
            this.acc += 1;

            if (this.y < this.c)
            {
                if (this.y + this.vel < this.c)
                    this.y += (int)this.vel;
                else
                {
                    // The step that would overshoot snaps y to c but still returns false; the next
                    // call, finding y not below c, plays the drop sound and returns true.
                    this.y = (int)this.c;
                    // In mayhem an immovable tile landing on row 5 is unlocked: the flag clears,
                    // the locked count drops by one and the unlock sound plays if sound is on.
                    if (this.coords[1] == 5 && this.game.gameType == Game.GameType.mayhem && this.immovable)
                    {
                        this.immovable = false;
                        this.game.lockedCount--;
                        if (this.game.controller.GameSound)
                        {
                            this.game.Sound.PlaySfx(this.game.unlockSound);
                        }
                    }
                }
                
            }
            else
            {
                if (this.game.controller.GameSound)
                {
                    this.game.Sound.PlaySfx(this.game.dropSound);
                }
                dropped = true;
            }
            return dropped;
        }
    }
}
