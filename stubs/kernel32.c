/*
 * 替身: Windows 的 kernel32, 只含本程序调用的函数。
 * Mono 为 DllImport("kernel32") 在程序目录里找到 libkernel32.so。
 * GetPrivateProfileString / WritePrivateProfileString 真实读写 INI 文件
 * ([节] 与 键=值 行); GetCurrentProcess 返回当前进程的伪句柄。
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* 程序按 Windows 的写法拼路径, 这里把 '\' 换成 '/' */
static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\') *c = '/';
    return p;
}

/* 读入整个文件, 文件不存在时为空文本 */
static char *read_all(const char *path)
{
    char *p = unix_path(path), *text;
    FILE *f = fopen(p, "rb");
    long n = 0;
    free(p);
    if (f && fseek(f, 0, SEEK_END) == 0) n = ftell(f);
    text = calloc(1, n > 0 ? n + 1 : 1);
    if (f) {
        rewind(f);
        if (n > 0 && fread(text, 1, n, f) != (size_t)n) text[0] = 0;
        fclose(f);
    }
    return text;
}

/* 去掉首尾空白, 返回长度 */
static size_t trim(const char **s, size_t n)
{
    while (n && (**s == ' ' || **s == '\t')) { (*s)++; n--; }
    while (n && strchr(" \t\r", (*s)[n - 1])) n--;
    return n;
}

/* 行是否为 [section] */
static int is_section(const char *line, size_t n, const char *section)
{
    n = trim(&line, n);
    if (n < 2 || line[0] != '[' || line[n - 1] != ']') return 0;
    return section == NULL || (strlen(section) == n - 2 && strncasecmp(line + 1, section, n - 2) == 0);
}

/* 行是否为 key=..., 是则返回值的开头 */
static const char *key_value(const char *line, size_t n, const char *key, size_t *vlen)
{
    const char *eq = memchr(line, '=', n), *k = line, *v;
    size_t kn;
    if (!eq) return NULL;
    kn = trim(&k, eq - line);
    if (kn != strlen(key) || strncasecmp(k, key, kn) != 0) return NULL;
    v = eq + 1;
    *vlen = trim(&v, n - (eq + 1 - line));
    return v;
}

/*
 * 在 text 里找 section 节中的 key 行。
 * 返回 key 行的开头(没有时为 NULL); *end 为该节最后一行之后的位置(没有该节时为 NULL)。
 */
static const char *find_key(const char *text, const char *section, const char *key,
                            const char **end, const char **value, size_t *vlen)
{
    const char *line = text, *next, *t, *found = NULL;
    int inside = 0;
    *end = NULL;
    for (; *line; line = next) {
        size_t n = strcspn(line, "\n");
        next = line[n] ? line + n + 1 : line + n;
        if (is_section(line, n, NULL)) {
            inside = is_section(line, n, section);
            if (inside) *end = next;
            continue;
        }
        if (!inside) continue;
        t = line;
        if (trim(&t, n)) *end = next;
        if (!found && (*value = key_value(line, n, key, vlen))) found = line;
    }
    return found;
}

void *GetCurrentProcess(void)
{
    return (void *)-1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    char *text = read_all(filePath);
    const char *end, *value = def ? def : "";
    size_t n = strlen(value);
    if (!find_key(text, section, key, &end, &value, &n)) {
        value = def ? def : "";
        n = strlen(value);
    }
    if (size <= 0) { free(text); return 0; }
    if (n > (size_t)size - 1) n = size - 1;
    memcpy(retVal, value, n);
    retVal[n] = 0;
    free(text);
    return (int)n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *filePath)
{
    char *text = read_all(filePath), *p = unix_path(filePath);
    const char *end, *value, *line;
    size_t vlen, len = strlen(text);
    FILE *f;
    line = find_key(text, section, key, &end, &value, &vlen);
    f = fopen(p, "wb");
    free(p);
    if (!f) { free(text); return 0; }
    if (line) {
        /* 替换已有的键, 保留原来的行尾 */
        size_t n = strcspn(line, "\r\n");
        fwrite(text, 1, line - text, f);
        fprintf(f, "%s=%s", key, val);
        fputs(line + n, f);
    } else if (end) {
        /* 加在该节的最后 */
        fwrite(text, 1, end - text, f);
        if (end > text && end[-1] != '\n') fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, val);
        fputs(end, f);
    } else {
        /* 没有该节, 加在文件末尾 */
        fputs(text, f);
        if (len && text[len - 1] != '\n') fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, val);
    }
    fclose(f);
    free(text);
    return 1;
}
