/* Stand-in for the two Windows kernel32 functions that IniFile calls through DllImport("kernel32"):
 * GetPrivateProfileString and WritePrivateProfileString, on a plain INI file of [Section] and
 * Key=Value lines, names matched without regard to case. Built into libkernel32.so, which Mono
 * loads for "kernel32". Backslashes in the file name are taken as '/'. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

struct entry { long line_start, line_end, val_start, val_end, section_end; };

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static char *read_all(const char *path, long *len)
{
    FILE *f = fopen(path, "rb");
    char *buf;
    *len = 0;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(*len + 1);
    *len = (long)fread(buf, 1, *len, f);
    fclose(f);
    return buf;
}

static void trim(const char *buf, long *b, long *e)
{
    while (*b < *e && (buf[*b] == ' ' || buf[*b] == '\t'))
        (*b)++;
    while (*e > *b && (buf[*e - 1] == ' ' || buf[*e - 1] == '\t'))
        (*e)--;
}

static int same(const char *buf, long b, long e, const char *name)
{
    return (long)strlen(name) == e - b && strncasecmp(buf + b, name, e - b) == 0;
}

/* Finds key in section: the key's line and trimmed value, or only where the section ends
 * (after its last line that is not blank); -1 where either is missing. */
static void find(const char *buf, long len, const char *section, const char *key, struct entry *f)
{
    long pos = 0;
    int in_section = 0;
    f->line_start = f->section_end = -1;
    while (pos < len) {
        long start = pos, end = pos, b, e;
        const char *eq;
        while (end < len && buf[end] != '\r' && buf[end] != '\n')
            end++;
        pos = end;
        if (pos < len && buf[pos] == '\r')
            pos++;
        if (pos < len && buf[pos] == '\n')
            pos++;
        b = start;
        e = end;
        trim(buf, &b, &e);
        if (b < e && buf[b] == '[') {
            if (in_section)
                return;
            b++;
            if (e > b && buf[e - 1] == ']')
                e--;
            trim(buf, &b, &e);
            in_section = same(buf, b, e, section);
            if (in_section)
                f->section_end = pos;
        } else if (in_section && b < e) {
            f->section_end = pos;
            eq = memchr(buf + b, '=', e - b);
            if (eq) {
                long kb = b, ke = eq - buf;
                trim(buf, &kb, &ke);
                if (same(buf, kb, ke, key)) {
                    f->line_start = start;
                    f->line_end = end;
                    f->val_start = eq - buf + 1;
                    f->val_end = e;
                    trim(buf, &f->val_start, &f->val_end);
                    return;
                }
            }
        }
    }
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    char *path = unix_path(file);
    long len, n;
    char *buf = read_all(path, &len);
    const char *v = def ? def : "";
    struct entry f;
    n = (long)strlen(v);
    if (buf) {
        find(buf, len, section, key, &f);
        if (f.line_start >= 0) {
            v = buf + f.val_start;
            n = f.val_end - f.val_start;
        }
    }
    if (size <= 0)
        n = 0;
    else {
        if (n > size - 1)
            n = size - 1;
        memcpy(ret, v, n);
        ret[n] = 0;
    }
    free(buf);
    free(path);
    return (int)n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *file)
{
    char *path = unix_path(file);
    long len;
    char *buf = read_all(path, &len);
    FILE *out;
    struct entry f = { -1, -1, -1, -1, -1 };
    if (buf)
        find(buf, len, section, key, &f);
    out = fopen(path, "wb");
    free(path);
    if (!out) {
        free(buf);
        return 0;
    }
    if (f.line_start >= 0) {
        fwrite(buf, 1, f.line_start, out);
        fprintf(out, "%s=%s", key, val);
        fwrite(buf + f.line_end, 1, len - f.line_end, out);
    } else if (f.section_end >= 0) {
        fwrite(buf, 1, f.section_end, out);
        if (buf[f.section_end - 1] != '\n')
            fputc('\n', out);
        fprintf(out, "%s=%s\n", key, val);
        fwrite(buf + f.section_end, 1, len - f.section_end, out);
    } else {
        if (buf)
            fwrite(buf, 1, len, out);
        if (len > 0 && buf[len - 1] != '\n')
            fputc('\n', out);
        fprintf(out, "[%s]\n%s=%s\n", section, key, val);
    }
    free(buf);
    return fclose(out) == 0;
}
