/* Stand-in for the Windows host, not Windows itself: the few DwmApi and User32 entries that
 * GlassLib calls, and the Windows release, so that Flip3DApp runs on Linux. Built by the Makefile
 * as libDwmApi.so and libUser32.so; loaded with LD_PRELOAD it also stands in for the release. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/utsname.h>

#define S_OK 0
#define E_FAIL ((int)0x80004005)
#define IDOK 1

/* .NET hands the strings over as UTF-8; the dialog is written to standard output. */
int MessageBox(void *hWnd, const char *text, const char *caption, unsigned int type)
{
    printf("%s\n%s\n", caption, text);
    fflush(stdout);
    return IDOK;
}

/* True when the environment variable is set to 0. */
static int switched_off(const char *name)
{
    const char *setting = getenv(name);
    return setting && strcmp(setting, "0") == 0;
}

/* Composition is on unless DWM_COMPOSITION=0 is set. */
int DwmIsCompositionEnabled(int *pfEnabled)
{
    *pfEnabled = !switched_off("DWM_COMPOSITION");
    return S_OK;
}

/* GlassLib imports Flip 3D by ordinal; on Linux .NET looks the ordinal up as the symbol "#105".
 * It fails with E_FAIL when DWM_FLIP3D=0 is set. */
int DwmpStartFlip3D(void) __asm__("\"#105\"");
int DwmpStartFlip3D(void)
{
    if (switched_off("DWM_FLIP3D"))
        return E_FAIL;
    printf("Flip 3D started\n");
    fflush(stdout);
    return S_OK;
}

/* Environment.OSVersion reads the release from uname(): WINDOWS_VERSION, when set, stands in for it. */
int uname(struct utsname *buf)
{
    int (*real_uname)(struct utsname *) = (int (*)(struct utsname *))dlsym(RTLD_NEXT, "uname");
    int result = real_uname(buf);
    const char *version = getenv("WINDOWS_VERSION");
    if (result == 0 && version)
        snprintf(buf->release, sizeof buf->release, "%s", version);
    return result;
}
