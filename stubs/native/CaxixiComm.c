/* Stand-in for the drum-circle networking library CaxixiComm and for the circle's server, inside
   the process: this player is the circle's only member, so every pulse and measure it fires comes
   straight back to the callbacks it registered, in the record layouts the library delivers. It
   calls no address; the one it is given is only kept. */
#include <stdint.h>
#include <string.h>

typedef void (*OnReceivePulses)(void *pulses, uint32_t count);
typedef void (*OnReceiveMeasures)(void *measures, uint32_t numMeasures, void *pulses, uint32_t numPulses);
typedef void (*OnReceiveBroadcasts)(void *broadcasts, uint32_t count);
typedef void (*OnReceiveMemberBroadcasts)(void *broadcasts, uint32_t numBroadcasts, void *ids, uint32_t numIds);

enum { USBConnection, WiFiConnection, NetworkConnection, BlueToothConnection };

static int initialized;
static int player;
static int lastPlayer;
static char address[64];
static OnReceivePulses onPulses;
static OnReceiveMeasures onMeasures;
static OnReceiveBroadcasts onGroupBroadcasts;
static OnReceiveMemberBroadcasts onMemberBroadcasts;

int Initialize(uint16_t port, const char *ipAddress, int connection, int enableLogging)
{
    initialized = connection == WiFiConnection || connection == NetworkConnection || connection == BlueToothConnection;
    if (initialized) strncpy(address, ipAddress ? ipAddress : "", sizeof(address) - 1);
    return initialized;
}

int OpenSession(uint8_t version, const char *group, const char *name, uint16_t beatsPerMinute, uint8_t timeSignature)
{
    if (!initialized || player > 0) return 0;
    player = ++lastPlayer;
    return player;
}

int CloseSession(void)
{
    player = 0;
    initialized = 0;
    return 0;
}

/* A pulse record: player, instrument, amplitude, period, 2 bytes of padding; 10 bytes. */
int FirePulse(uint8_t version, uint8_t circleId, uint8_t instrument, float amplitude, uint16_t period)
{
    uint8_t record[10] = { 0 };
    if (player <= 0) return -1;
    record[0] = circleId;
    record[1] = instrument;
    memcpy(record + 2, &amplitude, 4);
    memcpy(record + 6, &period, 2);
    if (onPulses) onPulses(record, 1);
    return 0;
}

/* A measure record: player, 7 bytes of padding, measure, count, number of pulses, 5 bytes of
   padding; 24 bytes. Its pulses follow in records of 12 bytes, as they were sent. */
int FireMeasure(uint8_t version, uint8_t circleId, uint64_t measure, uint16_t measureCount,
                uint8_t numPulses, void *pulses)
{
    uint8_t record[24] = { 0 };
    if (player <= 0) return -1;
    record[0] = circleId;
    memcpy(record + 8, &measure, 8);
    memcpy(record + 16, &measureCount, 2);
    record[18] = pulses ? numPulses : 0;
    if (onMeasures) onMeasures(record, 1, pulses, record[18]);
    return 0;
}

int RegisterOnReceivePulses(OnReceivePulses handler) { onPulses = handler; return 0; }
int RegisterOnReceiveMeasures(OnReceiveMeasures handler) { onMeasures = handler; return 0; }
int RegisterOnReceiveGroupBroadcasts(OnReceiveBroadcasts handler) { onGroupBroadcasts = handler; return 0; }
int RegisterOnReceiveMemberBroadcasts(OnReceiveMemberBroadcasts handler) { onMemberBroadcasts = handler; return 0; }
int UnRegisterOnReceivePulses(void) { onPulses = 0; return 0; }
int UnRegisterOnReceiveMeasures(void) { onMeasures = 0; return 0; }
int UnRegisterOnReceiveGroupBroadcasts(void) { onGroupBroadcasts = 0; return 0; }
int UnRegisterOnReceiveMemberBroadcasts(void) { onMemberBroadcasts = 0; return 0; }
