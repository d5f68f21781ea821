/*
 * Stand-in for the modem lines and parity of a serial port, for the stand-in meter's pseudo-terminal.
 * Loaded with LD_PRELOAD into the process that uses the library. A pty has no modem lines and its
 * driver drops PARENB, so System.IO.Ports fails on DtrEnable ("Inappropriate ioctl for device") and
 * on setting Parity on an open port. For pty slaves only: the DTR/RTS calls succeed and keep their
 * state, and the parity bits that were set are what is read back. Other devices are not touched.
 * Build: gcc -shared -fPIC -o libptyserial.so ptyserial.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

#define MAKS_FD 1024
static int linie[MAKS_FD];
static tcflag_t parzystosc[MAKS_FD];

static int czy_pty(int fd)
{
    struct stat st;
    if (fd < 0 || fd >= MAKS_FD || fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
        return 0;
    return major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long zadanie, ...)
{
    static int (*prawdziwe)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, zadanie);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!prawdziwe)
        prawdziwe = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    if ((zadanie == TIOCMGET || zadanie == TIOCMSET || zadanie == TIOCMBIS || zadanie == TIOCMBIC) && czy_pty(fd)) {
        int *bity = (int *)arg;
        if (zadanie == TIOCMGET) *bity = linie[fd];
        else if (zadanie == TIOCMSET) linie[fd] = *bity;
        else if (zadanie == TIOCMBIS) linie[fd] |= *bity;
        else linie[fd] &= ~*bity;
        return 0;
    }
    return prawdziwe(fd, zadanie, arg);
}

int tcsetattr(int fd, int kiedy, const struct termios *t)
{
    static int (*prawdziwe)(int, int, const struct termios *);
    if (!prawdziwe)
        prawdziwe = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    if (!czy_pty(fd))
        return prawdziwe(fd, kiedy, t);
    /* The pty driver drops the parity bits, and the C library then reports the change as failed:
       set the rest, and keep the parity bits to read back. */
    struct termios bez = *t;
    bez.c_cflag &= ~(PARENB | PARODD | CMSPAR);
    int wynik = prawdziwe(fd, kiedy, &bez);
    if (wynik == 0)
        parzystosc[fd] = t->c_cflag & (PARENB | PARODD | CMSPAR);
    return wynik;
}

int tcgetattr(int fd, struct termios *t)
{
    static int (*prawdziwe)(int, struct termios *);
    if (!prawdziwe)
        prawdziwe = (int (*)(int, struct termios *))dlsym(RTLD_NEXT, "tcgetattr");
    int wynik = prawdziwe(fd, t);
    if (wynik == 0 && czy_pty(fd))
        t->c_cflag = (t->c_cflag & ~(PARENB | PARODD | CMSPAR)) | parzystosc[fd];
    return wynik;
}
