/*
 * Drives the game through the Console stub. Each test resets Program's static settings, feeds keys
 * through Console.SetIn, and calls Program.Update or Main until the stub's ReadKey runs out of
 * input and throws EndOfStreamException. It then checks the game state and the characters left in
 * the stub's screen buffer. That state lives in public static fields of Program and of Program's
 * non-public nested types (Matrix, Map, Player, Menue), reached by reflection through Field, Get
 * and Set. xUnit builds a new GameTests instance for every test, so the constructor's reset runs
 * before each one, while fields it leaves alone, such as compassProbability and
 * alwaysShowAllRooms, carry over between tests.
 */
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class GameTests
    {
        /// <summary>
        /// The 200 by 60 window limits what the stub echoes to a terminal, while the 1000 by 1000
        /// buffer keeps every drawn cell for Row to read; a 3 by 3 room grid of 20 by 20 cells, one
        /// enemy and cycle 3 give each test the same small dungeon.
        /// </summary>
        public GameTests()
        {
            Console.SetWindowSize(200, 60);
            Console.SetBufferSize(1000, 1000);
            Set("Matrix", "width", 3);
            Set("Matrix", "height", 3);
            Set("Map", "dungeonWidth", 20);
            Set("Map", "dungeonHeight", 20);
            Program.maxEnemies = 1;
            Program.enemyCicle = 3;
            Program.alowCompass = false;
            Program.fancyGraphics = true;
            Program.showMap = true;
            Program.played = false;
            Program.inputCooldownTimeStart = 0;
        }

        /// <summary>
        /// GetField(string) without binding flags finds only public fields, and GetValue(null)
        /// needs a static one, so each name must be a public static field of a non-public type
        /// nested in Program; a misspelt type or field name ends in a NullReferenceException.
        /// </summary>
        private static FieldInfo Field(string type, string name)
        {
            return typeof(Program).GetNestedType(type, BindingFlags.NonPublic).GetField(name);
        }

        private static T Get<T>(string type, string name)
        {
            return (T)Field(type, name).GetValue(null);
        }

        private static void Set(string type, string name, object value)
        {
            Field(type, name).SetValue(null, value);
        }

        /// <summary>
        /// Rooms are indexed row by row: the compass test treats index 3 as room (0, 1), that is 1
        /// * 3 + 0 on the 3-wide grid, and index 4 as the centre room (1, 1).
        /// </summary>
        private static Program.Room Room(int index)
        {
            return Get<Program.Room[]>("Matrix", "rooms")[index];
        }

        /// <summary>
        /// The cooldown is zeroed after the load because a key pressed right after a room change is
        /// ignored, which would otherwise swallow the first key of the next Run.
        /// </summary>
        private static void LoadRoom(int x, int y)
        {
            Program.LoadRoom(x, y);
            Program.inputCooldownTimeStart = 0;
        }

        private static void PlacePlayer(int x, int y)
        {
            Set("Player", "positionX", x);
            Set("Player", "positionY", y);
        }

        private static void AddEnemy(int x, int y)
        {
            Get<Program.Enemy[]>("Map", "enemies")[0] = new Program.Enemy(x, y);
            Set("Map", "enemyAmount", 1);
        }

        /// <summary>
        /// Keys are consumed one ReadKey at a time, and when none are left the stub throws;
        /// Assert.Throws returns that exception so a test can read its stack trace, and a normal
        /// return or any other exception fails the test.
        /// </summary>
        private static EndOfStreamException Run(string keys)
        {
            Console.SetIn(new StringReader(keys));
            return Assert.Throws<EndOfStreamException>(Program.Update);
        }

        /// <summary>
        /// x and y are buffer coordinates, and width is a count of characters from column x.
        /// </summary>
        private static string Cells(int x, int y, int width)
        {
            return Console.Row(y).Substring(x, width);
        }

        [Fact]
        public void MainWelcomesThenAKeyOpensTheMenuOnNewGame()
        {
            // With no keys, Main stops at its first ReadKey, so the welcome screen is still in the
            // buffer.
            Console.SetIn(new StringReader(""));
            Assert.Throws<EndOfStreamException>(() => Program.Main(new string[0]));
            Assert.StartsWith("Reach the chamber containing the goalpost", Console.Row(1));
            Assert.StartsWith("Press enter to continue.", Console.Row(4));

            // One key dismisses the welcome text, and the menu then waits on the next ReadKey with
            // its cursor on NEW GAME and its ten labels at column 10 on rows 35, 36 and 40 to 47.
            Console.SetIn(new StringReader("x"));
            Assert.Throws<EndOfStreamException>(() => Program.Main(new string[0]));
            Assert.True(Get<bool>("Menue", "active"));
            Assert.Equal(0, Get<int>("Menue", "cursorPosition"));
            string[] options = { "NEW GAME", "CONTINUE", "Mapsize", "Roomsize", "Max Enemies", "Enemy Speed", "Compass Probability", "Always show all Rooms", "Map", "Fancy Graphics" };
            int[] rows = { 35, 36, 40, 41, 42, 43, 44, 45, 46, 47 };
            for (int i = 0; i < options.Length; i++)
            {
                Assert.Equal(options[i], Cells(10, rows[i], options[i].Length));
            }
            Assert.DoesNotContain("Welcome", Console.Row(0));
        }

        [Fact]
        public void MenuCursorWrapsAndAChangedSettingBlocksContinue()
        {
            Program.Start();
            // Escape opens the pause menu on CONTINUE, index 1; two presses of w move the cursor
            // to 0 and then wrap it to 9, the last of the ten options.
            Run("\u001bww");
            Assert.Equal(9, Get<int>("Menue", "cursorPosition"));

            // From 9, s wraps to 0 and two more reach Mapsize at 2; a at the 3 by 3 minimum leaves
            // the size alone but still marks the settings changed, so after w back to CONTINUE,
            // Enter leaves the menu open.
            Run("sssaw\r");
            Assert.Equal(1, Get<int>("Menue", "cursorPosition"));
            Assert.Equal(3, Get<int>("Matrix", "width"));
            Assert.True(Get<bool>("Menue", "changed"));
            Assert.True(Get<bool>("Menue", "active"));
            Assert.Contains("3x3", Console.Row(40));
        }

        /// <summary>
        /// Puts the menu cursor on an option index in the order listed by the Main test (2 Mapsize
        /// to 9 Fancy Graphics) and calls the increase or decrease handler the given number of
        /// times.
        /// </summary>
        private static void Step(int option, bool up, int times)
        {
            Set("Menue", "cursorPosition", option);
            for (int i = 0; i < times; i++)
            {
                if (up)
                    Program.MenueIncrease();
                else
                    Program.MenueDecrease();
            }
        }

        [Fact]
        public void MenuSettingsStopAtTheirBoundsAndOnlyGameSettingsCountAsChanges()
        {
            // Mapsize moves width and height together: two decreases from 3 leave the height at 3,
            // one increase gives 5, and four more end at 20.
            Step(2, false, 2);
            Assert.Equal(3, Get<int>("Matrix", "height"));
            Step(2, true, 1);
            Assert.Equal(5, Get<int>("Matrix", "width"));
            Step(2, true, 4);
            Assert.Equal(20, Get<int>("Matrix", "width"));

            // Roomsize likewise sets dungeonWidth and dungeonHeight together, ending at 30 after
            // three increases from 20 and at 10 after five decreases.
            Step(3, true, 3);
            Assert.Equal(30, Get<int>("Map", "dungeonWidth"));
            Step(3, false, 5);
            Assert.Equal(10, Get<int>("Map", "dungeonHeight"));

            Program.maxEnemies = 20;
            Step(4, true, 7);
            Assert.Equal(50, Program.maxEnemies);
            Step(4, false, 10);
            Assert.Equal(5, Program.maxEnemies);

            // Increasing Enemy Speed lowers enemyCicle: three increases from 3 end at 1, and five
            // decreases end at 5.
            Step(5, true, 3);
            Assert.Equal(1, Program.enemyCicle);
            Step(5, false, 5);
            Assert.Equal(5, Program.enemyCicle);

            // From 8 with the compass off, eight increases switch it on and end at 32, one more
            // switches it off, and one decrease switches it back on at 29.
            Program.compassProbability = 8;
            Step(6, true, 8);
            Assert.True(Program.alowCompass);
            Assert.Equal(32, Program.compassProbability);
            Step(6, true, 1);
            Assert.False(Program.alowCompass);
            Step(6, false, 1);
            Assert.True(Program.alowCompass);
            Assert.Equal(29, Program.compassProbability);

            // Options 7 to 9 toggle display flags and must leave changed false; alwaysShowAllRooms
            // is set back afterwards because the constructor does not reset it.
            Set("Menue", "changed", false);
            Step(7, true, 1);
            Step(8, false, 1);
            Step(9, true, 1);
            Assert.True(Program.alwaysShowAllRooms);
            Assert.False(Program.showMap);
            Assert.False(Program.fancyGraphics);
            Assert.False(Get<bool>("Menue", "changed"));
            Program.alwaysShowAllRooms = false;
        }

        [Fact]
        public void NewGameDrawsTheStartRoomItsDoorsTheMapAndThePlayer()
        {
            // Enter with the cursor on NEW GAME starts a game in the start room with the player at
            // cell (0, 0).
            Program.StartMenue();
            Run("\r");

            int startIndex = Get<int>("Matrix", "startIndex");
            Program.Room start = Room(startIndex);
            Assert.Equal(startIndex, Get<int>("Map", "roomIndex"));
            Assert.Equal(0, Get<int>("Player", "positionX"));
            Assert.Equal(0, Get<int>("Player", "positionY"));
            // Room cell (x, y) is drawn two columns wide at column 80 + 2x, row 20 + y, so (0, 0)
            // is at (80, 20); the top and bottom doors span columns 94 to 105, cells 7 to 12, and
            // the side doors sit at columns 78 and 120 on row 27, shown as ▓ for a door and ░ for
            // none.
            Assert.Equal("▄▀", Cells(80, 20, 2));
            Assert.Equal(new string(start.doorTop ? '▓' : '░', 12), Cells(94, 19, 12));
            Assert.Equal(new string(start.doorBottom ? '▓' : '░', 12), Cells(94, 40, 12));
            Assert.Equal(new string(start.doorLeft ? '▓' : '░', 2), Cells(78, 27, 2));
            Assert.Equal(new string(start.doorRight ? '▓' : '░', 2), Cells(120, 27, 2));
            // The map frame starts at (2, 1), and room (x, y) is shown at column 4 + 2x, row 2 +
            // y, blank for the current room.
            Assert.Equal("┌─", Cells(2, 1, 2));
            Assert.Equal("  ", Cells(4 + start.positionX * 2, 2 + start.positionY, 2));
        }

        [Fact]
        public void WalkMovesOneCellCountsMovesAndEnemiesStepOnEveryCicle()
        {
            Program.Start();
            Program.enemyCicle = 2;
            AddEnemy(10, 10);
            // From (0, 0) the first a neither moves nor counts, so d, d, s and a end at (1, 1)
            // with 4 moves, and with cycle 2 the enemy goes from (10, 10) to (8, 8); the stack
            // trace holds exactly one Update frame, so Update did not call itself per key.
            Assert.Single(Regex.Matches(Run("addsa").StackTrace, @"Program\.Update\("));

            Assert.Equal(1, Get<int>("Player", "positionX"));
            Assert.Equal(1, Get<int>("Player", "positionY"));
            Assert.Equal(4, Program.moves);
            Program.Enemy enemy = Get<Program.Enemy[]>("Map", "enemies")[0];
            Assert.Equal(8, enemy.positionX);
            Assert.Equal(8, enemy.positionY);
            // The player at (1, 1) is drawn at (82, 21) and the enemy at (8, 8) at (96, 28).
            Assert.Equal("▄▀", Cells(82, 21, 2));
            Assert.Equal("▄▀", Cells(96, 28, 2));
        }

        [Fact]
        public void DoorsLeadToTheNeighbourWithinTheirSpanAndNotThroughTheMapBorder()
        {
            Program.Start();
            LoadRoom(1, 1);
            PlacePlayer(13, 0);
            // Cell 13 is just past the top door's span of cells 7 to 12, so w there stays in room
            // row 1; at cell 12 it enters room (1, 0) on its bottom row, 19, in the same column.
            Run("w");
            Assert.Equal(1, Get<int>("Map", "roomPositionY"));

            PlacePlayer(12, 0);
            Run("w");
            Assert.Equal(0, Get<int>("Map", "roomPositionY"));
            Assert.Equal(12, Get<int>("Player", "positionX"));
            Assert.Equal(19, Get<int>("Player", "positionY"));
            // On the map the current room (1, 0) at (6, 2) is blank, and the visited centre room
            // below it at (6, 3) is shaded.
            Assert.Equal("  ", Cells(6, 2, 2));
            Assert.True(Room(4).visited);
            Assert.Equal("▓▓", Cells(6, 3, 2));

            // Room row 0 has no top door, so its top wall is ░ and w at cell 12 stays put; the
            // loop then expects a door on exactly those sides of each room that have a neighbour
            // in the grid.
            Assert.Equal(new string('░', 12), Cells(94, 19, 12));
            Program.inputCooldownTimeStart = 0;
            PlacePlayer(12, 0);
            Run("w");
            Assert.Equal(0, Get<int>("Map", "roomPositionY"));
            Assert.Equal(0, Get<int>("Player", "positionY"));
            for (int i = 0; i < 9; i++)
            {
                Assert.Equal(Room(i).positionX > 0, Room(i).doorLeft);
                Assert.Equal(Room(i).positionX < 2, Room(i).doorRight);
                Assert.Equal(Room(i).positionY > 0, Room(i).doorTop);
                Assert.Equal(Room(i).positionY < 2, Room(i).doorBottom);
            }
        }

        [Fact]
        public void CompassLightsAreSolidTowardTheGoalAndDimElsewhereButNotInTheGoalRoom()
        {
            // Goal index 3 is room (0, 1); loading it, even with a compass, shows no lights at
            // (92, 18) or (122, 26).
            Program.fancyGraphics = false;
            Program.Start();
            Set("Matrix", "goalIndex", 3);
            Room(3).compass = true;
            Room(4).compass = true;
            LoadRoom(0, 1);
            Assert.Equal("  ", Cells(92, 18, 2));
            Assert.Equal("  ", Cells(122, 26, 2));

            // Stepping right from (19, 10) enters the centre room, whose compass shows solid
            // lights on its left side, toward the goal, and dim ones at the top, bottom and right.
            PlacePlayer(19, 10);
            Run("d");
            Assert.Equal(1, Get<int>("Map", "roomPositionX"));
            Assert.Equal("██", Cells(76, 26, 2));
            Assert.Equal("██", Cells(76, 33, 2));
            Assert.Equal("▒▒", Cells(92, 18, 2));
            Assert.Equal("▒▒", Cells(106, 41, 2));
            Assert.Equal("▒▒", Cells(122, 33, 2));
        }

        [Fact]
        public void AKeyPressedRightAfterARoomChangeIsIgnored()
        {
            Program.Start();
            LoadRoom(1, 1);
            PlacePlayer(19, 10);
            // The first d leaves (19, 10) for room (2, 1) at cell 0; the second d comes right
            // after the room change and is ignored.
            Run("dd");

            Assert.Equal(2, Get<int>("Map", "roomPositionX"));
            Assert.Equal(0, Get<int>("Player", "positionX"));
        }

        [Fact]
        public void AnEnemyOnThePlayerEndsTheGameAndTheNextKeyStartsANewOne()
        {
            Program.Start();
            Program.enemyCicle = 1;
            // With cycle 1 the enemy at (2, 0) steps after the single d and reaches the player,
            // ending the game.
            AddEnemy(2, 0);
            Program.Room goal = Room(Get<int>("Matrix", "goalIndex"));
            Program.Room start = Room(Get<int>("Matrix", "startIndex"));
            // Distance is the count of rooms across and down between start and goal, the figure
            // the death message reports.
            int distance = System.Math.Abs(goal.positionX - start.positionX) + System.Math.Abs(goal.positionY - start.positionY);
            Run("d");

            Assert.False(Get<bool>("Player", "alive"));
            Assert.Equal(new string('█', 12), Cells(19, 24, 12));
            // The message is centred on the 200-wide window, starting at column 100 - length / 2
            // with integer division.
            string message = "You died " + distance + " rooms away from the goal after making 1 moves.";
            Assert.Equal(message, Cells(100 - message.Length / 2, 40, message.Length));

            // After death the next key starts a new game; with this s the player ends at y = 1 and
            // the death message is gone.
            Program.inputCooldownTimeStart = 0;
            Run("s");
            Assert.True(Get<bool>("Player", "alive"));
            Assert.Equal(1, Get<int>("Player", "positionY"));
            Assert.DoesNotContain("You died", Console.Row(40));
        }

        [Fact]
        public void TheGoalCentreShowsVictoryAndTheScoreAmidFireworksThenTheNextKeyOpensTheMenu()
        {
            Program.Start();
            Program.Room goal = Room(Get<int>("Matrix", "goalIndex"));
            Program.Room start = Room(Get<int>("Matrix", "startIndex"));
            LoadRoom(goal.positionX, goal.positionY);
            // Inside the goal room, s takes the player from (9, 8) to (9, 9), the cell this test
            // treats as the goal centre.
            PlacePlayer(9, 8);
            long began = System.DateTimeOffset.Now.Ticks;
            Run("s");

            Assert.True(Get<bool>("Player", "victory"));
            // 30000000 ticks of 100 nanoseconds make 3 seconds, the least time the victory run
            // must take.
            Assert.True(System.DateTimeOffset.Now.Ticks - began >= 30000000);
            Assert.False(Program.drawFireworks);
            // The score box covers columns 37 to 156 on rows 24 to 49; the loop gathers everything
            // outside it, where at least one fireworks character must remain.
            string outside = "";
            for (int y = 0; y < 60; y++)
            {
                if (y < 24 || y >= 50)
                    outside += Cells(0, y, 200);
                else
                    outside += Cells(0, y, 37) + Cells(157, y, 43);
            }
            Assert.Matches("[║█▓▒░]", outside);
            Assert.Equal("███", Cells(37, 24, 3));
            Assert.Equal("███", Cells(145, 24, 3));
            // Two rooms were visited, so diff is 2 - 1 - distance; a distance of 1 gives 0 and
            // room points of (9 - 0) / 9 * 100 = 100, and Points is the mean of room points and
            // the 100 move points.
            float diff = 2 - 1 - (System.Math.Abs(goal.positionX - start.positionX) + System.Math.Abs(goal.positionY - start.positionY));
            float roomPoints = (9 - diff) / 9 * 100;
            Assert.Matches("║ Moves +1 +║", Console.Row(42));
            Assert.Matches("║ Viseted Rooms +2 +║", Console.Row(43));
            Assert.Matches("║ Move Points +100 +║", Console.Row(45));
            Assert.Matches("║ Room Points +" + Regex.Escape(roomPoints.ToString()) + " +║", Console.Row(46));
            Assert.Matches("║ Points +" + Regex.Escape(((roomPoints + 100) / 2).ToString()) + " +║", Console.Row(48));

            // A mark at (0, 49) shows whether one Update with fireworks flagged and a live time of
            // 0 blanks that cell, which the test expects.
            Console.SetCursorPosition(0, 49);
            Console.Write('x');
            Program.drawFireworks = true;
            Program.fireworksLiveTime = 0;
            Run("");
            Assert.Equal(' ', Console.Row(49)[0]);

            // After victory a key returns to the menu with the cursor on NEW GAME.
            Program.inputCooldownTimeStart = 0;
            Run("w");
            Assert.True(Get<bool>("Menue", "active"));
            Assert.Equal(0, Get<int>("Menue", "cursorPosition"));
            Assert.Equal("NEW GAME", Cells(10, 35, 8));
        }

        [Fact]
        public void TheGoalRoomDrawsItsFramesAtTheSmallestRoomSize()
        {
            Set("Map", "dungeonWidth", 10);
            Set("Map", "dungeonHeight", 10);
            Program.Start();
            Program.Room goal = Room(Get<int>("Matrix", "goalIndex"));
            LoadRoom(goal.positionX, goal.positionY);
            // Passes only if Update draws the goal room at room size 10 and stops on nothing but
            // the end of the empty key input.
            Run("");
        }

        [Fact]
        public void EscapePausesOnContinueAndEnterResumesTheSameRoomAndCell()
        {
            Program.Start();
            int room = Get<int>("Map", "roomIndex");
            // Escape during play opens the menu on CONTINUE; Enter then resumes in the same room
            // with the player still at x = 1, drawn as ▀▄ at (82, 20).
            Run("d\u001b");
            Assert.True(Get<bool>("Menue", "active"));
            Assert.Equal(1, Get<int>("Menue", "cursorPosition"));
            Assert.Equal("CONTINUE", Cells(10, 36, 8));

            Run("\r");
            Assert.False(Get<bool>("Menue", "active"));
            Assert.Equal(room, Get<int>("Map", "roomIndex"));
            Assert.Equal(1, Get<int>("Player", "positionX"));
            Assert.Equal("▀▄", Cells(82, 20, 2));
        }

        [Fact]
        public void PlainGraphicsDrawRoomsAndLettersWithoutShading()
        {
            Program.StartMenue();
            // From NEW GAME, w wraps to Fancy Graphics, d switches it off and s wraps back to NEW
            // GAME for Enter; columns 60 to 139 on rows 10 to 49 must then hold no shade
            // characters.
            Run("wds\r");
            Assert.False(Program.fancyGraphics);
            for (int y = 10; y < 50; y++)
            {
                Assert.DoesNotMatch("[░▒▓]", Cells(60, y, 80));
            }

            // Escape redraws the menu, whose top 35 rows must also be unshaded while row 2 still
            // uses full blocks.
            Run("\u001b");
            for (int y = 0; y < 35; y++)
            {
                Assert.DoesNotMatch("[░▒▓]", Console.Row(y));
            }
            Assert.Contains("█", Console.Row(2));
        }
    }
}
