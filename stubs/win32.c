/* Stand-in for the two Win32 calls that Program.cs imports from kernel32.dll and user32.dll.
   A terminal has no console window, so there is no handle to give and no window to show. */
void *GetConsoleWindow(void)
{
    return 0;
}

int ShowWindow(void *window, int command)
{
    return 0;
}
