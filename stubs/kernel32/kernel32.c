/* Stand-in for the few Windows kernel32 calls the code makes, as libkernel32.so for Mono's
   DllImport("kernel32"): INI reading for PCInfo (002) and free disk space for
   DirectoryInfoExtensions.GetFreeSpace (004). */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/statvfs.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* Finds key in [section] of the file (names compared without case); copies its value, quotes
   taken off, into value. Returns 1 when found. */
static int find_value(const char *section, const char *key, const char *path, char *value, size_t size)
{
    char line[4096];
    int in_section = 0, found = 0;
    FILE *file = fopen(path, "r");
    if (file == NULL) return 0;
    while (!found && fgets(line, sizeof line, file) != NULL) {
        char *s = trim(line), *eq;
        if (strncmp(s, "\xEF\xBB\xBF", 3) == 0) s = trim(s + 3);
        if (*s == '[') {
            char *close = strchr(s, ']');
            if (close != NULL) *close = '\0';
            in_section = strcasecmp(trim(s + 1), section) == 0;
        } else if (in_section && *s != ';' && (eq = strchr(s, '=')) != NULL) {
            char *v;
            *eq = '\0';
            if (strcasecmp(trim(s), key) != 0) continue;
            v = trim(eq + 1);
            size_t n = strlen(v);
            if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) {
                v[n - 1] = '\0';
                v++;
            }
            snprintf(value, size, "%s", v);
            found = 1;
        }
    }
    fclose(file);
    return found;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char value[4096];
    const char *s = find_value(section, key, path, value, sizeof value) ? value : (def != NULL ? def : "");
    int n = (int)strlen(s);
    if (size <= 0) return 0;
    if (n > size - 1) n = size - 1;
    memcpy(ret, s, n);
    ret[n] = '\0';
    return n;
}

int GetPrivateProfileInt(const char *section, const char *key, int def, const char *path)
{
    char value[4096];
    return find_value(section, key, path, value, sizeof value) ? (int)strtol(value, NULL, 10) : def;
}

/* directory is UTF-16 (CharSet.Unicode); returns nonzero on success, errno tells the failure. */
int GetDiskFreeSpaceEx(const uint16_t *directory, uint64_t *available, uint64_t *total, uint64_t *totalFree)
{
    char path[4096];
    size_t n = 0;
    struct statvfs st;
    for (; *directory != 0 && n + 4 < sizeof path; directory++) {
        uint32_t c = *directory;
        if (c >= 0xD800 && c < 0xDC00 && directory[1] >= 0xDC00 && directory[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++directory - 0xDC00);
        if (c < 0x80) path[n++] = (char)c;
        else if (c < 0x800) { path[n++] = 0xC0 | (c >> 6); path[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { path[n++] = 0xE0 | (c >> 12); path[n++] = 0x80 | ((c >> 6) & 0x3F); path[n++] = 0x80 | (c & 0x3F); }
        else { path[n++] = 0xF0 | (c >> 18); path[n++] = 0x80 | ((c >> 12) & 0x3F); path[n++] = 0x80 | ((c >> 6) & 0x3F); path[n++] = 0x80 | (c & 0x3F); }
    }
    path[n] = '\0';
    if (statvfs(path, &st) != 0) return 0;
    if (available != NULL) *available = (uint64_t)st.f_bavail * st.f_frsize;
    if (total != NULL) *total = (uint64_t)st.f_blocks * st.f_frsize;
    if (totalFree != NULL) *totalFree = (uint64_t)st.f_bfree * st.f_frsize;
    return 1;
}
