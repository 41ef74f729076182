/* Replacement for Arcolib's native core "arco": what its files share. */
#ifndef ARCO_H
#define ARCO_H

/* Grey levels (0..255) of an RGB(A) or BGR(A) picture, one float a pixel; the caller frees them. */
float *GreyLevels(const unsigned char *data, int width, int height, int bytesPerPixel);

#endif
