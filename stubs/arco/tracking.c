/* Replacement for the tracking helpers of Arcolib's native core "arco": device calibration
   (pinhole camera), tracker options, the hash, matrix to quaternion and the symbol copies. */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>

typedef struct { float horizontalFieldOfView, verticalFieldOfView, focalLength, aspectRatio; } DeviceCalibration;

/* Principal point at the centre, focal length in pixels = the larger side; in mm when apertures are given. */
void DeviceCalibrationCalibrate(DeviceCalibration *c, int width, int height, float apertureWidth, float apertureHeight)
{
	float focal = width > height ? width : height;
	c->horizontalFieldOfView = 2 * atanf(width / (2 * focal)) * 180 / M_PI;
	c->verticalFieldOfView = 2 * atanf(height / (2 * focal)) * 180 / M_PI;
	c->focalLength = apertureWidth > 0 && apertureHeight > 0 ? focal * apertureWidth / width : focal;
	c->aspectRatio = (float)width / height;
}

DeviceCalibration *DeviceCalibrationCreateReference(int width, int height, float apertureWidth, float apertureHeight)
{
	DeviceCalibration *c = malloc(sizeof *c);
	DeviceCalibrationCalibrate(c, width, height, apertureWidth, apertureHeight);
	return c;
}

void DeviceCalibrationDisposeReference(DeviceCalibration *c) { free(c); }
float DeviceCalibrationGetHorizontalFieldOfView(DeviceCalibration *c) { return c->horizontalFieldOfView; }
float DeviceCalibrationGetVerticalFieldOfView(DeviceCalibration *c) { return c->verticalFieldOfView; }
float DeviceCalibrationGetFocalLength(DeviceCalibration *c) { return c->focalLength; }
float DeviceCalibrationGetAspectRatio(DeviceCalibration *c) { return c->aspectRatio; }

typedef struct { int maxSymbolsPerFrame, motionTolerance; } TrackerOptions;

TrackerOptions *TrackerOptionsCreateReference(int maxSymbolsPerFrame, int motionTolerance)
{
	TrackerOptions *o = malloc(sizeof *o);
	o->maxSymbolsPerFrame = maxSymbolsPerFrame;
	o->motionTolerance = motionTolerance;
	return o;
}

void TrackerOptionsDisposeReference(TrackerOptions *o) { free(o); }
void TrackerOptionsSetMaxSymbolsPerFrame(TrackerOptions *o, int value) { o->maxSymbolsPerFrame = value; }
int TrackerOptionsGetMaxSymbolsPerFrame(TrackerOptions *o) { return o->maxSymbolsPerFrame; }
void TrackerOptionsSetMotionTolerance(TrackerOptions *o, int value) { o->motionTolerance = value; }
int TrackerOptionsGetMotionTolerance(TrackerOptions *o) { return o->motionTolerance; }

/* 32-bit FNV-1a of the UTF-8 bytes. */
uint32_t TrackerUtilsGetHashCode(const char *data)
{
	uint32_t hash = 2166136261u;
	for (; *data; data++)
		hash = (hash ^ (unsigned char)*data) * 16777619u;
	return hash;
}

/* m is column-major (Unity's Matrix4x4); q is x, y, z, w. */
void MatrixOrientationToQuaternion(const float *m, float *q)
{
#define M(row, column) m[(column) * 4 + (row)]
	float trace = M(0, 0) + M(1, 1) + M(2, 2), s;
	if (trace > 0) {
		s = sqrtf(trace + 1) * 2;
		q[0] = (M(2, 1) - M(1, 2)) / s; q[1] = (M(0, 2) - M(2, 0)) / s; q[2] = (M(1, 0) - M(0, 1)) / s; q[3] = s / 4;
	} else if (M(0, 0) > M(1, 1) && M(0, 0) > M(2, 2)) {
		s = sqrtf(1 + M(0, 0) - M(1, 1) - M(2, 2)) * 2;
		q[0] = s / 4; q[1] = (M(0, 1) + M(1, 0)) / s; q[2] = (M(0, 2) + M(2, 0)) / s; q[3] = (M(2, 1) - M(1, 2)) / s;
	} else if (M(1, 1) > M(2, 2)) {
		s = sqrtf(1 + M(1, 1) - M(0, 0) - M(2, 2)) * 2;
		q[0] = (M(0, 1) + M(1, 0)) / s; q[1] = s / 4; q[2] = (M(1, 2) + M(2, 1)) / s; q[3] = (M(0, 2) - M(2, 0)) / s;
	} else {
		s = sqrtf(1 + M(2, 2) - M(0, 0) - M(1, 1)) * 2;
		q[0] = (M(0, 2) + M(2, 0)) / s; q[1] = (M(1, 2) + M(2, 1)) / s; q[2] = s / 4; q[3] = (M(1, 0) - M(0, 1)) / s;
	}
#undef M
	float norm = sqrtf(q[0] * q[0] + q[1] * q[1] + q[2] * q[2] + q[3] * q[3]);
	for (int i = 0; i < 4; i++)
		q[i] /= norm;
}

/* The symbols and frames, laid out as their C# structs are marshalled. */
typedef struct { float x, y; } Vector2;
typedef struct { uint32_t id; int32_t trackingState; Vector2 center; Vector2 corners[4]; float transformMatrix[16]; char data[1024]; } BarcodeSymbol;
typedef struct { uint32_t id; int32_t trackingState; Vector2 center; float transformMatrix[16]; } FaceSymbol;
typedef struct { uint32_t id; int32_t trackingState; Vector2 center; Vector2 corners[4]; float transformMatrix[16]; } FeaturesSymbol;
#define FRAME(Symbol) struct { int32_t frameNumber; int64_t timestamp; int32_t symbolCount; Symbol symbols[10]; }
typedef FRAME(BarcodeSymbol) BarcodeSymbolFrame;
typedef FRAME(FaceSymbol) FaceSymbolFrame;
typedef FRAME(FeaturesSymbol) FeaturesSymbolFrame;

#define COPY_TO(Type) void Type##CopyTo(const Type *src, Type *dst) { *dst = *src; }
COPY_TO(BarcodeSymbol)
COPY_TO(FaceSymbol)
COPY_TO(FeaturesSymbol)
COPY_TO(BarcodeSymbolFrame)
COPY_TO(FaceSymbolFrame)
COPY_TO(FeaturesSymbolFrame)
