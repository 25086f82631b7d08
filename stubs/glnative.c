/* Native stand-in for the game's native side (Allegro 4, its OGG add-on, the C/C++
 * runtime pieces the code imports): hands out all memory below 2 GB because the code
 * keeps pointers in 4-byte slots.
 *
 * Build: gcc -shared -fPIC -O2 -o libglnative.so stubs/glnative.c -Wl,--no-as-needed -lm
 * rand, srand, atoi, ceil, fread, fclose and ftell are deliberately not defined here:
 * lookups through this library find them in libc/libm, which it links against. */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

/* ---------------------------------------------------------------- low heap */
/* One region mapped at a fixed address below 2 GB. Every block has an 8-byte header
 * (size class, in-use mark) and a total size from a table of classes (16, 24, then
 * 12-25% apart from 32 bytes up).
 * Freed blocks go onto their class's free list and are reused first; otherwise the
 * block is cut from the untouched end of the region. */

#define HEAP_SIZE ((size_t)256 << 20)
#define MAX_CLASSES 128
#define MARK_USED 0x55534544u
#define MARK_FREE 0x46524545u

typedef struct Block { uint32_t cls, mark; } Block;   /* header; payload follows */

static pthread_mutex_t heap_lock = PTHREAD_MUTEX_INITIALIZER;
static char *heap_base, *heap_top, *heap_end;
static size_t class_size[MAX_CLASSES];                 /* header included */
static Block *free_list[MAX_CLASSES];
static int n_classes;

static int heap_init(void)
{
    static const uintptr_t tries[] = { 0x10000000, 0x20000000, 0x30000000,
                                       0x40000000, 0x50000000, 0x60000000 };
    size_t i, s, quarter;

    for (i = 0; i < sizeof tries / sizeof *tries && !heap_base; i++) {
        void *want = (void *)tries[i];
        void *p = mmap(want, HEAP_SIZE, PROT_READ | PROT_WRITE,
                       MAP_PRIVATE | MAP_ANONYMOUS | MAP_NORESERVE | MAP_FIXED_NOREPLACE, -1, 0);
        if (p == want)
            heap_base = p;
        else if (p != MAP_FAILED)   /* an old kernel took the address as a mere hint */
            munmap(p, HEAP_SIZE);
    }
    if (!heap_base) {
        fputs("glnative: cannot map memory below 2 GB\n", stderr);
        return 0;
    }
    heap_top = heap_base;
    heap_end = heap_base + HEAP_SIZE;
    /* 16, 24, 32, 40, 48, 56, 64, 80, 96, ...: each step is a quarter of the power of
     * two at or below the size, at least 8, so sizes stay multiples of 8 */
    for (s = 16; n_classes < MAX_CLASSES; s += quarter > 8 ? quarter : 8) {
        class_size[n_classes++] = s;
        if (s >= HEAP_SIZE)
            break;
        quarter = ((size_t)1 << (63 - __builtin_clzll(s))) / 4;
    }
    return 1;
}

static int class_for(size_t total)
{
    int lo = 0, hi = n_classes - 1;

    while (lo < hi) {
        int mid = (lo + hi) / 2;
        if (class_size[mid] >= total)
            hi = mid;
        else
            lo = mid + 1;
    }
    return lo;
}

static void *low_alloc(size_t size)
{
    Block *b = NULL;
    int c;

    pthread_mutex_lock(&heap_lock);
    if ((heap_base || heap_init()) && size <= HEAP_SIZE - sizeof(Block)) {
        c = class_for(size + sizeof(Block));
        if (!free_list[c] && (size_t)(heap_end - heap_top) >= class_size[c]) {
            b = (Block *)heap_top;
            heap_top += class_size[c];
            b->cls = c;
        } else {                     /* reuse this class, or failing that any larger one */
            while (c < n_classes && !free_list[c])
                c++;
            if (c < n_classes) {
                b = free_list[c];
                free_list[c] = *(Block **)(b + 1);
            }
        }
        if (b)
            b->mark = MARK_USED;
    }
    pthread_mutex_unlock(&heap_lock);
    return b ? b + 1 : NULL;
}

static void low_free(void *p)
{
    Block *b = (Block *)p - 1;

    if (!p)
        return;
    pthread_mutex_lock(&heap_lock);
    if ((char *)p < heap_base + sizeof(Block) || (char *)p >= heap_top
        || ((uintptr_t)p & 7) || b->mark != MARK_USED) {
        fprintf(stderr, "glnative: ignoring free of %p, not a live block\n", p);
    } else {
        b->mark = MARK_FREE;
        *(Block **)p = free_list[b->cls];
        free_list[b->cls] = b;
    }
    pthread_mutex_unlock(&heap_lock);
}

/* For callers that, like C++ operator new, cannot handle a null result. */
static void *must_alloc(size_t size)
{
    void *p = low_alloc(size);

    if (!p) {
        fprintf(stderr, "glnative: out of low memory (%zu bytes wanted)\n", size);
        abort();
    }
    return p;
}

/* ---------------------------------------------------------------- C/C++ runtime */

void *new(unsigned size) { return must_alloc(size); }

void delete(void *p) { low_free(p); }

int memmove_s(void *dst, unsigned dst_size, const void *src, unsigned count)
{
    if (count == 0)
        return 0;
    if (!dst || !src)
        return EINVAL;
    if (count > dst_size) {
        memset(dst, 0, dst_size);
        return ERANGE;
    }
    memmove(dst, src, count);
    return 0;
}

int _fseeki64(FILE *f, long long off, int whence) { return fseeko(f, (off_t)off, whence); }

void _invalid_parameter_noinfo(void) { fputs("invalid parameter\n", stderr); }

/* ---------------------------------------------------------------- std::string */
/* A string lives in a caller-owned 28-byte slot: buffer pointer (low heap, 0 when the
 * string is empty), length and capacity as 32-bit words; the rest is unused. The buffer
 * always ends in a NUL. */

typedef struct Str { uint32_t buf, len, cap, unused[4]; } Str;
_Static_assert(sizeof(Str) == 28, "string slot must be 28 bytes");

static char empty_chars[1];

static char *str_chars(const Str *s) { return s->buf ? (char *)(uintptr_t)s->buf : empty_chars; }

static void *str_init(void *slot, const char *chars, size_t len)   /* slot is raw */
{
    Str *s = slot;
    char *b;

    memset(s, 0, sizeof *s);
    if (len) {
        b = must_alloc(len + 1);
        memcpy(b, chars, len);
        b[len] = 0;
        s->buf = (uint32_t)(uintptr_t)b;
        s->len = s->cap = (uint32_t)len;
    }
    return slot;
}

void *ConstructString(void *slot) { return str_init(slot, "", 0); }

void *ConstructStringChars(void *slot, const char *s) { return str_init(slot, s, s ? strlen(s) : 0); }

void *ConstructStringCopy(void *slot, const void *other)
{
    const Str *o = other;
    return str_init(slot, str_chars(o), o->len);
}

void DestroyString(void *slot)
{
    Str *s = slot;
    low_free((void *)(uintptr_t)s->buf);
    memset(s, 0, sizeof *s);
}

void *AssignString(void *slot, const void *other)
{
    const Str *o = other;
    Str copy;

    if (slot != other) {
        str_init(&copy, str_chars(o), o->len);
        DestroyString(slot);
        memcpy(slot, &copy, sizeof copy);
    }
    return slot;
}

char *GetStringChars(void *slot) { return str_chars(slot); }

void SwapStrings(void *a, void *b)
{
    Str t;
    memcpy(&t, a, sizeof t);
    memmove(a, b, sizeof t);
    memcpy(b, &t, sizeof t);
}

/* ---------------------------------------------------------------- Allegro 4 */
/* Memory bitmaps only, 32-bit colour 0x00RRGGBB. Header and pixels are one low-heap
 * block: w at 0 and h at 4 as in Allegro, the pixel pointer at 8, the pixels at 16,
 * row after row. */

typedef struct BITMAP { int w, h; int *pix; } BITMAP;

#define MASK_COLOR 0xFF00FF

static int *row(BITMAP *b, int y) { return b->pix + (size_t)y * b->w; }

BITMAP *create_bitmap(int w, int h)
{
    BITMAP *b;

    if (w < 0 || h < 0 || (size_t)w * h > HEAP_SIZE / sizeof(int))
        return NULL;
    b = low_alloc(sizeof *b + (size_t)w * h * sizeof(int));
    if (!b)
        return NULL;
    b->w = w;
    b->h = h;
    b->pix = (int *)(b + 1);
    memset(b->pix, 0, (size_t)w * h * sizeof(int));
    return b;
}

void destroy_bitmap(BITMAP *b) { low_free(b); }

void clear_bitmap(BITMAP *b)
{
    if (b)
        memset(b->pix, 0, (size_t)b->w * b->h * sizeof(int));
}

int makecol(int r, int g, int b) { return (r << 16) | (g << 8) | b; }

int getpixel(BITMAP *b, int x, int y)
{
    if (!b || x < 0 || y < 0 || x >= b->w || y >= b->h)
        return -1;
    return row(b, y)[x];
}

/* Clips a copy of n units from position *s in a source of length slen to position *d
 * in a destination of length dlen, along one axis; returns whether anything is left. */
static int clip_axis(int *s, int *d, int *n, int slen, int dlen)
{
    if (*s < 0) { *d -= *s; *n += *s; *s = 0; }
    if (*d < 0) { *s -= *d; *n += *d; *d = 0; }
    if (*n > slen - *s) *n = slen - *s;
    if (*n > dlen - *d) *n = dlen - *d;
    return *n > 0;
}

void blit(BITMAP *src, BITMAP *dst, int sx, int sy, int dx, int dy, int w, int h)
{
    int y;

    if (!src || !dst || !clip_axis(&sx, &dx, &w, src->w, dst->w)
        || !clip_axis(&sy, &dy, &h, src->h, dst->h))
        return;
    if (src == dst && dy > sy)       /* overlapping copy downwards: go bottom-up */
        for (y = h - 1; y >= 0; y--)
            memmove(row(dst, dy + y) + dx, row(src, sy + y) + sx, w * sizeof(int));
    else
        for (y = 0; y < h; y++)
            memmove(row(dst, dy + y) + dx, row(src, sy + y) + sx, w * sizeof(int));
}

/* Draws spr at (x, y), mirrored across (hflip) and/or upside down (vflip), clipped, skipping the
 * mask colour. */
static void draw_sprite_flipped(BITMAP *dst, BITMAP *spr, int x, int y, int hflip, int vflip)
{
    int i, j;

    if (!dst || !spr)
        return;
    for (j = 0; j < spr->h; j++) {
        const int *s;
        int *d;

        if (y + j < 0 || y + j >= dst->h)
            continue;
        s = row(spr, vflip ? spr->h - 1 - j : j);
        d = row(dst, y + j);
        for (i = 0; i < spr->w; i++) {
            int c = s[hflip ? spr->w - 1 - i : i];

            if (x + i >= 0 && x + i < dst->w && c != MASK_COLOR)
                d[x + i] = c;
        }
    }
}

void draw_sprite(BITMAP *dst, BITMAP *spr, int x, int y)
{
    draw_sprite_flipped(dst, spr, x, y, 0, 0);
}

void draw_sprite_h_flip(BITMAP *dst, BITMAP *spr, int x, int y)
{
    draw_sprite_flipped(dst, spr, x, y, 1, 0);
}

void draw_sprite_v_flip(BITMAP *dst, BITMAP *spr, int x, int y)
{
    draw_sprite_flipped(dst, spr, x, y, 0, 1);
}

void draw_sprite_vh_flip(BITMAP *dst, BITMAP *spr, int x, int y)
{
    draw_sprite_flipped(dst, spr, x, y, 1, 1);
}

void rectfill(BITMAP *b, int x1, int y1, int x2, int y2, int color)
{
    int t, x, y;

    if (!b)
        return;
    if (x1 > x2) { t = x1; x1 = x2; x2 = t; }
    if (y1 > y2) { t = y1; y1 = y2; y2 = t; }
    if (x1 < 0) x1 = 0;
    if (y1 < 0) y1 = 0;
    if (x2 >= b->w) x2 = b->w - 1;
    if (y2 >= b->h) y2 = b->h - 1;
    for (y = y1; y <= y2; y++)
        for (x = x1; x <= x2; x++)
            row(b, y)[x] = color;
}

void rect(BITMAP *b, int x1, int y1, int x2, int y2, int color)
{
    rectfill(b, x1, y1, x2, y1, color);
    rectfill(b, x1, y2, x2, y2, color);
    rectfill(b, x1, y1, x1, y2, color);
    rectfill(b, x2, y1, x2, y2, color);
}

static uint32_t rd16(const unsigned char *p) { return p[0] | p[1] << 8; }
static uint32_t rd32(const unsigned char *p) { return rd16(p) | rd16(p + 2) << 16; }

static unsigned char *read_file(const char *name, size_t *size)
{
    FILE *f = name ? fopen(name, "rb") : NULL;
    unsigned char *d = NULL;
    long n = 0;

    if (!f)
        return NULL;
    if (fseek(f, 0, SEEK_END) == 0 && (n = ftell(f)) > 0 && fseek(f, 0, SEEK_SET) == 0
        && (d = malloc(n)) != NULL && fread(d, 1, n, f) != (size_t)n) {
        free(d);
        d = NULL;
    }
    fclose(f);
    *size = (size_t)n;
    return d;
}

/* Windows BMP: uncompressed 8 (palette), 24 and 32 bpp, the latter also as BI_BITFIELDS
 * with the usual masks; bottom-up or top-down. */
static BITMAP *decode_bmp(const unsigned char *d, size_t n)
{
    uint32_t off, hsize, bpp, comp, ncolors, pal[256] = { 0 };
    int32_t w, h;
    int top_down, x, y;
    size_t stride, i;
    BITMAP *b;

    if (n < 54 || d[0] != 'B' || d[1] != 'M')
        return NULL;
    off = rd32(d + 10);
    hsize = rd32(d + 14);
    w = (int32_t)rd32(d + 18);
    h = (int32_t)rd32(d + 22);
    bpp = rd16(d + 28);
    comp = rd32(d + 30);
    ncolors = rd32(d + 46);
    top_down = h < 0;
    if (top_down)
        h = h == INT32_MIN ? 0 : -h;
    if (hsize < 40 || hsize > n - 14 || w <= 0 || h <= 0 || w > 65536 || h > 65536)
        return NULL;
    if (!(bpp == 8 || bpp == 24 || bpp == 32))
        return NULL;
    if (comp == 3) {                 /* masks follow the 40-byte part of the header */
        if (bpp != 32 || n < 66 || rd32(d + 54) != 0xFF0000 || rd32(d + 58) != 0xFF00
            || rd32(d + 62) != 0xFF)
            return NULL;
    } else if (comp != 0) {
        return NULL;
    }
    stride = ((size_t)w * bpp + 31) / 32 * 4;
    if (off > n || stride * h > n - off)
        return NULL;
    if (bpp == 8) {
        if (ncolors == 0 || ncolors > 256)
            ncolors = 256;
        for (i = 0; i < ncolors && 14 + hsize + 4 * i + 4 <= n; i++)
            pal[i] = rd32(d + 14 + hsize + 4 * i) & 0xFFFFFF;
    }
    b = create_bitmap(w, h);
    if (!b)
        return NULL;
    for (y = 0; y < h; y++) {
        const unsigned char *s = d + off + stride * (top_down ? y : h - 1 - y);
        int *p = row(b, y);
        for (x = 0; x < w; x++) {
            if (bpp == 8)
                p[x] = (int)pal[s[x]];
            else if (bpp == 24)
                p[x] = s[3 * x] | s[3 * x + 1] << 8 | s[3 * x + 2] << 16;
            else
                p[x] = (int)(rd32(s + 4 * x) & 0xFFFFFF);
        }
    }
    return b;
}

BITMAP *load_bmp(const char *file, void *pal)
{
    size_t n;
    unsigned char *d = read_file(file, &n);
    BITMAP *b = d ? decode_bmp(d, n) : NULL;

    (void)pal;
    free(d);
    return b;
}

BITMAP *load_bitmap(const char *file, void *pal) { return load_bmp(file, pal); }

/* There is no sound device here: a sample "plays" silently on voice 0. */
int play_sample(void *spl, int vol, int pan, int freq, int loop)
{
    (void)vol; (void)pan; (void)freq; (void)loop;
    return spl ? 0 : -1;
}

void logg_destroy_stream(void *stream) { low_free(stream); }

/* ---------------------------------------------------------------- program entry */
/* Splits the command line at white space (double quotes group a word and are
 * dropped), puts the running program's path in front and calls the program's main. */
int _WinMain(int (*main_fn)(int, char **), void *inst, void *prev, char *cmd_line, int show)
{
    const char *p = cmd_line ? cmd_line : "";
    size_t len = strlen(p);
    char **argv = must_alloc(((len + 1) / 2 + 2) * sizeof *argv);
    char *words = must_alloc(len + 1), *out = words;
    char *exe = must_alloc(4096);
    ssize_t n = readlink("/proc/self/exe", exe, 4095);
    int argc = 0, quoted, result;

    (void)inst; (void)prev; (void)show;
    exe[n > 0 ? n : 0] = 0;
    argv[argc++] = exe;
    for (;;) {
        while (isspace((unsigned char)*p))
            p++;
        if (!*p)
            break;
        argv[argc++] = out;
        for (quoted = 0; *p && (quoted || !isspace((unsigned char)*p)); p++)
            if (*p == '"')
                quoted = !quoted;
            else
                *out++ = *p;
        *out++ = 0;
    }
    argv[argc] = NULL;
    result = main_fn(argc, argv);
    low_free(exe);
    low_free(words);
    low_free(argv);
    return result;
}
