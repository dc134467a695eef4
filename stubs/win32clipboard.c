/*
 * Stand-in for the Windows clipboard calls that DefaultClipboardManager.SetClipboardText makes
 * (user32: OpenClipboard, EmptyClipboard, SetClipboardData, CloseClipboard; kernel32:
 * GlobalAlloc, GlobalLock, GlobalUnlock). Windows is the host these machines lack; under Mono,
 * ClipboardManager.dll.config maps user32.dll and kernel32.dll to this library. Text set with
 * CF_UNICODETEXT goes to the X clipboard through xclip, where Mono's Clipboard.GetText reads it.
 * On Windows the real calls are used.
 *
 * Build: gcc -shared -fPIC -o libwin32clipboard.so win32clipboard.c
 */
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define CF_UNICODETEXT 13
#define GMEM_ZEROINIT 0x0040

/* A global memory block: its size, then the bytes the handle points at. */
typedef struct
{
    size_t size;
    unsigned char data[];
} GlobalBlock;

static int clipboard_open = 0;

int OpenClipboard(void *owner)
{
    (void)owner;
    if (clipboard_open)
        return 0;
    clipboard_open = 1;
    return 1;
}

int CloseClipboard(void)
{
    if (!clipboard_open)
        return 0;
    clipboard_open = 0;
    return 1;
}

/* Whether the X clipboard now reads back as the given text. */
static int x_clipboard_holds(const unsigned char *text, size_t length)
{
    FILE *xclip = popen("xclip -selection clipboard -o 2>/dev/null", "r");
    if (xclip == NULL)
        return 0;
    size_t n = 0;
    int c, same = 1;
    while ((c = fgetc(xclip)) != EOF)
        same = same && n < length && text[n++] == (unsigned char)c;
    pclose(xclip);
    return same && n == length;
}

/* Hands the text to xclip, which owns the X clipboard selection until another program takes it.
 * xclip's background copy may take the selection after the call returns, so this waits (up to
 * about two seconds) until the clipboard reads back as the text; else a later owner could lose
 * it to that copy. */
static int write_to_x_clipboard(const unsigned char *text, size_t length)
{
    FILE *xclip = popen("xclip -selection clipboard -i >/dev/null 2>&1", "w");
    if (xclip == NULL)
        return 0;
    fwrite(text, 1, length, xclip);
    if (pclose(xclip) != 0)
        return 0;
    for (int tries = 0; tries < 200 && !x_clipboard_holds(text, length); tries++)
        usleep(10000);
    return 1;
}

int EmptyClipboard(void)
{
    if (!clipboard_open)
        return 0;
    return write_to_x_clipboard((const unsigned char *)"", 0);
}

/* As on Windows, the block's contents are undefined unless GMEM_ZEROINIT is given: here they are
 * filled with a non-zero byte, so text left without its terminating null runs on. */
void *GlobalAlloc(unsigned int flags, size_t bytes)
{
    GlobalBlock *block = malloc(sizeof(GlobalBlock) + bytes);
    if (block == NULL)
        return NULL;
    memset(block->data, (flags & GMEM_ZEROINIT) ? 0 : 0xCD, bytes);
    block->size = bytes;
    return block->data;
}

void *GlobalLock(void *mem)
{
    return mem;
}

void *GlobalUnlock(void *mem)
{
    (void)mem;
    return NULL;
}

/* Converts UTF-16LE text, up to its terminating null or the block's end, to UTF-8. */
static size_t utf16_to_utf8(const uint16_t *in, size_t count, unsigned char *out)
{
    size_t n = 0;
    for (size_t i = 0; i < count && in[i] != 0; i++)
    {
        uint32_t c = in[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < count && in[i + 1] >= 0xDC00 && in[i + 1] <= 0xDFFF)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (in[++i] - 0xDC00);
        }
        if (c < 0x80)
        {
            out[n++] = (unsigned char)c;
        }
        else if (c < 0x800)
        {
            out[n++] = (unsigned char)(0xC0 | (c >> 6));
            out[n++] = (unsigned char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            out[n++] = (unsigned char)(0xE0 | (c >> 12));
            out[n++] = (unsigned char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (unsigned char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[n++] = (unsigned char)(0xF0 | (c >> 18));
            out[n++] = (unsigned char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (unsigned char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (unsigned char)(0x80 | (c & 0x3F));
        }
    }
    return n;
}

/* On success the clipboard owns the block, so it is freed here. */
void *SetClipboardData(unsigned int format, void *mem)
{
    if (!clipboard_open || format != CF_UNICODETEXT || mem == NULL)
        return NULL;

    GlobalBlock *block = (GlobalBlock *)((unsigned char *)mem - offsetof(GlobalBlock, data));
    size_t count = block->size / 2;
    unsigned char *text = malloc(count * 3 + 1);
    if (text == NULL)
        return NULL;

    int written = write_to_x_clipboard(text, utf16_to_utf8((const uint16_t *)mem, count, text));
    free(text);
    if (!written)
        return NULL;

    free(block);
    return mem;
}
