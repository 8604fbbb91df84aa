/* Stand-in for Windows' user32 input tracking: GetLastInputInfo from the X server's idle time. */
#include <time.h>
#include <X11/Xlib.h>
#include <X11/extensions/scrnsaver.h>

typedef struct { unsigned int cbSize, dwTime; } LASTINPUTINFO;

/* Kept open: each new connection resets the server's idle count. */
static Display *display;

int GetLastInputInfo(LASTINPUTINFO *plii)
{
    XScreenSaverInfo info;
    struct timespec now;
    if (!display && !(display = XOpenDisplay(NULL)))
        return 0;
    if (!XScreenSaverQueryInfo(display, DefaultRootWindow(display), &info))
        return 0;
    /* Right after input the server may report a few milliseconds below zero. */
    int idle = (int)info.idle < 0 ? 0 : (int)info.idle;
    /* The clock of Mono's Environment.TickCount. */
    clock_gettime(CLOCK_MONOTONIC_COARSE, &now);
    plii->dwTime = (unsigned int)(now.tv_sec * 1000 + now.tv_nsec / 1000000 - idle);
    return 1;
}
