/* Stand-in for RENTAVIA.CFM.Analyzers.dll, the maker's native signal-analysis library imported by
 * RENTAVIA.CFM.Analyzers/src/IAnalyzer.cs (class ANEXP), which can't be had. Built by make into
 * libRENTAVIA.CFM.Analyzers.so, a name Mono probes for that DllImport. Only the four imported
 * exports, with the signatures and packed layouts of XlanExpAPI.cs. The CFM analyzer turns 200 Hz
 * EEG into the 100 Hz amplitude trace (larger absolute value of each sample pair); the IBI, NSZ
 * and BPC detectors report no events. */
#include <math.h>
#include <stdint.h>
#include <pthread.h>

#define MAX_IDSIZE 64
#define MAX_CHANNELS 32
#define MAX_DATASIZE 256
#define MAX_EVENTS 32
#define MAX_PARAMS 32
#define MAX_HANDLES 256

enum { CFMDATA_ANALYZER = 2, IBIDATA_DETECTOR = 3, NSZDATA_DETECTOR = 4, BPCDATA_DETECTOR = 5 };

#pragma pack(push, 1)
typedef struct { double frequency; int32_t chtype; int32_t status; uint8_t identification[MAX_IDSIZE]; } CHANNEL_STRUCT;
typedef struct { int32_t id; int32_t value; } PARAM_STRUCT;
typedef struct { int32_t channel_number; CHANNEL_STRUCT channel_struct[MAX_CHANNELS];
                 PARAM_STRUCT param_struct[MAX_PARAMS]; int32_t use_settings; } DETECTOR_INIT;
typedef struct { uint32_t type; uint32_t subt; int64_t begin; int64_t end; uint32_t chan_length;
                 uint32_t data_length; uint32_t chan[MAX_CHANNELS]; uint8_t data[MAX_DATASIZE]; } OUTPUT_STRUCT;
typedef struct { int32_t length; OUTPUT_STRUCT output_struct[MAX_EVENTS]; } DETECTOR_OUTPUT;
#pragma pack(pop)

_Static_assert(sizeof(CHANNEL_STRUCT) == 80, "CHANNEL_STRUCT");
_Static_assert(sizeof(DETECTOR_INIT) == 2824, "DETECTOR_INIT");
_Static_assert(sizeof(OUTPUT_STRUCT) == 416, "OUTPUT_STRUCT");
_Static_assert(sizeof(DETECTOR_OUTPUT) == 13316, "DETECTOR_OUTPUT");

/* Analyzer type of each handle given out (handle = slot + 1), 0 for a free slot. */
static int types[MAX_HANDLES];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int type_of(int handle)
{
    int type = 0;
    pthread_mutex_lock(&lock);
    if (handle > 0 && handle <= MAX_HANDLES) type = types[handle - 1];
    pthread_mutex_unlock(&lock);
    return type;
}

int XLANL_OpenAnalyzer(int type, void *init)
{
    int handle = 0;
    (void)init;
    if (type < CFMDATA_ANALYZER || type > BPCDATA_DETECTOR) return 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_HANDLES && handle == 0; i++)
        if (types[i] == 0) { types[i] = type; handle = i + 1; }
    pthread_mutex_unlock(&lock);
    return handle;
}

int XLANL_CloseAnalyzer(int handle)
{
    int ret = 0;
    pthread_mutex_lock(&lock);
    if (handle > 0 && handle <= MAX_HANDLES && types[handle - 1] != 0) { types[handle - 1] = 0; ret = 1; }
    pthread_mutex_unlock(&lock);
    return ret;
}

int XLANL_ProcessData(int handle, int64_t timestamp, double *inpdata, int inplen, double *extdata, int extlen,
                      double *outdata, int outlen, int *outproc, void *results, int *reslen)
{
    int type = type_of(handle), count = 0;
    (void)timestamp; (void)extdata; (void)extlen;
    *outproc = 0;
    *reslen = 0;
    if (type == 0) return 0;
    if (type == CFMDATA_ANALYZER)
    {
        for (; count < inplen / 2 && count < outlen; count++)
            outdata[count] = fmax(fabs(inpdata[2 * count]), fabs(inpdata[2 * count + 1]));
        *outproc = count;
    }
    else if (results) ((DETECTOR_OUTPUT *)results)->length = 0;
    return 1;
}

int XLANL_ProcessEvent(int handle, void *evtdata, int evtlen)
{
    (void)evtdata; (void)evtlen;
    return type_of(handle) != 0;
}
