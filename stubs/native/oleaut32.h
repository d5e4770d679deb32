/* The oleaut32.dll types and functions that the oleaut32, dynamicLearning and ole32 stand-ins share (Windows layout). */
#ifndef OLEAUT32_H
#define OLEAUT32_H
#include <stdint.h>

typedef int32_t HRESULT;
typedef uint16_t *BSTR;

#define S_OK 0
#define E_FAIL ((HRESULT)0x80004005)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define DISP_E_BADINDEX ((HRESULT)0x8002000B)
#define VT_I4 3
#define VT_BSTR 8
#define VT_BOOL 11
#define VT_I8 20
#define FADF_BSTR 0x100

typedef struct
{
    uint32_t cElements;
    int32_t lLbound;
} SAFEARRAYBOUND;

typedef struct
{
    uint16_t cDims;
    uint16_t fFeatures;
    uint32_t cbElements;
    uint32_t cLocks;
    void *pvData;
    SAFEARRAYBOUND rgsabound[1];
} SAFEARRAY;

BSTR SysAllocStringLen(const uint16_t *chars, uint32_t length);
uint32_t SysStringLen(BSTR bstr);
void SysFreeString(BSTR bstr);
SAFEARRAY *SafeArrayCreate(uint16_t vt, uint32_t dims, SAFEARRAYBOUND *bounds);
uint32_t SafeArrayGetDim(SAFEARRAY *array);
HRESULT SafeArrayGetLBound(SAFEARRAY *array, uint32_t dim, int32_t *value);
HRESULT SafeArrayGetUBound(SAFEARRAY *array, uint32_t dim, int32_t *value);
HRESULT SafeArrayPtrOfIndex(SAFEARRAY *array, const int32_t *indices, void **element);
HRESULT SafeArrayPutElement(SAFEARRAY *array, const int32_t *indices, void *value);
HRESULT SafeArrayDestroy(SAFEARRAY *array);

#endif
