/* Stand-in for the sound device: an ALSA playback device that plays at the pace of a real card
   (the hardware pointer follows the clock) and writes every sample played to the file
   SOUND_DEVICE_FILE names (played.raw in the working folder when it names none). */
#include <fcntl.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <sys/timerfd.h>
#include <alsa/asoundlib.h>
#include <alsa/pcm_external.h>

typedef struct {
    snd_pcm_ioplug_t io;
    int file;
    struct timespec start;
    snd_pcm_uframes_t played;
} device_t;

static double seconds_since(const struct timespec *t)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (now.tv_sec - t->tv_sec) + (now.tv_nsec - t->tv_nsec) / 1e9;
}

static int device_start(snd_pcm_ioplug_t *io)
{
    device_t *d = io->private_data;
    clock_gettime(CLOCK_MONOTONIC, &d->start);
    d->played = 0;
    return 0;
}

static int device_stop(snd_pcm_ioplug_t *io)
{
    return 0;
}

/* The frames the card has played since it started, never past what was written to it. The
   position is reported within the ring buffer, so it moves less than a buffer between two calls. */
static snd_pcm_sframes_t device_pointer(snd_pcm_ioplug_t *io)
{
    device_t *d = io->private_data;
    snd_pcm_uframes_t written = io->appl_ptr;
    snd_pcm_uframes_t clock = (snd_pcm_uframes_t)(seconds_since(&d->start) * io->rate);
    snd_pcm_uframes_t next = clock < written ? clock : written;
    if (io->state != SND_PCM_STATE_RUNNING && io->state != SND_PCM_STATE_DRAINING)
        return d->played % io->buffer_size;
    if (next - d->played >= io->buffer_size)
        next = d->played + io->buffer_size - 1;
    d->played = next;
    return d->played % io->buffer_size;
}

static snd_pcm_sframes_t device_transfer(snd_pcm_ioplug_t *io, const snd_pcm_channel_area_t *areas,
                                         snd_pcm_uframes_t offset, snd_pcm_uframes_t size)
{
    device_t *d = io->private_data;
    const char *buffer = (const char *)areas->addr + (areas->first + areas->step * offset) / 8;
    ssize_t bytes = snd_pcm_frames_to_bytes(io->pcm, size);
    while (bytes > 0)
    {
        ssize_t n = write(d->file, buffer, bytes);
        if (n < 0) break;
        buffer += n;
        bytes -= n;
    }
    return size;
}

static int device_close(snd_pcm_ioplug_t *io)
{
    device_t *d = io->private_data;
    close(io->poll_fd);
    close(d->file);
    free(d);
    return 0;
}

static const snd_pcm_ioplug_callback_t callbacks = {
    .start = device_start,
    .stop = device_stop,
    .pointer = device_pointer,
    .transfer = device_transfer,
    .close = device_close,
};

SND_PCM_PLUGIN_DEFINE_FUNC(sounddevice)
{
    const char *path = getenv("SOUND_DEVICE_FILE");
    struct itimerspec tick = { { 0, 10000000 }, { 0, 10000000 } };
    device_t *d;
    int err;
    if (stream != SND_PCM_STREAM_PLAYBACK) return -EINVAL;
    d = calloc(1, sizeof(*d));
    d->file = open(path && *path ? path : "played.raw", O_WRONLY | O_CREAT | O_APPEND, 0644);
    d->io.version = SND_PCM_IOPLUG_VERSION;
    d->io.name = "Sound device stand-in";
    d->io.callback = &callbacks;
    d->io.private_data = d;
    d->io.poll_fd = timerfd_create(CLOCK_MONOTONIC, TFD_NONBLOCK);
    d->io.poll_events = POLLIN;
    timerfd_settime(d->io.poll_fd, 0, &tick, NULL);
    err = snd_pcm_ioplug_create(&d->io, name, stream, mode);
    if (err < 0) { close(d->file); free(d); return err; }
    snd_pcm_ioplug_set_param_minmax(&d->io, SND_PCM_IOPLUG_HW_PERIOD_BYTES, 64, 64 * 1024);
    snd_pcm_ioplug_set_param_minmax(&d->io, SND_PCM_IOPLUG_HW_PERIODS, 2, 64);
    *pcmp = d->io.pcm;
    return 0;
}

SND_PCM_PLUGIN_SYMBOL(sounddevice);
