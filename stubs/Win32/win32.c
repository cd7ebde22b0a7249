/* Stand-in for the nine calls of Windows' user32 and gdi32 that the plug-in makes, which can't be
 * had here. A window handle is an X11 window id (as Mono's WinForms gives it) and a bitmap is a
 * libgdiplus GpBitmap (as Image.FromHbitmap reads it); a DC holds a window or a selected bitmap. */
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { Window window; void *bitmap; } DC;

int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipBitmapSetPixel(void *bitmap, int x, int y, unsigned int argb);
int GdipDisposeImage(void *image);

static Display *display;

static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

static Display *get_display(void)
{
    if (!display) {
        display = XOpenDisplay(NULL);
        XSetErrorHandler(ignore_error);
    }
    return display;
}

DC *GetDC(Window hwnd)
{
    DC *dc = calloc(1, sizeof(DC));
    dc->window = hwnd ? hwnd : DefaultRootWindow(get_display());
    return dc;
}

int ReleaseDC(Window hwnd, DC *dc) { free(dc); return 1; }

int GetWindowRect(Window hwnd, RECT *rect)
{
    XWindowAttributes attr;
    Window child;
    Display *d = get_display();
    if (!XGetWindowAttributes(d, hwnd, &attr) ||
        !XTranslateCoordinates(d, hwnd, attr.root, 0, 0, &rect->left, &rect->top, &child))
        return 0;
    rect->right = rect->left + attr.width;
    rect->bottom = rect->top + attr.height;
    return 1;
}

DC *CreateCompatibleDC(DC *dc) { return calloc(1, sizeof(DC)); }

int DeleteDC(DC *dc) { free(dc); return 1; }

void *CreateCompatibleBitmap(DC *dc, int width, int height)
{
    void *bitmap = NULL;
    if (width <= 0 || height <= 0 || GdipCreateBitmapFromScan0(width, height, 0, 0x26200A /* 32bpp ARGB */, NULL, &bitmap))
        return NULL;
    return bitmap;
}

void *SelectObject(DC *dc, void *bitmap)
{
    void *old = dc->bitmap;
    dc->bitmap = bitmap;
    return old;
}

int DeleteObject(void *bitmap) { return GdipDisposeImage(bitmap) == 0; }

/* Copies the source window's pixels into the bitmap selected in the destination DC; rop is
 * always a plain copy. */
int BitBlt(DC *dest, int x, int y, int width, int height, DC *src, int sx, int sy, int rop)
{
    XImage *image;
    int i, j;
    if (!dest->bitmap || !src->window ||
        !(image = XGetImage(get_display(), src->window, sx, sy, width, height, AllPlanes, ZPixmap)))
        return 0;
    for (j = 0; j < height; j++)
        for (i = 0; i < width; i++)
            GdipBitmapSetPixel(dest->bitmap, x + i, y + j, 0xFF000000 | XGetPixel(image, i, j));
    XDestroyImage(image);
    return 1;
}
