/*
 * Stand-in for the Windows device calls of Rentalor.Devices (SetupAPI, CfgMgr, HID and the
 * kernel32 CreateFile and GetNativeSystemInfo), so that its code runs unchanged under Mono.
 * It is not Windows: the devices come from a plain text device table whose path the environment
 * variable RENTALOR_DEVICE_TABLE gives, read afresh on each SetupDiGetClassDevs. Errors go
 * through errno, which Marshal.GetLastWin32Error reads under Mono. Strings are UTF-8, as Mono
 * marshals CharSet.Auto here; the HID product string is UTF-16, as on Windows.
 *
 * The table, one key and value a line; "device" starts a device, "#" a comment:
 *   arch 9                            processor architecture (PROCESSOR_ARCHITECTURE_*), default 9
 *   device HID\VID_046D&PID_C077\1    device instance id
 *   class {4d36e96f-...}              setup class GUID
 *   parent HID\...                    parent's instance id
 *   desc, mfg, enum, hwid TEXT        registry strings
 *   interface {GUID} PATH             an interface it exposes
 *   hid 046D C077 PRODUCT             for its HID paths: vendor id, product id, product string
 */
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_DEVICES 64
#define MAX_INTERFACES 4
#define TEXT_LEN 260

#define DIGCF_ALLCLASSES 0x4
#define DIGCF_DEVICEINTERFACE 0x10
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_DATA 13
#define ERROR_GEN_FAILURE 31
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define CR_SUCCESS 0
#define CR_NO_SUCH_DEVNODE 0x0D
#define CR_BUFFER_SMALL 0x1A

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint32_t cbSize; GUID classGuid; uint32_t devInst; uintptr_t reserved; } SP_DEVINFO_DATA;
typedef struct { uint32_t cbSize; GUID interfaceClassGuid; uint32_t flags; uintptr_t reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;
typedef struct { int16_t wProcessorArchitecture; } SYSTEM_INFO_HEAD;

typedef struct { GUID guid; char path[TEXT_LEN]; } Interface;
typedef struct {
    char id[TEXT_LEN], classGuid[TEXT_LEN], parent[TEXT_LEN];
    char desc[TEXT_LEN], mfg[TEXT_LEN], enumerator[TEXT_LEN], hwid[TEXT_LEN], product[TEXT_LEN];
    GUID cls;
    Interface interfaces[MAX_INTERFACES];
    int interfaceCount, isHid;
    unsigned vendorId, productId;
} Device;
typedef struct { int count; int members[MAX_DEVICES]; } DeviceSet;
typedef struct { int open; unsigned vendorId, productId; char product[TEXT_LEN]; } OpenHid;

static Device devices[MAX_DEVICES];
static int deviceCount;
static int architecture = 9;
static OpenHid openHids[1024];

static int parse_guid(const char *text, GUID *g)
{
    unsigned b[8];
    if (sscanf(text, "{%8x-%4hx-%4hx-%2x%2x-%2x%2x%2x%2x%2x%2x}", &g->d1, &g->d2, &g->d3,
               &b[0], &b[1], &b[2], &b[3], &b[4], &b[5], &b[6], &b[7]) != 11)
        return 0;
    for (int i = 0; i < 8; i++) g->d4[i] = (uint8_t)b[i];
    return 1;
}

static void copy_text(char *to, const char *from)
{
    snprintf(to, TEXT_LEN, "%s", from);
}

static int load_table(void)
{
    const char *path = getenv("RENTALOR_DEVICE_TABLE");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[1024];
    Device *d = NULL;
    if (!f) { errno = ERROR_FILE_NOT_FOUND; return 0; }
    deviceCount = 0;
    architecture = 9;
    memset(devices, 0, sizeof devices);
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        char *value = strchr(line, ' ');
        if (line[0] == '#' || !value) continue;
        *value++ = 0;
        if (!strcmp(line, "arch")) architecture = atoi(value);
        else if (!strcmp(line, "device") && deviceCount < MAX_DEVICES) {
            d = &devices[deviceCount++];
            copy_text(d->id, value);
        }
        else if (!d) continue;
        else if (!strcmp(line, "class")) { copy_text(d->classGuid, value); parse_guid(value, &d->cls); }
        else if (!strcmp(line, "parent")) copy_text(d->parent, value);
        else if (!strcmp(line, "desc")) copy_text(d->desc, value);
        else if (!strcmp(line, "mfg")) copy_text(d->mfg, value);
        else if (!strcmp(line, "enum")) copy_text(d->enumerator, value);
        else if (!strcmp(line, "hwid")) copy_text(d->hwid, value);
        else if (!strcmp(line, "interface") && d->interfaceCount < MAX_INTERFACES) {
            char *p = strchr(value, ' ');
            if (p && parse_guid(value, &d->interfaces[d->interfaceCount].guid))
                copy_text(d->interfaces[d->interfaceCount++].path, p + 1);
        }
        else if (!strcmp(line, "hid")) {
            int n = 0;
            d->isHid = sscanf(value, "%x %x %n", &d->vendorId, &d->productId, &n) == 2;
            copy_text(d->product, value + n);
        }
    }
    fclose(f);
    return 1;
}

static int find_device(const char *id)
{
    for (int i = 0; i < deviceCount; i++)
        if (!strcasecmp(devices[i].id, id)) return i;
    return -1;
}

static int has_interface(const Device *d, const GUID *g)
{
    for (int i = 0; i < d->interfaceCount; i++)
        if (!memcmp(&d->interfaces[i].guid, g, sizeof *g)) return 1;
    return 0;
}

/* Gives the set of present devices: by one instance id or by enumerator name, and with
   DIGCF_DEVICEINTERFACE by the interface GUID they expose. */
void *SetupDiGetClassDevs(const GUID *classGuid, const char *enumerator, void *hwnd, uint32_t flags)
{
    (void)hwnd;
    if (!load_table()) return (void *)(intptr_t)-1;
    DeviceSet *set = calloc(1, sizeof *set);
    size_t enumLength = enumerator ? strlen(enumerator) : 0;
    for (int i = 0; i < deviceCount; i++) {
        const Device *d = &devices[i];
        if (enumerator && strchr(enumerator, '\\') && strcasecmp(d->id, enumerator)) continue;
        if (enumerator && !strchr(enumerator, '\\')
            && (strncasecmp(d->id, enumerator, enumLength) || d->id[enumLength] != '\\')) continue;
        if (classGuid && (flags & DIGCF_DEVICEINTERFACE) && !has_interface(d, classGuid)) continue;
        if (classGuid && !(flags & (DIGCF_DEVICEINTERFACE | DIGCF_ALLCLASSES))
            && memcmp(&d->cls, classGuid, sizeof d->cls)) continue;
        set->members[set->count++] = i;
    }
    return set;
}

int SetupDiDestroyDeviceInfoList(DeviceSet *set)
{
    free(set);
    return 1;
}

static void fill_devinfo(SP_DEVINFO_DATA *data, int device)
{
    data->classGuid = devices[device].cls;
    data->devInst = (uint32_t)device + 1;
}

int SetupDiEnumDeviceInfo(DeviceSet *set, uint32_t index, SP_DEVINFO_DATA *data)
{
    if (index >= (uint32_t)set->count) { errno = ERROR_NO_MORE_ITEMS; return 0; }
    fill_devinfo(data, set->members[index]);
    return 1;
}

static int device_of(uint32_t devInst)
{
    return devInst >= 1 && devInst <= (uint32_t)deviceCount ? (int)devInst - 1 : -1;
}

/* Copies text with its terminator into a buffer of size units; sets the size needed. */
static int copy_out(const char *text, char *buffer, uint32_t size, uint32_t *required)
{
    uint32_t needed = (uint32_t)strlen(text) + 1;
    if (required) *required = needed;
    if (!buffer || size < needed) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    memcpy(buffer, text, needed);
    return 1;
}

int SetupDiGetDeviceInstanceId(DeviceSet *set, SP_DEVINFO_DATA *data, char *buffer, int32_t size, int32_t *required)
{
    (void)set;
    int device = device_of(data->devInst);
    if (device < 0) { errno = ERROR_INVALID_PARAMETER; return 0; }
    return copy_out(devices[device].id, buffer, (uint32_t)size, (uint32_t *)required);
}

int SetupDiEnumDeviceInterfaces(DeviceSet *set, SP_DEVINFO_DATA *only, const GUID *guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    uint32_t seen = 0;
    for (int m = 0; m < set->count; m++) {
        int device = set->members[m];
        if (only && only->devInst != (uint32_t)device + 1) continue;
        for (int i = 0; i < devices[device].interfaceCount; i++) {
            if (memcmp(&devices[device].interfaces[i].guid, guid, sizeof *guid) || seen++ != index) continue;
            data->interfaceClassGuid = *guid;
            data->flags = 1;
            data->reserved = (uintptr_t)(device * MAX_INTERFACES + i + 1);
            return 1;
        }
    }
    errno = ERROR_NO_MORE_ITEMS;
    return 0;
}

/* The detail is the 4-byte cbSize followed by the path; size counts the whole buffer. */
int SetupDiGetDeviceInterfaceDetail(DeviceSet *set, SP_DEVICE_INTERFACE_DATA *data, char *detail, uint32_t size, uint32_t *required, SP_DEVINFO_DATA *devinfo)
{
    (void)set;
    int device = (int)(data->reserved - 1) / MAX_INTERFACES, i = (int)(data->reserved - 1) % MAX_INTERFACES;
    if (data->reserved == 0 || device >= deviceCount) { errno = ERROR_INVALID_PARAMETER; return 0; }
    const char *path = devices[device].interfaces[i].path;
    uint32_t needed = 4 + (uint32_t)strlen(path) + 1;
    if (required) *required = needed;
    if (!detail || size < needed) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    strcpy(detail + 4, path);
    if (devinfo) fill_devinfo(devinfo, device);
    return 1;
}

static const char *class_name(const Device *d)
{
    GUID mouse, keyboard;
    parse_guid("{4d36e96f-e325-11ce-bfc1-08002be10318}", &mouse);
    parse_guid("{4d36e96b-e325-11ce-bfc1-08002be10318}", &keyboard);
    if (!memcmp(&d->cls, &mouse, sizeof mouse)) return "Mouse";
    if (!memcmp(&d->cls, &keyboard, sizeof keyboard)) return "Keyboard";
    return "HIDClass";
}

int SetupDiGetDeviceRegistryProperty(DeviceSet *set, SP_DEVINFO_DATA *data, uint32_t property, uint32_t *type, char *buffer, uint32_t size, uint32_t *required)
{
    (void)set;
    int device = device_of(data->devInst);
    if (device < 0) { errno = ERROR_INVALID_PARAMETER; return 0; }
    const Device *d = &devices[device];
    const char *value = property == 0 ? d->desc : property == 1 ? d->hwid : property == 7 ? class_name(d)
        : property == 8 ? d->classGuid : property == 11 ? d->mfg : property == 0x16 ? d->enumerator : "";
    if (!*value) { errno = ERROR_INVALID_DATA; return 0; }
    *type = property == 1 ? 7 : 1; /* REG_MULTI_SZ for the hardware id, else REG_SZ */
    uint32_t needed = (uint32_t)strlen(value) + (property == 1 ? 2 : 1);
    *required = needed;
    if (!buffer || size < needed) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    memset(buffer, 0, needed);
    memcpy(buffer, value, strlen(value));
    return 1;
}

int CM_Get_Parent(uint32_t *parent, uint32_t devInst, int flags)
{
    (void)flags;
    int device = device_of(devInst);
    int found = device < 0 ? -1 : find_device(devices[device].parent);
    if (found < 0) return CR_NO_SUCH_DEVNODE;
    *parent = (uint32_t)found + 1;
    return CR_SUCCESS;
}

int CM_Get_Device_ID(uint32_t devInst, char *buffer, int32_t length, int flags)
{
    (void)flags;
    int device = device_of(devInst);
    if (device < 0) return CR_NO_SUCH_DEVNODE;
    return copy_out(devices[device].id, buffer, (uint32_t)length, NULL) ? CR_SUCCESS : CR_BUFFER_SMALL;
}

/* Opens a HID interface path of the table as a real descriptor (of /dev/null). */
intptr_t CreateFile(const char *path, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *templateFile)
{
    (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)templateFile;
    for (int i = 0; i < deviceCount; i++)
        for (int j = 0; j < devices[i].interfaceCount && devices[i].isHid; j++) {
            if (strcasecmp(devices[i].interfaces[j].path, path)) continue;
            int fd = open("/dev/null", O_RDONLY);
            if (fd < 0 || fd >= 1024) { errno = ERROR_GEN_FAILURE; return -1; }
            openHids[fd].open = 1;
            openHids[fd].vendorId = devices[i].vendorId;
            openHids[fd].productId = devices[i].productId;
            copy_text(openHids[fd].product, devices[i].product);
            return fd;
        }
    errno = ERROR_FILE_NOT_FOUND;
    return -1;
}

static OpenHid *open_hid(intptr_t handle)
{
    if (handle < 0 || handle >= 1024 || !openHids[handle].open) { errno = ERROR_INVALID_PARAMETER; return NULL; }
    return &openHids[handle];
}

int HidD_GetAttributes(intptr_t handle, HIDD_ATTRIBUTES *attributes)
{
    OpenHid *hid = open_hid(handle);
    if (!hid) return 0;
    attributes->Size = sizeof *attributes;
    attributes->VendorID = (uint16_t)hid->vendorId;
    attributes->ProductID = (uint16_t)hid->productId;
    attributes->VersionNumber = 0;
    return 1;
}

/* Writes the product string as UTF-16 into a buffer of length bytes. */
int HidD_GetProductString(intptr_t handle, uint16_t *buffer, int32_t length)
{
    OpenHid *hid = open_hid(handle);
    if (!hid) return 0;
    if (!hid->product[0]) { errno = ERROR_GEN_FAILURE; return 0; }
    int32_t n = 0, max = length / 2 - 1;
    for (const unsigned char *p = (const unsigned char *)hid->product; *p && n < max; n++) {
        uint16_t c = *p++;
        if (c >= 0xE0 && p[0] && p[1]) { c = (uint16_t)(((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F)); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = (uint16_t)(((c & 0x1F) << 6) | (p[0] & 0x3F)); p += 1; }
        buffer[n] = c;
    }
    buffer[n] = 0;
    return 1;
}

void GetNativeSystemInfo(SYSTEM_INFO_HEAD *info)
{
    if (!load_table()) architecture = 9;
    info->wProcessorArchitecture = (int16_t)architecture;
}
