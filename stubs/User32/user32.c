/*
 * Stands in for the two user32.dll calls of ScreenManager, ClipCursor and GetClipCursor, which
 * Linux does not have. Built as user32.dll.so, the name .NET probes for "user32.dll". It keeps
 * the rectangle it is given and hands it back; the cursor itself is not confined.
 */

static int clip_rect[4];

int ClipCursor(const int *rect)
{
    int i;
    for (i = 0; i < 4; i++)
        clip_rect[i] = rect[i];
    return 1;
}

int GetClipCursor(int *rect)
{
    int i;
    for (i = 0; i < 4; i++)
        rect[i] = clip_rect[i];
    return 1;
}
