/*
 * Stand-in for two pieces of Windows that Mono lacks here, LD_PRELOADed into the program:
 *  - kernel32's GetPrivateProfileInt, as SetupFileAccess.ReadSetup calls it (Mono maps
 *    kernel32.dll to the process's own symbols; strings arrive as UTF-8);
 *  - the modem lines of a pty: ioctl TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC calls that fail with
 *    ENOTTY succeed instead (TIOCMGET reports no line set), so that SerialPort's DtrEnable works.
 * Build: gcc -shared -fPIC -o libeddyshim.so shim.c -ldl
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}

/* Trims white space at both ends, in place. */
static char *trim(char *s)
{
    char *end;

    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

unsigned int GetPrivateProfileInt(const char *app, const char *key, int def, const char *file)
{
    char path[4096], line[1024];
    char *p, *name, *eq, *close;
    int in_section = 0, ret = def;
    FILE *fp;

    /* The program joins paths with backslashes, as on Windows. */
    snprintf(path, sizeof path, "%s", file);
    for (p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    fp = fopen(path, "r");
    if (!fp)
        return (unsigned int)def;
    while (fgets(line, sizeof line, fp)) {
        name = trim(line);
        if (*name == '[') {
            close = strchr(name, ']');
            if (close)
                *close = '\0';
            in_section = strcasecmp(trim(name + 1), app) == 0;
        } else if (in_section && (eq = strchr(name, '=')) != NULL) {
            *eq = '\0';
            if (strcasecmp(trim(name), key) == 0) {
                ret = (int)strtol(trim(eq + 1), NULL, 10);
                break;
            }
        }
    }
    fclose(fp);
    return (unsigned int)ret;
}
