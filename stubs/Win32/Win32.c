/*
 * Stand-in for the Windows user32.dll and shell32.dll calls of the Editor's forms, for Mono on X11
 * (mapped by <dllmap> in AlienLightsEditor.exe.config). Only the calls the forms make are here:
 *   ReleaseCapture, SendMessage(WM_NCLBUTTONDOWN, HTCAPTION)  BaseForm: dragging a form by its title bar
 *   GetCursor, SetCursor                                      ZoneLedMapControl: the wait cursor of Preview
 *   SHGetSpecialFolderPath(CSIDL_COMMON_PROGRAMS)             ApplicationsBrowserForm: the all-users programs folder
 * A window handle of Mono's Windows Forms is the X window of the control.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WM_NCLBUTTONDOWN 0xA1
#define HTCAPTION 2
#define CSIDL_COMMON_PROGRAMS 23

static Display *display(void)
{
	static Display *d = NULL;
	if (d == NULL)
		d = XOpenDisplay(NULL);
	return d;
}

/* The window the window manager manages for the form holding w (the ancestor with WM_STATE), or,
   without a window manager, the ancestor that is a child of the root window. */
static Window toplevel(Display *d, Window w)
{
	Atom wm_state = XInternAtom(d, "WM_STATE", False);
	Window root, parent, *children, top = w;
	unsigned int count;
	while (XQueryTree(d, w, &root, &parent, &children, &count)) {
		Atom type;
		int format;
		unsigned long items, after;
		unsigned char *data = NULL;
		if (children)
			XFree(children);
		if (XGetWindowProperty(d, w, wm_state, 0, 0, False, AnyPropertyType, &type, &format, &items, &after, &data) == Success && type != None) {
			if (data)
				XFree(data);
			return w;
		}
		if (data)
			XFree(data);
		if (parent == root || parent == None)
			return top;
		top = w = parent;
	}
	return top;
}

/* The mouse capture is Mono's own pointer grab, which Mono lets go when the button is released. */
int ReleaseCapture(void)
{
	return display() != NULL;
}

/* WM_NCLBUTTONDOWN on the caption: moves the form with the mouse until the left button is
   released, as Windows does. Other messages are not sent anywhere. */
int SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
	Display *d = display();
	Window root, child, top;
	int x0, y0, px0, py0, px, py, wx, wy;
	unsigned int mask;
	(void)lParam;
	if (d == NULL || msg != WM_NCLBUTTONDOWN || wParam != HTCAPTION)
		return 0;

	top = toplevel(d, (Window)hWnd);
	if (!XTranslateCoordinates(d, top, DefaultRootWindow(d), 0, 0, &x0, &y0, &child))
		return 0;
	if (!XQueryPointer(d, top, &root, &child, &px0, &py0, &wx, &wy, &mask))
		return 0;
	while (mask & Button1Mask) {
		if (!XQueryPointer(d, top, &root, &child, &px, &py, &wx, &wy, &mask))
			break;
		XMoveWindow(d, top, x0 + px - px0, y0 + py - py0);
		XFlush(d);
		usleep(10000);
	}
	return 0;
}

static unsigned long current_cursor = 0;
static Window cursor_window = None;

static int ignore_error(Display *d, XErrorEvent *e)
{
	(void)d;
	(void)e;
	return 0;
}

void *GetCursor(void)
{
	return (void *)current_cursor;
}

/* Shows the cursor over the window under the mouse; no cursor (0) gives that window back its own. */
void *SetCursor(void *hCursor)
{
	Display *d = display();
	unsigned long previous = current_cursor;
	current_cursor = (unsigned long)hCursor;
	if (d == NULL)
		return (void *)previous;

	if (cursor_window != None)
		XUndefineCursor(d, cursor_window);
	cursor_window = None;
	if (current_cursor != 0) {
		Window root, child, w = DefaultRootWindow(d);
		int rx, ry, wx, wy;
		unsigned int mask;
		while (XQueryPointer(d, w, &root, &child, &rx, &ry, &wx, &wy, &mask) && child != None)
			w = child;
		if (w != DefaultRootWindow(d)) {
			/* A cursor that Mono has only just made may not have reached the server yet: the
			   window then keeps its cursor this time, and the X error is dropped. */
			XErrorHandler handler = XSetErrorHandler(ignore_error);
			XDefineCursor(d, w, (Cursor)current_cursor);
			XSync(d, False);
			XSetErrorHandler(handler);
			cursor_window = w;
		}
	}
	XFlush(d);
	return (void *)previous;
}

/* The all-users programs folder is $ProgramData (or $ALLUSERSPROFILE)/Microsoft/Windows/Start
   Menu/Programs, as on Windows; without either variable there is none. The buffer holds 260 chars. */
int SHGetSpecialFolderPath(void *hwndOwner, char *path, int nFolder, int fCreate)
{
	const char *base = getenv("ProgramData");
	(void)hwndOwner;
	(void)fCreate;
	path[0] = '\0';
	if (base == NULL)
		base = getenv("ALLUSERSPROFILE");
	if (nFolder != CSIDL_COMMON_PROGRAMS || base == NULL || strlen(base) > 200)
		return 0;
	strcpy(path, base);
	strcat(path, "/Microsoft/Windows/Start Menu/Programs");
	if (access(path, F_OK) != 0) {
		path[0] = '\0';
		return 0;
	}
	return 1;
}
