/* Stand-in for the modem lines and the read time-out of a real serial port, for Mono's SerialPort
 * on a pseudo-terminal. Preloaded into mono (LD_PRELOAD=libttyshim.so):
 * - TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC, which a pseudo-terminal refuses, succeed on a terminal,
 *   so SerialPort.Open can set DTR and RTS;
 * - a wait for input on one terminal (POLLIN, no time-out) with nothing pending returns at once,
 *   so a zero-byte Read gives 0 as on Windows instead of waiting for the next byte. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <poll.h>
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
    if (ret == -1 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS
                      || request == TIOCMBIC) && isatty(fd)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
        return 0;
    }
    return ret;
}

int poll(struct pollfd *fds, nfds_t nfds, int timeout)
{
    static int (*real_poll)(struct pollfd *, nfds_t, int);
    int pending = 0;
    if (!real_poll)
        real_poll = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");
    if (nfds == 1 && fds[0].events == POLLIN && timeout < 0 && isatty(fds[0].fd)
        && ioctl(fds[0].fd, FIONREAD, &pending) == 0 && pending == 0) {
        fds[0].revents = POLLIN;
        return 1;
    }
    return real_poll(fds, nfds, timeout);
}
