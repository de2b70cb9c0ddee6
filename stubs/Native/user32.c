/* Stand-in for the system's window calls (user32's GetActiveWindow and ShowWindow): one window,
   whose show state the last ShowWindow command set; WindowState lets the engine stand-in read it. */
static int state = 1; /* SW_SHOWNORMAL */

void *GetActiveWindow(void) { return (void *)1; }

int ShowWindow(void *window, int command)
{
    int wasVisible = state != 0;
    state = command;
    return wasVisible;
}

int WindowState(void) { return state; }
