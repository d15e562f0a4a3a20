/* Stand-in for Windows' user32.dll, built by setup.sh into stubs/libuser32.so, which Mono loads
   for DllImport("user32.dll") from LD_LIBRARY_PATH. Only GetWindowTextA is called. This desktop has
   one window, the reader stand-in's, whose title it keeps in $TMPDIR/acrord32.title (/tmp without
   TMPDIR); the handle is not looked at, since under Mono every process's window handle is 0. */
#include <stdio.h>
#include <stdlib.h>

int GetWindowTextA(void *hwnd, char *text, int length)
{
    char path[4096];
    snprintf(path, sizeof path, "%s/acrord32.title", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp");
    FILE *title = fopen(path, "r");
    int count = title ? (int)fread(text, 1, length - 1, title) : 0;
    if (title)
        fclose(title);
    text[count] = 0;
    return count;
}
