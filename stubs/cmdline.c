/*
 * Stand-in for Windows: CommandLineToArgvW (shell32) and LocalFree (kernel32), which Mono lacks,
 * so that BootstrapperCore's Command.GetCommandLineArgs() works under the Burn stand-in.
 * Arguments split on blanks; double quotes group; backslashes escape a following quote.
 * The pointer array and the strings share one block, which LocalFree releases.
 */
#include <stdint.h>
#include <stdlib.h>

typedef uint16_t wchar16;

wchar16 **CommandLineToArgvW(const wchar16 *cmdLine, int *argc)
{
    size_t length = 0;
    while (cmdLine[length]) length++;
    wchar16 **argv = malloc((length / 2 + 2) * sizeof(wchar16 *) + (2 * length + 2) * sizeof(wchar16));
    wchar16 *out = (wchar16 *)(argv + length / 2 + 2);
    const wchar16 *in = cmdLine;
    int count = 0;
    for (;;)
    {
        while (*in == ' ' || *in == '\t') in++;
        if (!*in) break;
        argv[count++] = out;
        int quoted = 0;
        while (*in && (quoted || (*in != ' ' && *in != '\t')))
        {
            size_t slashes = 0;
            while (in[slashes] == '\\') slashes++;
            if (in[slashes] == '"')
            {
                for (size_t i = 0; i < slashes / 2; i++) *out++ = '\\';
                if (slashes % 2) *out++ = '"'; else quoted = !quoted;
                in += slashes + 1;
            }
            else if (slashes)
            {
                for (size_t i = 0; i < slashes; i++) *out++ = '\\';
                in += slashes;
            }
            else
            {
                *out++ = *in++;
            }
        }
        *out++ = 0;
    }
    argv[count] = NULL;
    *argc = count;
    return argv;
}

void *LocalFree(void *memory)
{
    free(memory);
    return NULL;
}
