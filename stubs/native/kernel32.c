/*
 * Stand-in for the few kernel32.dll functions the elevated helper and the module locator call
 * (SetDllDirectory, GetNamedPipeServerProcessId, OpenProcess, QueryFullProcessImageName,
 * FindFirstFileW, FindClose), done with Linux means: SO_PEERCRED on the pipe's Unix socket,
 * /proc/PID/exe for a process image and lstat for links. Strings are UTF-16 as on Windows;
 * the names are those .NET looks up here (it appends no W suffix on Linux).
 * FindFirstFileW takes a plain path (no wildcards). Built by native.targets.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <limits.h>
#include <signal.h>
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <unistd.h>

typedef int32_t BOOL;
typedef uint16_t WCHAR;

typedef struct { uint32_t low, high; } FILETIME;

typedef struct {
    uint32_t dwFileAttributes;
    FILETIME ftCreationTime, ftLastAccessTime, ftLastWriteTime;
    uint32_t nFileSizeHigh, nFileSizeLow;
    uint32_t dwReserved0, dwReserved1;
    WCHAR cFileName[260];
    WCHAR cAlternateFileName[14];
} WIN32_FIND_DATAW;

#define INVALID_HANDLE_VALUE ((intptr_t)-1)
#define FILE_ATTRIBUTE_READONLY 0x1
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_NORMAL 0x80
#define FILE_ATTRIBUTE_REPARSE_POINT 0x400
#define IO_REPARSE_TAG_SYMLINK 0xA000000Cu

/* UTF-16 (NUL-terminated) to UTF-8; returns a malloc'd string or NULL. */
static char *to_utf8(const WCHAR *s)
{
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | (c >> 18); *p++ = 0x80 | ((c >> 12) & 0x3F); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* UTF-8 to UTF-16 into out (cap units incl. NUL); returns units written without NUL, or -1. */
static long to_utf16(const char *s, WCHAR *out, size_t cap)
{
    size_t n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = (c & 0x07) << 18; c |= (*p++ & 0x3F) << 12; c |= (*p++ & 0x3F) << 6; c |= *p++ & 0x3F; }
        else if (c >= 0xE0) { c = (c & 0x0F) << 12; c |= (*p++ & 0x3F) << 6; c |= *p++ & 0x3F; }
        else if (c >= 0xC0) { c = (c & 0x1F) << 6; c |= *p++ & 0x3F; }
        if (c >= 0x10000) {
            if (n + 2 >= cap) return -1;
            c -= 0x10000;
            out[n++] = 0xD800 + (c >> 10);
            out[n++] = 0xDC00 + (c & 0x3FF);
        } else {
            if (n + 1 >= cap) return -1;
            out[n++] = (WCHAR)c;
        }
    }
    if (n >= cap) return -1;
    out[n] = 0;
    return (long)n;
}

/* dlopen here never searches the current directory, which is what SetDllDirectory("") asks for. */
BOOL SetDllDirectory(const WCHAR *path)
{
    (void)path;
    return 1;
}

BOOL GetNamedPipeServerProcessId(intptr_t pipe, uint32_t *serverProcessId)
{
    struct ucred cred;
    socklen_t len = sizeof cred;
    if (getsockopt((int)pipe, SOL_SOCKET, SO_PEERCRED, &cred, &len) != 0) return 0;
    *serverProcessId = (uint32_t)cred.pid;
    return 1;
}

/* The process id serves as its own handle; 0 (failure) when no such process exists. */
intptr_t OpenProcess(int32_t access, BOOL inherit, int32_t processId)
{
    (void)access; (void)inherit;
    if (processId <= 0 || (kill(processId, 0) != 0 && errno != EPERM)) return 0;
    return processId;
}

BOOL QueryFullProcessImageName(intptr_t process, uint32_t flags, WCHAR *exeName, uint32_t *size)
{
    char link[64], target[PATH_MAX];
    (void)flags;
    if (process <= 0) { errno = EBADF; return 0; }
    snprintf(link, sizeof link, "/proc/%ld/exe", (long)process);
    ssize_t n = readlink(link, target, sizeof target - 1);
    if (n < 0) return 0;
    target[n] = 0;
    long units = to_utf16(target, exeName, *size);
    if (units < 0) { errno = ENOBUFS; return 0; }
    *size = (uint32_t)units;
    return 1;
}

static FILETIME to_filetime(struct timespec t)
{
    /* 100 ns intervals since 1601-01-01. */
    uint64_t v = ((uint64_t)t.tv_sec + 11644473600ull) * 10000000ull + (uint64_t)t.tv_nsec / 100;
    FILETIME f = { (uint32_t)v, (uint32_t)(v >> 32) };
    return f;
}

intptr_t FindFirstFileW(const WCHAR *fileName, WIN32_FIND_DATAW *data)
{
    char *path = to_utf8(fileName);
    struct stat st;
    if (!path) return INVALID_HANDLE_VALUE;
    int rc = lstat(path, &st);
    if (rc != 0) { free(path); return INVALID_HANDLE_VALUE; }

    memset(data, 0, sizeof *data);
    if (S_ISDIR(st.st_mode)) data->dwFileAttributes |= FILE_ATTRIBUTE_DIRECTORY;
    if (!(st.st_mode & 0222)) data->dwFileAttributes |= FILE_ATTRIBUTE_READONLY;
    if (S_ISLNK(st.st_mode)) {
        data->dwFileAttributes |= FILE_ATTRIBUTE_REPARSE_POINT;
        data->dwReserved0 = IO_REPARSE_TAG_SYMLINK;
    }
    if (!data->dwFileAttributes) data->dwFileAttributes = FILE_ATTRIBUTE_NORMAL;
    data->ftCreationTime = to_filetime(st.st_ctim);
    data->ftLastAccessTime = to_filetime(st.st_atim);
    data->ftLastWriteTime = to_filetime(st.st_mtim);
    data->nFileSizeHigh = (uint32_t)((uint64_t)st.st_size >> 32);
    data->nFileSizeLow = (uint32_t)st.st_size;
    const char *slash = strrchr(path, '/');
    to_utf16(slash ? slash + 1 : path, data->cFileName, 260);
    free(path);

    /* A real handle so that FindClose has something to release. */
    void *handle = malloc(1);
    return handle ? (intptr_t)handle : INVALID_HANDLE_VALUE;
}

BOOL FindClose(intptr_t findFile)
{
    if (findFile == 0 || findFile == INVALID_HANDLE_VALUE) { errno = EBADF; return 0; }
    free((void *)findFile);
    return 1;
}
