/*
 * Stand-in for serial hardware's modem lines (LD_PRELOAD library): Mono's SerialPort asks a port
 * for its modem lines with the ioctls TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC, which a
 * pseudo-terminal refuses (ENOTTY/EINVAL). For a /dev/pts/N device this library lets those four
 * succeed (no lines set), so the real driver can open a pty whose other end plays the device.
 * Every other call goes to the C library unchanged.
 * Build: gcc -shared -fPIC -o stubs/libptyioctl.so stubs/ptyioctl.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int is_pty(int fd)
{
	char link[64], path[256];
	ssize_t len;
	snprintf(link, sizeof(link), "/proc/self/fd/%d", fd);
	len = readlink(link, path, sizeof(path) - 1);
	if (len < 0)
		return 0;
	path[len] = 0;
	return strncmp(path, "/dev/pts/", 9) == 0;
}

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...) = NULL;
	va_list ap;
	void *arg;
	int rc;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (real_ioctl == NULL)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	rc = real_ioctl(fd, request, arg);
	if (rc == -1 && (errno == ENOTTY || errno == EINVAL)
		&& (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
		&& is_pty(fd)) {
		if (request == TIOCMGET && arg != NULL)
			*(int *)arg = 0;
		errno = 0;
		return 0;
	}
	return rc;
}
