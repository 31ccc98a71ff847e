/*
 * Stand-in for the host translation program that embeds NetFormEditor: it opens a plain window
 * and starts the editor with that window's id as the host and form handle, then keeps the window
 * until the editor ends.
 * Usage: host NetFormEditor.exe native.resx translated.resx properties.resx language data.resx
 */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>
#include <sys/wait.h>
#include <X11/Xlib.h>

int main(int argc, char **argv)
{
	Display *display;
	Window window;
	XEvent event;
	pid_t editor;
	int status = 0;
	char handle[32], form[32], native[4096], translated[4096], properties[4096], language[256], data[4096];

	if (argc != 7 || !(display = XOpenDisplay(NULL))) {
		fprintf(stderr, "usage: host NetFormEditor.exe native.resx translated.resx properties.resx language data.resx (needs a DISPLAY)\n");
		return 2;
	}
	window = XCreateSimpleWindow(display, DefaultRootWindow(display), 100, 100, 900, 650, 0, 0, WhitePixel(display, DefaultScreen(display)));
	XStoreName(display, window, "Host");
	XMapWindow(display, window);
	XSync(display, False);

	snprintf(handle, sizeof handle, "handle:%lu", window);
	snprintf(form, sizeof form, "form:%lu", window);
	snprintf(native, sizeof native, "native:%s", argv[2]);
	snprintf(translated, sizeof translated, "translated:%s", argv[3]);
	snprintf(properties, sizeof properties, "properties:%s", argv[4]);
	snprintf(language, sizeof language, "lang:%s", argv[5]);
	snprintf(data, sizeof data, "data:%s", argv[6]);
	editor = fork();
	if (editor == 0) {
		execlp("mono", "mono", argv[1], handle, form, native, translated, properties, language, data, (char *) NULL);
		perror("mono");
		_exit(127);
	}

	while (editor > 0 && waitpid(editor, &status, WNOHANG) == 0) {
		while (XPending(display))
			XNextEvent(display, &event);
		usleep(50000);
	}
	XCloseDisplay(display);
	return WIFEXITED(status) ? WEXITSTATUS(status) : 1;
}
