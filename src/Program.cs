/*
 * Runs a console dungeon game: the player crosses a grid of rooms toward a goal room while enemies
 * close in. All state is static; Matrix holds the grid of Room objects, Map a copy of the room on
 * screen, and Player the position inside it. Main shows an intro, opens the menu and enters
 * Update, whose endless loop either animates fireworks or draws the game or menu and then blocks
 * in Input for one key. Leaving through a door calls LoadRoom, which copies that Room into Map and
 * redraws; Draw then moves enemies, calls Die on contact, or calls Win at the goal's centre.
 */
using System;
using System.Runtime.InteropServices;

namespace Game
{
    internal class Program
    {
        /// <summary>
        /// Window handle of this process's console, fetched once when the type initialises and
        /// passed to ShowWindow in Main to maximise the window.
        /// </summary>
        private static IntPtr ThisConsole = GetConsoleWindow();
        /// <summary>
        /// Show commands for the nCmdShow argument of the Win32 ShowWindow call; Main passes
        /// MAXIMIZE.
        /// </summary>
        private const int HIDE = 0;
        private const int MAXIMIZE = 3;
        private const int MINIMIZE = 6;
        private const int RESTORE = 9;


        /// <summary>
        /// Palettes for the menu title before any game has been played: StartMenue then takes index
        /// 3 of each, Green on DarkBlue. Once a game is in progress, the title uses the current
        /// room's Map palettes instead.
        /// </summary>
        public static object[] colorsLight = { ConsoleColor.White, ConsoleColor.Magenta, ConsoleColor.Yellow, ConsoleColor.Green, ConsoleColor.Cyan, ConsoleColor.Blue, ConsoleColor.Red };
        public static object[] colorsDark = { ConsoleColor.Black, ConsoleColor.DarkMagenta, ConsoleColor.DarkGreen, ConsoleColor.DarkBlue };


        [DllImport("kernel32.dll", ExactSpelling = true)] static extern IntPtr GetConsoleWindow();
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)] static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Shared settings for the fireworks shown after a win. The cutout is a screen rectangle,
        /// set in Win around the title and score box. Sparks and rockets are not drawn into it, and
        /// DrawFireworks leaves it unerased.
        /// </summary>
        public class Fireworks
        {
            public static int cutoutX = 0;
            public static int cutoutY = 0;
            public static int cutoutWidth = 0;
            public static int cutoutHeight = 0;
            public static bool cutout = false;
            /// <summary>
            /// Colours a firework picks from; Firework.color is an index into this array.
            /// </summary>
            public static object[] colors = { ConsoleColor.White, ConsoleColor.Magenta, ConsoleColor.Yellow, ConsoleColor.Green, ConsoleColor.Cyan, ConsoleColor.Blue, ConsoleColor.Red };
        }
        /// <summary>
        /// One rocket that climbs a row per Update from the bottom edge and bursts once it passes
        /// its burst row. It then grows a spark cloud until its radius passes 20, and starts over
        /// through Reset.
        /// </summary>
        public class Firework
        {
            public int positionX = 30;
            public int positionY = Console.WindowHeight - 1;
            /// <summary>
            /// A burst row, not a distance: Update explodes the rocket once positionY drops below
            /// this value.
            /// </summary>
            public int height = 10;
            /// <summary>
            /// Spark spread while exploded: sparks land up to 2 * radius columns and radius rows
            /// from the burst point, and radius / 5 picks their character.
            /// </summary>
            public int radius = 1, circle;
            /// <summary>
            /// Index into Fireworks.colors, drawn anew in Reset.
            /// </summary>
            public int color; 

            public bool exploded;

            /// <summary>
            /// The field initialisers are overwritten at once by Reset, which sets a random start
            /// column, burst row and colour.
            /// </summary>
            public Firework()
            {
                Reset();
            }

            /// <summary>
            /// Each firework restarts at the bottom edge, at a random column and burst height.
            /// </summary>
            public void Reset()
            {
                // Clearing exploded and setting radius back to 1 returns the firework to its
                // climbing phase at the new column.
                exploded = false;
                radius = 1;
                Random random = new Random();
                // Columns run from 10 to WindowWidth - 11 because Next excludes its upper bound,
                // so the rocket keeps clear of both side edges.
                positionX = random.Next(10, Console.WindowWidth - 10);
                positionY = Console.WindowHeight - 1;
                // The burst row is drawn from 10 to WindowHeight - 6. In a 50-row window the
                // rocket starts at row 49, and its burst centre is row height - 1, which falls
                // between rows 9 and 43.
                height = random.Next(10, Console.WindowHeight - 5);
                color = random.Next(0, Fireworks.colors.Length);
            }

            /// <summary>
            /// Sets the colour, then draws either ten random sparks around the burst point or the
            /// single rocket body at its current cell. Nothing is erased here; DrawFireworks blanks
            /// the screen outside the cutout before each round of updates.
            /// </summary>
            public void Draw()
            {
                Console.ForegroundColor = (ConsoleColor)Fireworks.colors[color];
                if (exploded)
                {
                    Random random = new Random();
                    // The character is chosen by radius / 5, which runs through indices 0..4 as the
                    // radius grows to 20; the last two are both ░. Update resets past 20.
                    char[] letters = "█▓▒░░".ToCharArray(0, 5);
                    for (int i = 0; i < 10; i++)
                    {
                        // Random.Next excludes its upper bound, so with radius 4 the offsets run
                        // -8..7 columns and -4..3 rows. Columns spread twice as far as rows.
                        int x = positionX + random.Next(-radius * 2, radius * 2);
                        int y = positionY + random.Next(-radius, radius);
                        // Sparks outside the window are skipped, and so are any that land on row 0
                        // or column 0.
                        if (x>0 && x<Console.WindowWidth && y>0 && y < Console.WindowHeight)
                        {
                            // A spark is drawn only if it lies outside the cutout. The test is
                            // inclusive, so a cutout of width 120 starting at column c also
                            // protects column c + 120.
                            if (x < Fireworks.cutoutX || x > Fireworks.cutoutX + Fireworks.cutoutWidth || y < Fireworks.cutoutY || y > Fireworks.cutoutY + Fireworks.cutoutHeight)
                            {
                                Console.SetCursorPosition(x, y);
                                Console.Write(letters[radius / 5]);
                            }
                        }
                    }
                }
                else
                {
                    // The rocket body ║ follows the same cutout test as the sparks.
                    if (positionX < Fireworks.cutoutX || positionX > Fireworks.cutoutX + Fireworks.cutoutWidth || positionY < Fireworks.cutoutY || positionY > Fireworks.cutoutY + Fireworks.cutoutHeight)
                    {
                        Console.SetCursorPosition(positionX, positionY);
                        Console.Write("║");
                    }
                }
            }
            /// <summary>
            /// Advances one frame and redraws. A rocket climbing from row 49 toward burst row 20 is
            /// drawn at 48, 47 and on down to 19. The next call sees 19 &lt; 20, sets exploded, and
            /// grows the radius to 2 in that same call instead of climbing.
            /// </summary>
            public void Update()
            {
                if (positionY < height)
                    exploded = true;

                if (!exploded)
                    positionY--;
                else
                    radius++;

                if (radius > 20)
                    Reset();

                Draw();
            }
        }


        /// <summary>
        /// The room grid, stored row by row, so the room at column x, row y sits at index y * width
        /// + x. Width and height count rooms, are kept equal, and the menu only allows the values
        /// 3, 5, 10, 15 or 20.
        /// </summary>
        private static class Matrix
        {
            /// <summary>
            /// 400 slots fit the largest 20 x 20 grid. CreateMatrix fills only the first width *
            /// height of them, and the loops here read only those.
            /// </summary>
            public static Room[] rooms = new Room[400];
            public static int width = 5;
            public static int height = 5;
            /// <summary>
            /// Both are indices into rooms. CreateMatrix draws them and keeps them different.
            /// </summary>
            public static int goalIndex = 0;
            public static int startIndex = 0;
        }
        /// <summary>
        /// Stored description of one grid cell: palette, doors, compass and enemy spawn cells.
        /// Setup fills it when the grid is built, and Load copies it into Map each time the player
        /// enters.
        /// </summary>
        public class Room
        {

            /// <summary>
            /// Indices into Map.colorsLight and Map.colorsDark. The same pair colours the room
            /// itself and its square on the overview map.
            /// </summary>
            public int colorLight;
            public int colorDark;

            /// <summary>
            /// Doors start open on every side. Setup shuts those that face the grid's outer edge,
            /// so an open door always leads to an existing room.
            /// </summary>
            public bool doorTop = true;
            public bool doorBottom = true;
            public bool doorLeft = true;
            public bool doorRight = true;
            /// <summary>
            /// Grid coordinates of the room, counted in rooms, not screen columns.
            /// </summary>
            public int positionX;
            public int positionY;
            /// <summary>
            /// Enemy spawn cells inside the room. Only the first enemyAmount entries are used;
            /// enemyAmount is below maxEnemies, which the menu caps at 50, so 50 slots are enough.
            /// Enemies never write back to these, so they reappear here each time the room is
            /// entered.
            /// </summary>
            public int[] enemyPositionsX = new int[50];
            public int[] enemyPositionsY = new int[50];

            /// <summary>
            /// Set by Load. Visited rooms count toward the total scored in Win and are revealed on
            /// the overview map.
            /// </summary>
            public bool visited;
            public int enemyAmount;

            /// <summary>
            /// When set, DrawMap lights the door frames toward the goal while the player is in this
            /// room.
            /// </summary>
            public bool compass;
            public Room(int x, int y)
            {
                positionX = x;
                positionY = y;
            }

            /// <summary>
            /// Fills the room's random content. It reads Matrix.width, Matrix.height and the Map
            /// dungeon size, so those must be final before it runs, as they are when CreateMatrix
            /// calls it.
            /// </summary>
            public void Setup()
            {
                Random random = new Random();
                colorLight = random.Next(0, Map.colorsLight.Length);
                colorDark = random.Next(0, Map.colorsDark.Length);
                if (positionX == 0)
                    doorLeft = false;
                if (positionY == 0)
                    doorTop = false;
                if (positionX == Matrix.width - 1)
                    doorRight = false;
                if (positionY == Matrix.height - 1)
                    doorBottom = false;
                // Next excludes its upper bound, so a room gets 0 to maxEnemies - 1 enemies; with
                // the default of 20, at most 19.
                enemyAmount = random.Next(0,maxEnemies);
                for (int i = 0; i < enemyAmount; i++)
                {
                    // Spawn cells keep a margin from the walls. For rooms of 10 cells or more the
                    // range is 4 to size - 5, so a 20-cell room uses columns and rows 4 to 15.
                    // Smaller sizes use 1 to size - 2.
                    if (Map.dungeonWidth < 10)
                        enemyPositionsX[i] = random.Next(1, Map.dungeonWidth-1);
                    else
                        enemyPositionsX[i] = random.Next(4, Map.dungeonWidth-4);
                    if (Map.dungeonHeight < 10)
                        enemyPositionsY[i] = random.Next(1, Map.dungeonHeight-1);
                    else
                        enemyPositionsY[i] = random.Next(4, Map.dungeonHeight-4);
                }
                // The compass appears with odds of 1 in compassProbability, because Next(0, n) ==
                // 1 hits one value out of n. The menu keeps n between 2 and 32.
                if (random.Next(0, compassProbability)==1 && alowCompass)
                    compass = true;
            }

            /// <summary>
            /// Makes this room the current one. It copies palette, doors, position and compass into
            /// Map, rebuilds the enemies from the stored spawn cells, marks the room visited and
            /// redraws the frame. DrawMap reads the Map fields, so the copying has to come first.
            /// </summary>
            public void Load()
            {
                Map.colorLight = colorLight;
                Map.colorDark = colorDark;

                Map.doorTop = doorTop;
                Map.doorBottom = doorBottom;
                Map.doorLeft = doorLeft;
                Map.doorRight = doorRight;
                Map.roomPositionX = positionX;
                Map.roomPositionY = positionY;
                Map.compass = compass;

                visited = true;

                // New Enemy objects are made on each entry and overwrite the first enemyAmount
                // slots. Map.enemyAmount bounds the later loops, so any objects left past that
                // count from an earlier room are ignored.
                for (int i = 0; i < enemyAmount; i++)
                {
                    Map.enemies[i] = new Enemy(enemyPositionsX[i], enemyPositionsY[i]);
                }
                Map.enemyAmount = enemyAmount;

                DrawMap();
            }
        }

        /// <summary>
        /// A chaser in the current room, positioned in cells. It steps toward the player on some of
        /// the player's moves, as set by enemyCicle, and kills on contact.
        /// </summary>
        public class Enemy
        {
            public int positionX;
            public int positionY;
            /// <summary>
            /// Number of player moves this enemy has seen. It is compared with enemyCicle to decide
            /// when the enemy steps and when it flashes.
            /// </summary>
            public int circle;
            public Enemy(int x, int y)
            {
                positionX = x;
                positionY = y;
                if(Player.positionX == positionX && Player.positionY == positionY)
                {
                    if (Player.positionX > positionX)
                        positionX-=2;
                    if (Player.positionX < positionX)
                        positionX+=2;
                    if (Player.positionY > positionY)
                        positionY-=2;
                    if (Player.positionY < positionY)
                        positionY+=2;
                }
            }

            /// <summary>
            /// Draws the enemy as a two-column tile, red on dark red. The screen column is
            /// positionX * 2 + Map.screenX because each cell is two columns wide. The ▀▄ or ▄▀
            /// pattern is chosen by the parity of x + y, which gives a checkered look.
            /// </summary>
            public void Draw()
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.BackgroundColor = ConsoleColor.DarkRed;
                // A bright red background marks the move before a step: with enemyCicle 3, the
                // enemy flashes at circle 3 and Update steps it at circle 4. With enemyCicle 1 the
                // enemy steps on every move and never flashes.
                if (circle % enemyCicle == 0 && enemyCicle != 1)
                    Console.BackgroundColor = ConsoleColor.Red;
                Console.SetCursorPosition(positionX * 2 + Map.screenX, positionY + Map.screenY);
                if ((positionX + positionY) % 2 == 1)
                    Console.Write("▀▄");
                else
                    Console.Write("▄▀");
            }

            /// <summary>
            /// Called once per player move. It steps one cell on each axis toward the player,
            /// comparing x and y separately, so diagonal steps happen.
            /// </summary>
            public void Update()
            {
                circle++;
                // With enemyCicle 3 the enemy steps when circle is 1, 4, 7 and so on: on the first
                // move after entering the room and on every third move after that. With enemyCicle
                // 1, circle % 1 is always 0, hence the separate == 1 test.
                if (circle % enemyCicle == 1 || enemyCicle == 1)
                {
                    if (Player.positionX > positionX)
                        positionX++;
                    if (Player.positionX < positionX)
                        positionX--;
                    if (Player.positionY > positionY)
                        positionY++;
                    if (Player.positionY < positionY)
                        positionY--;
                }
            }

            /// <summary>
            /// Draw calls this only after every enemy has moved, and only while the player is
            /// alive. A contact therefore calls Die once, even when several enemies share the
            /// player's cell.
            /// </summary>
            public void CheckPlayerCollision()
            {
                if (Player.positionX == positionX && Player.positionY == positionY)
                    Die();

            }
        }

        /// <summary>
        /// State of the room on screen, copied in by Room.Load and read by the drawing and movement
        /// routines. Sizes are in cells; each cell is two screen columns wide and one row tall.
        /// </summary>
        private static class Map
        {
            public static bool doorTop = true;
            public static bool doorBottom = true;
            public static bool doorLeft = true;
            public static bool doorRight = true;
            /// <summary>
            /// Room interior size in cells, changed from the menu in steps of 5 between 10 and 30.
            /// Each door gap is six cells centred at size / 2, and the goal tile covers cells size
            /// / 2 - 1 and size / 2.
            /// </summary>
            public static int dungeonWidth = 20;
            public static int dungeonHeight = 20;
            /// <summary>
            /// Screen column and row of the interior's top-left cell, set in DrawMap so that the
            /// room is centred.
            /// </summary>
            public static int screenX = 0;
            public static int screenY = 0;
            /// <summary>
            /// Six light and four dark colours. Room.Setup picks an index into each and stores it
            /// as colorLight and colorDark.
            /// </summary>
            public static object[] colorsLight = { ConsoleColor.White, ConsoleColor.Magenta, ConsoleColor.Yellow, ConsoleColor.Green, ConsoleColor.Cyan, ConsoleColor.Blue };
            public static object[] colorsDark = { ConsoleColor.DarkMagenta, ConsoleColor.DarkGreen, ConsoleColor.DarkCyan, ConsoleColor.DarkBlue };

            public static int colorLight = 0;
            public static int colorDark = 0;
            public static int roomPositionX = 0;
            public static int roomPositionY = 0;
            /// <summary>
            /// Index of the current room in Matrix.rooms, set by LoadRoom and compared with
            /// Matrix.goalIndex.
            /// </summary>
            public static int roomIndex = 0; 
            /// <summary>
            /// Start allocates 100 fresh slots each game, and a room holds fewer than 50 enemies.
            /// </summary>
            public static Enemy[] enemies = new Enemy[100];
            public static int enemyAmount = 0;

            public static bool compass = false;

        }

        /// <summary>
        /// alowGameInput gates the WASD movement keys, alowInput gates all key handling, and
        /// enableGameDraw gates Draw. Die and Win switch all three off, and StartMenue switches off
        /// the first and the last. Start switches all three back on; ExitMenue restores movement
        /// and drawing.
        /// </summary>
        public static bool alowGameInput = false;
        public static bool alowInput = true;
        public static bool enableGameDraw = false;
        /// <summary>
        /// Input lock measured in DateTimeOffset ticks of 100 ns. Update sets alowInput again once
        /// the current time passes start + time; 5,000,000 ticks is half a second.
        /// </summary>
        public static long inputCooldownTime = 0;
        public static long inputCooldownTimeStart = 0;

        /// <summary>
        /// Exclusive upper bound on enemies per room. The menu moves it in steps of 5 between 5 and
        /// 50.
        /// </summary>
        public static int maxEnemies = 20;

        /// <summary>
        /// True while a game exists that CONTINUE can return to. Start sets it, and Win and
        /// CreateFireworks clear it.
        /// </summary>
        public static bool played = false;
        /// <summary>
        /// Selects the shaded frame and door gradients in DrawMap, the raised letters in Write and
        /// the goal rings in Clear.
        /// </summary>
        public static bool fancyGraphics = true;
        public static bool showMap = true;
        /// <summary>
        /// Player moves per enemy step, from 1 to 5. The menu shows it as speed 6 - enemyCicle, so
        /// the default 3 reads as 3 and a value of 1 reads as 5.
        /// </summary>
        public static int enemyCicle = 3;
        /// <summary>
        /// Loop pass counter; its parity flips the goal tile pattern in Clear.
        /// </summary>
        public static long cicle = 0;
        /// <summary>
        /// A room gets a compass with odds of 1 in compassProbability while alowCompass is set. The
        /// menu steps the value by 3.
        /// </summary>
        public static bool alowCompass = true;
        public static int compassProbability = 8;
        public static bool alwaysShowAllRooms = false;
        /// <summary>
        /// Player moves, counted in Draw. Room changes and blocked steps are not counted because
        /// they leave playerMoved false.
        /// </summary>
        public static long moves = 0;
        public static bool playerMoved = false;

        /// <summary>
        /// Fireworks mode: while drawFireworks is set, Update only animates and reads no keys. The
        /// mode lasts until fireworksLiveTime ticks after fireworksStartTime.
        /// </summary>
        public static bool drawFireworks = false;
        public static long fireworksStartTime = 0;
        public static long fireworksLiveTime = 0;
        /// <summary>
        /// 400 slots, of which CreateFireworks fills the first 10 and DrawFireworks updates only
        /// those.
        /// </summary>
        public static Firework[] fireworks = new Firework[400];




        /// <summary>
        /// Menu state. cursorPosition selects one of optionsAmount rows: 0 is NEW GAME, 1 is
        /// CONTINUE, and 2 to 9 are the settings. changed records any setting edit since the menu
        /// opened, which disables CONTINUE.
        /// </summary>
        private static class Menue
        {
            public static bool active = false;
            public static int cursorPosition = 3;
            public static int optionsAmount = 10;
            public static bool changed = false;
        }
        /// <summary>
        /// The player's cell in the current room, plus the alive and victory flags. Input checks
        /// these flags to decide what the next key does after a death or a win.
        /// </summary>
        private static class Player
        {
            public static int positionX;
            public static int positionY;
            public static bool alive;
            public static bool victory = false;
        }
        /// <summary>
        /// Enlarges and maximises the window, shows the intro and waits for a key. It then opens
        /// the menu and hands control to Update, which never returns.
        /// </summary>
        public static void Main(string[] args)
        {
            Console.Title = "DUNGEON ESCAPE by ObbeNia";
            Console.CursorVisible = false;
            Console.SetWindowSize(Console.LargestWindowWidth, Console.LargestWindowHeight);
            ShowWindow(ThisConsole, MAXIMIZE);

            
            Console.WriteLine("Welcome to Dungeon Escape by ObbeNia.");
            Console.WriteLine("Reach the chamber containing the goalpost, lights will lead the way.");
            Console.WriteLine("Move using WASD, enemies move when you do.");
            Console.WriteLine("Please make sure the window is in fullscreen mode.");
            Console.WriteLine("Press enter to continue.");
            Console.ReadKey();


            // A 1000 x 1000 buffer is set here and again in Draw and Update. The many
            // MoveBufferArea calls that target column 1000, past the buffer's last column, are
            // used to fill their source rectangle with a character and colours.
            Console.SetBufferSize(1000, 1000);

            StartMenue();

            Update();
        }

        /// <summary>
        /// Begins a new game: resets the score, player and enemy slots, builds a new grid and loads
        /// the start room. The player is placed before LoadRoom because the Enemy constructor reads
        /// Player.positionX and positionY.
        /// </summary>
        public static void Start()
        {
            Player.victory = false;
            moves = 0;
            Console.BackgroundColor = ConsoleColor.Black;
            Console.ForegroundColor = ConsoleColor.Black;
            Menue.active = false;
            Console.Clear();
            Player.alive = true;
            // A fresh array drops the enemy objects of the previous game.
            Map.enemies = new Enemy[100];
            Player.positionX = 0;
            Player.positionY = 0;
            CreateMatrix();
            LoadRoom(Matrix.rooms[Matrix.startIndex].positionX, Matrix.rooms[Matrix.startIndex].positionY);

            // LoadRoom has just set alowInput false with a half-second lock. Setting it true here
            // lifts that lock, so the first key of a new game is handled.
            alowGameInput = true;
            alowInput = true;
            enableGameDraw = true;
            played = true;
        }

        /// <summary>
        /// Ends the run: turns off drawing and all input, shows the game-over text and a summary
        /// line, and locks keys for half a second. Because Player.alive is false, Input then calls
        /// Start on a later key.
        /// </summary>
        public static void Die()
        {
            alowGameInput = false;
            enableGameDraw = false;
            alowInput = false;
            Player.alive = false;

            Console.BackgroundColor = ConsoleColor.Black;
            Console.Clear();
            Write("game over", true, false, Console.WindowWidth / 2 - 27 * 3, Console.WindowHeight / 2 - 6, 12, 12, 6, (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);
            // The distance is counted in rooms as |dx| + |dy| between the goal and the current
            // room. From room 1, 2 to a goal at 4, 0 that is 3 + 2 = 5.
            string message = "You died " + (Math.Abs(Matrix.rooms[Matrix.goalIndex].positionX - Map.roomPositionX) + Math.Abs(Matrix.rooms[Matrix.goalIndex].positionY - Map.roomPositionY)) + " rooms away from the goal after making " + moves + " moves.";

            Console.ForegroundColor = ConsoleColor.White;
            Console.SetCursorPosition(Console.WindowWidth / 2 - message.Length / 2, Console.WindowHeight / 2 + 10);
            Console.WriteLine(message);

            // alowInput stays false until Update sees that the half second has passed. A key read
            // before that point is discarded.
            inputCooldownTimeStart = DateTimeOffset.Now.Ticks;
            inputCooldownTime = 5000000;
        }

        /// <summary>
        /// Win disables play and input, shows the score and starts the fireworks. Input is reopened
        /// once they are over; the next key then returns to the menu.
        /// </summary>
        public static void Win()
        {
            Player.victory = true;
            played = false;
            alowGameInput = false;
            alowInput = false;
            enableGameDraw = false;

            Console.BackgroundColor = ConsoleColor.Black;
            Console.Clear();
            Write("victory", true, false, Console.WindowWidth / 2 - 63, Console.WindowHeight / 2 - 6, 12, 12, 6, (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);

            // Counts the rooms entered this game. The start and goal rooms have both been loaded,
            // so the count is at least 2 and the division by it below cannot divide by zero.
            int visetedRooms = 0;
            float points = 0, roomPoints, distance, diff, movePoints, movePointsRange;
            for (int i = 0; i < Matrix.width * Matrix.height; i++)
            {
                if (Matrix.rooms[i].visited)
                    visetedRooms++;
            }

            // Shortest possible path in rooms, as |dx| + |dy| from start to goal.
            distance = Math.Abs(Matrix.rooms[Matrix.goalIndex].positionX - Matrix.rooms[Matrix.startIndex].positionX) + Math.Abs(Matrix.rooms[Matrix.goalIndex].positionY - Matrix.rooms[Matrix.startIndex].positionY);
            // Rooms visited beyond the start and that shortest path. With distance 4 and 7 rooms
            // visited, diff is 7 - 1 - 4 = 2.
            diff = visetedRooms - 1 - distance;
            // Because diff is a float, the division happens in floating point. On a 5 x 5 grid
            // with diff 2: (25 - 2) / 25 * 100 = 92.
            roomPoints = (Matrix.width * Matrix.height - diff) / (Matrix.width * Matrix.height) * 100;
            // moves is a long and visetedRooms an int, so this is integer division before the
            // result is stored as a float: 100 moves over 7 rooms gives 14, not 14.29.
            movePoints = moves / visetedRooms;
            // Scores moves per room against the cell count of a room. On 20 x 20 rooms, 14 moves
            // per room gives (400 - 14) / 400 * 100 = 96.5.
            movePointsRange = (Map.dungeonWidth * Map.dungeonHeight - movePoints) / (Map.dungeonWidth * Map.dungeonHeight) * 100;
            // The final score is the mean of the two; 92 and 96.5 give 94.25.
            points = (roomPoints + movePointsRange)/2;
            int x = Console.WindowWidth / 2 - 25;
            // Draws the score box. Four 50-column rules run at rows +11, +14, +17 and +19 below
            // the window centre, and two sides from +11 to +19, each made by a column-1000 fill.
            // Corner and tee characters are then written over the line ends.
            Console.MoveBufferArea(x, Console.WindowHeight/2 + 11, 50, 1, 1000, 0, '═', ConsoleColor.White, ConsoleColor.Black);
            Console.MoveBufferArea(x, Console.WindowHeight / 2 + 14, 50, 1, 1000, 0, '═', ConsoleColor.White, ConsoleColor.Black);
            Console.MoveBufferArea(x, Console.WindowHeight / 2 + 17, 50, 1, 1000, 0, '═', ConsoleColor.White, ConsoleColor.Black);
            Console.MoveBufferArea(x, Console.WindowHeight / 2 + 19, 50, 1, 1000, 0, '═', ConsoleColor.White, ConsoleColor.Black);
            Console.MoveBufferArea(x, Console.WindowHeight / 2 + 11, 1, 9, 1000, 0, '║', ConsoleColor.White, ConsoleColor.Black);
            Console.MoveBufferArea(x+50, Console.WindowHeight / 2 + 11, 1, 9, 1000, 0, '║', ConsoleColor.White, ConsoleColor.Black);
            Console.SetCursorPosition(x, Console.WindowHeight / 2 + 11);
            Console.Write("╔");
            Console.SetCursorPosition(x, Console.WindowHeight / 2 + 14);
            Console.Write("╠");
            Console.SetCursorPosition(x, Console.WindowHeight / 2 + 17);
            Console.Write("╠");
            Console.SetCursorPosition(x, Console.WindowHeight / 2 + 19);
            Console.Write("╚");
            Console.SetCursorPosition(x + 50, Console.WindowHeight / 2 + 11);
            Console.Write("╗");
            Console.SetCursorPosition(x + 50, Console.WindowHeight / 2 + 14);
            Console.Write("╣");
            Console.SetCursorPosition(x + 50, Console.WindowHeight / 2 + 17);
            Console.Write("╣");
            Console.SetCursorPosition(x + 50, Console.WindowHeight / 2 + 19);
            Console.Write("╝");
            // Rows +12 and +13 hold the raw counts, rows +15 and +16 the two partial scores, and
            // row +18 the total.
            Console.SetCursorPosition(x+2, Console.WindowHeight / 2 + 12);
            Console.WriteLine("Moves\t\t\t {0}", moves);
            Console.SetCursorPosition(x+2, Console.WindowHeight / 2 + 13);
            Console.WriteLine("Viseted Rooms\t\t {0}", visetedRooms);
            Console.SetCursorPosition(x+2, Console.WindowHeight / 2 + 15);
            Console.WriteLine("Move Points\t\t {0}", movePointsRange);
            Console.SetCursorPosition(x+2, Console.WindowHeight / 2 + 16);
            Console.WriteLine("Room Points\t\t {0}", roomPoints);
            Console.SetCursorPosition(x+2, Console.WindowHeight / 2 + 18);
            Console.WriteLine("Points\t\t\t {0}", points);
            Console.SetCursorPosition(0, 1);

            // The half-second lock is shorter than the three seconds of fireworks, so input is
            // already free when Update leaves fireworks mode.
            inputCooldownTimeStart = DateTimeOffset.Now.Ticks;
            inputCooldownTime = 5000000;

            // The cutout covers the title and the score box. The title is seven 18-column letter
            // slots, less the final 6-column gap, so 120 columns from WindowWidth / 2 - 63.
            // Vertically the cutout runs from 6 rows above the centre down through the score box
            // at +19.
            Fireworks.cutout = true;
            Fireworks.cutoutX = Console.WindowWidth / 2 - 63;
            Fireworks.cutoutY = Console.WindowHeight / 2 - 6;
            Fireworks.cutoutWidth = 120;
            Fireworks.cutoutHeight = 26;
            fireworksStartTime = DateTimeOffset.Now.Ticks;
            // 30,000,000 ticks is three seconds of fireworks.
            fireworksLiveTime = 30000000;
            CreateFireworks();
        }

        /// <summary>
        /// Enters fireworks mode. It disables game drawing and input, clears played so CONTINUE is
        /// unavailable, and creates the 10 rockets that DrawFireworks updates.
        /// </summary>
        public static void CreateFireworks()
        {
            drawFireworks = true;
            played = false;
            alowGameInput = false;
            enableGameDraw = false;
            alowInput = false;
            Console.BackgroundColor = ConsoleColor.Black;
            for (int i = 0; i < 10; i++)
            {
                fireworks[i] = new Firework();
            }
        }

        /// <summary>
        /// Draws one fireworks frame: blanks the screen outside the cutout, advances and redraws
        /// each of the 10 rockets, then sleeps 5 ms. Update calls it on every pass until the
        /// lifetime ends.
        /// </summary>
        public static void DrawFireworks()
        {
            Console.CursorVisible = false;
            // The four fills cover the bands above, below, left of and right of the cutout. This
            // erases the previous frame's sparks but leaves the title and score box in place.
            Console.MoveBufferArea(0, 0, Console.WindowWidth, Fireworks.cutoutY, 1000, 0, ' ', ConsoleColor.Black, ConsoleColor.Black);
            Console.MoveBufferArea(0, Fireworks.cutoutY + Fireworks.cutoutHeight, Console.WindowWidth, Console.WindowHeight - (Fireworks.cutoutY + Fireworks.cutoutHeight), 1000, 0, ' ', ConsoleColor.Black, ConsoleColor.Black);
            Console.MoveBufferArea(0, Fireworks.cutoutY, Fireworks.cutoutX, Fireworks.cutoutHeight, 1000, 0, ' ', ConsoleColor.Black, ConsoleColor.Black);
            Console.MoveBufferArea(Fireworks.cutoutX + Fireworks.cutoutWidth, Fireworks.cutoutY, Console.WindowWidth-(Fireworks.cutoutX + Fireworks.cutoutWidth), Fireworks.cutoutHeight, 1000, 0, ' ', ConsoleColor.Black, ConsoleColor.Black);
            for(int i = 0;i < 10; i++)
            {
                fireworks[i].Update();
            }

            System.Threading.Thread.Sleep(5);
        }

        /// <summary>
        /// Writes text in large block letters, one leterWidth x leterHeight slot per character,
        /// placed leterWidth + leterSpacing apart; with 12, 12 and 6, each character advances 18
        /// columns. WriteLetter draws each glyph. Raised mode with fancyGraphics stacks four shaded
        /// copies, and slow adds a 50 ms pause after each copy.
        /// </summary>
        public static void Write(string text, bool raised, bool slow, int startX, int startY, int leterWidth, int leterHeight, int leterSpacing, ConsoleColor foregroundColor, ConsoleColor backgroundColor)
        {
            char[] letters = "░▒▓█".ToCharArray(0, 4);
            for (int o = 0; o < text.Length; o++)
            {
                
                // Blanks the character's slot by moving its contents out to column 1000 before the
                // glyph is drawn.
                Console.MoveBufferArea((leterWidth + leterSpacing) * o + startX, startY, leterWidth, leterHeight, 1000, 0);
                // The raised style draws the glyph four times, moving up one row each pass from ░
                // to █, so the solid copy ends on top, at startY.
                if (raised&&fancyGraphics)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        WriteLetter(text[o], (leterWidth + leterSpacing) * o + startX, startY + (3-i), leterWidth, leterHeight, letters[i], foregroundColor, backgroundColor);
                        if (slow)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    }
                }
                else
                {
                    WriteLetter(text[o], (leterWidth + leterSpacing) * o + startX, startY, leterWidth, leterHeight, '█', foregroundColor, backgroundColor);
                }
            }
            
        }

        /// <summary>
        /// Draws one character as filled rectangles, using column-1000 moves as fills. Proportions
        /// follow the slot: bars are leterHeight / 8 rows tall and stems leterWidth / 4 columns
        /// wide. A 12 x 12 'e', for example, is a stem at columns 0-2 with full-width one-row bars
        /// at rows 0, 6 and 11.
        /// </summary>
        public static void WriteLetter(char leter, int startX, int startY, int leterWidth, int leterHeight, char fill, ConsoleColor foregroundColor, ConsoleColor backgroundColor)
        {
            switch (leter)
            {
                // 'a' is a box open at the bottom: a top bar, both stems and a middle bar at
                // leterHeight / 2.
                case 'a':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight / 2, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                // This case, like several others below, writes the plain character once at the
                // slot's corner instead of building a block glyph.
                case 'b':
                    Console.SetCursorPosition(startX, startY);
                    Console.WriteLine("b");
                    break;
                case 'c':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'd':
                    Console.MoveBufferArea(startX, startY, leterWidth - leterWidth / 4, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth - leterWidth / 4, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY + leterHeight / 8, leterWidth / 4, leterHeight - (leterHeight / 8) * 2, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'e':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight / 2, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'f':
                    Console.SetCursorPosition(startX, startY);
                    Console.WriteLine("f");
                    break;
                case 'g':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY + leterHeight / 2, leterWidth / 4, leterHeight / 2, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'h':
                    Console.SetCursorPosition(startX, startY);
                    Console.WriteLine("h");
                    break;
                case 'i':
                    Console.MoveBufferArea(startX + leterWidth / 4, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'j':
                    Console.MoveBufferArea(startX + leterWidth / 4, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth / 4, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'k':
                    Console.SetCursorPosition(startX, startY);
                    Console.WriteLine("k");
                    break;
                case 'l':
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                // The notch of 'm' is a block leterWidth / 6 wide, placed near leterWidth / 2. At
                // width 12 it covers columns 5-6 and rows 1-3.
                case 'm':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth / 2 - leterWidth / 12, startY + leterHeight / 8, leterWidth / 6, leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);

                    break;
                // The diagonal of 'n' is two quarter-width steps. At 12 x 12 these are columns 3-5
                // on row 1 and columns 6-8 on row 2, joining the left stem to the right one.
                case 'n':
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth / 4, startY + leterHeight / 8, leterWidth / 4, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth / 2, startY + leterHeight / 8 * 2, leterWidth / 4, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'o':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'p':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight / 2, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight / 2, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'q':
                    Console.SetCursorPosition(startX, startY);
                    Console.WriteLine("q");
                    break;
                // 'r' is drawn like 'p', plus a leg of two quarter-size blocks stepping down and
                // right. At 12 x 12 these cover columns 6-8, rows 6-8 and columns 9-11, rows 9-11.
                case 'r':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight / 2, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight / 2, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth / 2, startY + leterHeight / 2, leterWidth / 4, leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY + leterHeight - leterHeight / 4, leterWidth / 4, leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 's':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight / 2, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY + leterHeight / 2, leterWidth / 4, leterHeight / 2, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight / 2, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 't':
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth / 2 - leterWidth / 8, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'u':
                    Console.MoveBufferArea(startX, startY + leterHeight - leterHeight / 8, leterWidth, leterHeight / 8, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'v':
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight - leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight - leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth / 4, startY + leterHeight - leterHeight / 4, leterWidth / 2, leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'w':
                    Console.SetCursorPosition(startX, startY);
                    Console.WriteLine("w");
                    break;
                case 'x':
                    Console.SetCursorPosition(startX, startY);
                    Console.WriteLine("x");
                    break;
                // 'y' has two top arms, two inner pieces leterWidth / 6 wide one quarter lower,
                // and a centre stem from half height down. At 12 x 12 the stem covers columns 5-6,
                // rows 6-11.
                case 'y':
                    Console.MoveBufferArea(startX, startY, leterWidth / 4, leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4, startY, leterWidth / 4, leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth / 4, startY + leterHeight / 4, leterWidth / 6, leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth - leterWidth / 4 - leterWidth / 6, startY + leterHeight / 4, leterWidth / 6, leterHeight / 4, 1000, 0, fill, foregroundColor, backgroundColor);
                    Console.MoveBufferArea(startX + leterWidth / 2 - leterWidth / 8, startY + leterHeight / 4 * 2, leterWidth / 6, leterHeight / 2, 1000, 0, fill, foregroundColor, backgroundColor);
                    break;
                case 'z':
                    Console.SetCursorPosition(startX, startY);
                    Console.WriteLine("z");
                    break;
                case ' ':
                    break;
                // Any other character becomes a solid block in the current room's palette, not in
                // the colours passed in.
                default:
                    Console.MoveBufferArea(startX, startY, leterWidth, leterHeight, 1000, 0, fill, (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);
                    break;

            }
        }

        /// <summary>
        /// Opens the menu: stops game drawing and movement, clears the screen and draws the title.
        /// The cursor starts on NEW GAME, or on CONTINUE when a game is in progress. Update then
        /// redraws the option list on each pass.
        /// </summary>
        public static void StartMenue()
        {
            Player.victory = false;
            Menue.changed = false;
            Console.BackgroundColor = ConsoleColor.Black;
            Console.ForegroundColor = ConsoleColor.Black;
            Menue.active = true;
            Menue.cursorPosition = 0;
            enableGameDraw = false;
            alowGameInput = false;
            Console.Clear();
            // With a game in progress, the title takes the current room's colours; otherwise it
            // uses the fixed green on dark blue.
            if (played)
            {
                Write("dungeon", true, false, 2, 2, 12, 12, 6, (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);
                Write("escape", true, false, 2, 17, 12, 12, 6, (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);
                Menue.cursorPosition = 1;
            }
            else
            {
                Write("dungeon", true, false, 2, 2, 12, 12, 6, (ConsoleColor)colorsLight[3], (ConsoleColor)colorsDark[3]);
                Write("escape", true, false, 2, 17, 12, 12, 6, (ConsoleColor)colorsLight[3], (ConsoleColor)colorsDark[3]);
            }


            // The byline colour also comes from the current room palette. Before any game,
            // Map.colorLight is 0, which is White.
            Console.ForegroundColor = (ConsoleColor)Map.colorsLight[Map.colorLight];

            Console.SetCursorPosition(106, 31);
            Console.WriteLine("by ObbeNia");
        }

        /// <summary>
        /// Resumes a game from the menu by redrawing the current room and re-enabling drawing and
        /// movement. With no game in progress it starts a new one instead. alowInput is left
        /// unchanged.
        /// </summary>
        public static void ExitMenue()
        {
            if (!played)
            {
                Start();
                return;
            }
                
            Menue.active = false;
            Menue.cursorPosition = 0;
            Console.BackgroundColor = ConsoleColor.Black;
            Console.ForegroundColor = ConsoleColor.Black;
            Menue.active = false;
            Console.Clear();
            Player.alive = true;
            DrawMap();
            enableGameDraw = true;
            alowGameInput = true;
        }

        /// <summary>
        /// Draws the option list from row 35 after clearing a 50 x 30 area. The selected row gets a
        /// 40-column white bar with black text; the other rows are white on black.
        /// </summary>
        public static void DrawMenue()
        {
            Console.MoveBufferArea(9, 35, 50, 30, 1000, 0, ' ', ConsoleColor.Black, ConsoleColor.Black);

            Console.SetCursorPosition(10, 35);
            if (Menue.cursorPosition == 0)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 35, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("NEW GAME");


            Console.SetCursorPosition(10, 36);
            if (Menue.cursorPosition == 1)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 36, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
                // CONTINUE is greyed, whether as a bar or as text, when settings have changed or
                // no game exists. This matches the test in MenueEnter, which ignores Enter in that
                // case.
                if(Menue.changed || !played)
                {
                    Console.BackgroundColor = ConsoleColor.DarkGray;
                    Console.ForegroundColor = ConsoleColor.Black;
                    Console.MoveBufferArea(9, 36, 40, 1, 1000, 0, ' ', ConsoleColor.Gray, ConsoleColor.DarkGray);
                }
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
                if (Menue.changed || !played)
                {
                    Console.BackgroundColor = ConsoleColor.Black;
                    Console.ForegroundColor = ConsoleColor.DarkGray;
                }
                    
            }
            Console.WriteLine("CONTINUE");

            // The settings rows start at row 40, so cursor position k, for k from 2 to 9, is drawn
            // on row 38 + k.
            Console.SetCursorPosition(10, 40);
            if (Menue.cursorPosition == 2)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 40, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("Mapsize\t\t\t{0}x{1}", Matrix.width, Matrix.height);

            Console.SetCursorPosition(10, 41);
            if (Menue.cursorPosition == 3)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 41, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("Roomsize\t\t\t{0}x{1}", Map.dungeonWidth, Map.dungeonHeight);

            Console.SetCursorPosition(10, 42);
            if (Menue.cursorPosition == 4)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 42, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("Max Enemies\t\t\t{0}", maxEnemies);

            Console.SetCursorPosition(10, 43);
            if (Menue.cursorPosition == 5)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 43, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("Enemy Speed\t\t\t{0}", 6 - enemyCicle);

            Console.SetCursorPosition(10, 44);
            if (Menue.cursorPosition == 6)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 44, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            // Shows the odds as 1/n, or as off once a raise past 30 has disabled the compass.
            string alowCompassString = "1/" + compassProbability;
            if (!alowCompass)
                alowCompassString = "off";
            Console.WriteLine("Compass Probability\t\t{0}", alowCompassString);

            Console.SetCursorPosition(10, 45);
            if (Menue.cursorPosition == 7)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 45, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("Always show all Rooms\t\t{0}", alwaysShowAllRooms);

            Console.SetCursorPosition(10, 46);
            if (Menue.cursorPosition == 8)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 46, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("Map\t\t\t\t{0}", showMap);

            Console.SetCursorPosition(10, 47);
            if (Menue.cursorPosition == 9)
            {
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.Black;
                Console.MoveBufferArea(9, 47, 40, 1, 1000, 0, ' ', ConsoleColor.White, ConsoleColor.White);
            }
            else
            {
                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
            }
            Console.WriteLine("Fancy Graphics\t\t{0}", fancyGraphics);
        }

        /// <summary>
        /// Wraps the cursor after W or S. A value of 10 becomes 0 through %, and -1, which C# %
        /// leaves negative, becomes 9.
        /// </summary>
        public static void UpdateMenue()
        {
            Menue.cursorPosition = Menue.cursorPosition % Menue.optionsAmount;
            if (Menue.cursorPosition<0)
                Menue.cursorPosition = Menue.optionsAmount - 1;
        }

        /// <summary>
        /// Each option has a clamped step: map size goes up by 5 to at most 20x20, room size up by
        /// 5 to at most 30, enemies up by 5 to at most 50, and speed by lowering enemyCicle to no
        /// less than 1. Changes to game settings set Menue.changed, which blocks CONTINUE.
        /// </summary>
        public static void MenueIncrease()
        {
            switch (Menue.cursorPosition)
            {
                // Map size goes from 3 to 5, then up by 5 to at most 20. Height follows width, so
                // the grid stays square and never exceeds the 400-room array.
                case 2:
                    
                    if (Matrix.width < 20)
                    {
                        if (Matrix.width < 5)
                        {
                            Matrix.width = 5;
                            Matrix.height = 5;
                        }
                        else
                        {
                            Matrix.width+=5;
                            Matrix.height+=5;
                        }
                    }
                    Menue.changed = true;
                    break;
                case 3:
                    if (Map.dungeonWidth < 30)
                    {
                        Map.dungeonWidth+=5;
                        Map.dungeonHeight+=5;
                    }
                    Menue.changed = true;
                    break;
                case 4:
                    if (maxEnemies < 50)
                        maxEnemies+=5;
                    Menue.changed = true;
                    break;
                case 5:
                    if (Program.enemyCicle > 1)
                        enemyCicle--;
                    Menue.changed = true;
                    break;
                // From the default of 8 the steps are 11, 14, ..., 29, 32. A press at 30 or above
                // turns the compass off instead and leaves the value as it is.
                case 6:
                    if (Program.compassProbability < 30)
                    {
                        compassProbability += 3;
                        alowCompass = true;
                    }
                    else
                        Program.alowCompass = false;
                    Menue.changed = true;
                    break;
                case 7:
                    Program.alwaysShowAllRooms = !Program.alwaysShowAllRooms;
                    break;
                case 8:
                    Program.showMap = !Program.showMap;
                    break;
                case 9:
                    Program.fancyGraphics = !Program.fancyGraphics;
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Mirrors MenueIncrease downward. Map size drops by 5 to 5 and then to 3, room size drops
        /// to 10, enemies drop to 5, and enemyCicle rises to 5, the slowest.
        /// </summary>
        public static void MenueDecrease()
        {
            switch (Menue.cursorPosition)
            {
                // Any width below 6 becomes 3, so from 5 the next step is 3, and further presses
                // keep it there.
                case 2:
                    
                    if (Matrix.width<6)
                    {
                        Matrix.width = 3;
                        Matrix.height = 3;
                    }
                    else
                    {
                        Matrix.width -= 5;
                        Matrix.height -= 5;
                    }
                    Menue.changed = true;
                    break;
                case 3:
                    if (Map.dungeonWidth > 10)
                    {
                        Map.dungeonWidth-=5;
                        Map.dungeonHeight-=5;
                    }
                    Menue.changed = true;
                    break;
                case 4:
                    if (maxEnemies > 5)
                        maxEnemies-=5;
                    Menue.changed = true;
                    break;
                case 5:
                    if (Program.enemyCicle < 5)
                        enemyCicle++;
                    Menue.changed = true;
                    break;
                // Lowers the odds denominator by 3 while it is above 3, from 8 to 5 to 2, and
                // turns the compass back on. At 3 or below nothing changes, and CONTINUE stays
                // allowed.
                case 6:
                    if (Program.compassProbability > 3)
                    {
                        Program.compassProbability-=3;
                        alowCompass = true;
                        Menue.changed = true;
                    }

                    break;
                case 7:
                    Program.alwaysShowAllRooms = !Program.alwaysShowAllRooms;
                    break;
                case 8:
                    Program.showMap = !Program.showMap;
                    break;
                case 9:
                    Program.fancyGraphics = !Program.fancyGraphics;
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Enter acts only on the first two rows. NEW GAME always starts a game; CONTINUE resumes
        /// only if no setting changed and a game exists.
        /// </summary>
        public static void MenueEnter()
        {
            switch (Menue.cursorPosition)
            {
                case 0:
                    Start();
                    break;
                case 1:
                    if(!Menue.changed && played)
                        ExitMenue();
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Builds a fresh grid of width * height rooms, runs Setup on each, then picks the start
        /// and goal rooms.
        /// </summary>
        public static void CreateMatrix()
        {
            int i = 0;
            // Rooms are created row by row, so index i equals y * width + x. On a 5 x 5 grid, room
            // 3, 2 lands at index 13.
            for (int y = 0; y < Matrix.height; y++)
            {
                for (int x = 0; x < Matrix.width; x++)
                {
                    Matrix.rooms[i] = new Room(x, y);
                    i++;
                }
            }
            for (int i2 = 0; i2 < Matrix.width * Matrix.height; i2++)
            {
                Matrix.rooms[i2].Setup();
            }
            Random random = new Random();
            // Both indices are drawn from 1 to n - 1, so room 0 is never the goal. If they
            // collide, the start moves to room 0, which keeps start and goal different.
            Matrix.goalIndex = random.Next(1, Matrix.width * Matrix.height);
            Matrix.startIndex = random.Next(1, Matrix.width * Matrix.height);
            if (Matrix.goalIndex == Matrix.startIndex)
                Matrix.startIndex = 0;
        }

        /// <summary>
        /// Finds the room at grid position x, y by scanning, loads it and locks input for half a
        /// second. Callers pass a neighbour through an open door, and doors facing the grid edge
        /// are closed, so a match exists.
        /// </summary>
        public static void LoadRoom(int x, int y)
        {

            for (int i = 0; i < Matrix.width * Matrix.height; i++)
            {
                if(Matrix.rooms[i].positionX==x && Matrix.rooms[i].positionY == y)
                {
                    Map.roomIndex = i;
                    Matrix.rooms[i].Load();
                    // Update lifts this lock once 5,000,000 ticks have passed.
                    alowInput = false;
                    inputCooldownTimeStart = DateTimeOffset.Now.Ticks;
                    inputCooldownTime = 5000000;
                }
                    
            }
        }

        /// <summary>
        /// Redraws the whole frame of the current room. It centres the room, paints the wall area
        /// in the light colour, draws the border, door gaps and compass lights, and ends with the
        /// overview map. Clear paints the interior itself on each pass.
        /// </summary>
        public static void DrawMap()
        {

            // The room is dungeonWidth * 2 columns wide, so subtracting dungeonWidth centres it.
            // For a 20-cell room in a 200-column window, the interior spans columns 80 to 119.
            Map.screenX = Console.WindowWidth / 2 - Map.dungeonWidth;
            Map.screenY = Console.WindowHeight / 2 - Map.dungeonHeight/2;

            Console.ForegroundColor = (ConsoleColor)Map.colorsLight[Map.colorLight];

            Console.BackgroundColor = (ConsoleColor)Map.colorsDark[Map.colorDark];

            // Only indices 1 to 3 are used below: ▓ for the outer ring and swatch, then ▒ and ░
            // further in.
            char[] letters = "█▓▒░".ToCharArray(0, 4);
            if (fancyGraphics)
            {
                // The wall area extends 12 columns and 6 rows beyond the interior on each side,
                // filled in the light colour.
                Console.MoveBufferArea(Map.screenX - 12, Map.screenY - 6, (Map.dungeonWidth + 12) * 2, Map.dungeonHeight + 12, 1000, 0, ' ', (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsLight[Map.colorLight]);
                // Draws three nested rings, i = 1 outermost, each one 2 columns and 1 row closer
                // in: i = 1 starts at screenX - 6, screenY - 3 with ▓, and i = 3 at screenX - 2,
                // screenY - 1 with ░. Each ring draws its top and left edges in place, then moves
                // copies of them to the bottom and right; each move refills its source with the
                // same character.
                for (int i = 1; i < 4; i++)
                {

                    Console.MoveBufferArea(Map.screenX - (8 - i * 2), Map.screenY - (4 - i), Map.dungeonWidth * 2 + 4 + (6 - i) * 2 - i * 2, 1, 1000, 0, letters[i], (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);
                    Console.MoveBufferArea(Map.screenX - (8 - i * 2), Map.screenY - (4 - i), 2, Map.dungeonHeight + 2 + (3 - i) * 2, 1000, 0, letters[i], (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);
                    // Bottom edge: the top strip moves down by dungeonHeight + 1 + (3 - i) * 2
                    // rows. For i = 1 and height 20 it lands on row screenY + 22.
                    Console.MoveBufferArea(Map.screenX - (8 - i * 2), Map.screenY - (4 - i), Map.dungeonWidth * 2 + 4 + (6 - i) * 2 - i * 2, 1, Map.screenX - (8 - i * 2), Map.screenY - (4 - i) + Map.dungeonHeight + 1 + (3 - i) * 2, letters[i], (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);
                    // Right edge: for i = 1 and width 20, the left strip moves to screenX + 44,
                    // just past the 40-column interior and the two inner rings.
                    Console.MoveBufferArea(Map.screenX - (8 - i * 2), Map.screenY - (4 - i), 2, Map.dungeonHeight + 2 + (3 - i) * 2, Map.screenX - (8 - i * 2) + Map.dungeonWidth * 2 + 2 + (6 - i) * 2 - i * 2, Map.screenY - (4 - i), letters[i], (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsDark[Map.colorDark]);
                }

                Console.ForegroundColor = (ConsoleColor)Map.colorsDark[Map.colorDark];
                Console.BackgroundColor = ConsoleColor.Black;

                // Paints gradient swatches at the screen's top-left. Rows 0-2 hold 12-column
                // strips of ▓, ▒ and ░; in rows 4-9, columns 0-1, 2-3 and 4-5 hold the same three
                // as 6-row stripes. The door code below moves these onto the doors.
                for (int i = 1; i < 4; i++)
                {
                    for (int r = 0; r < 6; r++)
                    {
                        Console.SetCursorPosition(r * 2, i - 1);
                        Console.Write(letters[i]);
                        Console.Write(letters[i]);
                        Console.SetCursorPosition((i - 1) * 2, r + 4);
                        Console.Write(letters[i]);
                        Console.Write(letters[i]);
                    }

                }
                
                // Each door move carries one swatch strip to its place in the frame and refills
                // the source, so the swatch remains for the next door. The top door spans 12
                // columns from screenX + dungeonWidth - 6, six cells centred on the room, with ▓
                // next to the interior fading to ░ outside.
                if (Map.doorTop)
                {
                    Console.MoveBufferArea(0, 0, 12, 1, Map.screenX + Map.dungeonWidth - 6, Map.screenY - 1, '▓', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                    Console.MoveBufferArea(0, 1, 12, 1, Map.screenX + Map.dungeonWidth - 6, Map.screenY - 2, '▒', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                    Console.MoveBufferArea(0, 2, 12, 1, Map.screenX + Map.dungeonWidth - 6, Map.screenY - 3, '░', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                }
                    
                if (Map.doorBottom)
                {
                    Console.MoveBufferArea(0, 2, 12, 1, Map.screenX + Map.dungeonWidth - 6, Map.screenY + Map.dungeonHeight + 2, '░', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                    Console.MoveBufferArea(0, 1, 12, 1, Map.screenX + Map.dungeonWidth - 6, Map.screenY + Map.dungeonHeight + 1, '▒', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                    Console.MoveBufferArea(0, 0, 12, 1, Map.screenX + Map.dungeonWidth - 6, Map.screenY + Map.dungeonHeight, '▓', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                }
                    
                
                
                // The side doors use the 2 x 6 stripes, from row screenY + dungeonHeight / 2 - 3
                // down. These are the same rows Input accepts for leaving sideways.
                if (Map.doorLeft)
                {
                    Console.MoveBufferArea(0, 4, 2, 6, Map.screenX - 2, Map.screenY + Map.dungeonHeight / 2 - 3, '▓', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                    Console.MoveBufferArea(2, 4, 2, 6, Map.screenX - 4, Map.screenY + Map.dungeonHeight / 2 - 3, '▒', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                    Console.MoveBufferArea(4, 4, 2, 6, Map.screenX - 6, Map.screenY + Map.dungeonHeight / 2 - 3, '░', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                }
                    
                if (Map.doorRight)
                {
                    Console.MoveBufferArea(0, 4, 2, 6, Map.screenX + Map.dungeonWidth * 2, Map.screenY + Map.dungeonHeight / 2 - 3, '▓', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                    Console.MoveBufferArea(2, 4, 2, 6, Map.screenX + Map.dungeonWidth * 2+2, Map.screenY + Map.dungeonHeight / 2 - 3, '▒', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                    Console.MoveBufferArea(4, 4, 2, 6, Map.screenX + Map.dungeonWidth * 2+4, Map.screenY + Map.dungeonHeight / 2 - 3, '░', (ConsoleColor)Map.colorsDark[Map.colorDark], ConsoleColor.Black);
                }
                    
            }
            else
            {
                // Without fancy graphics, the wall is flat light colour and each open door is a
                // black gap in the same place as the fancy door.
                Console.MoveBufferArea(Map.screenX - 12, Map.screenY - 6, (Map.dungeonWidth + 12) * 2, Map.dungeonHeight + 12, 1000, 0, ' ', (ConsoleColor)Map.colorsLight[Map.colorLight], (ConsoleColor)Map.colorsLight[Map.colorLight]);
                if (Map.doorTop)
                    Console.MoveBufferArea(Map.screenX + Map.dungeonWidth - 6, Map.screenY - 1, 12, 1, 1000, 0, '█', ConsoleColor.Black, ConsoleColor.Black);
                if (Map.doorBottom)
                    Console.MoveBufferArea(Map.screenX + Map.dungeonWidth - 6, Map.screenY + Map.dungeonHeight, 12, 1, 1000, 0, '█', ConsoleColor.Black, ConsoleColor.Black);

                if (Map.doorLeft)
                    Console.MoveBufferArea(Map.screenX - 2, Map.screenY + Map.dungeonHeight / 2 - 3, 2, 6, 1000, 0, '█', ConsoleColor.Black, ConsoleColor.Black);
                if (Map.doorRight)
                    Console.MoveBufferArea(Map.screenX + Map.dungeonWidth * 2, Map.screenY + Map.dungeonHeight / 2 - 3, 2, 6, 1000, 0, '█', ConsoleColor.Black, ConsoleColor.Black);
            }

            // Compass lights flank each open door, two columns to either side of its 12-column
            // gap: solid █ where the goal lies that way, ▒ otherwise. A goal two rooms right and
            // one up lights the top and right doors. Nothing is lit in the goal room.
            if (Map.compass && Matrix.goalIndex != Map.roomIndex)
            {
                bool topLight = Matrix.rooms[Matrix.goalIndex].positionY < Map.roomPositionY;
                bool bottomLight = Matrix.rooms[Matrix.goalIndex].positionY > Map.roomPositionY;
                bool leftLight = Matrix.rooms[Matrix.goalIndex].positionX < Map.roomPositionX;
                bool rightLight = Matrix.rooms[Matrix.goalIndex].positionX > Map.roomPositionX;

                if (Map.doorTop)
                {
                    if (topLight)
                    {
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth - 8, Map.screenY - 2, 2, 1, 1000, 0, '█', ConsoleColor.White, ConsoleColor.Black);
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth + 6, Map.screenY - 2, 2, 1, 1000, 0, '█', ConsoleColor.White, ConsoleColor.Black);
                    }
                    else
                    {
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth - 8, Map.screenY - 2, 2, 1, 1000, 0, '▒', ConsoleColor.White, ConsoleColor.Black);
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth + 6, Map.screenY - 2, 2, 1, 1000, 0, '▒', ConsoleColor.White, ConsoleColor.Black);
                    }

                }
                    

                if (Map.doorBottom)
                {
                    if (bottomLight)
                    {
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth - 8, Map.screenY + Map.dungeonHeight + 1, 2, 1, 1000, 0, '█', ConsoleColor.White, ConsoleColor.Black);
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth + 6, Map.screenY + Map.dungeonHeight + 1, 2, 1, 1000, 0, '█', ConsoleColor.White, ConsoleColor.Black);
                    }
                    else
                    {
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth - 8, Map.screenY + Map.dungeonHeight + 1, 2, 1, 1000, 0, '▒', ConsoleColor.White, ConsoleColor.Black);
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth + 6, Map.screenY + Map.dungeonHeight + 1, 2, 1, 1000, 0, '▒', ConsoleColor.White, ConsoleColor.Black);
                    }

                }
                    

                if (Map.doorLeft)
                {
                    if (leftLight)
                    {
                        Console.MoveBufferArea(Map.screenX - 4, Map.screenY + Map.dungeonHeight / 2 - 4, 2, 1, 1000, 0, '█', ConsoleColor.White, ConsoleColor.Black);
                        Console.MoveBufferArea(Map.screenX - 4, Map.screenY + Map.dungeonHeight / 2 + 3, 2, 1, 1000, 0, '█', ConsoleColor.White, ConsoleColor.Black);
                    }
                    else
                    {
                        Console.MoveBufferArea(Map.screenX - 4, Map.screenY + Map.dungeonHeight / 2 - 4, 2, 1, 1000, 0, '▒', ConsoleColor.White, ConsoleColor.Black);
                        Console.MoveBufferArea(Map.screenX - 4, Map.screenY + Map.dungeonHeight / 2 + 3, 2, 1, 1000, 0, '▒', ConsoleColor.White, ConsoleColor.Black);
                    }

                }
                    
                if (Map.doorRight)
                {
                    if (rightLight)
                    {
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth * 2 + 2, Map.screenY + Map.dungeonHeight / 2 - 4, 2, 1, 1000, 0, '█', ConsoleColor.White, ConsoleColor.Black);
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth * 2 + 2, Map.screenY + Map.dungeonHeight / 2 + 3, 2, 1, 1000, 0, '█', ConsoleColor.White, ConsoleColor.Black);
                    }
                    else
                    {
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth * 2 + 2, Map.screenY + Map.dungeonHeight / 2 - 4, 2, 1, 1000, 0, '▒', ConsoleColor.White, ConsoleColor.Black);
                        Console.MoveBufferArea(Map.screenX + Map.dungeonWidth * 2 + 2, Map.screenY + Map.dungeonHeight / 2 + 3, 2, 1, 1000, 0, '▒', ConsoleColor.White, ConsoleColor.Black);
                    }
                        
                }

            }
            Console.SetCursorPosition(0, 0);
            // Erases the top-left 20 x 20 block, removing the door swatches before the overview
            // map is drawn over the same corner.
            Console.MoveBufferArea(0, 0, 20, 20, 1000, 0, ' ', ConsoleColor.Black, ConsoleColor.Black);
            if (showMap)
                DrawOverviewMap();
        }

        /// <summary>
        /// Draws the grid as two-column tiles from column 4, row 2, framed by corner pieces.
        /// Unvisited rooms show as dark grey ▓▓ unless alwaysShowAllRooms is set; visited rooms
        /// appear in their own palette, compass rooms as ▄▀, and the current room as a blank.
        /// </summary>
        public static void DrawOverviewMap()
        {
            for (int i = 0; i < Matrix.width * Matrix.height; i++)
            {
                // Index i maps back to column i % width and row i / width. Room 13 on a 5 x 5 grid
                // lands at screen column 3 * 2 + 4 = 10, row 2 + 2 = 4.
                Console.SetCursorPosition(i % Matrix.width * 2 + 4, i / Matrix.width + 2);
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.BackgroundColor = ConsoleColor.Black;
                string block = "▓▓";
                if (Matrix.rooms[i].visited || alwaysShowAllRooms)
                {
                    block = "▓▓";
                    Console.BackgroundColor = (ConsoleColor)Map.colorsLight[Matrix.rooms[i].colorLight];
                    Console.ForegroundColor = (ConsoleColor)Map.colorsDark[Matrix.rooms[i].colorDark];

                    if (Matrix.rooms[i].compass)
                    {
                        block = "▄▀";
                        Console.BackgroundColor = (ConsoleColor)Map.colorsLight[Matrix.rooms[i].colorLight];
                        Console.ForegroundColor = (ConsoleColor)Map.colorsDark[Matrix.rooms[i].colorDark];
                    }
                }
                // The current room is matched by grid coordinates, so it shows as a gap even when
                // it has a compass.
                if (Matrix.rooms[i].positionX == Map.roomPositionX && Matrix.rooms[i].positionY == Map.roomPositionY)
                    block = "  ";
                Console.Write(block); 
                Console.ForegroundColor = ConsoleColor.White;
                Console.BackgroundColor = ConsoleColor.Black;
                Console.SetCursorPosition(2, 1);
                Console.Write("┌─");
                Console.SetCursorPosition(Matrix.width * 2 + 4, 1);
                Console.Write("─┐");
                Console.SetCursorPosition(2, Matrix.height + 2);
                Console.Write("└─");
                Console.SetCursorPosition(Matrix.width * 2 + 4, Matrix.height + 2);
                Console.Write("─┘");
            }
        }

        /// <summary>
        /// Draws the player as a white-on-gray two-column tile in the same checker pattern as the
        /// enemies, then resets the background to black.
        /// </summary>
        public static void DrawPlayer()
        {
            Console.ForegroundColor = ConsoleColor.White;

            Console.BackgroundColor = ConsoleColor.Gray;
            // A cell maps to the screen the same way as an enemy cell: two columns per x, one row
            // per y, offset by screenX and screenY.
            Console.SetCursorPosition(Player.positionX * 2 + Map.screenX, Player.positionY + Map.screenY);
            if ((Player.positionX + Player.positionY) % 2 == 1)
                Console.Write("▀▄");
            else
                Console.Write("▄▀");
            Console.BackgroundColor = ConsoleColor.Black;
            Console.SetCursorPosition(0, 0);
            Console.BackgroundColor = ConsoleColor.Black;
        }

        /// <summary>
        /// Repaints the room interior solid dark on each pass, erasing the old player and enemy
        /// tiles, so Draw must call it first. In the goal room it then adds the goal target.
        /// </summary>
        public static void Clear()
        {
            Console.MoveBufferArea(Map.screenX, Map.screenY, Map.dungeonWidth * 2, Map.dungeonHeight, 1000, 0, ' ', (ConsoleColor)Map.colorsDark[Map.colorDark], (ConsoleColor)Map.colorsDark[Map.colorDark]);
            
            if (Matrix.goalIndex== Map.roomIndex)
            {
                if (fancyGraphics)
                {
                    // Draws four nested rectangles around the middle, each 2 columns and 1 row
                    // inside the last: ▓, ▒, ░, then blank. Math.Max keeps the innermost size from
                    // going negative in a 10-cell room, where dungeonWidth - 12 is -2 and
                    // dungeonHeight / 2 - 6 is -1.
                    Console.MoveBufferArea(Map.screenX + Map.dungeonWidth / 2, Map.screenY + Map.dungeonHeight / 4, Map.dungeonWidth, Map.dungeonHeight / 2, 1000, 0, '▓',  (ConsoleColor)Map.colorsDark[Map.colorDark], (ConsoleColor)Map.colorsLight[Map.colorLight]);
                    Console.MoveBufferArea(Map.screenX + Map.dungeonWidth / 2 + 2, Map.screenY + Map.dungeonHeight / 4 + 1, Map.dungeonWidth - 4, Map.dungeonHeight / 2 - 2, 1000, 0, '▒', (ConsoleColor)Map.colorsDark[Map.colorDark], (ConsoleColor)Map.colorsLight[Map.colorLight]);
                    Console.MoveBufferArea(Map.screenX + Map.dungeonWidth / 2 + 4, Map.screenY + Map.dungeonHeight / 4 + 2, Map.dungeonWidth - 8, Map.dungeonHeight / 2 - 4, 1000, 0, '░',  (ConsoleColor)Map.colorsDark[Map.colorDark], (ConsoleColor)Map.colorsLight[Map.colorLight]);
                    Console.MoveBufferArea(Map.screenX + Map.dungeonWidth / 2 + 6, Map.screenY + Map.dungeonHeight / 4 + 3, Math.Max(0, Map.dungeonWidth - 12), Math.Max(0, Map.dungeonHeight / 2 - 6), 1000, 0, ' ',  (ConsoleColor)Map.colorsDark[Map.colorDark], (ConsoleColor)Map.colorsLight[Map.colorLight]);
                }

                Console.BackgroundColor = ConsoleColor.Black;
                Console.ForegroundColor = ConsoleColor.White;
                // A 2 x 2 cell tile at the window centre, whose pattern flips with the parity of
                // cicle. For even room sizes it covers cells dungeonWidth / 2 - 1 and dungeonWidth
                // / 2 on each axis, the cells Draw treats as reaching the goal.
                Console.SetCursorPosition(Console.WindowWidth / 2 - 2, Console.WindowHeight / 2 - 1);
                if (cicle % 2 == 1)
                    Console.Write("▀▄");
                else
                    Console.Write("▄▀");
                Console.SetCursorPosition(Console.WindowWidth / 2, Console.WindowHeight / 2 - 1);
                if (cicle % 2 == 1)
                    Console.Write("▀▄");
                else
                    Console.Write("▄▀");
                Console.SetCursorPosition(Console.WindowWidth / 2 - 2, Console.WindowHeight / 2);
                if (cicle % 2 == 1)
                    Console.Write("▀▄");
                else
                    Console.Write("▄▀");
                Console.SetCursorPosition(Console.WindowWidth / 2, Console.WindowHeight / 2);
                if (cicle % 2 == 1)
                    Console.Write("▀▄");
                else
                    Console.Write("▄▀");
            }
        }

        /// <summary>
        /// One game frame: interior, then player, then enemies, each drawn over the last. Enemies
        /// step only on a frame that follows a real move, and collisions are checked after all of
        /// them have stepped. In the goal room no enemies act, and standing on the centre tile
        /// calls Win.
        /// </summary>
        public static void Draw()
        {
            Console.SetBufferSize(1000, 1000);
            Clear();
            DrawPlayer();
            if (playerMoved)
            {
                moves++;
            }
            if (Map.roomIndex != Matrix.goalIndex)
            {
                for (int i = 0; i < Map.enemyAmount; i++)
                {
                    if (playerMoved)
                        Map.enemies[i].Update();


                    Map.enemies[i].Draw();
                }
                for (int i = 0; i < Map.enemyAmount; i++)
                {


                    if (Player.alive)
                        Map.enemies[i].CheckPlayerCollision();
                }
            }else if(Player.positionX > Map.dungeonWidth / 2 - 2 && Player.positionX < Map.dungeonWidth / 2 + 1 && Player.positionY > Map.dungeonHeight / 2 - 2 && Player.positionY < Map.dungeonHeight / 2 + 1)
            {
                // Reached when the player is on cell dungeonWidth / 2 - 1 or dungeonWidth / 2 on
                // both axes, since the bounds above are exclusive; in a 20-cell room these are
                // cells 9 and 10.
                Win();
            }
                

            
            Console.SetCursorPosition(0, 0);

        }
        /// <summary>
        /// Main loop: each pass draws, then blocks in Input on Console.ReadKey, then loops with no
        /// exit condition. The game only advances on a key press, so enemies move exactly when the
        /// player does.
        /// </summary>
        public static void Update()
        {
            while (true)
            {
                Console.SetBufferSize(1000, 1000);

                // In fireworks mode no keys are read and cicle does not advance. Once the lifetime
                // ends, the next pass falls through to the normal branch.
                if (drawFireworks)
                {
                    DrawFireworks();
                    if(DateTimeOffset.Now.Ticks > fireworksStartTime + fireworksLiveTime)
                        drawFireworks = false;
                }
                else
                {
                    if (enableGameDraw)
                        Draw();

                    // Lifts the lock set by LoadRoom, Die or Win. The lock is checked only here,
                    // before Input blocks, so if it is still active at this point the next key
                    // read is dropped, however late it arrives.
                    if (DateTimeOffset.Now.Ticks > inputCooldownTimeStart + inputCooldownTime)
                        alowInput = true;

                    // While the menu is open, the cursor is wrapped and the option list redrawn on
                    // every pass.
                    if (Menue.active)
                    {
                        UpdateMenue();
                        DrawMenue();
                    }
                    // Only a Draw above that called Win can set drawFireworks during this pass;
                    // skipping Input in that case lets the fireworks start at once.
                    if (!drawFireworks)
                        Input();

                    cicle++;
                }
            }
        }
        /// <summary>
        /// Blocks for one key and acts on it. Every key is consumed; alowInput only decides whether
        /// it has any effect. In the menu, W and S move the cursor, A and D change the selected
        /// setting, and Enter runs MenueEnter.
        /// </summary>
        public static void Input()
        {
            // Cleared for each key, so Draw moves enemies and counts a move only after a key that
            // actually moved the player.
            playerMoved = false;
            ConsoleKeyInfo input = Console.ReadKey(true);
            if (alowInput)
            {
                if (Menue.active)
                {
                    switch (input.Key)
                    {
                        case ConsoleKey.A:
                            MenueDecrease();
                            break;
                        case ConsoleKey.W:
                            Menue.cursorPosition--;
                            break;
                        case ConsoleKey.S:
                            Menue.cursorPosition++;
                            break;
                        case ConsoleKey.D:
                            MenueIncrease();
                            break;
                        case ConsoleKey.Enter:
                            MenueEnter();
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // After a death, the first handled key starts a new game. Start re-enables
                    // movement, so the switch below then applies the same key as a move as well.
                    if (!Player.alive && !Menue.active)
                    {
                        Start();
                    }
                    // After the fireworks, the first handled key opens the menu. StartMenue
                    // disables movement, so the switch below does not move the player.
                    if (Player.victory && !Menue.active)
                    {
                        StartMenue();
                    }
                    switch (input.Key)
                    {
                        case ConsoleKey.A:
                            if (alowGameInput)
                            {
                                if (Player.positionX > 0)
                                {
                                    playerMoved = true;
                                    Player.positionX--;
                                }
                                else
                                {
                                    // At column 0, pressing A leaves through the left door if the
                                    // player is on one of its six rows, dungeonHeight / 2 - 3 to
                                    // dungeonHeight / 2 + 2. The player keeps the row and appears
                                    // in the last column of the neighbouring room. A room change
                                    // does not set playerMoved.
                                    if (Player.positionY < Map.dungeonHeight / 2 + 3 && Player.positionY > Map.dungeonHeight / 2 - 4 && Map.doorLeft)
                                    {
                                        LoadRoom(Map.roomPositionX - 1, Map.roomPositionY);
                                        Player.positionX = Map.dungeonWidth - 1;

                                    }
                                }
                            }
                            break;
                        case ConsoleKey.W:
                            if (alowGameInput)
                            {
                                if (Player.positionY > 0)
                                {
                                    playerMoved = true;
                                    Player.positionY--;
                                }
                                else
                                {
                                    // The top and bottom doors use the same test across columns;
                                    // for a 20-cell room these are cells 7 to 12.
                                    if (Player.positionX < Map.dungeonWidth / 2 + 3 && Player.positionX > Map.dungeonWidth / 2 - 4 && Map.doorTop)
                                    {
                                        LoadRoom(Map.roomPositionX, Map.roomPositionY - 1);
                                        Player.positionY = Map.dungeonHeight - 1;

                                    }
                                }
                            }
                            break;
                        case ConsoleKey.S:
                            if (alowGameInput)
                            {
                                if (Player.positionY < Map.dungeonHeight - 1)
                                {

                                    playerMoved = true;
                                    Player.positionY++;
                                }
                                else
                                {
                                    if (Player.positionX < Map.dungeonWidth / 2 + 3 && Player.positionX > Map.dungeonWidth / 2 - 4 && Map.doorBottom)
                                    {
                                        LoadRoom(Map.roomPositionX, Map.roomPositionY + 1);
                                        Player.positionY = 0;

                                    }
                                }
                            }
                            break;
                        case ConsoleKey.D:
                            if (alowGameInput)
                            {
                                if (Player.positionX < Map.dungeonWidth - 1)
                                {
                                    playerMoved = true;

                                    Player.positionX++;
                                }
                                else
                                {
                                    if (Player.positionY < Map.dungeonHeight / 2 + 3 && Player.positionY > Map.dungeonHeight / 2 - 4 && Map.doorRight)
                                    {
                                        LoadRoom(Map.roomPositionX + 1, Map.roomPositionY);
                                        Player.positionX = 0;

                                    }
                                }

                            }
                            break;
                        // Escape opens the menu. CONTINUE later returns to the same room with
                        // player and enemies where they were, since nothing reloads the room.
                        case ConsoleKey.Escape:
                            StartMenue();
                            break;
                        default:
                            break;
                    }

                }
            }
            
        }

    }
}
