/*
 * Stand-in for Windows' user32.dll, so that NetFormEditor's embedded mode runs under Mono on X11,
 * where a window handle is an X11 window id. It holds only the calls Win32ApiInteraction makes.
 * Built as libuser32.so, which Mono loads for DllImport("user32.dll") when this folder is on
 * LD_LIBRARY_PATH. WS_EX_TOOLWINDOW is kept as the window's _NET_WM_STATE_SKIP_TASKBAR and
 * _NET_WM_STATE_SKIP_PAGER state, and read back from there.
 */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>

#define GWL_EXSTYLE (-20)
#define WS_EX_TOOLWINDOW 0x80

typedef struct { int left, top, right, bottom; } RECT;

static Display *display;
static XErrorHandler previous_handler;
static int failed;

static int on_error(Display *d, XErrorEvent *e) { failed = 1; return 0; }

/* A bad window id must fail the call, not end the program: errors are caught while a call runs. */
static Display *begin(void)
{
	if (!display)
		display = XOpenDisplay(NULL);
	failed = 0;
	previous_handler = XSetErrorHandler(on_error);
	return display;
}

static int end(int ok)
{
	XSync(display, False);
	XSetErrorHandler(previous_handler);
	return ok && !failed;
}

/* The top-level window that holds w: the one the window manager marks with WM_STATE, or without
 * a window manager the one right below the root. */
static Window top_level(Window w)
{
	Atom wm_state = XInternAtom(display, "WM_STATE", False), type;
	Window root, parent, *children, found = 0;
	unsigned int count;
	int format;
	unsigned long items, after;
	unsigned char *data;

	while (XQueryTree(display, w, &root, &parent, &children, &count)) {
		if (children)
			XFree(children);
		if (!found && XGetWindowProperty(display, w, wm_state, 0, 0, False, AnyPropertyType, &type, &format, &items, &after, &data) == Success) {
			if (data)
				XFree(data);
			if (type != None)
				found = w;
		}
		if (parent == root || !parent)
			break;
		w = parent;
	}
	return found ? found : w;
}

int GetWindowRect(Window w, RECT *rect)
{
	XWindowAttributes attributes;
	Window child;
	int x = 0, y = 0, ok;

	begin();
	ok = display && XGetWindowAttributes(display, w, &attributes) &&
		XTranslateCoordinates(display, w, attributes.root, 0, 0, &x, &y, &child);
	if (!display || !end(ok)) {
		memset(rect, 0, sizeof *rect);
		return 0;
	}
	rect->left = x;
	rect->top = y;
	rect->right = x + attributes.width;
	rect->bottom = y + attributes.height;
	return 1;
}

/* Reads the window's _NET_WM_STATE atoms into states; returns their count. */
static int read_states(Window w, Atom *states, int size)
{
	Atom type;
	int format, count = 0;
	unsigned long items, after, i;
	unsigned char *data = NULL;

	if (XGetWindowProperty(display, w, XInternAtom(display, "_NET_WM_STATE", False), 0, size, False, XA_ATOM,
			&type, &format, &items, &after, &data) == Success && data) {
		for (i = 0; i < items && count < size; i++)
			states[count++] = ((Atom *) data)[i];
		XFree(data);
	}
	return count;
}

static int ex_style(Window w)
{
	Atom states[64], skip_taskbar = XInternAtom(display, "_NET_WM_STATE_SKIP_TASKBAR", False);
	int i, count = read_states(w, states, 64);

	for (i = 0; i < count; i++)
		if (states[i] == skip_taskbar)
			return WS_EX_TOOLWINDOW;
	return 0;
}

int GetWindowLong(Window w, int index)
{
	int style = 0;

	if (index != GWL_EXSTYLE || !begin())
		return 0;
	style = ex_style(top_level(w));
	return end(1) ? style : 0;
}

/* Sets or clears both skip states, on the property and, for a window manager, by message. */
int SetWindowLong(Window w, int index, int value)
{
	Atom net_wm_state, skip[2], states[66];
	int previous, count, kept = 0, i, add = (value & WS_EX_TOOLWINDOW) != 0;
	XEvent event;

	if (index != GWL_EXSTYLE || !begin())
		return 0;
	net_wm_state = XInternAtom(display, "_NET_WM_STATE", False);
	skip[0] = XInternAtom(display, "_NET_WM_STATE_SKIP_TASKBAR", False);
	skip[1] = XInternAtom(display, "_NET_WM_STATE_SKIP_PAGER", False);
	w = top_level(w);
	previous = ex_style(w);
	count = read_states(w, states, 64);
	for (i = 0; i < count; i++)
		if (states[i] != skip[0] && states[i] != skip[1])
			states[kept++] = states[i];
	if (add) {
		states[kept++] = skip[0];
		states[kept++] = skip[1];
	}
	XChangeProperty(display, w, net_wm_state, XA_ATOM, 32, PropModeReplace, (unsigned char *) states, kept);

	memset(&event, 0, sizeof event);
	event.xclient.type = ClientMessage;
	event.xclient.window = w;
	event.xclient.message_type = net_wm_state;
	event.xclient.format = 32;
	event.xclient.data.l[0] = add ? 1 : 0;
	event.xclient.data.l[1] = skip[0];
	event.xclient.data.l[2] = skip[1];
	XSendEvent(display, DefaultRootWindow(display), False, SubstructureRedirectMask | SubstructureNotifyMask, &event);
	return end(1) ? previous : 0;
}
