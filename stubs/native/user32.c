/* Stand-in for the one User32.dll entry the plug-in calls (Mono has no User32): registers a window
   message name and returns the same id for the same name within the process, as Windows does.
   Built by stubs/EtsStandIn/EtsStandIn.csproj; src/BRATAZO.Dalie64PlugIn.dll.config maps it. */
#include <string.h>
#include <stdlib.h>

static char *names[256];
static unsigned int count;

unsigned int RegisterWindowMessageA(const char *name)
{
    unsigned int i;
    if (name == NULL || *name == 0) return 0;
    for (i = 0; i < count; i++)
        if (strcmp(names[i], name) == 0) return 0xC000 + i;
    if (count == 256) return 0;
    names[count] = strdup(name);
    return 0xC000 + count++;
}
