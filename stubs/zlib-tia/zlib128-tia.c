/*
 * Stands in for the parts of the product's own zlib/minizip build (zlib128-tia.dll) whose
 * interface differs from Debian's libminizip.so.1 and libz.so.1 on 64-bit Linux.
 *
 * The managed declarations of 006 (Siemens.Automation.Archiving) use the layouts of that build,
 * where C `uLong` is 32 bits: the stream callbacks take and return byte counts as int, the file
 * info and file position structs hold 32-bit fields, and zlib's z_stream holds 32-bit counters.
 * On 64-bit Linux `uLong` is 64 bits, so each function below takes the product's layout, converts
 * it and calls the Debian library. Functions whose signatures agree are mapped straight to
 * libminizip.so.1 by Siemens.Automation.Archiving.dll.config; that file maps the functions here
 * (exported with a tia_ prefix) by <dllentry>.
 *
 * Debian's libminizip is built without decryption (unzOpenCurrentFilePassword refuses any password)
 * and its encryption uses 64-bit keys on 64-bit Linux, so entries with a password are handled here:
 * minizip writes and reads them in raw mode, and this file adds the traditional PKWARE encryption
 * (12-byte header, as minizip's crypthead writes it) and the deflate/inflate around it.
 */
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <time.h>
#include <stdlib.h>
#include <string.h>
#include <zlib.h>
#include <minizip/unzip.h>
#include <minizip/zip.h>

/* ---- stream callbacks (managed StreamFunctions / ZlibFileFunc) ---- */

typedef void *(*tia_open_fn)(void *opaque, const void *filename, int mode);
typedef int (*tia_read_fn)(void *opaque, void *stream, void *buf, int size);
typedef int (*tia_write_fn)(void *opaque, void *stream, const void *buf, int size);
typedef long long (*tia_tell_fn)(void *opaque, void *stream);
typedef long long (*tia_seek_fn)(void *opaque, void *stream, long long offset, int origin);
typedef int (*tia_close_fn)(void *opaque, void *stream);
typedef int (*tia_error_fn)(void *opaque, void *stream);

typedef struct
{
    tia_open_fn open_file;
    tia_read_fn read_file;
    tia_write_fn write_file;
    tia_tell_fn tell_file;
    tia_seek_fn seek_file;
    tia_close_fn close_file;
    tia_error_fn error_file;
    void *opaque;
} tia_filefunc;

/* One per opened archive; freed by the close callback, or by the open call when it fails. */
typedef struct
{
    tia_filefunc managed;
    int in_open_call;
    int closed;
} tia_ctx;

static voidpf ZCALLBACK tia_cb_open(voidpf opaque, const void *filename, int mode)
{
    tia_ctx *ctx = (tia_ctx *)opaque;
    return ctx->managed.open_file(ctx->managed.opaque, filename, mode);
}

static uLong ZCALLBACK tia_cb_read(voidpf opaque, voidpf stream, void *buf, uLong size)
{
    tia_ctx *ctx = (tia_ctx *)opaque;
    int n = ctx->managed.read_file(ctx->managed.opaque, stream, buf, size > INT_MAX ? INT_MAX : (int)size);
    return n < 0 ? 0 : (uLong)n;
}

static uLong ZCALLBACK tia_cb_write(voidpf opaque, voidpf stream, const void *buf, uLong size)
{
    tia_ctx *ctx = (tia_ctx *)opaque;
    int n = ctx->managed.write_file(ctx->managed.opaque, stream, buf, size > INT_MAX ? INT_MAX : (int)size);
    return n < 0 ? 0 : (uLong)n;
}

static ZPOS64_T ZCALLBACK tia_cb_tell(voidpf opaque, voidpf stream)
{
    tia_ctx *ctx = (tia_ctx *)opaque;
    return (ZPOS64_T)ctx->managed.tell_file(ctx->managed.opaque, stream);
}

static long ZCALLBACK tia_cb_seek(voidpf opaque, voidpf stream, ZPOS64_T offset, int origin)
{
    tia_ctx *ctx = (tia_ctx *)opaque;
    return (long)ctx->managed.seek_file(ctx->managed.opaque, stream, (long long)offset, origin);
}

static int ZCALLBACK tia_cb_close(voidpf opaque, voidpf stream)
{
    tia_ctx *ctx = (tia_ctx *)opaque;
    int result = ctx->managed.close_file(ctx->managed.opaque, stream);
    if (ctx->in_open_call)
        ctx->closed = 1;
    else
        free(ctx);
    return result;
}

static int ZCALLBACK tia_cb_error(voidpf opaque, voidpf stream)
{
    tia_ctx *ctx = (tia_ctx *)opaque;
    return ctx->managed.error_file(ctx->managed.opaque, stream);
}

static tia_ctx *tia_new_ctx(const tia_filefunc *managed, zlib_filefunc64_def *def)
{
    tia_ctx *ctx = (tia_ctx *)calloc(1, sizeof(tia_ctx));
    if (ctx == NULL)
        return NULL;
    ctx->managed = *managed;
    ctx->in_open_call = 1;
    def->zopen64_file = tia_cb_open;
    def->zread_file = tia_cb_read;
    def->zwrite_file = tia_cb_write;
    def->ztell64_file = tia_cb_tell;
    def->zseek64_file = tia_cb_seek;
    def->zclose_file = tia_cb_close;
    def->zerror_file = tia_cb_error;
    def->opaque = ctx;
    return ctx;
}

/* After a failed open minizip calls no callback again, so the context goes with it. */
static void tia_end_open_call(tia_ctx *ctx, const void *handle)
{
    ctx->in_open_call = 0;
    if (handle == NULL || ctx->closed)
        free(ctx);
}

unzFile tia_unzOpen2_64(const void *path, const tia_filefunc *managed)
{
    zlib_filefunc64_def def;
    tia_ctx *ctx = tia_new_ctx(managed, &def);
    unzFile handle;
    if (ctx == NULL)
        return NULL;
    handle = unzOpen2_64(path, &def);
    tia_end_open_call(ctx, handle);
    return handle;
}

zipFile tia_zipOpen2_64(const void *path, int append, zipcharpc *globalcomment, const tia_filefunc *managed)
{
    zlib_filefunc64_def def;
    tia_ctx *ctx = tia_new_ctx(managed, &def);
    zipFile handle;
    if (ctx == NULL)
        return NULL;
    handle = zipOpen2_64(path, append, globalcomment, &def);
    tia_end_open_call(ctx, handle);
    return handle;
}

/* ---- entry info and position (managed ZlibDllWrapper.UnzipFileInfo, UnzipFilePos) ---- */

typedef struct
{
    unsigned int version, version_needed, flag, compression_method, dos_date, crc;
    unsigned long long compressed_size, uncompressed_size;
    unsigned int size_filename, size_file_extra, size_file_comment, disk_num_start, internal_fa, external_fa;
    unsigned int tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year;
} tia_unz_file_info64;

int tia_unzGetCurrentFileInfo64(unzFile file, tia_unz_file_info64 *info, char *fileName, unsigned int fileNameBufferSize,
                                void *extraField, unsigned int extraFieldBufferSize, char *comment, unsigned int commentBufferSize)
{
    unz_file_info64 native;
    int result = unzGetCurrentFileInfo64(file, &native, fileName, fileNameBufferSize, extraField, extraFieldBufferSize,
                                         comment, commentBufferSize);
    if (info != NULL)
    {
        info->version = (unsigned int)native.version;
        info->version_needed = (unsigned int)native.version_needed;
        info->flag = (unsigned int)native.flag;
        info->compression_method = (unsigned int)native.compression_method;
        info->dos_date = (unsigned int)native.dosDate;
        info->crc = (unsigned int)native.crc;
        info->compressed_size = native.compressed_size;
        info->uncompressed_size = native.uncompressed_size;
        info->size_filename = (unsigned int)native.size_filename;
        info->size_file_extra = (unsigned int)native.size_file_extra;
        info->size_file_comment = (unsigned int)native.size_file_comment;
        info->disk_num_start = (unsigned int)native.disk_num_start;
        info->internal_fa = (unsigned int)native.internal_fa;
        info->external_fa = (unsigned int)native.external_fa;
        info->tm_sec = native.tmu_date.tm_sec;
        info->tm_min = native.tmu_date.tm_min;
        info->tm_hour = native.tmu_date.tm_hour;
        info->tm_mday = native.tmu_date.tm_mday;
        info->tm_mon = native.tmu_date.tm_mon;
        info->tm_year = native.tmu_date.tm_year;
    }
    return result;
}

typedef struct
{
    unsigned int pos_in_zip_directory;
    unsigned int num_of_file;
} tia_unz_file_pos;

int tia_unzGetFilePos64(unzFile file, tia_unz_file_pos *pos)
{
    unz64_file_pos native;
    int result = unzGetFilePos64(file, &native);
    if (result == UNZ_OK)
    {
        pos->pos_in_zip_directory = (unsigned int)native.pos_in_zip_directory;
        pos->num_of_file = (unsigned int)native.num_of_file;
    }
    return result;
}

int tia_unzGoToFilePos64(unzFile file, const tia_unz_file_pos *pos)
{
    unz64_file_pos native;
    native.pos_in_zip_directory = pos->pos_in_zip_directory;
    native.num_of_file = pos->num_of_file;
    return unzGoToFilePos64(file, &native);
}

/* ---- entries with a password: traditional PKWARE encryption ---- */

static void tia_update_keys(uint32_t *keys, int c)
{
    const z_crc_t *table = get_crc_table();
    keys[0] = table[(keys[0] ^ (uint32_t)c) & 0xff] ^ (keys[0] >> 8);
    keys[1] += keys[0] & 0xff;
    keys[1] = keys[1] * 134775813u + 1;
    keys[2] = table[(keys[2] ^ (keys[1] >> 24)) & 0xff] ^ (keys[2] >> 8);
}

static unsigned char tia_key_byte(const uint32_t *keys)
{
    unsigned int temp = (keys[2] & 0xffff) | 2;
    return (unsigned char)(((temp * (temp ^ 1)) >> 8) & 0xff);
}

static void tia_init_keys(uint32_t *keys, const char *password)
{
    keys[0] = 305419896u;
    keys[1] = 591751049u;
    keys[2] = 878082192u;
    while (*password != '\0')
        tia_update_keys(keys, (unsigned char)*password++);
}

static unsigned char tia_encode(uint32_t *keys, unsigned char c)
{
    unsigned char t = tia_key_byte(keys);
    tia_update_keys(keys, c);
    return (unsigned char)(t ^ c);
}

static unsigned char tia_decode(uint32_t *keys, unsigned char c)
{
    c ^= tia_key_byte(keys);
    tia_update_keys(keys, c);
    return c;
}

#define TIA_HEADER_LEN 12
#define TIA_BUFFER_LEN 16384

/* The entry open for writing or reading with a password, per archive handle. */
typedef struct tia_entry
{
    struct tia_entry *next;
    void *handle;
    int method;
    uint32_t keys[3];
    z_stream z;
    int z_active;
    uLong crc;
    uLong expected_crc;
    ZPOS64_T size;
    int ended;
    unsigned char buffer[TIA_BUFFER_LEN];
    unsigned char coded[TIA_BUFFER_LEN];
} tia_entry;

static tia_entry *tia_entries;
static pthread_mutex_t tia_entries_lock = PTHREAD_MUTEX_INITIALIZER;

static tia_entry *tia_find(void *handle, int unlink)
{
    tia_entry **link;
    tia_entry *found = NULL;
    pthread_mutex_lock(&tia_entries_lock);
    for (link = &tia_entries; *link != NULL; link = &(*link)->next)
    {
        if ((*link)->handle == handle)
        {
            found = *link;
            if (unlink)
                *link = found->next;
            break;
        }
    }
    pthread_mutex_unlock(&tia_entries_lock);
    return found;
}

static void tia_add(tia_entry *entry)
{
    pthread_mutex_lock(&tia_entries_lock);
    entry->next = tia_entries;
    tia_entries = entry;
    pthread_mutex_unlock(&tia_entries_lock);
}

static void tia_free(tia_entry *entry, int deflating)
{
    if (entry->z_active)
    {
        if (deflating)
            deflateEnd(&entry->z);
        else
            inflateEnd(&entry->z);
    }
    free(entry);
}

/* Encrypts and writes raw entry data. */
static int tia_put(tia_entry *entry, const unsigned char *data, unsigned int length)
{
    while (length > 0)
    {
        unsigned int n = length < TIA_BUFFER_LEN ? length : TIA_BUFFER_LEN;
        unsigned int i;
        int result;
        for (i = 0; i < n; i++)
            entry->coded[i] = tia_encode(entry->keys, data[i]);
        result = zipWriteInFileInZip(entry->handle, entry->coded, n);
        if (result != ZIP_OK)
            return result;
        data += n;
        length -= n;
    }
    return ZIP_OK;
}

static int tia_deflate_out(tia_entry *entry, int flush)
{
    int result;
    do
    {
        int written;
        entry->z.next_out = entry->buffer;
        entry->z.avail_out = TIA_BUFFER_LEN;
        result = deflate(&entry->z, flush);
        if (result == Z_STREAM_ERROR)
            return result;
        written = tia_put(entry, entry->buffer, TIA_BUFFER_LEN - entry->z.avail_out);
        if (written != ZIP_OK)
            return written;
    } while (entry->z.avail_out == 0 || (flush == Z_FINISH && result != Z_STREAM_END));
    return ZIP_OK;
}

int tia_zipCloseFileInZip(zipFile file)
{
    tia_entry *entry = tia_find(file, 1);
    int result = ZIP_OK;
    int closed;
    if (entry == NULL)
        return zipCloseFileInZip(file);
    if (entry->method == Z_DEFLATED)
        result = tia_deflate_out(entry, Z_FINISH);
    closed = zipCloseFileInZipRaw64(file, entry->size, entry->crc);
    tia_free(entry, 1);
    return result != ZIP_OK ? result : closed;
}

/* crcForCrypting, versionMadeBy and flagBase arrive as 32-bit values. */
int tia_zipOpenNewFileInZip4_64(zipFile file, const char *filename, const zip_fileinfo *zipfi,
                                const void *extrafield_local, unsigned int size_extrafield_local,
                                const void *extrafield_global, unsigned int size_extrafield_global,
                                const char *comment, int method, int level, int raw, int windowBits, int memLevel,
                                int strategy, const char *password, unsigned int crcForCrypting,
                                unsigned int versionMadeBy, unsigned int flagBase, int zip64)
{
    static unsigned int calls = 0;
    unsigned char header[TIA_HEADER_LEN];
    tia_entry *entry;
    int result;
    int n;

    if (tia_find(file, 0) != NULL)
        tia_zipCloseFileInZip(file);
    if (password == NULL || raw)
        return zipOpenNewFileInZip4_64(file, filename, zipfi, extrafield_local, size_extrafield_local, extrafield_global,
                                       size_extrafield_global, comment, method, level, raw, windowBits, memLevel, strategy,
                                       password, crcForCrypting, versionMadeBy, flagBase, zip64);
    if (method != 0 && method != Z_DEFLATED)
        return ZIP_PARAMERROR;

    /* Raw entry, marked encrypted (flag bit 0); minizip counts the header as entry data. */
    result = zipOpenNewFileInZip4_64(file, filename, zipfi, extrafield_local, size_extrafield_local, extrafield_global,
                                     size_extrafield_global, comment, method, level, 1, windowBits, memLevel, strategy,
                                     NULL, crcForCrypting, versionMadeBy, flagBase | 1, zip64);
    if (result != ZIP_OK)
        return result;
    entry = (tia_entry *)calloc(1, sizeof(tia_entry));
    if (entry == NULL)
    {
        zipCloseFileInZipRaw64(file, 0, 0);
        return ZIP_INTERNALERROR;
    }
    entry->handle = file;
    entry->method = method;
    entry->crc = crc32(0L, Z_NULL, 0);
    if (method == Z_DEFLATED)
    {
        if (deflateInit2(&entry->z, level, Z_DEFLATED, windowBits, memLevel, strategy) != Z_OK)
        {
            zipCloseFileInZipRaw64(file, 0, 0);
            free(entry);
            return ZIP_INTERNALERROR;
        }
        entry->z_active = 1;
    }

    /* Random header as minizip's crypthead makes it; the last two bytes carry crcForCrypting. */
    if (++calls == 1)
        srand((unsigned int)(time(NULL) ^ 3141592654UL));
    tia_init_keys(entry->keys, password);
    for (n = 0; n < TIA_HEADER_LEN - 2; n++)
        header[n] = tia_encode(entry->keys, (unsigned char)((rand() >> 7) & 0xff));
    header[TIA_HEADER_LEN - 2] = (unsigned char)((crcForCrypting >> 16) & 0xff);
    header[TIA_HEADER_LEN - 1] = (unsigned char)((crcForCrypting >> 24) & 0xff);
    tia_init_keys(entry->keys, password);
    tia_add(entry);
    return tia_put(entry, header, TIA_HEADER_LEN);
}

int tia_zipWriteInFileInZip(zipFile file, const void *buffer, unsigned int length)
{
    tia_entry *entry = tia_find(file, 0);
    if (entry == NULL)
        return zipWriteInFileInZip(file, buffer, length);
    entry->crc = crc32(entry->crc, (const Bytef *)buffer, length);
    entry->size += length;
    if (entry->method != Z_DEFLATED)
        return tia_put(entry, (const unsigned char *)buffer, length);
    entry->z.next_in = (z_const Bytef *)buffer;
    entry->z.avail_in = length;
    return tia_deflate_out(entry, Z_NO_FLUSH);
}

int tia_zipClose(zipFile file, const char *global_comment)
{
    if (tia_find(file, 0) != NULL)
        tia_zipCloseFileInZip(file);
    return zipClose(file, global_comment);
}

int tia_unzCloseCurrentFile(unzFile file)
{
    tia_entry *entry = tia_find(file, 1);
    int result;
    if (entry == NULL)
        return unzCloseCurrentFile(file);
    result = unzCloseCurrentFile(file);
    /* As minizip: the checksum is compared once the whole entry was read. */
    if (result == UNZ_OK && entry->ended && entry->crc != entry->expected_crc)
        result = UNZ_CRCERROR;
    tia_free(entry, 0);
    return result;
}

/* As minizip, the password is applied to the entry whether or not its header marks it encrypted,
   and the header's check bytes are not compared. */
int tia_unzOpenCurrentFilePassword(unzFile file, const char *password)
{
    unsigned char header[TIA_HEADER_LEN];
    unz_file_info64 info;
    tia_entry *entry;
    int method;
    int level;
    int result;
    int n;

    if (tia_find(file, 0) != NULL)
        tia_unzCloseCurrentFile(file);
    if (password == NULL)
        return unzOpenCurrentFilePassword(file, NULL);

    result = unzGetCurrentFileInfo64(file, &info, NULL, 0, NULL, 0, NULL, 0);
    if (result != UNZ_OK)
        return result;
    result = unzOpenCurrentFile2(file, &method, &level, 1);
    if (result != UNZ_OK)
        return result;
    if (method != 0 && method != Z_DEFLATED)
    {
        unzCloseCurrentFile(file);
        return UNZ_BADZIPFILE;
    }
    for (n = 0; n < TIA_HEADER_LEN;)
    {
        int read = unzReadCurrentFile(file, header + n, TIA_HEADER_LEN - n);
        if (read <= 0)
        {
            unzCloseCurrentFile(file);
            return UNZ_INTERNALERROR;
        }
        n += read;
    }
    entry = (tia_entry *)calloc(1, sizeof(tia_entry));
    if (entry == NULL)
    {
        unzCloseCurrentFile(file);
        return UNZ_INTERNALERROR;
    }
    entry->handle = file;
    entry->method = method;
    entry->crc = crc32(0L, Z_NULL, 0);
    entry->expected_crc = info.crc;
    if (method == Z_DEFLATED)
    {
        if (inflateInit2(&entry->z, -MAX_WBITS) != Z_OK)
        {
            unzCloseCurrentFile(file);
            free(entry);
            return UNZ_INTERNALERROR;
        }
        entry->z_active = 1;
    }
    tia_init_keys(entry->keys, password);
    for (n = 0; n < TIA_HEADER_LEN; n++)
        tia_decode(entry->keys, header[n]);
    tia_add(entry);
    return UNZ_OK;
}

int tia_unzReadCurrentFile(unzFile file, void *buffer, unsigned int length)
{
    tia_entry *entry = tia_find(file, 0);
    unsigned char *out = (unsigned char *)buffer;
    unsigned int produced;
    if (entry == NULL)
        return unzReadCurrentFile(file, buffer, length);
    if (length == 0 || entry->ended)
        return 0;

    if (entry->method != Z_DEFLATED)
    {
        int i;
        int read = unzReadCurrentFile(file, buffer, length);
        if (read == 0)
            entry->ended = 1;
        for (i = 0; i < read; i++)
            out[i] = tia_decode(entry->keys, out[i]);
        if (read > 0)
            entry->crc = crc32(entry->crc, out, (uInt)read);
        return read;
    }

    entry->z.next_out = out;
    entry->z.avail_out = length;
    while (entry->z.avail_out == length && !entry->ended)
    {
        int result;
        if (entry->z.avail_in == 0)
        {
            int i;
            int read = unzReadCurrentFile(file, entry->buffer, TIA_BUFFER_LEN);
            if (read < 0)
                return read;
            if (read == 0)
                break;
            for (i = 0; i < read; i++)
                entry->buffer[i] = tia_decode(entry->keys, entry->buffer[i]);
            entry->z.next_in = entry->buffer;
            entry->z.avail_in = (uInt)read;
        }
        result = inflate(&entry->z, Z_SYNC_FLUSH);
        if (result == Z_STREAM_END)
            entry->ended = 1;
        else if (result != Z_OK && result != Z_BUF_ERROR)
            return result == Z_NEED_DICT ? Z_DATA_ERROR : result;
    }
    produced = length - entry->z.avail_out;
    entry->crc = crc32(entry->crc, out, produced);
    return (int)produced;
}

int tia_unzClose(unzFile file)
{
    if (tia_find(file, 0) != NULL)
        tia_unzCloseCurrentFile(file);
    return unzClose(file);
}

/* ---- zlib streams (managed Compression.Private.ZStream) ---- */

/* The product's z_stream: 32-bit counters. `state` holds the Debian z_stream behind it. */
typedef struct
{
    const Bytef *next_in;
    unsigned int avail_in;
    unsigned int total_in;
    Bytef *next_out;
    unsigned int avail_out;
    unsigned int total_out;
    const char *msg;
    z_stream *state;
    void *zalloc;
    void *zfree;
    void *opaque;
    int data_type;
    unsigned int adler;
    unsigned int reserved;
} tia_z_stream;

static void tia_z_in(tia_z_stream *s, z_stream *z)
{
    z->next_in = (z_const Bytef *)s->next_in;
    z->avail_in = s->avail_in;
    z->next_out = s->next_out;
    z->avail_out = s->avail_out;
}

static void tia_z_out(tia_z_stream *s, const z_stream *z)
{
    s->next_in = z->next_in;
    s->avail_in = z->avail_in;
    s->total_in = (unsigned int)z->total_in;
    s->next_out = z->next_out;
    s->avail_out = z->avail_out;
    s->total_out = (unsigned int)z->total_out;
    s->msg = z->msg;
    s->data_type = z->data_type;
    s->adler = (unsigned int)z->adler;
}

static int tia_z_init(tia_z_stream *s, int deflating, int level, int method, int windowBits, int memLevel, int strategy)
{
    z_stream *z = (z_stream *)calloc(1, sizeof(z_stream));
    int result;
    if (z == NULL)
        return Z_MEM_ERROR;
    tia_z_in(s, z);
    result = deflating ? deflateInit2(z, level, method, windowBits, memLevel, strategy) : inflateInit2(z, windowBits);
    tia_z_out(s, z);
    if (result != Z_OK)
    {
        free(z);
        s->state = NULL;
        return result;
    }
    s->state = z;
    return result;
}

int tia_deflateInit2_(tia_z_stream *s, int level, int method, int windowBits, int memLevel, int strategy,
                      const char *version, int stream_size)
{
    (void)version;
    (void)stream_size;
    return tia_z_init(s, 1, level, method, windowBits, memLevel, strategy);
}

int tia_inflateInit2_(tia_z_stream *s, int windowBits, const char *version, int stream_size)
{
    (void)version;
    (void)stream_size;
    return tia_z_init(s, 0, 0, 0, windowBits, 0, 0);
}

#define TIA_Z_CALL(call)            \
    int result;                     \
    if (s->state == NULL)           \
        return Z_STREAM_ERROR;      \
    tia_z_in(s, s->state);          \
    result = call;                  \
    tia_z_out(s, s->state);         \
    return result

int tia_deflate(tia_z_stream *s, int flush) { TIA_Z_CALL(deflate(s->state, flush)); }
int tia_inflate(tia_z_stream *s, int flush) { TIA_Z_CALL(inflate(s->state, flush)); }

int tia_deflateSetDictionary(tia_z_stream *s, const Bytef *dictionary, unsigned int length)
{
    TIA_Z_CALL(deflateSetDictionary(s->state, dictionary, length));
}

int tia_inflateSetDictionary(tia_z_stream *s, const Bytef *dictionary, unsigned int length)
{
    TIA_Z_CALL(inflateSetDictionary(s->state, dictionary, length));
}

static int tia_z_end(tia_z_stream *s, int deflating)
{
    int result;
    if (s->state == NULL)
        return Z_STREAM_ERROR;
    result = deflating ? deflateEnd(s->state) : inflateEnd(s->state);
    free(s->state);
    s->state = NULL;
    return result;
}

int tia_deflateEnd(tia_z_stream *s) { return tia_z_end(s, 1); }
int tia_inflateEnd(tia_z_stream *s) { return tia_z_end(s, 0); }
