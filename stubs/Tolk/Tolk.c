/* Stand-in for Tolk, the screen-reader output library that CoteriesAccess loads as Tolk.dll.
   No screen reader is driven: each text is written as one UTF-8 line to standard output. */
#include <stdint.h>
#include <stdio.h>

static int loaded;
static const uint16_t reader_name[] = { 's', 't', 'd', 'o', 'u', 't', 0 };

void Tolk_Load(void) { loaded = 1; }
void Tolk_Unload(void) { loaded = 0; }
int Tolk_IsLoaded(void) { return loaded; }
int Tolk_HasSpeech(void) { return loaded; }
int Tolk_Silence(void) { return loaded; }
const uint16_t *Tolk_DetectScreenReader(void) { return loaded ? reader_name : NULL; }

/* text is UTF-16, as CharSet.Unicode passes it; a line cannot be cut off, so interrupt is unused. */
int Tolk_Output(const uint16_t *text, int interrupt)
{
    (void)interrupt;
    if (!loaded || !text) return 0;
    for (; *text; text++) {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        if (c < 0x80) {
            putchar((int)c);
        } else if (c < 0x800) {
            putchar(0xC0 | c >> 6);
            putchar(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            putchar(0xE0 | c >> 12);
            putchar(0x80 | (c >> 6 & 0x3F));
            putchar(0x80 | (c & 0x3F));
        } else {
            putchar(0xF0 | c >> 18);
            putchar(0x80 | (c >> 12 & 0x3F));
            putchar(0x80 | (c >> 6 & 0x3F));
            putchar(0x80 | (c & 0x3F));
        }
    }
    putchar('\n');
    fflush(stdout);
    return 1;
}
