/* Stand-in for the native focus hook library CyberelAlienFXHK.dll that
 * AlienLightsController/src/GarriVel/AlienLights/AlienLightsHK.cs imports: a system-wide hook of window focus changes,
 * which Linux lacks. Built as libCyberelAlienFXHK.so, the name Mono probes for that import.
 * While hooking, a thread watches which X window has the focus on the display in $DISPLAY
 * (_NET_ACTIVE_WINDOW, else XGetInputFocus), asks the X server which process made it (X-Resource
 * extension) and takes that process's executable name: the .exe of a Mono program, else the file of
 * /proc/<pid>/exe. On each change it keeps the name that lost and the name that gained the focus, and
 * signals the named event APPLICATION_FOCUS_ON as GarriVel.Utilities.NamedEvent.Set does: an empty
 * marker file ($TMPDIR or /tmp)/GarriVel.NamedEvents/APPLICATION_FOCUS_ON. */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/extensions/XRes.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <sys/stat.h>

#define NAME_SIZE 260
#define POLL_MICROSECONDS 100000

static pthread_t watcher;
static pthread_mutex_t names_lock = PTHREAD_MUTEX_INITIALIZER;
static volatile int hooking = 0;
static volatile int enabled = 0;
static char focus_off[NAME_SIZE];
static char focus_on[NAME_SIZE];
static Display *watched_display;
static XErrorHandler other_error_handler;

/* The executable name of a process: for a Mono program the .exe it runs, else its own file. */
static void process_name(unsigned long pid, char *name)
{
    char path[64], link[4096], args[4096];
    const char *base;
    FILE *file;
    size_t length, at;
    ssize_t size;

    name[0] = '\0';
    snprintf(path, sizeof path, "/proc/%lu/exe", pid);
    size = readlink(path, link, sizeof link - 1);
    if (size <= 0)
        return;
    link[size] = '\0';
    base = strrchr(link, '/') ? strrchr(link, '/') + 1 : link;
    snprintf(name, NAME_SIZE, "%s", base);
    if (strncmp(base, "mono", 4) != 0)
        return;

    snprintf(path, sizeof path, "/proc/%lu/cmdline", pid);
    file = fopen(path, "rb");
    if (file == NULL)
        return;
    length = fread(args, 1, sizeof args - 1, file);
    fclose(file);
    args[length] = '\0';
    for (at = strlen(args) + 1; at < length; at += strlen(args + at) + 1)
    {
        size_t arg_length = strlen(args + at);
        if (arg_length > 4 && strcasecmp(args + at + arg_length - 4, ".exe") == 0)
        {
            base = strrchr(args + at, '/') ? strrchr(args + at, '/') + 1 : args + at;
            snprintf(name, NAME_SIZE, "%s", base);
            return;
        }
    }
}

/* The executable name of the process that owns the focused window, "" when none does. The X server
 * tells which local process made a window, also for programs that do not set _NET_WM_PID. */
static void focused_name(Display *display, Atom active_window, char *name)
{
    Window window = None;
    Atom type;
    int format, revert;
    unsigned long count, after;
    unsigned char *data = NULL;
    XResClientIdSpec owner;
    XResClientIdValue *ids = NULL;
    long id_count = 0, at;
    pid_t pid = -1;

    name[0] = '\0';
    if (XGetWindowProperty(display, DefaultRootWindow(display), active_window, 0, 1, False, XA_WINDOW,
                           &type, &format, &count, &after, &data) == Success && data != NULL)
    {
        if (count == 1 && format == 32)
            window = *(Window *)data;
        XFree(data);
    }
    if (window == None)
        XGetInputFocus(display, &window, &revert);
    if (window == None || window == PointerRoot)
        return;

    owner.client = window;
    owner.mask = XRES_CLIENT_ID_PID_MASK;
    if (XResQueryClientIds(display, 1, &owner, &id_count, &ids) != Success)
        return;
    for (at = 0; at < id_count && pid <= 0; at++)
        pid = XResGetClientPid(&ids[at]);
    XResClientIdsDestroy(id_count, ids);
    if (pid > 0)
        process_name((unsigned long)pid, name);
}

/* A window may close while it is looked at: such errors on the watcher's display are ignored. */
static int ignore_own_errors(Display *display, XErrorEvent *error)
{
    if (display == watched_display || other_error_handler == NULL)
        return 0;
    return other_error_handler(display, error);
}

/* Sets the named event as NamedEvent.Set does: an empty marker file in the events folder. */
static void signal_focus_event(void)
{
    const char *temp = getenv("TMPDIR");
    char path[4096];
    FILE *marker;

    if (temp == NULL || temp[0] == '\0')
        temp = "/tmp";
    snprintf(path, sizeof path, "%s/GarriVel.NamedEvents", temp);
    mkdir(path, 0777);
    strncat(path, "/APPLICATION_FOCUS_ON", sizeof path - strlen(path) - 1);
    marker = fopen(path, "w");
    if (marker != NULL)
        fclose(marker);
}

static void *watch_focus(void *display_pointer)
{
    Display *display = display_pointer;
    Atom active_window = XInternAtom(display, "_NET_ACTIVE_WINDOW", False);
    char name[NAME_SIZE];

    while (hooking)
    {
        if (enabled)
        {
            focused_name(display, active_window, name);
            pthread_mutex_lock(&names_lock);
            if (strcmp(name, focus_on) != 0)
            {
                strcpy(focus_off, focus_on);
                strcpy(focus_on, name);
                signal_focus_event();
            }
            pthread_mutex_unlock(&names_lock);
        }
        usleep(POLL_MICROSECONDS);
    }
    XCloseDisplay(display);
    return NULL;
}

/* Focus changes are reported through APPLICATION_FOCUS_ON, not to this window. */
int InitializeLibrary(void *hWnd)
{
    (void)hWnd;
    return 1;
}

/* Starts watching the focus; 0 when no X display can be opened. */
int StartHooking(void)
{
    Display *display;

    if (hooking)
        return 1;
    display = XOpenDisplay(NULL);
    if (display == NULL)
        return 0;
    watched_display = display;
    if (other_error_handler == NULL)
        other_error_handler = XSetErrorHandler(ignore_own_errors);
    focus_off[0] = focus_on[0] = '\0';
    hooking = enabled = 1;
    if (pthread_create(&watcher, NULL, watch_focus, display) != 0)
    {
        hooking = enabled = 0;
        XCloseDisplay(display);
        return 0;
    }
    return 1;
}

void StopHooking(void)
{
    if (!hooking)
        return;
    hooking = enabled = 0;
    pthread_join(watcher, NULL);
}

int DisableHook(void)
{
    enabled = 0;
    return 1;
}

/* The program that has the focus now is reported as gaining it. */
int EnableHook(void)
{
    pthread_mutex_lock(&names_lock);
    focus_off[0] = focus_on[0] = '\0';
    enabled = hooking;
    pthread_mutex_unlock(&names_lock);
    return 1;
}

void GetFocusOffModuleName(char *name)
{
    pthread_mutex_lock(&names_lock);
    strcpy(name, focus_off);
    pthread_mutex_unlock(&names_lock);
}

void GetFocusOnModuleName(char *name)
{
    pthread_mutex_lock(&names_lock);
    strcpy(name, focus_on);
    pthread_mutex_unlock(&names_lock);
}
