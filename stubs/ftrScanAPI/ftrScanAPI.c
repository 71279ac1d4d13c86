/*
 * Stand-in for the fingerprint scanner's native library ftrScanAPI.dll (a Windows DLL driving a
 * USB scanner), which cannot be had here. It offers the seven functions the Futronic plug-in calls.
 * The scanner is attached while the environment variable FTRSCAN_FRAME is set; it names a binary
 * PGM file (P5, 8-bit grey) holding the frame the sensor sees. While that file exists a finger is
 * on the scanner and its pixels are the frame; while it is absent the frame is empty.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FTR_ERROR_EMPTY_FRAME 4306
#define FTR_ERROR_NOT_READY 21
#define FTR_ERROR_BAD_LENGTH 24
#define FTR_OPTIONS_INVERT_IMAGE 0x40
#define FTR_DEFAULT_WIDTH 320
#define FTR_DEFAULT_HEIGHT 480

typedef struct
{
    unsigned int dwStructSize;
    unsigned char byDeviceCompatibility;
    unsigned short wPixelSizeX;
    unsigned short wPixelSizeY;
} FTRSCAN_DEVICE_INFO;

typedef struct
{
    int nWidth;
    int nHeight;
    int nImageSize;
} FTRSCAN_IMAGE_SIZE;

typedef struct
{
    int bCalculated;
    int nCalculatedSum1;
    int nCalculatedSumFuzzy;
    int nCalculatedSumEmpty;
    int nCalculatedSum2;
    double dblCalculatedTremor;
    double dblCalculatedValue;
} FTRSCAN_FAKE_REPLICA_PARAMETERS;

typedef struct
{
    int nContrastOnDose2;
    int nContrastOnDose4;
    int nDose;
    int nBrightnessOnDose1;
    int nBrightnessOnDose2;
    int nBrightnessOnDose3;
    int nBrightnessOnDose4;
    FTRSCAN_FAKE_REPLICA_PARAMETERS FakeReplicaParams;
    FTRSCAN_FAKE_REPLICA_PARAMETERS reserved;
} FTRSCAN_FRAME_PARAMETERS;

typedef struct
{
    int width;
    int height;
    unsigned int options;
} FTRSCAN_DEVICE;

/* Opens the frame file and reads its header; returns NULL when there is no finger. */
static FILE *open_frame(int *width, int *height)
{
    const char *path = getenv("FTRSCAN_FRAME");
    int maxValue;
    FILE *file;
    if (path == NULL || (file = fopen(path, "rb")) == NULL)
    {
        return NULL;
    }
    if (fscanf(file, "P5 %d %d %d", width, height, &maxValue) != 3 || fgetc(file) == EOF)
    {
        fclose(file);
        return NULL;
    }
    return file;
}

void *ftrScanOpenDevice(void)
{
    FTRSCAN_DEVICE *device;
    FILE *file;
    if (getenv("FTRSCAN_FRAME") == NULL)
    {
        errno = FTR_ERROR_NOT_READY;
        return NULL;
    }
    device = calloc(1, sizeof(FTRSCAN_DEVICE));
    device->width = FTR_DEFAULT_WIDTH;
    device->height = FTR_DEFAULT_HEIGHT;
    if ((file = open_frame(&device->width, &device->height)) != NULL)
    {
        fclose(file);
    }
    return device;
}

int ftrScanCloseDevice(void *handle)
{
    free(handle);
    return 1;
}

int ftrScanGetDeviceInfo(void *handle, FTRSCAN_DEVICE_INFO *info)
{
    memset(info, 0, sizeof(FTRSCAN_DEVICE_INFO));
    info->dwStructSize = sizeof(FTRSCAN_DEVICE_INFO);
    return handle != NULL;
}

int ftrScanGetImageSize(void *handle, FTRSCAN_IMAGE_SIZE *size)
{
    FTRSCAN_DEVICE *device = handle;
    if (device == NULL)
    {
        errno = FTR_ERROR_NOT_READY;
        return 0;
    }
    size->nWidth = device->width;
    size->nHeight = device->height;
    size->nImageSize = device->width * device->height;
    return 1;
}

int ftrScanSetOptions(void *handle, unsigned int mask, unsigned int flags)
{
    FTRSCAN_DEVICE *device = handle;
    if (device == NULL)
    {
        errno = FTR_ERROR_NOT_READY;
        return 0;
    }
    device->options = (device->options & ~mask) | (flags & mask);
    return 1;
}

int ftrScanIsFingerPresent(void *handle, FTRSCAN_FRAME_PARAMETERS *parameters)
{
    int width, height;
    FILE *file;
    if (parameters != NULL)
    {
        memset(parameters, 0, sizeof(FTRSCAN_FRAME_PARAMETERS));
    }
    if (handle == NULL || getenv("FTRSCAN_FRAME") == NULL)
    {
        errno = FTR_ERROR_NOT_READY;
        return 0;
    }
    if ((file = open_frame(&width, &height)) == NULL)
    {
        errno = FTR_ERROR_EMPTY_FRAME;
        return 0;
    }
    fclose(file);
    return 1;
}

int ftrScanGetFrame(void *handle, unsigned char *buffer, FTRSCAN_FRAME_PARAMETERS *parameters)
{
    FTRSCAN_DEVICE *device = handle;
    int width, height, i, count;
    FILE *file;
    if (parameters != NULL)
    {
        memset(parameters, 0, sizeof(FTRSCAN_FRAME_PARAMETERS));
    }
    if (device == NULL)
    {
        errno = FTR_ERROR_NOT_READY;
        return 0;
    }
    if ((file = open_frame(&width, &height)) == NULL)
    {
        errno = FTR_ERROR_EMPTY_FRAME;
        return 0;
    }
    count = width * height;
    if (width != device->width || height != device->height || fread(buffer, 1, count, file) != (size_t)count)
    {
        fclose(file);
        errno = FTR_ERROR_BAD_LENGTH;
        return 0;
    }
    fclose(file);
    if (device->options & FTR_OPTIONS_INVERT_IMAGE)
    {
        for (i = 0; i < count; i++)
        {
            buffer[i] = (unsigned char)(255 - buffer[i]);
        }
    }
    return 1;
}
