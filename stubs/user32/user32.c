/* Stand-in for Windows' user32 DestroyIcon, as src/timeRemaining/fPrinc.cs declares it, so
 * that Mono on Linux finds it as libuser32.so. There an icon handle from Bitmap.GetHicon is
 * a libgdiplus image, so it is released as one. */
int GdipDisposeImage(void *image);

/* Returns nonzero when the icon was released. */
int DestroyIcon(void *icon)
{
    return GdipDisposeImage(icon) == 0;
}
