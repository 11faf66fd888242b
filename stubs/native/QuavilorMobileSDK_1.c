/* Stand-in for the Quavilor device SDK's native library: the accelerometer reading the motion
   engines call. The device lies at rest, x 0, y 0, z 1 g. When ACCELEROMETER_FILE names a text file,
   each of its lines "x y z" (in g) is the reading for 10 ms, from its first line again whenever
   the file changes; after the last line the device is at rest again. */
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>
#include <time.h>

typedef struct { float x, y, z; } Vector;

static Vector *readings;
static long count;
static struct stat seen;
static double start;

static double now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000.0 + t.tv_nsec / 1e6;
}

static void load(const char *path)
{
    FILE *f = fopen(path, "r");
    Vector v;
    long size = 0;
    count = 0;
    if (f == NULL) return;
    while (fscanf(f, "%f %f %f", &v.x, &v.y, &v.z) == 3)
    {
        if (count == size)
        {
            size = size ? size * 2 : 64;
            readings = realloc(readings, size * sizeof(Vector));
        }
        readings[count++] = v;
    }
    fclose(f);
}

int SmiAccelerometerGetVector(Vector *v)
{
    const char *path = getenv("ACCELEROMETER_FILE");
    struct stat st;
    long i;
    v->x = 0; v->y = 0; v->z = 1;
    if (path == NULL || stat(path, &st) != 0) return 0;
    if (st.st_mtim.tv_sec != seen.st_mtim.tv_sec || st.st_mtim.tv_nsec != seen.st_mtim.tv_nsec
        || st.st_size != seen.st_size || st.st_ino != seen.st_ino)
    {
        seen = st;
        load(path);
        start = now_ms();
    }
    i = (long)((now_ms() - start) / 10);
    if (i < count) *v = readings[i];
    return 0;
}
