/*
 * Stand-in for kernel32's GetPrivateProfileString (ANSI), used only where kernel32 is missing
 * (Mono on Linux, tests). It reads the value of a key in a section of an INI file: section and key
 * are compared without case, spaces around names and values are trimmed, the default is copied
 * when the file, section or key is missing, the result is cut to size - 1 characters, and the
 * number of characters copied is returned.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) end--;
    *end = '\0';
    return s;
}

static unsigned int copy(char *ret, unsigned int size, const char *value)
{
    size_t n = strlen(value);
    if (size == 0) return 0;
    if (n > size - 1) n = size - 1;
    memcpy(ret, value, n);
    ret[n] = '\0';
    return (unsigned int)n;
}

unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def,
                                     char *ret, unsigned int size, const char *file)
{
    char line[4096];
    char defValue[4096];
    int inSection = 0;
    FILE *fp = file ? fopen(file, "r") : NULL;

    if (fp != NULL && app != NULL && key != NULL) {
        while (fgets(line, sizeof line, fp) != NULL) {
            char *s = trim(line);
            char *eq;
            if (*s == '[') {
                char *close = strchr(s, ']');
                if (close != NULL) *close = '\0';
                inSection = strcasecmp(trim(s + 1), app) == 0;
            } else if (inSection && *s != ';' && (eq = strchr(s, '=')) != NULL) {
                *eq = '\0';
                if (strcasecmp(trim(s), key) == 0) {
                    fclose(fp);
                    return copy(ret, size, trim(eq + 1));
                }
            }
        }
    }
    if (fp != NULL) fclose(fp);
    snprintf(defValue, sizeof defValue, "%s", def ? def : "");
    return copy(ret, size, trim(defValue));
}
