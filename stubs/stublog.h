/* Shared by the native device stand-ins (inpout32.c, k8055d.c): records one write as a line
   naming the device and its 8 output bits (bit 7 first), appended to FILE in the folder that the
   environment variable STUBS_LOG_DIR names; without that setting nothing is recorded. */
#include <stdio.h>
#include <stdlib.h>

static void stub_record(const char *file, const char *device, int number, int value)
{
    const char *dir = getenv("STUBS_LOG_DIR");
    char path[4096], bits[9];
    FILE *log;
    int bit;

    if (dir == NULL)
        return;
    for (bit = 0; bit < 8; bit++)
        bits[bit] = (value >> (7 - bit)) & 1 ? '1' : '0';
    bits[8] = '\0';
    snprintf(path, sizeof path, "%s/%s", dir, file);
    log = fopen(path, "a");
    if (log == NULL)
        return;
    fprintf(log, "%s %d outputs %s\n", device, number, bits);
    fclose(log);
}
