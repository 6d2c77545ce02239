/* Stand-in for the one kernel32 call Lanviria's IniFile makes, GetPrivateProfileString (Unicode form),
 * which this system lacks. The assembly's .dll.config maps "kernel32" to this library. It reads the
 * INI file (backslashes in its path read as '/'), finds the key in the section, both without regard
 * to case, and copies the value, or the default, into the buffer; it returns the characters copied. */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <stdint.h>

static void narrow(const uint16_t *wide, char *out, size_t size)
{
    size_t i = 0;
    for (; wide && wide[i] && i + 1 < size; i++)
        out[i] = wide[i] == '\\' ? '/' : (char)wide[i];
    out[i] = 0;
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

static int copy(const char *value, uint16_t *ret, int size)
{
    int i = 0;
    for (; value[i] && i < size - 1; i++)
        ret[i] = (unsigned char)value[i];
    ret[i] = 0;
    return i;
}

int GetPrivateProfileString(const uint16_t *section, const uint16_t *key, const uint16_t *def,
                            uint16_t *ret, int size, const uint16_t *path)
{
    char wantSection[256], wantKey[256], fallback[1024], file[4096], line[4096];
    narrow(section, wantSection, sizeof wantSection);
    narrow(key, wantKey, sizeof wantKey);
    narrow(path, file, sizeof file);
    size_t i = 0;
    for (; def && def[i] && i + 1 < sizeof fallback; i++) fallback[i] = (char)def[i];
    fallback[i] = 0;

    FILE *ini = fopen(file, "r");
    if (!ini) return copy(fallback, ret, size);
    int inSection = 0;
    while (fgets(line, sizeof line, ini))
    {
        char *text = trim(line);
        if (*text == '[')
        {
            char *close = strchr(text, ']');
            if (close) *close = 0;
            inSection = strcasecmp(trim(text + 1), wantSection) == 0;
            continue;
        }
        char *equals = strchr(text, '=');
        if (!inSection || !equals) continue;
        *equals = 0;
        if (strcasecmp(trim(text), wantKey) == 0)
        {
            fclose(ini);
            return copy(trim(equals + 1), ret, size);
        }
    }
    fclose(ini);
    return copy(fallback, ret, size);
}
