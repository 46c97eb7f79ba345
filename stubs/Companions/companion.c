/* Stand-in for the companion programs the app starts (the video player, the PDF viewer, the live
 * class client): connects to the app's named pipe (on Linux the Unix socket
 * $TMPDIR/CoreFxPipe_<name>), reads the one line the app sends, appends it to received.log beside
 * the program, checks that every absolute path among its fields exists (writing
 * "missing: <path>" or "ok"), and stays running until killed. PIPE_NAME is set at build. */
#include <errno.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/un.h>
#include <unistd.h>

#ifndef PIPE_NAME
#error PIPE_NAME must be defined
#endif

static void log_line(const char *dir, const char *text)
{
    char path[PATH_MAX];
    snprintf(path, sizeof path, "%s/received.log", dir);
    FILE *file = fopen(path, "a");
    if (file) {
        fprintf(file, "%s\n", text);
        fclose(file);
    }
}

int main(int argc, char **argv)
{
    (void)argc;
    char self[PATH_MAX], dir[PATH_MAX];
    ssize_t n = readlink("/proc/self/exe", self, sizeof self - 1);
    if (n <= 0)
        return 1;
    self[n] = 0;
    strcpy(dir, self);
    *strrchr(dir, '/') = 0;

    const char *tmp = getenv("TMPDIR");
    struct sockaddr_un address = { .sun_family = AF_UNIX };
    snprintf(address.sun_path, sizeof address.sun_path, "%s/CoreFxPipe_%s", tmp && *tmp ? tmp : "/tmp", PIPE_NAME);
    size_t length = strlen(address.sun_path);
    if (length > 1 && address.sun_path[length - 1] == '/')
        address.sun_path[length - 1] = 0;
    for (char *p = address.sun_path; (p = strstr(p, "//")) != NULL;)
        memmove(p, p + 1, strlen(p));

    int sock = -1;
    for (int attempt = 0; attempt < 300; attempt++) {
        sock = socket(AF_UNIX, SOCK_STREAM, 0);
        if (connect(sock, (struct sockaddr *)&address, sizeof address) == 0)
            break;
        close(sock);
        sock = -1;
        usleep(100000);
    }
    if (sock < 0) {
        log_line(dir, "no pipe");
        return 1;
    }

    char line[65536];
    size_t used = 0;
    while (used < sizeof line - 1) {
        ssize_t got = read(sock, line + used, sizeof line - 1 - used);
        if (got <= 0)
            break;
        used += (size_t)got;
        if (memchr(line, '\n', used))
            break;
    }
    close(sock);
    line[used] = 0;
    char *end = strpbrk(line, "\r\n");
    if (end)
        *end = 0;
    log_line(dir, line);

    int missing = 0;
    /* Fields are separated by "|#|#|" (player, live class) or "#" (viewer: path#title). */
    char fields[65536];
    strcpy(fields, line);
    for (char *field = fields; field && *field;) {
        char *next = strchr(field, '#');
        if (next) {
            *next = 0;
            next += strspn(next + 1, "|#") + 1;
        }
        size_t end = strlen(field);
        while (end > 0 && field[end - 1] == '|')
            field[--end] = 0;
        struct stat info;
        if (field[0] == '/' && stat(field, &info) != 0) {
            char note[PATH_MAX + 16];
            snprintf(note, sizeof note, "missing: %s", field);
            log_line(dir, note);
            missing = 1;
        }
        field = next;
    }
    log_line(dir, missing ? "checked: missing files" : "checked: ok");
    fflush(NULL);

    for (;;)
        pause();
    (void)argv;
}
