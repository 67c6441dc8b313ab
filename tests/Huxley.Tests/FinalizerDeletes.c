/* Test host only: GDI+ objects that Mono's finalizer thread deletes are deleted later, by the next
 * thread that deletes one of its own (the thread running the tests), never while it is inside libgdiplus.
 * Mono's WinForms passes the native handle of a temporary that nothing holds (TextRenderer's new
 * StringFormat, a menu item's new font) to GdipMeasureString; a collection made meanwhile by another
 * thread of the host let the finalizer free it mid-call, and libgdiplus then wrote into freed memory:
 * the host crashed later in free(). FinalizerDeletes.cs maps Mono's "gdiplus" to this library; every
 * other function is libgdiplus's own, found through its dependency on libgdiplus.so.0. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

typedef int (*delete_fn)(void *);
struct deferred { delete_fn fn; void *handle; struct deferred *next; };
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct deferred *first, *last;

static int on_finalizer_thread(void)
{
    static __thread int known, finalizer;
    if (!known) {
        char name[16] = "";
        pthread_getname_np(pthread_self(), name, sizeof name);
        finalizer = strcmp(name, "Finalizer") == 0;
        known = 1;
    }
    return finalizer;
}

static int delete_or_defer(delete_fn fn, void *handle)
{
    struct deferred *due;
    if (on_finalizer_thread()) {
        struct deferred *d = malloc(sizeof *d);
        d->fn = fn; d->handle = handle; d->next = NULL;
        pthread_mutex_lock(&lock);
        if (last) last->next = d; else first = d;
        last = d;
        pthread_mutex_unlock(&lock);
        return 0; /* Ok */
    }
    pthread_mutex_lock(&lock);
    due = first; first = last = NULL;
    pthread_mutex_unlock(&lock);
    while (due) {
        struct deferred *next = due->next;
        due->fn(due->handle);
        free(due);
        due = next;
    }
    return fn(handle);
}

#define DEFERRED(name) int name(void *handle) { \
    static delete_fn real; \
    if (!real) real = (delete_fn)dlsym(dlopen("libgdiplus.so.0", RTLD_NOW | RTLD_NOLOAD), #name); \
    return delete_or_defer(real, handle); }

/* Every delete that a finalizer of Mono's System.Drawing makes. */
DEFERRED(GdipDeleteFont)
DEFERRED(GdipDeleteFontFamily)
DEFERRED(GdipDeleteStringFormat)
DEFERRED(GdipDeleteGraphics)
DEFERRED(GdipDeleteBrush)
DEFERRED(GdipDeletePen)
DEFERRED(GdipDeleteRegion)
DEFERRED(GdipDeleteMatrix)
DEFERRED(GdipDeletePath)
DEFERRED(GdipDeletePathIter)
DEFERRED(GdipDeleteCustomLineCap)
DEFERRED(GdipDisposeImage)
DEFERRED(GdipDisposeImageAttributes)
