/*
 * Stand-in for the modem lines of a real serial port (part of the sensor-receiver stand-in).
 * LD_PRELOAD library: a pseudo-terminal has no modem lines, so the modem-control ioctls that
 * SerialPort uses for DTR and RTS fail there with ENOTTY. Here they succeed on a terminal;
 * TIOCMGET answers DSR|CTS|CD. Every other ioctl goes to the C library unchanged.
 * Build: gcc -shared -fPIC -o ioctl_pty.so ioctl_pty.c -ldl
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
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && (errno == ENOTTY || errno == EINVAL) && isatty(fd)) {
        switch (request) {
        case TIOCMGET:
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return ret;
}
