/* Stand-in for VstLicenseManagerDll, the licence service's settings and control: settings live in
 * memory for the process, the service is only a running flag, and no password is valid. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define FAILED 1
#define DEFAULT_PORT 8000u

static uint32_t serverPort = DEFAULT_PORT, masterPort = DEFAULT_PORT;
static int32_t slave, running;
static char masterServerName[256];

/* The base serial number is the part before the last '-'. */

static size_t BaseLength(const char *serial)
{
    const char *dash = strrchr(serial, '-');
    return dash ? (size_t)(dash - serial) : strlen(serial);
}

void VstLicenseManagerDll_GetBaseSerialNumberLength(const char *serial, int32_t *bufferLength)
{
    *bufferLength = (int32_t)BaseLength(serial) + 1;
}

void VstLicenseManagerDll_GetBaseSerialNumber(const char *serial, char *newSerial, int32_t bufferLength)
{
    if (bufferLength > 0)
        snprintf(newSerial, (size_t)bufferLength, "%.*s", (int)BaseLength(serial), serial);
}

int32_t VstLicenseManagerDll_ValidatePassword(const char *serial, uint32_t password)
{
    return FAILED;
}

int32_t VstLicenseManagerDll_ExtractOptionNumber(const char *serial, uint32_t password, uint16_t *optionNumber)
{
    return FAILED;
}

static int32_t SetPort(uint32_t *setting, uint32_t port)
{
    if (port == 0 || port > 65535)
        return FAILED;
    *setting = port;
    return 0;
}

int32_t VstLicenseManagerDll_GetServerPort(uint32_t *port) { *port = serverPort; return 0; }
int32_t VstLicenseManagerDll_GetServerMode(int32_t *isSlave) { *isSlave = slave; return 0; }
int32_t VstLicenseManagerDll_GetMasterPort(uint32_t *port) { *port = masterPort; return 0; }
int32_t VstLicenseManagerDll_GetDefaultPort(uint32_t *port) { *port = DEFAULT_PORT; return 0; }
int32_t VstLicenseManagerDll_SetServerPort(uint32_t port) { return SetPort(&serverPort, port); }
int32_t VstLicenseManagerDll_SetMasterPort(uint32_t port) { return SetPort(&masterPort, port); }
int32_t VstLicenseManagerDll_SetServerMode(int32_t isSlave) { slave = isSlave; return 0; }

int32_t VstLicenseManagerDll_GetMasterServerNameLength(int32_t *length)
{
    *length = (int32_t)strlen(masterServerName) + 1;
    return 0;
}

int32_t VstLicenseManagerDll_GetMasterServerName(char *masterName, int32_t length)
{
    if (length <= (int32_t)strlen(masterServerName))
        return FAILED;
    strcpy(masterName, masterServerName);
    return 0;
}

int32_t VstLicenseManagerDll_SetMasterServerName(const char *masterName)
{
    if (strlen(masterName) >= sizeof masterServerName)
        return FAILED;
    strcpy(masterServerName, masterName);
    return 0;
}

int32_t VstLicenseManagerDll_StartService(void) { running = 1; return 0; }
int32_t VstLicenseManagerDll_StopService(void) { running = 0; return 0; }
int32_t VstLicenseManagerDll_ServiceRunning(int32_t *isRunning) { *isRunning = running; return 0; }
