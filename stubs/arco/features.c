/* Replacement for the features model of Arcolib's native core "arco": corner key points found in
   the grey levels (the smaller eigenvalue of the gradients' structure tensor, as Shi and Tomasi),
   kept in a small format of its own: the tag ARCOFEAT, the count, the picture's size, the points. */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stb_image.h>
#include "arco.h"

#define TAG "ARCOFEAT"
typedef struct { float x, y; } KeyPoint;
typedef struct { int32_t count, width, height; } Header;
typedef struct { int enabled; Header header; KeyPoint *points; } FeaturesModel;
typedef struct { float x, y, width, height; } Rect;

FeaturesModel *FeaturesModelCreateReference(void)
{
	FeaturesModel *m = calloc(1, sizeof *m);
	m->enabled = 1;
	return m;
}

void FeaturesModelDisposeReference(FeaturesModel *m)
{
	free(m->points);
	free(m);
}

void FeaturesModelSetEnabled(FeaturesModel *m, int enabled) { m->enabled = enabled; }
int FeaturesModelGetEnabled(FeaturesModel *m) { return m->enabled; }
float FeaturesModelGetQualityLevel(FeaturesModel *m) { return m->header.count / (m->header.count + 50.0f); }

/* Corner strength of each pixel, over the 3 x 3 pixels around it. */
static float *CornerStrengths(const float *grey, int width, int height)
{
	float *strength = calloc(width * height, sizeof(float));
	for (int y = 2; y < height - 2; y++)
		for (int x = 2; x < width - 2; x++) {
			double a = 0, b = 0, c = 0;
			for (int dy = -1; dy <= 1; dy++)
				for (int dx = -1; dx <= 1; dx++) {
					int i = (y + dy) * width + x + dx;
					double gx = (grey[i + 1] - grey[i - 1]) / 2, gy = (grey[i + width] - grey[i - width]) / 2;
					a += gx * gx;
					b += gx * gy;
					c += gy * gy;
				}
			strength[y * width + x] = (a + c) / 2 - sqrt((a - c) * (a - c) / 4 + b * b);
		}
	return strength;
}

/* Strong enough, and the strongest of its 3 x 3 neighbours (the first one in a tie). */
static int IsKeyPoint(const float *strength, int width, int height, int x, int y, float threshold)
{
	float s = strength[y * width + x];
	if (s <= threshold)
		return 0;
	for (int dy = -1; dy <= 1; dy++)
		for (int dx = -1; dx <= 1; dx++) {
			float n = strength[(y + dy) * width + x + dx];
			if (n > s || (n == s && (dy < 0 || (dy == 0 && dx < 0))))
				return 0;
		}
	return 1;
}

/* Detects the key points of the picture, inside the region of interest when it has a size. */
static void Detect(FeaturesModel *m, const unsigned char *data, int width, int height, int bytesPerPixel, const Rect *roi)
{
	float *grey = GreyLevels(data, width, height, bytesPerPixel);
	float *strength = CornerStrengths(grey, width, height);
	float threshold = 100;
	for (int i = 0; i < width * height; i++)
		if (strength[i] * 0.05f > threshold)
			threshold = strength[i] * 0.05f;
	int x0 = 1, y0 = 1, x1 = width - 1, y1 = height - 1;
	if (roi && roi->width > 0 && roi->height > 0) {
		x0 = fmaxf(x0, roi->x); y0 = fmaxf(y0, roi->y);
		x1 = fminf(x1, roi->x + roi->width); y1 = fminf(y1, roi->y + roi->height);
	}
	free(m->points);
	m->points = malloc(sizeof(KeyPoint) * width * height);
	m->header = (Header){ 0, width, height };
	for (int y = y0; y < y1; y++)
		for (int x = x0; x < x1; x++)
			if (IsKeyPoint(strength, width, height, x, y, threshold))
				m->points[m->header.count++] = (KeyPoint){ x, y };
	m->points = realloc(m->points, sizeof(KeyPoint) * m->header.count + 1);
	free(strength);
	free(grey);
}

void FeaturesModelCreate(FeaturesModel *m, const char *image)
{
	int width, height, channels;
	unsigned char *data = stbi_load(image, &width, &height, &channels, 3);
	if (data)
		Detect(m, data, width, height, 3, NULL);
	stbi_image_free(data);
}

void FeaturesModelCreate2(FeaturesModel *m, const unsigned char *data, int width, int height, int bytesPerPixel, const Rect *roi)
{
	Detect(m, data, width, height, bytesPerPixel, roi);
}

int FeaturesModelSave(FeaturesModel *m, const char *filename)
{
	FILE *file = fopen(filename, "wb");
	if (!file)
		return 0;
	int ok = fwrite(TAG, 8, 1, file) == 1 && fwrite(&m->header, sizeof m->header, 1, file) == 1 &&
		 fwrite(m->points, sizeof(KeyPoint), m->header.count, file) == (size_t)m->header.count;
	return fclose(file) == 0 && ok;
}

/* The tag and the count tell how much to read. */
int FeaturesModelRead(FeaturesModel *m, const unsigned char *data)
{
	if (memcmp(data, TAG, 8) != 0)
		return 0;
	memcpy(&m->header, data + 8, sizeof m->header);
	free(m->points);
	m->points = malloc(sizeof(KeyPoint) * m->header.count + 1);
	memcpy(m->points, data + 8 + sizeof m->header, sizeof(KeyPoint) * m->header.count);
	return 1;
}

int FeaturesModelLoad(FeaturesModel *m, const char *filename)
{
	FILE *file = fopen(filename, "rb");
	if (!file)
		return 0;
	fseek(file, 0, SEEK_END);
	long size = ftell(file);
	rewind(file);
	unsigned char *data = calloc(size + 8 + sizeof(Header), 1);
	fread(data, 1, size, file);
	fclose(file);
	Header header;
	memcpy(&header, data + 8, sizeof header);
	int ok = size == 8 + (long)sizeof header + (long)header.count * (long)sizeof(KeyPoint) && FeaturesModelRead(m, data);
	free(data);
	return ok;
}

/* Marks each key point, scaled to the picture's size, with a red 3 x 3 square. */
void FeaturesModelPlotKeyPoints(FeaturesModel *m, unsigned char *data, int width, int height, int bytesPerPixel)
{
	for (int i = 0; i < m->header.count; i++) {
		int px = m->points[i].x * width / m->header.width, py = m->points[i].y * height / m->header.height;
		for (int y = py - 1; y <= py + 1; y++)
			for (int x = px - 1; x <= px + 1; x++)
				if (x >= 0 && y >= 0 && x < width && y < height) {
					unsigned char *p = data + (y * width + x) * bytesPerPixel;
					p[0] = 255;
					p[1] = p[2] = 0;
					if (bytesPerPixel == 4)
						p[3] = 255;
				}
	}
}
