/* Stand-in for afVstLicenseDll, the licence server's client: every call is refused, Connect
 * leaves the handle null, and no password is ever stored or handed out. */
#include <stddef.h>
#include <stdint.h>

#define REFUSED 1

int32_t afVstLicenseDll_Connect(const char *server, int32_t port, void **handle)
{
    *handle = NULL;
    return REFUSED;
}

int32_t afVstLicenseDll_Disconnect(void *handle) { return REFUSED; }
int32_t afVstLicenseDll_SetPassword(void *handle, const char *serial, uint32_t password) { return REFUSED; }
int32_t afVstLicenseDll_GetPassword(void *handle, const char *serial, int32_t optionNumber, uint32_t *password) { return REFUSED; }
int32_t afVstLicenseDll_GetPasswordCount(void *handle, const char *serial, int32_t *count) { return REFUSED; }
int32_t afVstLicenseDll_GetAllPasswords(void *handle, const char *serial, uint32_t *passwords, int32_t arrayCount) { return REFUSED; }
int32_t afVstLicenseDll_GetSerialNumberCount(void *handle, int32_t *count) { return REFUSED; }
int32_t afVstLicenseDll_GetAllSerialNumbers(void *handle, char *serialNumbers, int32_t bufferSize) { return REFUSED; }
int32_t afVstLicenseDll_DeletePassword(void *handle, const char *serial, int32_t optionNumber) { return REFUSED; }
int32_t afVstLicenseDll_DeleteAllPasswords(void *handle, const char *serial) { return REFUSED; }
