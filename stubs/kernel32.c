/* Stand-in for kernel32.dll's CreateSymbolicLink: makes the link with the path's backslashes
   turned into slashes. Returns non-zero on success, as Windows does. */
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static char *unix_path(const char *path)
{
	char *copy = strdup(path), *c;
	for (c = copy; *c; c++)
		if (*c == '\\')
			*c = '/';
	return copy;
}

int CreateSymbolicLink(const char *link, const char *target, int flags)
{
	char *l = unix_path(link), *t = unix_path(target);
	int ok = symlink(t, l) == 0;
	free(l);
	free(t);
	return ok;
}
