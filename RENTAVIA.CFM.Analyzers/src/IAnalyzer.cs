/*
 * Wraps a native analysis library through P/Invoke behind two managed classes. Analyzer sends a
 * plain sample array in and gets processed samples back, while Detector packs channel and
 * parameter tables into a fixed-size init struct, interleaves multichannel data and unpacks
 * detected events. Both keep the native handle that XLANL_OpenAnalyzer returns, where 0 means
 * closed. Open must succeed before ProcessData or ProcessEvent do any work, and Close or Dispose
 * hands the handle back through XLANL_CloseAnalyzer. Unmanaged buffers are allocated on each call
 * and freed in finally blocks once the native call returns.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;

using NLog;

namespace  RENTAVIA.CFM.Analyzers
{
    public interface IAnalyzer
    {
        bool IsOpen();
        bool Open(ANTYPE type, object init);
        /// <summary>
        /// results is passed unchanged to the native call as its result buffer, and reslen receives
        /// the length the native side reports.
        /// </summary>
        bool ProcessData(long  timestamp, double[] inpdata, out double[] outdata, System.IntPtr results, ref int reslen);
        bool Close();
        int DataChannel { get; set; }
        ANTYPE Type { get; }
    }

     public interface IDetector
     {
         bool IsOpen();
         bool Open(ANTYPE type, CHANNEL_STRUCT[] channel_struct, PARAM_STRUCT[] param_struct);
         /// <summary>
         /// data is indexed as data[channel][sample], and every channel is expected to hold as many
         /// samples as data[0].
         /// </summary>
         bool ProcessData(long timestamp, double[][] data, double[] extdata, out DETECTOR_EVENT[] detect);
         bool ProcessEvent(DETECTOR_EVENT detect);
         bool Close();
         ANTYPE Type { get; }
     }

     // Declaration of the API to the device set 
     public class ANEXP
     {
         /// <summary>
         /// Every entry point returns an int. The callers treat a 0 from XLANL_OpenAnalyzer as
         /// failure, and for the processing calls they treat any nonzero value as success.
         /// </summary>
         [DllImport("RENTAVIA.CFM.Analyzers.dll",  EntryPoint = "XLANL_OpenAnalyzer")]
         public extern static int XLANL_OpenAnalyzer(int type, IntPtr init);

         [DllImport("RENTAVIA.CFM.Analyzers.dll", EntryPoint = "XLANL_CloseAnalyzer")]
         public extern static int XLANL_CloseAnalyzer(int handle);

         [DllImport("RENTAVIA.CFM.Analyzers.dll", EntryPoint = "XLANL_ProcessData")]
         public extern static int XLANL_ProcessData(int handle, Int64 timestamp,
                                   IntPtr inpdata, int inplen, IntPtr extdata, int extlen,
                                   IntPtr outdata, int outlen, out int outproc, IntPtr results, out int reslen);
 
         [DllImport("RENTAVIA.CFM.Analyzers.dll", EntryPoint = "XLANL_ProcessEvent")]
         public extern static int XLANL_ProcessEvent(int handle, IntPtr evtdata, int evtlen);
     }

     /// <summary>
     /// All interface members are implemented explicitly, so callers reach them through an
     /// IAnalyzer reference, and Dispose casts this to IAnalyzer for the same reason.
     /// </summary>
     public class Analyzer : IAnalyzer, IDisposable
     {
         private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
         /// <summary>
         /// IsOpen tests for a nonzero value, while Close and ProcessData act only on a positive
         /// one.
         /// </summary>
         protected int Handle = 0;
         /// <summary>
         /// Only stored and returned through DataChannel; nothing in this class reads it during
         /// processing.
         /// </summary>
         protected int Channel;
         protected ANTYPE Type;

         public Analyzer()
         {}

         private bool disposed = false;

         public void Dispose()
         {
             Dispose(true);
             GC.SuppressFinalize(this);
         }

         /// <summary>
         /// The disposed flag makes Close run at most once, whether Dispose or the finalizer calls
         /// it first; disposing is ignored, so the native handle is released on both paths.
         /// </summary>
         protected virtual void Dispose(bool disposing)
         {
             if(!disposed)
             {
                 ((IAnalyzer)this).Close();
             }
             disposed = true;
         }

         ~Analyzer()
         {
             Dispose(false);
         }

         int IAnalyzer.DataChannel
         {
             get { return  Channel; }
             set {  Channel = value;}
         }

        
         ANTYPE IAnalyzer.Type { get { return Type; } }

         bool IAnalyzer.IsOpen()
         {
             if (Handle != 0) return true;
             return false;
         }

         /// <summary>
         /// Handle is reset before the native call, so a failed open always leaves the instance
         /// reporting closed.
         /// </summary>
         bool IAnalyzer.Open(ANTYPE type, object init)
         {
             Handle = 0;
             Type = type;
             IntPtr oinit = IntPtr.Zero;

             // Only a boxed IntPtr is forwarded; null or any other object sends IntPtr.Zero to the
             // native side.
             if (init is IntPtr) oinit  = (IntPtr)init;

             try
             {
                 // An exception here, such as a missing native library, is logged and leaves
                 // Handle at 0, so Open returns false.
                 Handle = ANEXP.XLANL_OpenAnalyzer((int)type, oinit);
             }
             catch (Exception error)
             {
                 log.ErrorException("EXCEPTION:\r\n", error);
             }
             
             if (Handle == 0)
             {
                 log.Debug("ERROR! {0} , [{1}] failed to open! ", Type.ToString(), Handle.ToString());
                 return false;
             }

             log.Debug("Open: {0}  , [{1}]", Type.ToString(), Handle.ToString());
             return true;
         }

         bool IAnalyzer.Close()
         {
             if (Handle > 0)
             {
                 log.Debug("Close: {0} , [{1}]", Type.ToString(), Handle.ToString());
                 try
                 {
                     ANEXP.XLANL_CloseAnalyzer(Handle);
                     // Handle is cleared only after the native call returns; if it throws, the
                     // handle is kept and false is returned, so a later Close tries again.
                     Handle = 0;
                 }
                 catch (Exception error)
                 {
                     log.ErrorException("EXCEPTION:\r\n", error);
                     return false;
                 }
             }
             return true;
         }

         /// <summary>
         /// The input is copied into unmanaged memory, and the output buffer gets the same capacity
         /// as the input. The native side reports how many doubles it produced in count. For
         /// example, 100 inputs give two 800-byte buffers, and a count of 25 yields a 25-element
         /// outdata. On failure outdata is a one-element array, never null.
         /// </summary>
         bool IAnalyzer.ProcessData(long timestamp, double[] inpdata, out double[] outdata, IntPtr results, ref int reslen)
         {
             if (Handle > 0)
             {
                 int ret, count;
                 // 8 is the size of a double in bytes.
                 int datasize = inpdata.Length * 8;
               
                 IntPtr ibuffer = Marshal.AllocHGlobal(datasize);
                 IntPtr obuffer = Marshal.AllocHGlobal(datasize);

                 Marshal.Copy(inpdata, 0, ibuffer, inpdata.Length);
                 try
                 {
                     ret = ANEXP.XLANL_ProcessData(Handle, timestamp,
                     ibuffer, inpdata.Length,
                     IntPtr.Zero, 0,
                     obuffer, inpdata.Length, out count,
                     results, out reslen);

                     if (ret != 0 )
                     {
                         outdata = new double[count];
                         Marshal.Copy(obuffer, outdata, 0, outdata.Length);
                         return true;
                     }

                     outdata = new double[1];

                 }
                 catch (Exception error)
                 {
                     log.ErrorException("EXCEPTION:\r\n", error);
                     outdata = new double[1];
                 }
                 finally
                 {
                     Marshal.FreeHGlobal(ibuffer);
                     Marshal.FreeHGlobal(obuffer);
                 }
             }
             else outdata = new double[1];
             return false;
         }
     };


     /// <summary>
     /// Like Analyzer, all members are explicit interface implementations and are reached through
     /// an IDetector reference.
     /// </summary>
     public class  Detector : IDetector, IDisposable
     {
         private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

         protected int Handle = 0;
         protected ANTYPE Type;

         public Detector()
         {}

         private bool disposed = false;

         public void Dispose()
         {
             Dispose(true);
             GC.SuppressFinalize(this);
         }

         protected virtual void Dispose(bool disposing)
         {
             if (!disposed)
             {
                 ((IDetector)this).Close();
             }
             disposed = true;
         }

         ~Detector()
         {
             Dispose(false);
         }
        

         bool IDetector.IsOpen()
         {
             if (Handle != 0) return true;
             return false;
         }

         ANTYPE IDetector.Type { get { return Type; } }

         /// <summary>
         /// Builds a readable channel summary for the log lines. It then copies the caller's tables
         /// into arrays of exactly MAX_CHANNELS and MAX_PARAMS entries, so the marshaled struct has
         /// its full fixed layout, and unused entries stay zero. More entries than these limits
         /// make Array.Copy throw before the native call.
         /// </summary>
         bool IDetector.Open(ANTYPE type, CHANNEL_STRUCT[] channel_struct, PARAM_STRUCT[] param_struct)
         {
             Type = type;
             string channels = "";
             for (int k = 0; k < channel_struct.Length; k++)
             {
                 channels = channels + String.Format("CH[{0}]: - ID: {1} , Frq: {2} , Type: {3} ,Status: {4}; # ",
                             k, ByteArrayToStr(channel_struct[k].identification), channel_struct[k].frequency.ToString(),
                             ((MONTAGE_TYPE)channel_struct[k].chtype).ToString(), ((CHANNEL_STATUS)channel_struct[k].status).ToString());
             }
                                  
             Handle = 0;
             DETECTOR_INIT init = new DETECTOR_INIT();
             init.use_settings = 0;

             // fill channel struct
             init.channel_number = channel_struct.Length;
             init.channel_struct = new CHANNEL_STRUCT[ANCONST.MAX_CHANNELS];
            
             Array.Copy(channel_struct, init.channel_struct, channel_struct.Length);
             init.param_struct = new PARAM_STRUCT[ANCONST.MAX_PARAMS];
             Array.Copy(param_struct,init.param_struct, param_struct.Length);

             int i = 0;
             // Logs only the first parameter entry; with an empty param_struct it shows the zeroed
             // padding.
             log.Debug("PARAM_STRUCT[{0}].id = {1}, PARAM_STRUCT[{0}].value = {2}", i, init.param_struct[i].id, init.param_struct[i].value);

             // The block lives only for the XLANL_OpenAnalyzer call and is freed right after it.
             IntPtr oinit =  Marshal.AllocHGlobal(Marshal.SizeOf(init));
             try
             {
                 Marshal.StructureToPtr(init, oinit, false);
                 Handle = ANEXP.XLANL_OpenAnalyzer((int)type, oinit);
             }
             catch (Exception error)
             {
                 log.ErrorException("EXCEPTION:\r\n", error);
             }
             finally
             {
                 Marshal.FreeHGlobal(oinit);
             }
                        
             if (Handle == 0)
             {
                 log.Debug("ERROR:{0} failed to open !  [{1}]  ({2})", type.ToString(), Handle.ToString(), channels);
                 return false;
             }
            
             log.Debug("Open: {0}  , [{1}]  ({2})", type.ToString(), Handle.ToString(), channels);
            
             return true;
         }

         bool IDetector.Close()
         {
             if (Handle > 0)
             {
                 log.Debug("Close: {0} , [{1}]", Type.ToString(), Handle.ToString());
                 try
                 {
                     ANEXP.XLANL_CloseAnalyzer(Handle);
                     Handle = 0;
                 }
                 catch (Exception error)
                 {
                     log.ErrorException("EXCEPTION:\r\n", error);
                     return false;
                 }
             }
             return true;
         }

        
         /// <summary>
         /// Samples are interleaved so that all channels of one sample sit together. With 3
         /// channels of 4 samples, data[1][2] lands at 1 + 3*2 = 7. Ragged or empty data throws
         /// before the native call.
         /// </summary>
         bool IDetector.ProcessData(long timestamp, double[][] data, double[] extdata, out DETECTOR_EVENT[] detect )
         {
             // Starts as an empty array, so callers get a non-null result when the detector is
             // closed or the call fails.
             detect = new DETECTOR_EVENT[0];
             int ret = 0;
             int outproc = 0;
            
             if (Handle > 0)
             {
                 double[] inpdata = new double[data.Length*data[0].Length];
                 for (int j = 0; j < data[0].Length; j++)
                     for (int i = 0; i < data.Length; i++)
                         inpdata[i + data.Length * j] = data[i][j];

                  int datasize = inpdata.Length * 8;
                  int extsize = extdata.Length * 8;
                  // Room for one DETECTOR_OUTPUT holding up to MAX_EVENTS events. outsize is
                  // passed as out, so the native call overwrites it, and a positive value means
                  // events were written.
                  int outsize = Marshal.SizeOf(typeof(DETECTOR_OUTPUT));

                 IntPtr ibuffer = Marshal.AllocHGlobal(datasize);
                 IntPtr extbuffer = Marshal.AllocHGlobal(extsize);
                 IntPtr obuffer = Marshal.AllocHGlobal(outsize);

                 Marshal.Copy(inpdata, 0, ibuffer, inpdata.Length);
                 Marshal.Copy(extdata, 0, extbuffer, extdata.Length);
                 try
                 {
                     ret = ANEXP.XLANL_ProcessData(Handle, timestamp,
                     ibuffer, inpdata.Length,
                     extbuffer, extdata.Length,
                     IntPtr.Zero, 0, out outproc,
                     obuffer, out outsize);

                     if (ret != 0 && outsize > 0 )
                     {
                         DETECTOR_OUTPUT output = (DETECTOR_OUTPUT) Marshal.PtrToStructure(obuffer, typeof (DETECTOR_OUTPUT));
                         
                         // copy output events to local detect
                         detect = new DETECTOR_EVENT[output.length];
                         for (int k = 0; k < output.length; k++)
                         {
                             // Numeric values are cast into the enums, and values with no named
                             // member stay as plain numbers.
                             detect[k].type = (EVENT_TYPE)(int)output.output_struct[k].type;
                             detect[k].subt = (EVENT_SUBT)(int)output.output_struct[k].subt;
                             detect[k].begin  = output.output_struct[k].begin;
                             detect[k].end  = output.output_struct[k].end;

                             detect[k].chan = new uint[output.output_struct[k].chan_length];
                             for (int l = 0; l < detect[k].chan.Length; l++)
                                 detect[k].chan[l] = output.output_struct[k].chan[l];

                             // Copies only data_length bytes, which ByteArrayToStr decodes as
                             // ASCII and strips of trailing NULs.
                             byte[] str = new byte[output.output_struct[k].data_length];
                             for (int l = 0; l < output.output_struct[k].data_length; l++)
                                 str[l] = output.output_struct[k].data[l];

                             detect[k].data = ByteArrayToStr(str);
                         }
                     }
                 }
                 catch (Exception error)
                 {
                     log.ErrorException("EXCEPTION:\r\n", error);
                 }
                 finally
                 {
                     Marshal.FreeHGlobal(ibuffer);
                     Marshal.FreeHGlobal(extbuffer);
                     Marshal.FreeHGlobal(obuffer);
                 }
             }
             // False when closed, when the native call fails, or when an exception occurs before
             // ret is set.
             return ret != 0;
         }


         /// <summary>
         /// Does the reverse of the unpacking in ProcessData, filling one fixed-size OUTPUT_STRUCT
         /// from a DETECTOR_EVENT. More than 32 channels or more than MAX_DATASIZE characters of
         /// data throw while copying, before the buffer is allocated.
         /// </summary>
         bool IDetector.ProcessEvent(DETECTOR_EVENT detect)
         {
             int ret = 0;

             if (Handle > 0)
             {
                 OUTPUT_STRUCT evi = new OUTPUT_STRUCT();

                 evi.type = (uint)detect.type;
                 evi.subt = (uint)detect.subt;
                 evi.begin = detect.begin;
                 evi.end = detect.end;
                 evi.chan_length = (uint)detect.chan.Length;
                 evi.data_length = (uint)detect.data.Length;

                 // MAX_EVENTS and MAX_CHANNELS are both 32, which matches the SizeConst of chan;
                 // the unused tail of both arrays stays zero.
                 evi.chan = new uint[ANCONST.MAX_EVENTS];
                 evi.data = new byte[ANCONST.MAX_DATASIZE];
                 for (int i = 0; i < detect.chan.Length; i++) evi.chan[i] = detect.chan[i];
                 // Each char is cut to its low byte, so only ASCII text survives unchanged.
                 for (int i = 0; i < detect.data.Length; i++) evi.data[i] = (byte)detect.data[i];

                 int evisize = Marshal.SizeOf(evi);
                 IntPtr evibuf = Marshal.AllocHGlobal(evisize);
                 Marshal.StructureToPtr(evi, evibuf, false);
                 try
                 {
                     ret = ANEXP.XLANL_ProcessEvent(Handle, evibuf, evisize);
                 }
                 catch (Exception error)
                 {
                     log.ErrorException("EXCEPTION:\r\n", error);
                 }
                 finally
                 {
                     Marshal.FreeHGlobal(evibuf);
                 }
             }
             return ret != 0;
         }

         /// <summary>
         /// Encodes as ASCII, where non-ASCII characters become '?', appends a 0 byte and then pads
         /// or truncates to MAX_IDSIZE. For example, "EEG1" becomes 4 bytes plus a 0, zero-padded
         /// to 64. A string of 64 or more characters is cut to 64 bytes with no terminating 0.
         /// </summary>
         public static byte[] StrToByteArray(string str)
         {
             ASCIIEncoding encoding = new ASCIIEncoding();
             byte[] bts = encoding.GetBytes(str);
             Array.Resize(ref bts, bts.Length + 1);
             bts[bts.Length - 1] = 0;
             Array.Resize(ref bts, ANCONST.MAX_IDSIZE);
             return bts;
         }

         /// <summary>
         /// Decodes the whole array and strips only trailing NULs, so a 64-byte padded "EEG1"
         /// returns "EEG1", but text after an embedded 0 is kept.
         /// </summary>
         public static string ByteArrayToStr(byte[] dBytes)
         {
             ASCIIEncoding encoding = new ASCIIEncoding();
             string str = encoding.GetString(dBytes);
             return str.TrimEnd(new char[] { (char)0 });
         }
     }
    
}
