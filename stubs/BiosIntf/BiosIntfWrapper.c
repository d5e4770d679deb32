/* Stand-in for the vendor's BiosIntfWrapper.dll that 022's BiosIntfWrapper P/Invokes: CreateBiosIntf,
 * InitializeBiosIntf, DeleteBiosIntf, Get/SetToken, Get/SetAttribute and ExecuteDACI. It loads BIOSIntf.dll from its own folder
 * and passes the calls on; token results come back in MarshalBiosData as the BIOS gives them (cbRes1 0 or -1,
 * cbRes2 the token's state or value, cbRes4 a value token's maximum); a DA call gets cbArg1..4 and gives cbRes1..4. Strings are BSTRs as Mono lays them out
 * (a 4-byte byte count before the UTF-16 characters, allocated with malloc). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { SUCCESS = 0, FAILURE = 1, FUNC_NOT_SUPPORTED = 3, LOAD_LIB_ERROR = 14, INVALID_PARAM = 19 };

#pragma pack(push, 1)
typedef struct
{
    uint32_t cbArg1, cbArg2, cbArg3, cbArg4;
    int32_t cbRes1;
    uint32_t cbRes2, cbRes3, cbRes4;
    int32_t skpArg;
} MarshalBiosData;
#pragma pack(pop)

typedef struct
{
    void *library;
    int (*token_read)(unsigned short, unsigned int *, unsigned int *);
    int (*token_write)(unsigned short, unsigned short);
    int (*attribute_read)(const char *, char *, size_t);
    int (*attribute_write)(const char *, const char *);
    int (*da_call)(unsigned short, unsigned short, uint32_t *);
} BiosIntf;

void *CreateBiosIntf(void)
{
    return calloc(1, sizeof(BiosIntf));
}

int InitializeBiosIntf(BiosIntf *intf)
{
    char path[4096];
    Dl_info info;
    char *slash;

    if (!intf)
        return INVALID_PARAM;
    if (!dladdr((void *)InitializeBiosIntf, &info) || !info.dli_fname)
        return LOAD_LIB_ERROR;
    snprintf(path, sizeof(path), "%s", info.dli_fname);
    slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, sizeof(path) - (slash ? (size_t)(slash + 1 - path) : 0), "BIOSIntf.dll");
    if (!(intf->library = dlopen(path, RTLD_NOW)))
        return LOAD_LIB_ERROR;
    intf->token_read = dlsym(intf->library, "BiosTokenRead");
    intf->token_write = dlsym(intf->library, "BiosTokenWrite");
    intf->attribute_read = dlsym(intf->library, "BiosAttributeRead");
    intf->attribute_write = dlsym(intf->library, "BiosAttributeWrite");
    intf->da_call = dlsym(intf->library, "BiosDACall");
    return intf->token_read && intf->token_write && intf->attribute_read && intf->attribute_write && intf->da_call
        ? SUCCESS : LOAD_LIB_ERROR;
}

void DeleteBiosIntf(BiosIntf *intf)
{
    if (intf && intf->library)
        dlclose(intf->library);
    free(intf);
}

int GetToken(BiosIntf *intf, unsigned short tokenId, MarshalBiosData *data)
{
    unsigned int state = 0, max = 0;

    if (!intf || !intf->library || !data)
        return FAILURE;
    data->cbRes1 = intf->token_read(tokenId, &state, &max);
    data->cbRes2 = state;
    data->cbRes4 = max;
    return SUCCESS;
}

/* A DA call (class, selector) with the buffer cbArg1..4, cbRes1..4; the BIOS's own checks decide, no password is needed. */
int ExecuteDACI(BiosIntf *intf, unsigned short cbClass, unsigned short cbSelect, MarshalBiosData *data, const char *pwd,
                int pwdType)
{
    if (!intf || !intf->library || !data)
        return FAILURE;
    return intf->da_call(cbClass, cbSelect, &data->cbArg1) == 0 ? SUCCESS : FUNC_NOT_SUPPORTED;
}

/* value 0xFFFF: no value (an activating token). */
int SetToken(BiosIntf *intf, unsigned short tokenId, MarshalBiosData *data, unsigned short value)
{
    if (!intf || !intf->library || !data)
        return FAILURE;
    data->cbRes1 = intf->token_write(tokenId, value == 0xFFFF ? 0 : value);
    return SUCCESS;
}

static void from_bstr(const uint16_t *bstr, char *text, size_t size)
{
    size_t i = 0;

    /* Attribute names and values are ASCII. */
    for (; bstr && bstr[i] && i + 1 < size; i++)
        text[i] = bstr[i] < 0x80 ? (char)bstr[i] : '?';
    text[i] = 0;
}

static uint16_t *to_bstr(const char *text)
{
    size_t length = strlen(text), i;
    uint32_t *block = malloc(4 + (length + 1) * 2);
    uint16_t *chars = (uint16_t *)(block + 1);

    *block = (uint32_t)(length * 2);
    for (i = 0; i <= length; i++)
        chars[i] = (unsigned char)text[i];
    return chars;
}

int GetAttribute(BiosIntf *intf, const uint16_t *name, uint16_t **value)
{
    char n[256], v[256];

    *value = NULL;
    if (!intf || !intf->library)
        return FAILURE;
    from_bstr(name, n, sizeof(n));
    if (intf->attribute_read(n, v, sizeof(v)) != 0)
        return FUNC_NOT_SUPPORTED;
    *value = to_bstr(v);
    return SUCCESS;
}

int SetAttribute(BiosIntf *intf, const uint16_t *name, const uint16_t *value)
{
    char n[256], v[256];

    if (!intf || !intf->library)
        return FAILURE;
    from_bstr(name, n, sizeof(n));
    from_bstr(value, v, sizeof(v));
    return intf->attribute_write(n, v) == 0 ? SUCCESS : INVALID_PARAM;
}
