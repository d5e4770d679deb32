/* Stands in for wintrust.dll (the Windows trust provider): WinVerifyTrust with the Authenticode action
   WINTRUST_ACTION_GENERIC_VERIFY_V2 on a file, and the WTHelper* functions that read the state it leaves.
   On this machine a file's signature is a detached PKCS#7 (CMS) signature beside it, FILE.p7s: the file is trusted
   when that signature verifies over the file's bytes (OpenSSL), its signer holds the code signing usage and chains
   to the one anchor this trust provider trusts, the stand-in root stubs/signing/root.crt, built into this library.
   A file may carry that signature itself instead, as Authenticode signs a CAB inside it: the signed bytes, then the
   DER signature, its length (4 bytes, little-endian) and "P7SE" (stubs/signing/sign.sh -e); gcab and cabextract read
   such a CAB as before. A file with no signature, a bad one, or one that does not chain to the anchor is refused. The state of a verified
   file is laid out as 036 (Torritix.Obviria.Interop) declares CRYPT_PROVIDER_DATA, _SGNR, _CERT, CMSG_SIGNER_INFO
   and CERT_CONTEXT, each up to its last field read. Each signer of the signature file counts as one signature:
   the first is the primary, the others the secondary ones of WINTRUST_SIGNATURE_SETTINGS. */
#include <openssl/cms.h>
#include <openssl/err.h>
#include <openssl/pem.h>
#include <openssl/x509v3.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define S_OK 0
#define HRESULT_FILE_NOT_FOUND ((int32_t)0x80070002)
#define TRUST_E_PROVIDER_UNKNOWN ((int32_t)0x800B0001)
#define TRUST_E_SUBJECT_FORM_UNKNOWN ((int32_t)0x800B0003)
#define TRUST_E_NOSIGNATURE ((int32_t)0x800B0100)
#define TRUST_E_BAD_DIGEST ((int32_t)0x80096010)
#define TRUST_E_NO_SIGNER_CERT ((int32_t)0x80096002)
#define CERT_E_CHAINING ((int32_t)0x800B010A)
#define CERT_E_WRONG_USAGE ((int32_t)0x800B0110)

#define X509_ASN_ENCODING 0x00000001
#define PKCS_7_ASN_ENCODING 0x00010000
#define WTD_CHOICE_FILE 1
#define WTD_STATEACTION_VERIFY 1
#define WTD_STATEACTION_CLOSE 2
#define WSS_VERIFY_SPECIFIC 1
#define WSS_GET_SECONDARY_SIG_COUNT 2

typedef struct { uint32_t Data1; uint16_t Data2; uint16_t Data3; uint8_t Data4[8]; } GUID;
typedef struct { uint32_t dwLowDateTime; uint32_t dwHighDateTime; } FILETIME;
typedef struct { uint32_t cbData; unsigned char *pbData; } CRYPTOAPI_BLOB;
typedef struct { char *pszObjId; CRYPTOAPI_BLOB Parameters; } CRYPT_ALGORITHM_IDENTIFIER;

typedef struct
{
    uint32_t dwVersion;
    CRYPTOAPI_BLOB Issuer;
    CRYPTOAPI_BLOB SerialNumber;
    CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
} CMSG_SIGNER_INFO;

typedef struct { uint32_t dwCertEncodingType; unsigned char *pbCertEncoded; uint32_t cbCertEncoded; } CERT_CONTEXT;
typedef struct { uint32_t cbStruct; CERT_CONTEXT *pCert; } CRYPT_PROVIDER_CERT;

typedef struct
{
    uint32_t cbStruct;
    FILETIME sftVerifyAsOf;
    uint32_t csCertChain;
    CRYPT_PROVIDER_CERT *pasCertChain;
    uint32_t dwSignerType;
    CMSG_SIGNER_INFO *psSigner;
} CRYPT_PROVIDER_SGNR;

typedef struct
{
    uint32_t cbStruct;
    void *pWintrustData;
    int32_t fOpenedFile;
    void *hWndParent;
    GUID *pgActionID;
    void *hProv;
    uint32_t dwError;
    uint32_t dwRegSecuritySettings;
    uint32_t dwRegPolicySettings;
    void *psPfns;
    uint32_t cdwTrustStepErrors;
    uint32_t *padwTrustStepErrors;
    uint32_t chStores;
    void *pahStores;
    uint32_t dwEncoding;
    void *hMsg;
    uint32_t csSigners;
    CRYPT_PROVIDER_SGNR *pasSigners;
    uint32_t csProvPrivData;
    void *pasProvPrivData;
    uint32_t dwSubjectChoice;
    void *pPDSip;
    char *pszUsageOID;
    int32_t fRecallWithState;
    FILETIME sftSystemTime;
} CRYPT_PROVIDER_DATA;

typedef struct { uint32_t cbStruct; const uint16_t *pcwszFilePath; void *hFile; GUID *pgKnownSubject; } WINTRUST_FILE_INFO;

typedef struct
{
    uint32_t cbStruct;
    int32_t dwIndex;
    uint32_t dwFlags;
    int32_t cSecondarySigs;
    int32_t dwVerifiedSigIndex;
    void *pCryptoPolicy;
} WINTRUST_SIGNATURE_SETTINGS;

typedef struct
{
    uint32_t cbStruct;
    void *pPolicyCallbackData;
    void *pSIPClientData;
    uint32_t dwUIChoice;
    uint32_t fdwRevocationChecks;
    uint32_t dwUnionChoice;
    WINTRUST_FILE_INFO *pFile;
    uint32_t dwStateAction;
    void *hWVTStateData;
    uint16_t *pwszURLReference;
    uint32_t dwProvFlags;
    uint32_t dwUIContext;
    WINTRUST_SIGNATURE_SETTINGS *pSignatureSettings;
} WINTRUST_DATA;

/* What WTD_STATEACTION_VERIFY leaves in hWVTStateData until WTD_STATEACTION_CLOSE. */
typedef struct
{
    CRYPT_PROVIDER_DATA data;
    CRYPT_PROVIDER_SGNR signer;
    CRYPT_PROVIDER_CERT cert;
    CMSG_SIGNER_INFO info;
    CERT_CONTEXT context;
    char oid[80];
} STATE;

static const GUID GENERIC_VERIFY_V2 = { 0x00AAC56B, 0xCD44, 0x11D0, { 0x8C, 0xC2, 0x00, 0xC0, 0x4F, 0xC2, 0x95, 0xEE } };

/* The trust anchor, stubs/signing/root.crt (PEM), built in when this file is compiled in stubs/native. */
__asm__(".section .rodata\n.globl wintrust_anchor\n.hidden wintrust_anchor\nwintrust_anchor:\n"
        ".incbin \"../signing/root.crt\"\n.byte 0\n.previous\n");
extern const char wintrust_anchor[] __attribute__((visibility("hidden")));

static X509_STORE *anchors(void)
{
    X509_STORE *store = X509_STORE_new();
    BIO *pem = BIO_new_mem_buf(wintrust_anchor, -1);
    X509 *root = PEM_read_bio_X509(pem, NULL, NULL, NULL);

    X509_STORE_add_cert(store, root);
    /* The usage asked of the signer is code signing, checked below, not the S/MIME one CMS_verify would ask. */
    X509_STORE_set_purpose(store, X509_PURPOSE_ANY);
    X509_free(root);
    BIO_free(pem);
    return store;
}

/* The path of a Windows wide-character file name: UTF-16 to UTF-8, backslashes to slashes. */
static char *local_path(const uint16_t *wide)
{
    size_t length = 0;
    while (wide[length])
        length++;
    char *path = malloc(length * 3 + 1), *out = path;
    for (size_t i = 0; i < length; i++)
    {
        uint32_t c = wide[i];
        if (c >= 0xD800 && c < 0xDC00 && wide[i + 1] >= 0xDC00 && wide[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (wide[++i] - 0xDC00);
        if (c == '\\')
            *out++ = '/';
        else if (c < 0x80)
            *out++ = c;
        else if (c < 0x800)
            *out++ = 0xC0 | c >> 6, *out++ = 0x80 | (c & 0x3F);
        else if (c < 0x10000)
            *out++ = 0xE0 | c >> 12, *out++ = 0x80 | (c >> 6 & 0x3F), *out++ = 0x80 | (c & 0x3F);
        else
            *out++ = 0xF0 | c >> 18, *out++ = 0x80 | (c >> 12 & 0x3F), *out++ = 0x80 | (c >> 6 & 0x3F), *out++ = 0x80 | (c & 0x3F);
    }
    *out = 0;
    return path;
}

static int32_t verify_failure(void)
{
    switch (ERR_GET_REASON(ERR_peek_last_error()))
    {
    case CMS_R_CERTIFICATE_VERIFY_ERROR:
        return CERT_E_CHAINING;
    case CMS_R_SIGNER_CERTIFICATE_NOT_FOUND:
        return TRUST_E_NO_SIGNER_CERT;
    default:
        return TRUST_E_BAD_DIGEST;
    }
}

/* Fills the state with one signer of a verified signature, verified as of now (there is no timestamp). */
static int32_t fill(STATE *state, WINTRUST_DATA *trust, CMS_SignerInfo *signerInfo)
{
    X509 *certificate;
    X509_ALGOR *digest;
    uint64_t now = ((uint64_t)time(NULL) + 11644473600ULL) * 10000000ULL;
    FILETIME systemTime = { (uint32_t)now, (uint32_t)(now >> 32) };

    CMS_SignerInfo_get0_algs(signerInfo, NULL, &certificate, &digest, NULL);
    if (!(X509_get_extended_key_usage(certificate) & XKU_CODE_SIGN))
        return CERT_E_WRONG_USAGE;

    int length = i2d_X509(certificate, &state->context.pbCertEncoded);
    state->context.dwCertEncodingType = X509_ASN_ENCODING;
    state->context.cbCertEncoded = length;
    OBJ_obj2txt(state->oid, sizeof(state->oid), digest->algorithm, 1);
    state->info.dwVersion = 1;
    state->info.HashAlgorithm.pszObjId = state->oid;
    state->cert.cbStruct = sizeof(CRYPT_PROVIDER_CERT);
    state->cert.pCert = &state->context;
    state->signer.cbStruct = sizeof(CRYPT_PROVIDER_SGNR);
    state->signer.sftVerifyAsOf = systemTime;
    state->signer.csCertChain = 1;
    state->signer.pasCertChain = &state->cert;
    state->signer.psSigner = &state->info;
    state->data.cbStruct = sizeof(CRYPT_PROVIDER_DATA);
    state->data.pWintrustData = trust;
    state->data.dwEncoding = X509_ASN_ENCODING | PKCS_7_ASN_ENCODING;
    state->data.csSigners = 1;
    state->data.pasSigners = &state->signer;
    state->data.sftSystemTime = systemTime;
    return S_OK;
}

/* The signature that the file carries at its end; *content then reads the bytes it signs. */
static CMS_ContentInfo *embedded(const char *path, BIO **content)
{
    FILE *file = fopen(path, "rb");
    unsigned char trailer[8], *bytes = NULL;
    CMS_ContentInfo *cms = NULL;
    long size;

    if (file && fseek(file, -8, SEEK_END) == 0 && (size = ftell(file)) >= 0 && fread(trailer, 1, 8, file) == 8 &&
        memcmp(trailer + 4, "P7SE", 4) == 0)
    {
        uint32_t length = trailer[0] | trailer[1] << 8 | trailer[2] << 16 | (uint32_t)trailer[3] << 24;
        if (length <= (unsigned long)size && (bytes = malloc(size)) && fseek(file, 0, SEEK_SET) == 0 &&
            fread(bytes, 1, size, file) == (size_t)size)
        {
            const unsigned char *der = bytes + size - length;
            if ((cms = d2i_CMS_ContentInfo(NULL, &der, length)))
            {
                BIO_free(*content);
                *content = BIO_new(BIO_s_mem());
                BIO_write(*content, bytes, size - length);
            }
        }
    }
    free(bytes);
    if (file)
        fclose(file);
    return cms;
}

static int32_t verify(const char *path, WINTRUST_DATA *trust, STATE *state)
{
    WINTRUST_SIGNATURE_SETTINGS *settings = trust->pSignatureSettings;
    BIO *content = BIO_new_file(path, "rb");
    if (!content)
        return HRESULT_FILE_NOT_FOUND;

    char *signaturePath = malloc(strlen(path) + 5);
    strcat(strcpy(signaturePath, path), ".p7s");
    BIO *signature = BIO_new_file(signaturePath, "rb");
    CMS_ContentInfo *cms = signature ? d2i_CMS_bio(signature, NULL) : embedded(path, &content);
    X509_STORE *store = anchors();
    int32_t result;

    if (!cms)
        result = TRUST_E_NOSIGNATURE;
    else if (!CMS_verify(cms, NULL, store, content, NULL, CMS_BINARY))
        result = verify_failure();
    else
    {
        STACK_OF(CMS_SignerInfo) *signers = CMS_get0_SignerInfos(cms);
        int count = sk_CMS_SignerInfo_num(signers), index = 0;
        if (settings)
        {
            if (settings->dwFlags & WSS_GET_SECONDARY_SIG_COUNT)
                settings->cSecondarySigs = count - 1;
            if (settings->dwFlags & WSS_VERIFY_SPECIFIC)
                index = settings->dwIndex;
            settings->dwVerifiedSigIndex = index;
        }
        result = index < 0 || index >= count ? TRUST_E_NOSIGNATURE : fill(state, trust, sk_CMS_SignerInfo_value(signers, index));
    }

    ERR_clear_error();
    X509_STORE_free(store);
    CMS_ContentInfo_free(cms);
    BIO_free(signature);
    BIO_free(content);
    free(signaturePath);
    return result;
}

static void release(STATE *state)
{
    if (state)
    {
        OPENSSL_free(state->context.pbCertEncoded);
        free(state);
    }
}

int32_t WinVerifyTrust(void *hwnd, const GUID *pgActionID, WINTRUST_DATA *pWVTData)
{
    if (memcmp(pgActionID, &GENERIC_VERIFY_V2, sizeof(GUID)) != 0)
        return TRUST_E_PROVIDER_UNKNOWN;

    if (pWVTData->dwStateAction == WTD_STATEACTION_CLOSE)
    {
        release(pWVTData->hWVTStateData);
        pWVTData->hWVTStateData = NULL;
        return S_OK;
    }

    if (pWVTData->dwUnionChoice != WTD_CHOICE_FILE)
        return TRUST_E_SUBJECT_FORM_UNKNOWN;

    STATE *state = calloc(1, sizeof(STATE));
    char *path = local_path(pWVTData->pFile->pcwszFilePath);
    int32_t result = verify(path, pWVTData, state);
    free(path);

    if (result == S_OK && pWVTData->dwStateAction == WTD_STATEACTION_VERIFY)
        pWVTData->hWVTStateData = state;
    else
        release(state);
    return result;
}

CRYPT_PROVIDER_DATA *WTHelperProvDataFromStateData(void *hStateData)
{
    return hStateData ? &((STATE *)hStateData)->data : NULL;
}

CRYPT_PROVIDER_SGNR *WTHelperGetProvSignerFromChain(CRYPT_PROVIDER_DATA *pProvData, uint32_t idxSigner, int32_t fCounterSigner, uint32_t idxCounterSigner)
{
    return pProvData && !fCounterSigner && idxSigner < pProvData->csSigners ? &pProvData->pasSigners[idxSigner] : NULL;
}

CRYPT_PROVIDER_CERT *WTHelperGetProvCertFromChain(CRYPT_PROVIDER_SGNR *pSgnr, uint32_t idxCert)
{
    return pSgnr && idxCert < pSgnr->csCertChain ? &pSgnr->pasCertChain[idxCert] : NULL;
}
