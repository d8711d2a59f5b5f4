/* Stand-in for Windows' kernel32 profile API, as src/Ini/IniFile.cs declares it
 * (GetPrivateProfileString, WritePrivateProfileString), so that Mono on Linux finds it
 * as libkernel32.so. GLib's key files do the ini reading and writing. Windows paths come
 * in with backslashes, which are taken as separators. */
#include <glib.h>
#include <string.h>

static GKeyFile *load(const char *filePath, gchar **path)
{
    GKeyFile *file = g_key_file_new();
    *path = g_strdelimit(g_strdup(filePath), "\\", '/');
    g_key_file_load_from_file(file, *path, G_KEY_FILE_KEEP_COMMENTS, NULL);
    return file;
}

/* Copies the key's value, or def when it is missing, into retVal, cut to size - 1
 * characters; returns how many were copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    gchar *path;
    GKeyFile *file = load(filePath, &path);
    gchar *value = g_key_file_get_string(file, section, key, NULL);
    const char *found = value ? value : (def ? def : "");
    int length = 0;
    if (size > 0)
    {
        length = MIN((int)strlen(found), size - 1);
        memcpy(retVal, found, length);
        retVal[length] = '\0';
    }
    g_free(value);
    g_free(path);
    g_key_file_free(file);
    return length;
}

/* Sets the key in its section, keeping the rest of the file; non-zero on success. */
long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *filePath)
{
    gchar *path;
    GKeyFile *file = load(filePath, &path);
    g_key_file_set_string(file, section, key, val);
    long saved = g_key_file_save_to_file(file, path, NULL);
    g_free(path);
    g_key_file_free(file);
    return saved;
}
