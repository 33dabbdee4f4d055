/* Stand-in for the Windows service control manager calls of advapi32.dll that ServiceManager
   makes (OpenSCManager, OpenService, QueryServiceConfig, ChangeServiceConfig,
   CloseServiceHandle). An installed service is the record NAME.service in the folder $SCM_DIR
   (default ~/.mono/services), which stubs/InstallUtil writes: its start type on the first line
   and its program on the second. GetLastError (kernel32.c) answers the error of the last failed
   call. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define SERVICE_WIN32_OWN_PROCESS 0x10
#define SERVICE_ERROR_NORMAL 1
#define SERVICE_NO_CHANGE 0xFFFFFFFFu
#define MANAGER_HANDLE 1
#define MAX_OPEN 64

typedef struct
{
    unsigned int dwServiceType;
    unsigned int dwStartType;
    unsigned int dwErrorControl;
    char *lpBinaryPathName;
    char *lpLoadOrderGroup;
    unsigned int dwTagId;
    char *lpDependencies;
    char *lpServiceStartName;
    char *lpDisplayName;
} QUERY_SERVICE_CONFIG;

int scm_last_error;

/* the names of the open services: service handle N is open_services[N - 2] */
static char open_services[MAX_OPEN][256];

static int fail(int error)
{
    scm_last_error = error;
    return 0;
}

static void record_path(const char *name, char *path, size_t size)
{
    const char *folder = getenv("SCM_DIR");
    if (folder != NULL)
        snprintf(path, size, "%s/%s.service", folder, name);
    else
        snprintf(path, size, "%s/.mono/services/%s.service", getenv("HOME"), name);
}

static int read_record(const char *name, unsigned int *start_type, char *program, size_t size)
{
    char path[4096];
    FILE *record;
    int read;

    record_path(name, path, sizeof path);
    record = fopen(path, "r");
    if (record == NULL)
        return 0;
    read = fscanf(record, "%u\n", start_type) == 1 && fgets(program, (int)size, record) != NULL;
    fclose(record);
    program[strcspn(program, "\r\n")] = '\0';
    return read;
}

static const char *service_of(int handle)
{
    if (handle < 2 || handle >= MAX_OPEN + 2 || open_services[handle - 2][0] == '\0')
        return NULL;
    return open_services[handle - 2];
}

int OpenSCManager(const char *machine_name, const char *database_name, int desired_access)
{
    return MANAGER_HANDLE;
}

int OpenService(int manager, const char *service_name, int desired_access)
{
    unsigned int start_type;
    char program[4096];
    int slot;

    if (manager != MANAGER_HANDLE)
        return fail(ERROR_INVALID_HANDLE);
    if (!read_record(service_name, &start_type, program, sizeof program))
        return fail(ERROR_SERVICE_DOES_NOT_EXIST);
    for (slot = 0; slot < MAX_OPEN; slot++)
    {
        if (open_services[slot][0] == '\0')
        {
            snprintf(open_services[slot], sizeof open_services[slot], "%s", service_name);
            return slot + 2;
        }
    }
    return fail(ERROR_INVALID_HANDLE);
}

int QueryServiceConfig(int service, void *buffer, int buffer_size, int *bytes_needed)
{
    const char *name = service_of(service);
    QUERY_SERVICE_CONFIG *config = buffer;
    unsigned int start_type;
    char program[4096];
    size_t needed;

    if (name == NULL)
        return fail(ERROR_INVALID_HANDLE);
    if (!read_record(name, &start_type, program, sizeof program))
        return fail(ERROR_SERVICE_DOES_NOT_EXIST);
    needed = sizeof *config + strlen(program) + 1 + strlen(name) + 1;
    *bytes_needed = (int)needed;
    if ((size_t)buffer_size < needed)
        return fail(ERROR_INSUFFICIENT_BUFFER);
    memset(config, 0, sizeof *config);
    config->dwServiceType = SERVICE_WIN32_OWN_PROCESS;
    config->dwStartType = start_type;
    config->dwErrorControl = SERVICE_ERROR_NORMAL;
    config->lpBinaryPathName = strcpy((char *)(config + 1), program);
    config->lpDisplayName = strcpy(config->lpBinaryPathName + strlen(program) + 1, name);
    return 1;
}

int ChangeServiceConfig(int service, unsigned int service_type, unsigned int start_type,
                        unsigned int error_control, const char *binary_path_name,
                        const char *load_order_group, void *tag_id, const char *dependencies,
                        const char *service_start_name, const char *password,
                        const char *display_name)
{
    const char *name = service_of(service);
    unsigned int recorded_start_type;
    char program[4096], path[4096];
    FILE *record;

    if (name == NULL)
        return fail(ERROR_INVALID_HANDLE);
    if (!read_record(name, &recorded_start_type, program, sizeof program))
        return fail(ERROR_SERVICE_DOES_NOT_EXIST);
    if (start_type != SERVICE_NO_CHANGE)
        recorded_start_type = start_type;
    if (binary_path_name != NULL)
        snprintf(program, sizeof program, "%s", binary_path_name);
    record_path(name, path, sizeof path);
    record = fopen(path, "w");
    if (record == NULL)
        return fail(ERROR_SERVICE_DOES_NOT_EXIST);
    fprintf(record, "%u\n%s\n", recorded_start_type, program);
    fclose(record);
    return 1;
}

int CloseServiceHandle(int handle)
{
    if (handle == MANAGER_HANDLE)
        return 1;
    if (service_of(handle) == NULL)
        return fail(ERROR_INVALID_HANDLE);
    open_services[handle - 2][0] = '\0';
    return 1;
}
