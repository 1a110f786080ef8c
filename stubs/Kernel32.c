/* Stand-in for Windows' Kernel32.dll on Mono: only GetConsoleOutputCP, which ExLogImpl calls.
   Answers from the process's locale: 65001 (UTF-8) or 20127 (US-ASCII). */
#include <langinfo.h>
#include <locale.h>
#include <string.h>

int GetConsoleOutputCP(void)
{
    setlocale(LC_CTYPE, "");
    return strcmp(nl_langinfo(CODESET), "UTF-8") == 0 ? 65001 : 20127;
}
