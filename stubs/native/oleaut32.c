/* Stands in for oleaut32.dll (Windows): the BSTR and SAFEARRAY functions (SysAllocStringLen, SysStringLen, SysFreeString,
 * SafeArrayCreate/GetDim/GetLBound/GetUBound/PtrOfIndex/PutElement/Destroy) that the SAFEARRAY marshaler of
 * Torritix.Obviria, the dynamicLearning.dll stand-in and the bandwidth-control COM server's stand-in (ole32) call (Mono 6.8
 * does not marshal SAFEARRAYs itself). A BSTR is laid out as Mono lays out its own (a 4-byte byte count before the UTF-16
 * characters, allocated with malloc), so BSTRs of both kinds mix. A SAFEARRAY is laid out as on Windows; elements are
 * BSTRs (VT_BSTR), 4-byte integers (VT_I4), 2-byte VARIANT_BOOLs (VT_BOOL) or 8-byte integers (VT_I8). Indices and
 * bounds are LONG, 32 bits as on Windows. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "oleaut32.h"

BSTR SysAllocStringLen(const uint16_t *chars, uint32_t length)
{
    uint32_t *block = malloc(4 + ((size_t)length + 1) * 2);
    BSTR bstr;

    if (!block)
        return NULL;
    *block = length * 2;
    bstr = (BSTR)(block + 1);
    if (chars)
        memcpy(bstr, chars, (size_t)length * 2);
    else
        memset(bstr, 0, (size_t)length * 2);
    bstr[length] = 0;
    return bstr;
}

uint32_t SysStringLen(BSTR bstr)
{
    return bstr ? ((uint32_t *)bstr)[-1] / 2 : 0;
}

void SysFreeString(BSTR bstr)
{
    if (bstr)
        free((uint32_t *)bstr - 1);
}

static uint32_t element_size(uint16_t vt)
{
    switch (vt)
    {
    case VT_BSTR:
        return sizeof(BSTR);
    case VT_I4:
        return 4;
    case VT_BOOL:
        return 2;
    case VT_I8:
        return 8;
    default:
        return 0;
    }
}

SAFEARRAY *SafeArrayCreate(uint16_t vt, uint32_t dims, SAFEARRAYBOUND *bounds)
{
    uint32_t size = element_size(vt), count = 1, i;
    SAFEARRAY *array;

    if (!size || dims == 0)
        return NULL;
    array = calloc(1, sizeof(SAFEARRAY) + (dims - 1) * sizeof(SAFEARRAYBOUND));
    if (!array)
        return NULL;
    array->cDims = (uint16_t)dims;
    array->fFeatures = vt == VT_BSTR ? FADF_BSTR : 0;
    array->cbElements = size;
    /* rgsabound is stored last dimension first, as Windows does. */
    for (i = 0; i < dims; i++)
    {
        array->rgsabound[dims - 1 - i] = bounds[i];
        count *= bounds[i].cElements;
    }
    array->pvData = calloc(count ? count : 1, size);
    return array;
}

uint32_t SafeArrayGetDim(SAFEARRAY *array)
{
    return array ? array->cDims : 0;
}

static HRESULT bound(SAFEARRAY *array, uint32_t dim, int32_t *value, int upper)
{
    SAFEARRAYBOUND *b;

    if (!array || !value)
        return E_INVALIDARG;
    if (dim < 1 || dim > array->cDims)
        return DISP_E_BADINDEX;
    b = &array->rgsabound[array->cDims - dim];
    *value = upper ? b->lLbound + (int32_t)b->cElements - 1 : b->lLbound;
    return S_OK;
}

HRESULT SafeArrayGetLBound(SAFEARRAY *array, uint32_t dim, int32_t *value)
{
    return bound(array, dim, value, 0);
}

HRESULT SafeArrayGetUBound(SAFEARRAY *array, uint32_t dim, int32_t *value)
{
    return bound(array, dim, value, 1);
}

HRESULT SafeArrayPtrOfIndex(SAFEARRAY *array, const int32_t *indices, void **element)
{
    uint32_t offset = 0, d;

    if (!array || !indices || !element)
        return E_INVALIDARG;
    /* indices[0] is the first dimension, which rgsabound keeps last. */
    for (d = 0; d < array->cDims; d++)
    {
        SAFEARRAYBOUND *b = &array->rgsabound[array->cDims - 1 - d];
        int32_t i = indices[d] - b->lLbound;

        if (i < 0 || (uint32_t)i >= b->cElements)
            return DISP_E_BADINDEX;
        offset = offset * b->cElements + (uint32_t)i;
    }
    *element = (char *)array->pvData + (size_t)offset * array->cbElements;
    return S_OK;
}

HRESULT SafeArrayPutElement(SAFEARRAY *array, const int32_t *indices, void *value)
{
    void *element;
    HRESULT hr = SafeArrayPtrOfIndex(array, indices, &element);

    if (hr != S_OK)
        return hr;
    if (array->fFeatures & FADF_BSTR)
    {
        SysFreeString(*(BSTR *)element);
        *(BSTR *)element = value ? SysAllocStringLen(value, SysStringLen(value)) : NULL;
    }
    else
        memcpy(element, value, array->cbElements);
    return S_OK;
}

HRESULT SafeArrayDestroy(SAFEARRAY *array)
{
    uint32_t count = 1, i;

    if (!array)
        return S_OK;
    for (i = 0; i < array->cDims; i++)
        count *= array->rgsabound[i].cElements;
    if (array->fFeatures & FADF_BSTR)
        for (i = 0; i < count; i++)
            SysFreeString(((BSTR *)array->pvData)[i]);
    free(array->pvData);
    free(array);
    return S_OK;
}
