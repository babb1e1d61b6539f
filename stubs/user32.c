/*
 * Stand-in for the four user32.dll functions that the preview (/p) calls. Windows and its
 * screen saver settings dialog are not on these machines, so this small Xlib library does
 * their work on the X server that the form runs on. Build it as libuser32.so; Mono finds it
 * for "user32.dll" when LD_LIBRARY_PATH holds this folder.
 */
#include <X11/Xlib.h>
#include <stdint.h>

static Display *display;

static Display *open_display(void)
{
    if (!display)
        display = XOpenDisplay(NULL);
    return display;
}

/* Reparents the child's top-level X window into the parent window, at 0,0. */
void *SetParent(void *child, void *parent)
{
    Display *d = open_display();
    Window w = (Window)(uintptr_t)child, root, up, *kids;
    unsigned int n;
    while (XQueryTree(d, w, &root, &up, &kids, &n)) {
        if (kids)
            XFree(kids);
        if (up == root)
            break;
        w = up;
    }
    XReparentWindow(d, w, (Window)(uintptr_t)parent, 0, 0);
    XSync(d, False);
    return 0;
}

/* Fills left, top, right and bottom from the window's real size. */
int GetClientRect(void *window, int *rect)
{
    XWindowAttributes a;
    if (!XGetWindowAttributes(open_display(), (Window)(uintptr_t)window, &a))
        return 0;
    rect[0] = 0;
    rect[1] = 0;
    rect[2] = a.width;
    rect[3] = a.height;
    return 1;
}

/* The style value given to SetWindowLong, kept for GetWindowLong: the preview sets one window's. */
static int style;

int GetWindowLong(void *window, int index)
{
    return style;
}

int SetWindowLong(void *window, int index, intptr_t value)
{
    int before = style;
    style = (int)value;
    return before;
}
