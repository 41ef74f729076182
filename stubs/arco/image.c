/* Replacement for the picture routines of Arcolib's native core "arco": decoding with stb_image,
   flips, pixelation and focus level, computed for real. */
#include <stdlib.h>
#include <string.h>
#include <stb_image.h>
#include "arco.h"

float *GreyLevels(const unsigned char *data, int width, int height, int bytesPerPixel)
{
	float *grey = malloc(sizeof(float) * width * height);
	for (int i = 0; i < width * height; i++) {
		const unsigned char *p = data + i * bytesPerPixel;
		grey[i] = bytesPerPixel >= 3 ? (p[0] + p[1] + p[2]) / 3.0f : p[0];
	}
	return grey;
}

void FlipImageV(unsigned char *data, int width, int height, int bytesPerPixel)
{
	int stride = width * bytesPerPixel;
	unsigned char *row = malloc(stride);
	for (int y = 0; y < height / 2; y++) {
		unsigned char *top = data + y * stride, *bottom = data + (height - 1 - y) * stride;
		memcpy(row, top, stride);
		memcpy(top, bottom, stride);
		memcpy(bottom, row, stride);
	}
	free(row);
}

void FlipImageH(unsigned char *data, int width, int height, int bytesPerPixel)
{
	for (int y = 0; y < height; y++)
		for (int x = 0; x < width / 2; x++)
			for (int c = 0; c < bytesPerPixel; c++) {
				unsigned char *left = data + (y * width + x) * bytesPerPixel + c;
				unsigned char *right = data + (y * width + width - 1 - x) * bytesPerPixel + c;
				unsigned char t = *left;
				*left = *right;
				*right = t;
			}
}

void FlipImageVandH(unsigned char *data, int width, int height, int bytesPerPixel)
{
	FlipImageV(data, width, height, bytesPerPixel);
	FlipImageH(data, width, height, bytesPerPixel);
}

/* 3 bytes per pixel, or 4 when the picture has alpha; flipMode is ImageFlipMode: 1 vertical, 2 horizontal, 3 both. */
unsigned char *LoadImageInBuffer(const char *filename, int *width, int *height, int *bytesPerPixel, int flipMode)
{
	int channels;
	if (!stbi_info(filename, width, height, &channels))
		return NULL;
	*bytesPerPixel = channels == 2 || channels == 4 ? 4 : 3;
	unsigned char *data = stbi_load(filename, width, height, &channels, *bytesPerPixel);
	if (data && (flipMode & 1))
		FlipImageV(data, *width, *height, *bytesPerPixel);
	if (data && (flipMode & 2))
		FlipImageH(data, *width, *height, *bytesPerPixel);
	return data;
}

void DisposeImageBuffer(unsigned char *data)
{
	stbi_image_free(data);
}

/* Each level x level block takes its average, channel by channel. */
void PixelateImage(unsigned char *data, int width, int height, int bytesPerPixel, int level)
{
	if (level < 2)
		return;
	for (int by = 0; by < height; by += level)
		for (int bx = 0; bx < width; bx += level) {
			int bw = bx + level > width ? width - bx : level, bh = by + level > height ? height - by : level;
			for (int c = 0; c < bytesPerPixel; c++) {
				int sum = 0;
				for (int y = by; y < by + bh; y++)
					for (int x = bx; x < bx + bw; x++)
						sum += data[(y * width + x) * bytesPerPixel + c];
				for (int y = by; y < by + bh; y++)
					for (int x = bx; x < bx + bw; x++)
						data[(y * width + x) * bytesPerPixel + c] = (sum + bw * bh / 2) / (bw * bh);
			}
		}
}

/* Mean squared grey gradient: 0 for a flat picture, more for a sharp one than for a blurred copy. */
float DetectFocusLevel(const unsigned char *data, int width, int height, int bytesPerPixel)
{
	float *grey = GreyLevels(data, width, height, bytesPerPixel);
	double sum = 0;
	for (int y = 1; y < height - 1; y++)
		for (int x = 1; x < width - 1; x++) {
			float dx = (grey[y * width + x + 1] - grey[y * width + x - 1]) / 2;
			float dy = (grey[(y + 1) * width + x] - grey[(y - 1) * width + x]) / 2;
			sum += dx * dx + dy * dy;
		}
	free(grey);
	return width > 2 && height > 2 ? sum / ((width - 2) * (height - 2)) : 0;
}
