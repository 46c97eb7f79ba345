/* Stand-in for the native OpenSslLib.dll the app imports (DownloadingSystem/NativeOpenSsl.cs),
 * written over libcrypto. The key exchange with the API stand-in's generate-download-metadata/:
 * the client's P-256 key pair; the server answers with its own public key (spk, hex of the
 * uncompressed point), an IV (hex) and the metadata encrypted with AES-256-CBC (base64) under the
 * key SHA-256(ECDH shared secret). GetVideoMetadata returns the decrypted text (caller keeps it)
 * or NULL when the key does not open it. */
#include <openssl/evp.h>
#include <openssl/ec.h>
#include <openssl/sha.h>
#include <openssl/core_names.h>
#include <openssl/params.h>
#include <stdlib.h>
#include <string.h>

#if defined(_WIN32)
#define EXPORT __declspec(dllexport)
#define CALL __stdcall
#else
#define EXPORT __attribute__((visibility("default")))
#define CALL
#endif

EXPORT void *CALL GenerateKey(void)
{
    return EVP_EC_gen("P-256");
}

EXPORT void CALL FreeKey(void *key)
{
    EVP_PKEY_free((EVP_PKEY *)key);
}

static const char HEX[] = "0123456789abcdef";

EXPORT int CALL GetPublicKeyHex(void *key, unsigned char *outHex, int bufferSize)
{
    unsigned char point[133];
    size_t length = 0;
    if (key == NULL || outHex == NULL)
        return 0;
    if (!EVP_PKEY_get_octet_string_param((EVP_PKEY *)key, OSSL_PKEY_PARAM_PUB_KEY, point, sizeof point, &length))
        return 0;
    if ((int)(length * 2 + 1) > bufferSize)
        return 0;
    for (size_t i = 0; i < length; i++) {
        outHex[2 * i] = HEX[point[i] >> 4];
        outHex[2 * i + 1] = HEX[point[i] & 15];
    }
    outHex[2 * length] = 0;
    return 1;
}

static int unhex(const char *text, unsigned char *out, size_t max, size_t *length)
{
    size_t n = strlen(text);
    if (n % 2 != 0 || n / 2 > max)
        return 0;
    for (size_t i = 0; i < n / 2; i++) {
        int value = 0;
        for (int j = 0; j < 2; j++) {
            char c = text[2 * i + j];
            int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
            if (digit < 0)
                return 0;
            value = value * 16 + digit;
        }
        out[i] = (unsigned char)value;
    }
    *length = n / 2;
    return 1;
}

static EVP_PKEY *peer_key(const unsigned char *point, size_t length)
{
    EVP_PKEY *peer = NULL;
    EVP_PKEY_CTX *ctx = EVP_PKEY_CTX_new_from_name(NULL, "EC", NULL);
    OSSL_PARAM params[] = {
        OSSL_PARAM_construct_utf8_string(OSSL_PKEY_PARAM_GROUP_NAME, "prime256v1", 0),
        OSSL_PARAM_construct_octet_string(OSSL_PKEY_PARAM_PUB_KEY, (void *)point, length),
        OSSL_PARAM_construct_end(),
    };
    if (ctx == NULL || EVP_PKEY_fromdata_init(ctx) <= 0 || EVP_PKEY_fromdata(ctx, &peer, EVP_PKEY_PUBLIC_KEY, params) <= 0)
        peer = NULL;
    EVP_PKEY_CTX_free(ctx);
    return peer;
}

EXPORT char *CALL GetVideoMetadata(void *key, const char *spk, const char *iv, const char *text)
{
    unsigned char point[133], vector[16], secret[66], aesKey[SHA256_DIGEST_LENGTH];
    size_t pointLength, vectorLength, secretLength = sizeof secret;
    char *result = NULL;
    EVP_PKEY *peer = NULL;
    EVP_PKEY_CTX *derive = NULL;
    EVP_CIPHER_CTX *cipher = NULL;
    unsigned char *encrypted = NULL, *plain = NULL;

    if (key == NULL || spk == NULL || iv == NULL || text == NULL)
        return NULL;
    if (!unhex(spk, point, sizeof point, &pointLength) || !unhex(iv, vector, sizeof vector, &vectorLength) || vectorLength != 16)
        return NULL;
    if ((peer = peer_key(point, pointLength)) == NULL)
        goto done;
    derive = EVP_PKEY_CTX_new((EVP_PKEY *)key, NULL);
    if (derive == NULL || EVP_PKEY_derive_init(derive) <= 0 || EVP_PKEY_derive_set_peer(derive, peer) <= 0
        || EVP_PKEY_derive(derive, secret, &secretLength) <= 0)
        goto done;
    SHA256(secret, secretLength, aesKey);

    size_t textLength = strlen(text);
    encrypted = malloc(textLength / 4 * 3 + 3);
    int encryptedLength = EVP_DecodeBlock(encrypted, (const unsigned char *)text, (int)textLength);
    if (encryptedLength < 0)
        goto done;
    while (textLength > 0 && text[textLength - 1] == '=') {
        textLength--;
        encryptedLength--;
    }
    plain = malloc((size_t)encryptedLength + 17);
    int length = 0, last = 0;
    cipher = EVP_CIPHER_CTX_new();
    if (cipher == NULL || !EVP_DecryptInit_ex(cipher, EVP_aes_256_cbc(), NULL, aesKey, vector)
        || !EVP_DecryptUpdate(cipher, plain, &length, encrypted, encryptedLength)
        || !EVP_DecryptFinal_ex(cipher, plain + length, &last))
        goto done;
    plain[length + last] = 0;
    result = (char *)plain;
    plain = NULL;
done:
    free(encrypted);
    free(plain);
    EVP_CIPHER_CTX_free(cipher);
    EVP_PKEY_CTX_free(derive);
    EVP_PKEY_free(peer);
    return result;
}
