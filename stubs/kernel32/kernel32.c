/* Stand-in for Windows' INI-file functions in Kernel32 (GetPrivateProfileString,
 * GetPrivateProfileInt, WritePrivateProfileString), for Mono on Linux, where the library's
 * .dll.config maps Kernel32.dll to this libKernel32.so. Strings are char* (Mono passes
 * CharSet.Auto as UTF-8). Plain INI files: "[Section]" lines and "key=value" lines; section and
 * key names compare without case. Not Windows' code. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Reads the whole file (NUL-terminated); an empty buffer when it cannot be read. */
static char *read_file(const char *file)
{
	FILE *f = fopen(file, "rb");
	long size = 0;
	char *text;
	if (f && fseek(f, 0, SEEK_END) == 0) { size = ftell(f); rewind(f); }
	if (size < 0) size = 0;
	text = malloc(size + 1);
	if (f) { size = fread(text, 1, size, f); fclose(f); }
	text[size] = '\0';
	return text;
}

/* Start and length of text without the spaces around it. */
static void trim(const char **s, size_t *len)
{
	while (*len && isspace((unsigned char)**s)) { (*s)++; (*len)--; }
	while (*len && isspace((unsigned char)(*s)[*len - 1])) (*len)--;
}

static int same(const char *s, size_t len, const char *name)
{
	return strlen(name) == len && strncasecmp(s, name, len) == 0;
}

/* Line kinds: 1 a "[section]" line (name in *name), 2 a "key=value" line (key in *name, value in
 * *value), 0 anything else. */
static int parse_line(const char *line, size_t len, const char **name, size_t *name_len, const char **value, size_t *value_len)
{
	const char *eq;
	trim(&line, &len);
	if (len >= 2 && line[0] == '[' && line[len - 1] == ']')
	{
		*name = line + 1; *name_len = len - 2;
		trim(name, name_len);
		return 1;
	}
	if (len == 0 || line[0] == ';' || !(eq = memchr(line, '=', len)))
		return 0;
	*name = line; *name_len = eq - line;
	trim(name, name_len);
	*value = eq + 1; *value_len = len - (eq + 1 - line);
	trim(value, value_len);
	return 2;
}

/* The value of section/key in text, or NULL; its length in *len. */
static const char *find_value(const char *text, const char *section, const char *key, size_t *len)
{
	int in_section = 0;
	const char *line = text;
	while (*line)
	{
		const char *end = strchr(line, '\n'), *name, *value;
		size_t line_len = end ? (size_t)(end - line) : strlen(line), name_len, value_len;
		int kind = parse_line(line, line_len, &name, &name_len, &value, &value_len);
		if (kind == 1)
			in_section = same(name, name_len, section);
		else if (kind == 2 && in_section && same(name, name_len, key))
		{
			*len = value_len;
			return value;
		}
		line += line_len + (end ? 1 : 0);
	}
	return NULL;
}

/* Copies the value (or the default) into buffer, cut to size - 1 characters; returns the length copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *file)
{
	char *text = read_file(file);
	size_t len = 0;
	const char *value = find_value(text, section, key, &len);
	if (!value) { value = def ? def : ""; len = strlen(value); }
	if (size <= 0) { free(text); return 0; }
	if (len > (size_t)size - 1) len = size - 1;
	memcpy(buffer, value, len);
	buffer[len] = '\0';
	free(text);
	return (int)len;
}

/* The leading decimal number of the value; def when the key is missing. */
int GetPrivateProfileInt(const char *section, const char *key, int def, const char *file)
{
	char *text = read_file(file), number[32];
	size_t len = 0;
	const char *value = find_value(text, section, key, &len);
	int result = def;
	if (value)
	{
		if (len > sizeof number - 1) len = sizeof number - 1;
		memcpy(number, value, len);
		number[len] = '\0';
		result = (int)strtol(number, NULL, 10);
	}
	free(text);
	return result;
}

/* Sets section/key to value, adding the section or key when missing. A NULL key removes the
 * whole section; a NULL value removes the key. Returns 1 on success, 0 when the file cannot be
 * written. */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
	char *text = read_file(file);
	const char *line = text;
	int in_section = 0, seen_section = 0, written = 0, ok;
	FILE *out;
	if (!section || !(out = fopen(file, "wb"))) { free(text); return 0; }
	while (*line)
	{
		const char *end = strchr(line, '\n'), *name, *old;
		size_t line_len = end ? (size_t)(end - line) : strlen(line), name_len, old_len;
		int kind = parse_line(line, line_len, &name, &name_len, &old, &old_len), keep = 1;
		if (kind == 1)
		{
			/* Leaving our section: a key not found in it goes at its end. */
			if (in_section && key && value && !written) { fprintf(out, "%s=%s\n", key, value); written = 1; }
			in_section = same(name, name_len, section);
			seen_section |= in_section;
		}
		if (in_section && !key)
			keep = 0;
		else if (kind == 2 && in_section && same(name, name_len, key))
		{
			keep = 0;
			if (value && !written) { fprintf(out, "%s=%s\n", key, value); written = 1; }
		}
		if (keep) { fwrite(line, 1, line_len, out); fputc('\n', out); }
		line += line_len + (end ? 1 : 0);
	}
	if (key && value && !written)
	{
		if (!seen_section) fprintf(out, "[%s]\n", section);
		fprintf(out, "%s=%s\n", key, value);
	}
	ok = fclose(out) == 0;
	free(text);
	return ok;
}
