/* Stand-in for Kernel32.dll off Windows: the two calls watcher.KernalLoader makes.
   FileWatcher.exe.config maps Kernel32.dll to this library (libKernel32.so). */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

/* Opens the library at path, taking '\' as a separator as Windows does. */
void *LoadLibrary(const char *path)
{
    char *unix_path = strdup(path);
    for (char *c = unix_path; *c; c++)
        if (*c == '\\')
            *c = '/';
    void *module = dlopen(unix_path, RTLD_NOW);
    free(unix_path);
    return module;
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}
