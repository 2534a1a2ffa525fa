using System;
using System.Runtime.InteropServices;

namespace  RENTAVIA.CFM.Analyzers
{
    /// <summary>
    /// Sizes of the fixed arrays in the native structures. Every SizeConst below uses them, so
    /// changing one changes the byte layout the native library reads.
    /// </summary>
    public static class ANCONST
    {
        public const int MAX_IDSIZE = 64;
        public const int MAX_CHANNELS = 32;
        public const int MAX_DATASIZE = 256;
        public const int MAX_EVENTS = 32;
        public const int MAX_PARAMS = 32;
    }

    public enum MONTAGE_TYPE
    {
        MTG_EEG = 0,
        MTG_SPECTRUM,
        MTG_ECG,
        MTG_EOG,
        MTG_EMG,
        MTG_O2S,
        MTG_MASO2S,
        MTG_HEARTRATE,
        MTG_MASHEARTRATE,
        MTG_CO2,
        MTG_RES,
        MTG_THERM,
        MTG_POS,
        MTG_MIC,
        MTG_FLOW,
        MTG_CPAPFLOW,
        MTG_EVENT,
        MTG_PRESSURE,
        MTG_CPAPPRESSURE,
        MTG_PH,
        MTG_AC,
        MTG_DC,
        NUM_MTG_DISPLAY_TYPES
    }

    public enum CHANNEL_STATUS
    {
        XL_ANALYZER_CHANNEL_ARTIFACT = -1,
        XL_ANALYZER_CHANNEL_DISABLED = 0,
        XL_ANALYZER_CHANNEL_EEG = 1,
        XL_ANALYZER_CHANNEL_SLEEP = 2,
        XL_ANALYZER_CHANNEL_EEG_SLEEP = 3,
        XL_ANALYZER_CHANNEL_EKG = 4,
        XL_ANALYZER_CHANNEL_NONPHYSIO = -2,
        /// <summary>
        /// Shares -2 with XL_ANALYZER_CHANNEL_NONPHYSIO, so converting -2 back to a name, as
        /// Detector.Open does for its log, yields only one of the two.
        /// </summary>
        XL_ANALYZER_CHANNEL_AEEG = -2
    }

    public enum ANTYPE
    {
        INVALID_ANALIZER = 0,
        RAWDATA_ANALIZER = 1,
        CFMDATA_ANALYZER = 2,
        IBIDATA_DETECTOR = 3,
        NSZDATA_DETECTOR = 4,
        BPCDATA_DETECTOR = 5,
    }

    public enum EVENT_TYPE
    {
        NONE = 0,
        IBI = 10,
        IBI1 = 11,
        IBI2 = 12,
        IBI3 = 13,
        IBI_END = 14,
        NSZ = 20,
        NSZ1 = 21,
        NSZ2 = 22,
        NSZ3 = 23,
        CLINICAL_START = 24,
        CLINICAL_END = 25,
        BPC = 30,
    }

    /// <summary>
    /// Negative subtypes travel as uint in OUTPUT_STRUCT.subt. For example, DNV (-1) arrives as
    /// 0xFFFFFFFF and is read back through int.
    /// </summary>
    public enum EVENT_SUBT
    {
        HZ = 1,
        CNV = 0,
        DNV = -1,
        BS = -2,
        LV = -3,
        FT = -4,
        NSZ = -5,
        IBI = -6,
    }


    /// <summary>
    /// Pack = 1 leaves no padding: 8 + 4 + 4 + 64 = 80 bytes per channel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CHANNEL_STRUCT
    {
        public double frequency;
        public int chtype;
        public int status;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANCONST.MAX_IDSIZE)]
        public byte[] identification;
    }

    /// <summary>
    /// 4 + 32 * 80 + 32 * 8 + 4 = 2824 bytes. The marshaller rejects an array field whose length
    /// differs from its SizeConst, so both arrays must hold exactly 32 entries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DETECTOR_INIT
    {
        public int channel_number;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANCONST.MAX_CHANNELS)]
        public CHANNEL_STRUCT[] channel_struct;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANCONST.MAX_PARAMS)]
        public PARAM_STRUCT[] param_struct;
        public int use_settings;
    }

    /// <summary>
    /// Managed form of an event with variable-length fields. It is never marshaled as is; it is
    /// copied to and from OUTPUT_STRUCT.
    /// </summary>
    public struct DETECTOR_EVENT
    {
        public EVENT_TYPE type;         // type of event
        public EVENT_SUBT subt;         // subtype of the event
        public long begin;              // beginning of an event
        public long end;                // end of an event
        public uint[] chan;             // channels used in the event
        public string data;             // event special data
    }

    /// <summary>
    /// 4 + 4 + 8 + 8 + 4 + 4 + 32 * 4 + 256 = 416 bytes per event.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OUTPUT_STRUCT
    {
        public uint type;               // type of event, EV_NSZ, ...
        public uint subt;               // subtype of the event (how it is displayed) EV_SUBT_HZ, ...
        public Int64 begin;             // beginning of an event
        public Int64 end;               // end of an event
        public uint chan_length;        // number of channels used in the event
        public uint data_length;        // length of the data
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANCONST.MAX_CHANNELS)]
        public uint[] chan;             // channels used in the event
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANCONST.MAX_DATASIZE)]
        public byte[]  data;              // event special data, XML formatted string. NULL terminated
    }

    /// <summary>
    /// 4 + 32 * 416 = 13316 bytes. Only the first length entries are read as events.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DETECTOR_OUTPUT
    {
        public int length;              // number of events in the output list
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANCONST.MAX_EVENTS)]
        public OUTPUT_STRUCT[] output_struct;           // deteted  epochs 
    }


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PARAM_STRUCT
    {
        public int id;                  // event parameter Id
        public int value;               // event parameter Value

        /// <summary>
        /// Parameter ids. PARAM_KOS_IMP, the impedance threshold every detector passes, is 2; the
        /// other values are assumed.
        /// </summary>
        public enum ENUM_PARAM
        {
            PARAM_KOS_IMP = 2,
            PARAM_KOS_LINE_FREQ = 3,
            PARAM_IBIDET_IBI_DUR = 10,
            PARAM_IBIDET_MAX_IBI_AMP = 11,
            PARAM_IBIDET_MIN_BURST_AMP = 12,
            PARAM_IBIDET_MIN_BURST_DUR = 13,
            PARAM_NSZDET_SENSITIVITY = 20,
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RAWANALIZER_INIT
    {
        public double   inp_frequency;      // Configuration for raw data analyzer
        public double   out_frequency;      // parameter [0] - sample rate; parameter[1] - acumulate time
        public double   resistor_series;    // parameter [2] - series resistor 
        public int      carrier_index;      // parameter [3] - channel 0; ...
        public int      carrier_number;     // parameter [4] - carrier numbers
        public int      filter_algorithm;   // parameter [5] - filter algorithm
        public double   carrier_amplitude;  // parameter [6] - carrier amplitude
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANCONST.MAX_CHANNELS)]
        public double[] carrier_table;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class INIT_ANALYZER
    {
        public int type; // Analyzer \Detector type
        public IntPtr parm;
    }
}
