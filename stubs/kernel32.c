/* Stand-in for kernel32.dll's GetLastError, which ServiceManager calls after a failed service
   manager call: it answers the error that the advapi32 stand-in (advapi32.c) set last. */
extern int scm_last_error;

int GetLastError(void)
{
    return scm_last_error;
}
