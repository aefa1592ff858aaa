/* Stand-in for Windows' user32.dll, which Linux lacks: only GetForegroundWindow.
   It returns the window handle given in FOREGROUND_WINDOW, read at each call,
   and NULL (no window in front) when that variable is unset. */
#include <stdlib.h>

void *GetForegroundWindow(void)
{
    const char *handle = getenv("FOREGROUND_WINDOW");
    return handle ? (void *)strtol(handle, NULL, 10) : NULL;
}
