/* Stand-in for the Windows shell that runs .bat files, loaded with LD_PRELOAD under Mono:
   access(X_OK) passes for a *.bat, execve of a *.bat runs $COMSPEC with the .bat's path,
   and chdir reads '\' as '/'. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

static int is_bat(const char *path)
{
    size_t n = strlen(path);
    return n > 4 && strcasecmp(path + n - 4, ".bat") == 0;
}

int access(const char *path, int mode)
{
    int (*real_access)(const char *, int) = dlsym(RTLD_NEXT, "access");
    if ((mode & X_OK) && is_bat(path))
        mode &= ~X_OK;
    return real_access(path, mode);
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    int (*real_execve)(const char *, char *const[], char *const[]) = dlsym(RTLD_NEXT, "execve");
    const char *comspec = getenv("COMSPEC");
    if (comspec && is_bat(path)) {
        char *const args[] = { (char *)comspec, (char *)path, NULL };
        return real_execve(comspec, args, envp);
    }
    return real_execve(path, argv, envp);
}

int chdir(const char *path)
{
    int (*real_chdir)(const char *) = dlsym(RTLD_NEXT, "chdir");
    char *unix_path = strdup(path);
    for (char *c = unix_path; *c; c++)
        if (*c == '\\')
            *c = '/';
    int result = real_chdir(unix_path);
    free(unix_path);
    return result;
}
