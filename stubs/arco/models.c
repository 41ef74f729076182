/* Replacement for the data models of Arcolib's native core "arco": QR barcodes drawn with
   libqrencode and written as PNG with stb_image_write, and a plain stand-in for the face-model
   loader, which accepts data that starts with the tag ARCOFACE and refuses anything else. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <qrencode.h>
#include <stb_image_write.h>

typedef struct { unsigned char *image; int size; } BarcodeModel;

BarcodeModel *BarcodeModelCreateReference(void) { return calloc(1, sizeof(BarcodeModel)); }

void BarcodeModelDisposeReference(BarcodeModel *m)
{
	free(m->image);
	free(m);
}

/* A QR code of the text with a quiet zone of 4 modules, scaled to size x size RGB. */
static void Draw(BarcodeModel *m, const char *text, int size, int withColors)
{
	static const unsigned char white[3] = { 255, 255, 255 }, black[3] = { 0, 0, 0 }, colour[3] = { 0, 70, 160 };
	QRcode *code = QRcode_encodeString(text, 0, QR_ECLEVEL_M, QR_MODE_8, 1);
	if (!code || size <= 0) {
		QRcode_free(code);
		return;
	}
	free(m->image);
	m->image = malloc(size * size * 3);
	m->size = size;
	int modules = code->width + 8;
	for (int y = 0; y < size; y++)
		for (int x = 0; x < size; x++) {
			int mx = x * modules / size - 4, my = y * modules / size - 4;
			int dark = mx >= 0 && my >= 0 && mx < code->width && my < code->width && (code->data[my * code->width + mx] & 1);
			memcpy(m->image + (y * size + x) * 3, dark ? (withColors ? colour : black) : white, 3);
		}
	QRcode_free(code);
}

void BarcodeModelCreate(BarcodeModel *m, uint32_t id, int size, int withColors)
{
	char digits[16];
	snprintf(digits, sizeof digits, "%u", id);
	Draw(m, digits, size, withColors);
}

void BarcodeModelCreate2(BarcodeModel *m, const char *data, int size) { Draw(m, data, size, 0); }

unsigned char *BarcodeModelGetRawImage(BarcodeModel *m, int *width, int *height, int *dataSize)
{
	*width = *height = m->size;
	*dataSize = m->size * m->size * 3;
	return m->image;
}

int BarcodeModelSave(BarcodeModel *m, const char *filename)
{
	size_t length = strlen(filename);
	return m->image && length > 4 && strcmp(filename + length - 4, ".png") == 0 &&
	       stbi_write_png(filename, m->size, m->size, 3, m->image, m->size * 3);
}

typedef struct { int loaded; } FaceModel;

FaceModel *FaceModelCreateReference(void) { return calloc(1, sizeof(FaceModel)); }
void FaceModelDisposeReference(FaceModel *m) { free(m); }

int FaceModelRead(FaceModel *m, const char *data)
{
	m->loaded = strncmp(data, "ARCOFACE", 8) == 0;
	return m->loaded;
}

int FaceModelLoad(FaceModel *m, const char *filename)
{
	char data[9] = { 0 };
	FILE *file = fopen(filename, "rb");
	if (!file)
		return 0;
	fread(data, 1, 8, file);
	fclose(file);
	return FaceModelRead(m, data);
}
