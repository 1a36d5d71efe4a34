// Stand-in for the Windows console that Program.cs draws on. It keeps a screen buffer of
// characters and colours, does MoveBufferArea on it, and shows the cells inside the window on
// the terminal through System.Console.
using System;
using System.IO;

namespace Game
{
    internal static class Console
    {
        private static readonly bool terminal = !System.Console.IsOutputRedirected;
        private static int windowWidth = terminal ? System.Console.WindowWidth : 80;
        private static int windowHeight = terminal ? System.Console.WindowHeight : 25;
        private static (char Character, ConsoleColor Foreground, ConsoleColor Background)[,] buffer = new (char, ConsoleColor, ConsoleColor)[0, 0];
        private static int cursorX;
        private static int cursorY;
        private static bool drawn;
        private static TextReader keys;

        static Console()
        {
            SetBufferSize(windowWidth, windowHeight);
        }

        public static string Title
        {
            set
            {
                if (terminal)
                    System.Console.Title = value;
            }
        }

        public static bool CursorVisible
        {
            set
            {
                if (terminal)
                    System.Console.CursorVisible = value;
            }
        }

        /// <summary>
        /// Unlike System.Console, whose LargestWindowWidth and LargestWindowHeight give the largest
        /// window the screen and font allow, this stub reports the terminal's current size, or the
        /// stored size when output is redirected.
        /// </summary>
        public static int LargestWindowWidth => terminal ? System.Console.WindowWidth : windowWidth;
        public static int LargestWindowHeight => terminal ? System.Console.WindowHeight : windowHeight;
        public static int WindowWidth => windowWidth;
        public static int WindowHeight => windowHeight;
        public static ConsoleColor ForegroundColor { get; set; } = ConsoleColor.Gray;
        public static ConsoleColor BackgroundColor { get; set; } = ConsoleColor.Black;

        /// <summary>
        /// The real SetWindowSize resizes the window and throws ArgumentOutOfRangeException for
        /// sizes beyond the buffer or the largest window; this stub only stores the numbers,
        /// unchecked.
        /// </summary>
        public static void SetWindowSize(int width, int height)
        {
            windowWidth = width;
            windowHeight = height;
        }

        public static void SetBufferSize(int width, int height)
        {
            if (width == buffer.GetLength(1) && height == buffer.GetLength(0))
                return;
            var resized = new (char, ConsoleColor, ConsoleColor)[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    resized[y, x] = Inside(x, y) ? buffer[y, x] : (' ', ForegroundColor, BackgroundColor);
                }
            }
            buffer = resized;
        }

        /// <summary>
        /// System.Console throws ArgumentOutOfRangeException for a position outside the buffer;
        /// this stub accepts any position, and writes there are dropped.
        /// </summary>
        public static void SetCursorPosition(int left, int top)
        {
            cursorX = left;
            cursorY = top;
        }

        public static void Clear()
        {
            for (int y = 0; y < buffer.GetLength(0); y++)
            {
                for (int x = 0; x < buffer.GetLength(1); x++)
                {
                    Put(x, y, (' ', ForegroundColor, BackgroundColor));
                }
            }
            SetCursorPosition(0, 0);
        }

        public static void Write(char value)
        {
            if (value == '\n')
            {
                SetCursorPosition(0, cursorY + 1);
                return;
            }
            if (value == '\t')
            {
                do
                {
                    Write(' ');
                }
                while (cursorX % 8 != 0);
                return;
            }
            Put(cursorX, cursorY, (value, ForegroundColor, BackgroundColor));
            cursorX++;
            // Past the last buffer row the cursor leaves the buffer instead of scrolling it as the
            // real console does, so further text is lost.
            if (cursorX == buffer.GetLength(1))
                SetCursorPosition(0, cursorY + 1);
        }

        public static void Write(string value)
        {
            foreach (char character in value)
            {
                Write(character);
            }
        }

        public static void WriteLine(string value)
        {
            Write(value);
            Write('\n');
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }

        public static ConsoleKeyInfo ReadKey()
        {
            return ReadKey(false);
        }

        public static ConsoleKeyInfo ReadKey(bool intercept)
        {
            if (keys == null)
                return System.Console.ReadKey(intercept);
            int key = keys.Read();
            // An exhausted injected reader makes this stub throw EndOfStreamException, which
            // System.Console.ReadKey never does.
            if (key < 0)
                throw new EndOfStreamException();
            return new ConsoleKeyInfo((char)key, (ConsoleKey)char.ToUpperInvariant((char)key), false, false, false);
        }

        public static void MoveBufferArea(int sourceLeft, int sourceTop, int sourceWidth, int sourceHeight, int targetLeft, int targetTop)
        {
            MoveBufferArea(sourceLeft, sourceTop, sourceWidth, sourceHeight, targetLeft, targetTop, ' ', ConsoleColor.Black, BackgroundColor);
        }

        public static void MoveBufferArea(int sourceLeft, int sourceTop, int sourceWidth, int sourceHeight, int targetLeft, int targetTop, char sourceChar, ConsoleColor sourceForeColor, ConsoleColor sourceBackColor)
        {
            var moved = new (char, ConsoleColor, ConsoleColor)[sourceHeight, sourceWidth];
            for (int y = 0; y < sourceHeight; y++)
            {
                for (int x = 0; x < sourceWidth; x++)
                {
                    if (Inside(sourceLeft + x, sourceTop + y))
                    {
                        moved[y, x] = buffer[sourceTop + y, sourceLeft + x];
                        Put(sourceLeft + x, sourceTop + y, (sourceChar, sourceForeColor, sourceBackColor));
                    }
                }
            }
            for (int y = 0; y < sourceHeight; y++)
            {
                for (int x = 0; x < sourceWidth; x++)
                {
                    if (Inside(sourceLeft + x, sourceTop + y))
                        Put(targetLeft + x, targetTop + y, moved[y, x]);
                }
            }
        }

        internal static void SetIn(TextReader reader)
        {
            keys = reader;
        }

        internal static string Row(int top)
        {
            char[] row = new char[buffer.GetLength(1)];
            for (int x = 0; x < row.Length; x++)
            {
                row[x] = buffer[top, x].Character;
            }
            return new string(row);
        }

        private static bool Inside(int x, int y)
        {
            return x >= 0 && y >= 0 && x < buffer.GetLength(1) && y < buffer.GetLength(0);
        }

        private static void Put(int x, int y, (char Character, ConsoleColor Foreground, ConsoleColor Background) cell)
        {
            if (!Inside(x, y) || buffer[y, x] == cell)
                return;
            buffer[y, x] = cell;
            if (!terminal || x >= windowWidth || y >= windowHeight)
                return;
            if (!drawn)
            {
                System.Console.Clear();
                drawn = true;
            }
            System.Console.SetCursorPosition(x, y);
            System.Console.ForegroundColor = cell.Foreground;
            System.Console.BackgroundColor = cell.Background;
            System.Console.Write(cell.Character);
        }
    }
}
