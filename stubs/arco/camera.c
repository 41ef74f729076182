/* Plain stand-in for the camera device behind Arcolib's native core "arco": one camera (index 0)
   that films a test pattern computed from the pixel position and the frame number (red grows to
   the right, green downwards, blue with the frame number). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct { uint32_t width, height; } CaptureFormat;
typedef struct { uint32_t index; char name[256]; } CameraInfo;
typedef struct { float x, y; } Vector2;

enum { RGB_24, RGBA_32, BGR_24, BGRA_32 }; /* PixelsFormat */
static const CaptureFormat formats[] = { { 320, 240 }, { 640, 480 }, { 1280, 720 } };
#define FORMATS_COUNT (int)(sizeof formats / sizeof *formats)
#define MIN_ZOOM 1.0f
#define MAX_ZOOM 4.0f
/* Supported modes, a bit a mode value: torch Off and On; focus, white balance and exposure Locked and Continuous. */
#define TORCH_MODES 3
#define AUTO_MODES 5
#define SUPPORTS(modes, mode) ((mode) >= 0 && (mode) < 3 && ((modes) >> (mode) & 1))

typedef struct {
	int opened, pixelsFormat, horizontalFlip, adjustingFocus;
	int torchMode, focusMode, whiteBalanceMode, exposureMode;
	uint32_t width, height, frameNumber;
	uint64_t timestamp;
	float zoom, torchLevel;
} Camera;

static uint32_t BytesPerPixel(Camera *c) { return c->pixelsFormat == RGBA_32 || c->pixelsFormat == BGRA_32 ? 4 : 3; }

static void Render(Camera *c, unsigned char *pixels, int mirrored)
{
	uint32_t bpp = BytesPerPixel(c), bgr = c->pixelsFormat >= BGR_24;
	for (uint32_t y = 0; y < c->height; y++)
		for (uint32_t x = 0; x < c->width; x++) {
			unsigned char *p = pixels + ((size_t)y * c->width + x) * bpp;
			unsigned char r = (mirrored ? c->width - 1 - x : x) * 255 / (c->width - 1);
			unsigned char g = y * 255 / (c->height - 1), b = c->frameNumber & 255;
			p[0] = bgr ? b : r;
			p[1] = g;
			p[2] = bgr ? r : b;
			if (bpp == 4)
				p[3] = 255;
		}
}

Camera *CameraCaptureCreateReference(void)
{
	Camera *c = calloc(1, sizeof *c);
	c->zoom = MIN_ZOOM;
	c->focusMode = c->whiteBalanceMode = c->exposureMode = 2; /* continuous */
	return c;
}

void CameraCaptureDisposeReference(Camera *c) { free(c); }

static long Distance(int format, uint32_t width, uint32_t height)
{
	return labs((long)formats[format].width - width) + labs((long)formats[format].height - height);
}

/* Takes the supported format nearest the preferred size. */
int CameraCaptureOpen(Camera *c, uint32_t deviceIndex, uint32_t width, uint32_t height)
{
	if (deviceIndex != 0)
		return 0;
	int best = 0;
	for (int i = 1; i < FORMATS_COUNT; i++)
		if (Distance(i, width, height) < Distance(best, width, height))
			best = i;
	c->width = formats[best].width;
	c->height = formats[best].height;
	c->opened = 1;
	return 1;
}

void CameraCaptureClose(Camera *c) { c->opened = 0; }
int CameraCaptureIsOpened(Camera *c) { return c->opened; }

int CameraCaptureGrab(Camera *c, uint32_t *width, uint32_t *height, uint32_t *bytesPerPixel)
{
	if (!c->opened)
		return 0;
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	c->timestamp = (uint64_t)now.tv_sec * 1000000000u + now.tv_nsec;
	c->frameNumber++;
	c->adjustingFocus = 0;
	*width = c->width;
	*height = c->height;
	*bytesPerPixel = BytesPerPixel(c);
	return 1;
}

int CameraCaptureReadFrame(Camera *c, unsigned char *pixels, uint32_t *bytesCount, uint32_t *width, uint32_t *height,
			   uint32_t *bytesPerPixel, uint64_t *timestamp)
{
	if (!c->opened)
		return 0;
	Render(c, pixels, c->horizontalFlip);
	*width = c->width;
	*height = c->height;
	*bytesPerPixel = BytesPerPixel(c);
	*bytesCount = c->width * c->height * *bytesPerPixel;
	*timestamp = c->timestamp;
	return 1;
}

/* Not mirrored: Unity flips the textures it shows itself. */
int CameraCaptureReadFrameToTexture2D(Camera *c, unsigned char *pixels)
{
	if (!c->opened)
		return 0;
	Render(c, pixels, 0);
	return 1;
}

void CameraCaptureSetPixelsFormat(Camera *c, int format) { c->pixelsFormat = format; }
int CameraCaptureGetPixelsFormat(Camera *c) { return c->pixelsFormat; }
void CameraCaptureSetHorizontalFlip(Camera *c, int value) { c->horizontalFlip = value; }
int CameraCaptureHorizontalFlip(Camera *c) { return c->horizontalFlip; }

void CameraCaptureSetZoom(Camera *c, float value) { c->zoom = value < MIN_ZOOM ? MIN_ZOOM : value > MAX_ZOOM ? MAX_ZOOM : value; }
float CameraCaptureGetZoom(Camera *c) { return c->zoom; }
int CameraCaptureIsZoomSupported(Camera *c) { return 1; }
float CameraCaptureMinZoom(Camera *c) { return MIN_ZOOM; }
float CameraCaptureMaxZoom(Camera *c) { return MAX_ZOOM; }

void CameraCaptureSetTorchMode(Camera *c, int mode) { if (SUPPORTS(TORCH_MODES, mode)) c->torchMode = mode; }
int CameraCaptureIsTorchModeSupported(Camera *c, int mode) { return SUPPORTS(TORCH_MODES, mode); }
int CameraCaptureGetTorchMode(Camera *c) { return c->torchMode; }
void CameraCaptureSetTorchLevel(Camera *c, float level) { c->torchLevel = level < 0 ? 0 : level > 1 ? 1 : level; }
int CameraCaptureIsTorchLevelSupported(Camera *c) { return 1; }
int CameraCaptureIsTorchAvailable(Camera *c) { return 1; }
int CameraCaptureRotation(Camera *c) { return 0; }

int CameraCaptureIsFocusModeSupported(Camera *c, int mode) { return SUPPORTS(AUTO_MODES, mode); }
void CameraCaptureSetFocusMode(Camera *c, int mode) { if (SUPPORTS(AUTO_MODES, mode)) c->focusMode = mode; }
int CameraCaptureGetFocusMode(Camera *c) { return c->focusMode; }
int CameraCaptureIsFocusPointOfInterestSupported(Camera *c) { return 1; }
int CameraCaptureIsAdjustingFocus(Camera *c) { return c->adjustingFocus; }

/* The point is relative to the centre, within [-1, 1]; the camera adjusts until the next frame. */
int CameraCaptureFocusPointOfInterest(Camera *c, const Vector2 *point)
{
	if (point->x < -1 || point->x > 1 || point->y < -1 || point->y > 1)
		return 0;
	c->adjustingFocus = 1;
	return 1;
}

int CameraCaptureIsWhiteBalanceModeSupported(Camera *c, int mode) { return SUPPORTS(AUTO_MODES, mode); }
void CameraCaptureSetWhiteBalanceMode(Camera *c, int mode) { if (SUPPORTS(AUTO_MODES, mode)) c->whiteBalanceMode = mode; }
int CameraCaptureGetWhiteBalanceMode(Camera *c) { return c->whiteBalanceMode; }
int CameraCaptureIsExposureModeSupported(Camera *c, int mode) { return SUPPORTS(AUTO_MODES, mode); }
void CameraCaptureSetExposureMode(Camera *c, int mode) { if (SUPPORTS(AUTO_MODES, mode)) c->exposureMode = mode; }
int CameraCaptureGetExposureMode(Camera *c) { return c->exposureMode; }

int CameraCaptureCamerasCount(void) { return 1; }

CameraInfo *CameraCaptureAvailableCameras(int *size)
{
	CameraInfo *list = calloc(1, sizeof *list);
	strcpy(list[0].name, "Arco test pattern camera");
	*size = 1;
	return list;
}

void CameraCaptureGetCameraInfoAt(const CameraInfo *list, CameraInfo *item, int index) { *item = list[index]; }
void CameraCaptureDisposeCameraInfoArray(CameraInfo *list) { free(list); }

CaptureFormat *CameraCaptureFindSupportedFormats(uint32_t deviceIndex, int *size)
{
	*size = deviceIndex == 0 ? FORMATS_COUNT : 0;
	return *size ? memcpy(malloc(sizeof formats), formats, sizeof formats) : NULL;
}

void CameraCaptureGetCaptureFormatAt(const CaptureFormat *list, CaptureFormat *item, int index) { *item = list[index]; }
void CameraCaptureDisposeCaptureFormatArray(CaptureFormat *list) { free(list); }
