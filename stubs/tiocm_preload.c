/*
 * LD_PRELOAD stand-in for modem lines on a pseudo-terminal, so that Mono can open the ID906H
 * stand-in's port (stubs/id906h_reader.py). Mono sets DTR and RTS with TIOCMGET/TIOCMSET when it
 * opens a serial port, and a pseudo-terminal refuses those with ENOTTY; here they are answered
 * as a line with no modem signals. Every other ioctl goes through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, argument);
    if (result == -1 && errno == ENOTTY && isatty(fd) && (request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET)
            *(int *)argument = 0;
        return 0;
    }
    return result;
}
