/* Stand-in for the Windows kernel32 profile (INI) and execution-state functions,
 * for running under Mono on Linux through LD_PRELOAD.
 * Build: gcc -shared -fPIC -o stubs/kernel32/libkernel32.so stubs/kernel32/kernel32.c
 * W functions take UTF-16 (uint16_t), the A function UTF-8; INI files are UTF-8. */
#define _POSIX_C_SOURCE 200809L
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/types.h>

/* An INI file as lines without their line ends. */
typedef struct { char **line; size_t n, cap; } ini_t;

static uint32_t exec_state;

/* UTF-16 string to a new UTF-8 string; NULL stays NULL. */
static char *to8(const uint16_t *w)
{
    static const unsigned char lead[] = { 0, 0xC0, 0xE0, 0xF0 };
    size_t n = 0;
    if (!w) return NULL;
    while (w[n]) n++;
    char *s = malloc(3 * n + 1), *o = s;
    if (!s) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00u);
        else if (c >= 0xD800 && c < 0xE000)
            c = 0xFFFD; /* lone surrogate */
        int k = c < 0x80 ? 0 : c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
        *o++ = (char)(lead[k] | c >> 6 * k);
        while (k--) *o++ = (char)(0x80 | (c >> 6 * k & 0x3F));
    }
    *o = 0;
    return s;
}

/* n bytes of UTF-8 (nulls allowed) to UTF-16 in w (room for n units); returns units. */
static size_t to16(const char *s, size_t n, uint16_t *w)
{
    const unsigned char *p = (const unsigned char *)s, *end = p + n;
    size_t o = 0;
    while (p < end) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if ((c >= 0x80 && c < 0xC0) || c >= 0xF8) { c = 0xFFFD; more = 0; }
        else if (more) c &= 0x3Fu >> more;
        for (; more && p < end && (*p & 0xC0) == 0x80; more--) c = c << 6 | (*p++ & 0x3Fu);
        if (more || c > 0x10FFFF) c = 0xFFFD;
        if (c >= 0x10000) {
            c -= 0x10000;
            w[o++] = (uint16_t)(0xD800 | c >> 10);
            c = 0xDC00 | (c & 0x3FF);
        }
        w[o++] = (uint16_t)c;
    }
    return o;
}

/* Copy n units of u bytes to buf, cut to fit. A list ends with an extra null. */
static uint32_t put(void *buf, size_t u, uint32_t size, const void *src, size_t n, int list)
{
    size_t z = list ? 2 : 1; /* nulls needed at the end when cut */
    if (!buf || !size) return 0;
    if (size < z) { memset(buf, 0, u); return 0; }
    int cut = n + 1 > size;
    if (cut) n = size - z;
    memcpy(buf, src, n * u);
    memset((char *)buf + n * u, 0, (list && (cut || !n) ? 2 : 1) * u);
    return (uint32_t)n;
}

/* ASCII case-insensitive compare of s[0..n) with the C string t. */
static int name_eq(const char *s, size_t n, const char *t)
{
    for (size_t i = 0; i < n; i++, t++) {
        int a = (unsigned char)s[i], b = (unsigned char)*t;
        if (a >= 'A' && a <= 'Z') a += 32;
        if (b >= 'A' && b <= 'Z') b += 32;
        if (!b || a != b) return 0;
    }
    return !*t;
}

static int is_space(char c) { return c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\v' || c == '\f'; }

/* Trim whitespace around s[0..*n). */
static const char *trim(const char *s, size_t *n)
{
    while (*n && is_space(*s)) s++, (*n)--;
    while (*n && is_space(s[*n - 1])) (*n)--;
    return s;
}

/* Name of a "[name]" line, or NULL. */
static const char *section_of(const char *l, size_t *n)
{
    size_t len = strlen(l);
    l = trim(l, &len);
    const char *e = len && l[0] == '[' ? memchr(l, ']', len) : NULL;
    if (!e) return NULL;
    *n = (size_t)(e - l - 1);
    return trim(l + 1, n);
}

/* Key of a "key=value" line (value in *v, *vn), or NULL for comments and other lines. */
static const char *key_of(const char *l, size_t *kn, const char **v, size_t *vn)
{
    while (is_space(*l)) l++;
    const char *eq = *l == ';' || *l == '#' ? NULL : strchr(l, '=');
    if (!eq) return NULL;
    *kn = (size_t)(eq - l);
    *vn = strlen(eq + 1);
    *v = trim(eq + 1, vn);
    return trim(l, kn);
}

static void ini_free(ini_t *f)
{
    for (size_t i = 0; i < f->n; i++) free(f->line[i]);
    free(f->line);
    memset(f, 0, sizeof *f);
}

/* Insert line s (taking ownership) at index at; -1 on failure. */
static int ini_insert(ini_t *f, size_t at, char *s)
{
    if (s && f->n == f->cap) {
        char **p = realloc(f->line, (f->cap * 2 + 16) * sizeof *p);
        if (p) { f->line = p; f->cap = f->cap * 2 + 16; }
    }
    if (!s || f->n == f->cap) { free(s); return -1; }
    memmove(f->line + at + 1, f->line + at, (f->n - at) * sizeof *f->line);
    f->line[at] = s;
    f->n++;
    return 0;
}

static void ini_remove(ini_t *f, size_t at, size_t count)
{
    for (size_t i = at; i < at + count; i++) free(f->line[i]);
    memmove(f->line + at, f->line + at + count, (f->n - at - count) * sizeof *f->line);
    f->n -= count;
}

/* Read a file into f; a missing file is empty. On error returns -1 and leaves f empty. */
static int ini_load(ini_t *f, const char *path)
{
    char *l = NULL;
    size_t cap = 0;
    ssize_t r;
    memset(f, 0, sizeof *f);
    FILE *fp = path ? fopen(path, "rb") : NULL;
    if (!fp) return path && errno == ENOENT ? 0 : -1;
    while ((r = getline(&l, &cap, fp)) > 0) {
        if (l[r - 1] == '\n') l[--r] = 0;
        if (r && l[r - 1] == '\r') l[--r] = 0;
        if (ini_insert(f, f->n, strdup(l))) break;
    }
    int bad = ferror(fp) || r > 0;
    free(l);
    fclose(fp);
    if (bad) ini_free(f);
    return bad ? -1 : 0;
}

/* Rewrite the whole file; nonzero on success. */
static int ini_save(const ini_t *f, const char *path)
{
    FILE *fp = fopen(path, "wb");
    if (!fp) return 0;
    for (size_t i = 0; i < f->n; i++) fprintf(fp, "%s\n", f->line[i]);
    int bad = ferror(fp);
    return fclose(fp) == 0 && !bad;
}

/* Header index of the first section named app (f->n if none); *end = next header. */
static size_t find_section(const ini_t *f, const char *app, size_t *end)
{
    size_t i, n;
    const char *s;
    for (i = 0; i < f->n; i++)
        if ((s = section_of(f->line[i], &n)) && name_eq(s, n, app)) break;
    for (*end = i < f->n ? i + 1 : f->n; *end < f->n && !section_of(f->line[*end], &n); (*end)++) {}
    return i;
}

/* UTF-8 result: the key's value, or a null-separated list of sections (app NULL) or
 * of a section's keys (key NULL). NULL when the value is missing. */
static char *query(const char *app, const char *key, const char *file, size_t *len, int *list)
{
    ini_t f;
    size_t i, n, vn, from = 0, to, cap = 1;
    const char *name, *v;
    int found = 0;
    *list = !app || !key;
    *len = 0;
    ini_load(&f, file); /* on error f is empty */
    for (i = 0; i < f.n; i++) cap += strlen(f.line[i]) + 1;
    char *out = malloc(cap);
    to = f.n;
    if (app) from = find_section(&f, app, &to) + 1;
    for (i = from; out && i < to; i++) {
        if (!(name = app ? key_of(f.line[i], &n, &v, &vn) : section_of(f.line[i], &n))) continue;
        if (*list) { memcpy(out + *len, name, n); *len += n; out[(*len)++] = 0; }
        else if (name_eq(name, n, key)) { memcpy(out, v, vn); *len = vn; found = 1; break; }
    }
    ini_free(&f);
    if (out && !*list && !found) { free(out); out = NULL; }
    if (out) out[*len] = 0;
    return out;
}

uint32_t GetPrivateProfileStringA(const char *app, const char *key, const char *def, char *buf, uint32_t size, const char *file)
{
    size_t n;
    int list;
    const char *d = def ? def : "";
    char *r = query(app, key, file, &n, &list);
    if (!r) n = list ? 0 : strlen(d);
    uint32_t ret = put(buf, 1, size, r ? r : d, n, list);
    free(r);
    return ret;
}

uint32_t GetPrivateProfileStringW(const uint16_t *app, const uint16_t *key, const uint16_t *def, uint16_t *buf, uint32_t size, const uint16_t *file)
{
    static const uint16_t empty[1];
    char *a = to8(app), *k = to8(key), *f = to8(file), *r;
    const uint16_t *src = def ? def : empty;
    uint16_t *w = NULL;
    size_t n;
    int list;
    r = query(a, k, f, &n, &list);
    if (r && (w = malloc((n + 1) * sizeof *w))) { n = to16(r, n, w); src = w; }
    else if (r || list) n = 0;
    else for (n = 0; src[n]; n++) {}
    uint32_t ret = put(buf, sizeof *buf, size, src, n, list);
    free(a); free(k); free(f); free(r); free(w);
    return ret;
}

uint32_t GetPrivateProfileIntW(const uint16_t *app, const uint16_t *key, int32_t def, const uint16_t *file)
{
    char *a = to8(app), *k = to8(key), *f = to8(file), *r = NULL;
    uint32_t ret = (uint32_t)def, x = 0;
    size_t n;
    int list;
    if (a && k && (r = query(a, k, f, &n, &list))) {
        const char *p = r + (*r == '-' || *r == '+');
        while (*p >= '0' && *p <= '9') x = x * 10 + (uint32_t)(*p++ - '0');
        ret = *r == '-' ? 0u - x : x; /* two's complement for negatives */
    }
    free(a); free(k); free(f); free(r);
    return ret;
}

/* Set key=val, delete the key (val NULL) or delete the section (key NULL). */
static int write_profile(const char *app, const char *key, const char *val, const char *path)
{
    ini_t f;
    size_t s, e, i, n, vn;
    const char *k, *v;
    int ok = 1;
    if (ini_load(&f, path)) return 0;
    s = find_section(&f, app, &e);
    for (i = s + 1; key && i < e; i++)
        if ((k = key_of(f.line[i], &n, &v, &vn)) && name_eq(k, n, key)) break;
    if (!key || !val) {
        if (s == f.n || (key && i >= e)) { ini_free(&f); return 1; } /* nothing to delete */
        if (key) ini_remove(&f, i, 1);
        else ini_remove(&f, s, e - s);
    } else {
        char *l = malloc(strlen(key) + strlen(val) + 2), *h = NULL;
        if (l) sprintf(l, "%s=%s", key, val);
        if (l && i < e) { free(f.line[i]); f.line[i] = l; }
        else if (l && s == f.n) {
            if ((h = malloc(strlen(app) + 3))) sprintf(h, "[%s]", app);
            if (ini_insert(&f, f.n, h)) { free(l); ok = 0; }
            else ok = !ini_insert(&f, f.n, l);
        } else if (l) {
            /* new key goes after the section's last non-blank line */
            while (e > s + 1 && f.line[e - 1][strspn(f.line[e - 1], " \t")] == 0) e--;
            ok = !ini_insert(&f, e, l);
        } else ok = 0;
    }
    ok = ok && ini_save(&f, path);
    ini_free(&f);
    return ok;
}

int32_t WritePrivateProfileStringW(const uint16_t *app, const uint16_t *key, const uint16_t *str, const uint16_t *file)
{
    char *a = to8(app), *k = to8(key), *v = to8(str), *f = to8(file);
    int ok = a && f && write_profile(a, k, v, f);
    free(a); free(k); free(f); free(v);
    return ok;
}

/* No power management here: just remember the flags and return the previous ones. */
uint32_t SetThreadExecutionState(uint32_t flags)
{
    uint32_t prev = exec_state;
    exec_state = flags;
    return prev;
}
