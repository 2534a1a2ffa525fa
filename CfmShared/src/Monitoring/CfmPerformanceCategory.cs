/*
 * Keeps a fixed set of Windows performance counters in the "Cfm" category and lets their values
 * outlast process restarts. CfmPerformanceCategory builds one counter object for each type in
 * counterTypes and rebuilds the OS category whenever a counter name is missing from it. Each
 * counter must call CreateInstance before its value is used; that call also syncs the category.
 * Counters that hold a 64-bit item count write their raw value on a pool thread to an
 * isolated-storage file named after their type, and RestoreFromPersistence loads it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.IO;
using System.Security.Permissions;
using System.Threading;

using CfmShared.Properties;

namespace CfmShared.Monitoring
{
    public sealed class CfmPerformanceCategory
        : IEnumerable<CfmPerformanceCounter>
    {
        private Dictionary<string, CfmPerformanceCounter> instanceCounters = InstantiateCounters();

        /// <summary>
        /// Creates one object for each entry in counterTypes through its parameterless constructor
        /// and keys it by CounterName. A type with no such constructor makes Activator throw, and
        /// two types that share a name make Add throw ArgumentException. counterTypes is a static
        /// field, so it is set when the type is initialized, before any call here can run.
        /// </summary>
        private static Dictionary<string, CfmPerformanceCounter> InstantiateCounters()
        {
            Dictionary<string, CfmPerformanceCounter> counters = new Dictionary<string, CfmPerformanceCounter>();

            for(int i = 0; i < counterTypes.Length; ++i)
            {
                CfmPerformanceCounter instance =
                    (CfmPerformanceCounter) Activator.CreateInstance(counterTypes[i]);

                counters.Add(instance.CounterName, instance);
            }
            return counters;
        }

        /// <summary>
        /// Deletes and recreates the whole category, rather than adding only the counters that are
        /// missing, whenever IsUpToDate finds any counter name absent.
        /// </summary>
        public static void SynchronizeCategory()
        {
            if (!IsUpToDate())
            {
                DeleteCategory();
                CreateCategory();
            }
        }

        /// <summary>
        /// Each counter is opened writable (isReadonly false) because ResetToDefault writes
        /// RawValue. Each CreateInstance call syncs the category again, and after the first call
        /// above that check finds it up to date.
        /// </summary>
        public static void ResetCategory()
        {
            SynchronizeCategory();

            Dictionary<string, CfmPerformanceCounter> instanceCounters = InstantiateCounters();

            foreach (CfmPerformanceCounter counter in instanceCounters.Values)
            {
                counter.CreateInstance( false );
                counter.ResetToDefault();
            }
        }

        /// <summary>
        /// PerformanceCounterCategory.Create fails if a category with this name already exists,
        /// which is why SynchronizeCategory deletes it first.
        /// </summary>
        private static void CreateCategory()
        {
            CounterCreationDataCollection creationCounters = new CounterCreationDataCollection();

            Dictionary<string, CfmPerformanceCounter> instanceCounters = InstantiateCounters();

            foreach (CfmPerformanceCounter counter in instanceCounters.Values)
            {
                creationCounters.Add( counter.GetCreationData() );
            }

            System.Diagnostics.PerformanceCounterCategory.Create(
                "Cfm",
                "Cfm performance counters",
                PerformanceCounterCategoryType.SingleInstance,
                creationCounters );
        }

        private static void DeleteCategory()
        {
            // The Exists check keeps Delete from being called on a category that isn't there.
            if (System.Diagnostics.PerformanceCounterCategory.Exists("Cfm"))
            {
                System.Diagnostics.PerformanceCounterCategory.Delete("Cfm");
            }
        }

        // It is concievable that process crashes or a manual dll update won't reset perf counter list.
        private static bool IsUpToDate()
        {
            // Returns false when the category is missing. It returns true only if every counter
            // name exists, and extra counters in the category are not checked. Example: if the
            // category holds "RecordingTime" and "Disconnects" but not "NoSamples", the loop stops
            // at "NoSamples", returns false, and SynchronizeCategory rebuilds the category.
            bool result = false;

            if ( System.Diagnostics.PerformanceCounterCategory.Exists( "Cfm" ) )
            {
                Dictionary<string, CfmPerformanceCounter> instanceCounters = InstantiateCounters();
                result = true;

                foreach ( CfmPerformanceCounter counter in instanceCounters.Values )
                {
                    if (!PerformanceCounterCategory.CounterExists( counter.CounterName, "Cfm" ))
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        public CfmPerformanceCategory()
        {
            instanceCounters = InstantiateCounters();
        }

        /// <summary>
        /// An unknown name returns null rather than throwing KeyNotFoundException.
        /// </summary>
        public CfmPerformanceCounter this[ string counterName ]
        {
            get
            {
                CfmPerformanceCounter counter = null;
                instanceCounters.TryGetValue( counterName, out counter );
                return counter;
            }
        }

        /// <summary>
        /// Enumerates in dictionary order, which is not guaranteed to match counterTypes.
        /// </summary>
        public IEnumerator<CfmPerformanceCounter> GetEnumerator()
        {
            return instanceCounters.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return instanceCounters.Values.GetEnumerator();
        }

        private static Type [ ] counterTypes = new Type [ ]
            {
                typeof( CfmPerformanceCounterRecordingTime ),
                typeof( CfmPerformanceCounterUnexpectedDisconnects ),
                typeof(CfmPerformanceCounterSamplesGaps),
                typeof(CfmPerformanceCounterNoSamples),
                typeof(CfmPerformanceCounterSelfTest)
            };
    }

    /// <summary>
    /// performanceCounter stays null until CreateInstance runs, so Instance returns null before
    /// then, and the shown overrides that read or write the value need CreateInstance to have run
    /// first.
    /// </summary>
    public abstract class CfmPerformanceCounter
    {
        protected PerformanceCounter performanceCounter;
        private readonly string counterName;
        private readonly string counterHelp;
        private readonly PerformanceCounterType counterType;
        private readonly string localizedName;

        public abstract string GetLocalizedValue();

        public abstract void ResetToDefault();

        public CfmPerformanceCounter(string counterName, string counterHelp,
            PerformanceCounterType counterType, string localizedName)
        {
            this.counterName = counterName;
            this.counterHelp = counterHelp;
            this.counterType = counterType;
            this.localizedName = localizedName;
        }

        /// <summary>
        /// Syncing first makes sure the named counter exists in "Cfm" before the PerformanceCounter
        /// is bound to it. A read-only instance can't set RawValue.
        /// </summary>
        public void CreateInstance( bool isReadonly )
        {
            CfmPerformanceCategory.SynchronizeCategory();
            performanceCounter = new PerformanceCounter( "Cfm", counterName, isReadonly );
        }

        /// <summary>
        /// CreateCategory reads this to register the counter's name, help text and type.
        /// </summary>
        internal CounterCreationData GetCreationData()
        {
            return new CounterCreationData(
                counterName,
                counterHelp,
                counterType );
        }

        public PerformanceCounter Instance
        {
            get
            {
                return performanceCounter;
            }
        }

        internal string CounterName
        {
            get
            {
                return counterName;
            }
        }

        public string LocalizedName
        {
            get
            {
                return localizedName;
            }
        }

        /// <summary>
        /// Does nothing by default, so the value of a counter that doesn't override this lives only
        /// in the OS category.
        /// </summary>
        public virtual void Persist()
        {

        }

        public virtual void RestoreFromPersistence()
        {
        }
    }

    // it doesn't make sense to have a not persistent number of items counter
    public abstract class CfmPerformanceCounterNumberOfItems64Persistent : CfmPerformanceCounter
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Machine-scoped isolated store for the assembly; the file name within it comes from the
        /// concrete type.
        /// </summary>
        private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();
        
        protected abstract object TypePersistenceLock { get; }

        public CfmPerformanceCounterNumberOfItems64Persistent(string counterName, string counterHelp, string localizedName)
            : base( counterName, counterHelp, PerformanceCounterType.NumberOfItems64, localizedName)
        {
        }

        /// <summary>
        /// Reads RawValue on the caller's thread, so the value saved is the one at call time. The
        /// write then runs on the thread pool, so Persist returns before the file is written and
        /// reports no failure to the caller.
        /// </summary>
        public override void Persist()
        {
            long rawValue = performanceCounter.RawValue;
            ThreadPool.QueueUserWorkItem( new WaitCallback( ThreadPersist ), rawValue);
        }

        private void ThreadPersist( object state )
        {
            NLog.LogManager.GetCurrentClassLogger().Trace("@@@@@@@@@@@@@ Thread from {0} id {1}", "CfmPerformanceCounterNumberOfItems64Persistent", ZalrorioWinApiHelpers.WinApi.GetCurrentThreadId());

            long rawValue = (long)state;

            // Locks on an object held per concrete type, because every instance of a type writes
            // the same file. Writes of different types don't block each other, and the thread pool
            // does not fix the order in which queued writes of the same type run.
            lock (TypePersistenceLock)
            {
                try
                {
                    // The file is named by the full type name, such as
                    // "CfmShared.Monitoring.CfmPerformanceCounterRecordingTime". OpenOrCreate
                    // doesn't truncate, but each write is 8 bytes at offset 0, so it replaces the
                    // whole stored value.
                    using (IsolatedStorageFileStream storageStream = new IsolatedStorageFileStream(
                            GetType().ToString(),
                            FileMode.OpenOrCreate,
                            countersStorage))
                    {
                        BinaryWriter storageWriter = new BinaryWriter(storageStream);
                        storageWriter.Write(rawValue);
                        storageStream.Close();
                    }
                }
                catch (Exception x)
                {
                    log.Error("Couldn't persist performance counter {0}. <<{1}>>", GetType().ToString(), x.Message);
                    log.ErrorException("EXCEPTION:\r\n",x);
                }
            }
        }

        public override string GetLocalizedValue()
        {
            return performanceCounter.RawValue.ToString();
        }

        /// <summary>
        /// Zeroes the counter and persists the 0, so a later RestoreFromPersistence also yields 0.
        /// </summary>
        public override void ResetToDefault()
        {
            performanceCounter.RawValue = 0;
            Persist();
        }

        public override void RestoreFromPersistence()
        {
            // FileMode.Open throws when nothing has been persisted yet, and a file shorter than 8
            // bytes makes ReadInt64 throw. Both cases are logged and leave the counter's value as
            // it was. ReadOnly is cleared first so an instance created read-only can take the
            // stored value.
            try
            {
                using (IsolatedStorageFileStream storageStream = new IsolatedStorageFileStream(
                        GetType().ToString(),
                        FileMode.Open,
                        countersStorage))
                {
                    BinaryReader storageReader = new BinaryReader(storageStream);
                    long storedValue = storageReader.ReadInt64();
                    performanceCounter.ReadOnly = false;
                    performanceCounter.RawValue = storedValue;
                    storageStream.Close();
                }
            }
            catch (Exception x)
            {
                log.Error("Couldn't restore performance counter {0}. <<{1}>>", GetType().ToString(), x.Message);
            }
        }
    }

    public class CfmPerformanceCounterRecordingTime : CfmPerformanceCounterNumberOfItems64Persistent
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();
        private static readonly object persistLock = new object();
        /// <summary>
        /// The static lock gives this type its own persistence lock, apart from the other counter
        /// types.
        /// </summary>
        protected override object TypePersistenceLock { get { return persistLock; } }

        public CfmPerformanceCounterRecordingTime()
            : base("RecordingTime", "Total recording time counted from number of generated CFM slices", Resources.CounterRecordingTimeName)
        {
        }

        /// <summary>
        /// RawValue is read as TimeSpan ticks of 100 ns each; for example, 36000000000 ticks is
        /// 3600 s and formats as "01:00:00".
        /// </summary>
        public override string GetLocalizedValue()
        {
            string span = string.Empty;

            span = TimeSpan.FromTicks(performanceCounter.RawValue).ToString();

            return span;
        }
    }

    public class CfmPerformanceCounterSamplesGaps : CfmPerformanceCounterNumberOfItems64Persistent
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private static readonly object persistLock = new object();
        protected override object TypePersistenceLock { get { return persistLock; } }

        public CfmPerformanceCounterSamplesGaps()
            : base("SamplesGaps", "Total number of disconnects due to sample gaps", Resources.CounterSamplesGaps)
        {
        }
    }

    public class CfmPerformanceCounterNoSamples : CfmPerformanceCounterNumberOfItems64Persistent
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();
        private static readonly object persistLock = new object();
        protected override object TypePersistenceLock { get { return persistLock; } }

        public CfmPerformanceCounterNoSamples()
            : base("NoSamples", "Total number of disconnects due to no samples", Resources.CounterNoSamples)
        {
        }
    }

    public class CfmPerformanceCounterUnexpectedDisconnects : CfmPerformanceCounterNumberOfItems64Persistent
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();
        private static readonly object persistLock = new object();
        protected override object TypePersistenceLock { get { return persistLock; } }

        public CfmPerformanceCounterUnexpectedDisconnects()
            : base("Disconnects", "Total number of unexpected disconnects", Resources.CounterUnexpectedDisconnects)
        {
        }
    }
}
