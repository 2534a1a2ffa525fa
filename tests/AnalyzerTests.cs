/*
 * Exercises the Analyzer and Detector wrappers through IAnalyzer and IDetector. Each wrapper is
 * opened with a type, used, and closed, and the tests check the false and empty results after a
 * failed open or a close. Channels builds channel records whose identification is a fixed-size
 * byte array from Detector.StrToByteArray. Params supplies the single parameter the detector is
 * opened with. The last tests pin down that string-to-byte conversion and its reverse.
 */
using System;
using System.Linq;
using RENTAVIA.CFM.Analyzers;
using Xunit;

namespace CfmTests
{
    // The analyzer wrapper as CfmShared's processing units call it, through the native stand-in
    // stubs/analyzers.
    public class AnalyzerTests
    {
        static CHANNEL_STRUCT[] Channels(params string[] names)
        {
            // Every channel is at 200 with chtype 0 and status 1, and its name is padded to
            // MAX_IDSIZE bytes.
            return names.Select(n => new CHANNEL_STRUCT { frequency = 200, chtype = 0, status = 1, identification = Detector.StrToByteArray(n) }).ToArray();
        }

        static PARAM_STRUCT[] Params()
        {
            return new[] { new PARAM_STRUCT { id = 2, value = 20 } };
        }

        [Fact]
        public void Analyzer_TurnsEegIntoHalfRateAmplitudeTrace()
        {
            IAnalyzer analyzer = new Analyzer();
            Assert.True(analyzer.Open(ANTYPE.CFMDATA_ANALYZER, null));
            Assert.True(analyzer.IsOpen());

            int reslen = 0;
            double[] cfm;
            // Eight samples become four. Each output is the larger absolute value of a pair: (1,
            // −3) gives 3, (2.5, 2) gives 2.5, (−0.5, 0.25) gives 0.5 and (0, −7) gives 7.
            Assert.True(analyzer.ProcessData(0, new[] { 1.0, -3.0, 2.5, 2.0, -0.5, 0.25, 0.0, -7.0 }, out cfm, IntPtr.Zero, ref reslen));
            Assert.Equal(new[] { 3.0, 2.5, 0.5, 7.0 }, cfm);

            Assert.True(analyzer.Close());
            Assert.False(analyzer.IsOpen());
        }

        [Fact]
        public void Analyzer_ClosedOrFailedAnswersFalseWithOneZeroSample()
        {
            IAnalyzer failed = new Analyzer();
            Assert.False(failed.Open(ANTYPE.RAWDATA_ANALIZER, null));
            Assert.False(failed.IsOpen());

            IAnalyzer closed = new Analyzer();
            Assert.True(closed.Open(ANTYPE.CFMDATA_ANALYZER, null));
            Assert.True(closed.Close());

            foreach (IAnalyzer analyzer in new[] { failed, closed })
            {
                int reslen = 0;
                double[] cfm;
                // Whether the open failed or the wrapper was closed, the call returns false and
                // still sets cfm to a single zero rather than null.
                Assert.False(analyzer.ProcessData(0, new[] { 5.0, 6.0 }, out cfm, IntPtr.Zero, ref reslen));
                Assert.Equal(new[] { 0.0 }, cfm);
                // Closing again is a no-op that still succeeds.
                Assert.True(analyzer.Close());
            }
        }

        [Fact]
        public void Detector_OpensWithChannelsAndParamsAndProcessesTwoChannels()
        {
            IDetector detector = new Detector();
            Assert.True(detector.Open(ANTYPE.IBIDATA_DETECTOR, Channels("Eeg1", "Eeg2"), Params()));
            Assert.True(detector.IsOpen());

            DETECTOR_EVENT[] detect;
            var data = new[] { new[] { 1.0, 2.0, 3.0 }, new[] { -1.0, -2.0, -3.0 } };
            // The time is passed as a UTC file time. Two channels of three samples give no
            // detector events.
            Assert.True(detector.ProcessData(DateTime.UtcNow.ToFileTimeUtc(), data, new double[2], out detect));
            Assert.Empty(detect);
            Assert.True(detector.ProcessEvent(new DETECTOR_EVENT { type = EVENT_TYPE.IBI, chan = new uint[] { 1 }, data = "<x/>" }));

            Assert.True(detector.Close());
            Assert.False(detector.IsOpen());
            // After Close, both calls return false, and detect is set to an empty array rather
            // than left null.
            Assert.False(detector.ProcessData(0, data, new double[2], out detect));
            Assert.Empty(detect);
            Assert.False(detector.ProcessEvent(new DETECTOR_EVENT { chan = new uint[0], data = "" }));
        }

        [Fact]
        public void Detector_OpenFailsOnUnknownTypeAndThrowsPast32Channels()
        {
            IDetector detector = new Detector();
            Assert.False(detector.Open(ANTYPE.INVALID_ANALIZER, Channels("Eeg1"), Params()));
            Assert.False(detector.IsOpen());

            // Opening with one channel more than MAX_CHANNELS throws an ArgumentException-derived
            // exception instead of returning false.
            var many = Channels(Enumerable.Range(0, ANCONST.MAX_CHANNELS + 1).Select(i => "Eeg" + i).ToArray());
            Assert.ThrowsAny<ArgumentException>(() => ((IDetector)new Detector()).Open(ANTYPE.BPCDATA_DETECTOR, many, Params()));
        }

        [Fact]
        public void Detector_ChannelShorterThanTheFirstThrowsBeforeTheNativeCall()
        {
            IDetector detector = new Detector();
            Assert.True(detector.Open(ANTYPE.BPCDATA_DETECTOR, Channels("CrossCfm", "LeftCfm"), Params()));
            DETECTOR_EVENT[] detect;
            var data = new[] { new[] { 1.0, 2.0, 3.0 }, new[] { 1.0, 2.0 } };
            // A later channel shorter than the first throws IndexOutOfRangeException, while a
            // longer one is accepted. Lengths are therefore checked against the first channel.
            Assert.Throws<IndexOutOfRangeException>(() => detector.ProcessData(0, data, new double[2], out detect));
            // A later channel longer than the first is accepted.
            Assert.True(detector.ProcessData(0, new[] { new[] { 1.0 }, new[] { 1.0, 2.0 } }, new double[2], out detect));
            Assert.True(detector.Close());
        }

        [Fact]
        public void StrToByteArray_TerminatesAndPadsOrTruncatesTo64Bytes()
        {
            byte[] eeg = Detector.StrToByteArray("Eeg1");
            Assert.Equal(ANCONST.MAX_IDSIZE, eeg.Length);
            // The name's bytes come first and every remaining byte up to MAX_IDSIZE is zero.
            Assert.Equal(new byte[] { (byte)'E', (byte)'e', (byte)'g', (byte)'1' }, eeg.Take(4));
            Assert.All(eeg.Skip(4), b => Assert.Equal(0, b));

            // A 66-character name is cut to its first 64 characters. Byte 63 is 'B' and no
            // terminating zero remains.
            string longName = new string('A', 63) + "BCD";
            byte[] cut = Detector.StrToByteArray(longName);
            Assert.Equal(ANCONST.MAX_IDSIZE, cut.Length);
            Assert.Equal((byte)'B', cut[63]);

            // A character outside ASCII comes back as '?', while ASCII characters keep their
            // value.
            Assert.Equal("?x", Detector.ByteArrayToStr(Detector.StrToByteArray("\u00e9x")));
            Assert.Equal(longName.Substring(0, 64), Detector.ByteArrayToStr(cut));
        }

        [Fact]
        public void ByteArrayToStr_RemovesOnlyTrailingZeros()
        {
            // Only trailing zeros are removed; an inner zero stays as a character, and an all-zero
            // array gives an empty string.
            Assert.Equal("A\0B", Detector.ByteArrayToStr(new byte[] { (byte)'A', 0, (byte)'B', 0, 0 }));
            Assert.Equal("", Detector.ByteArrayToStr(new byte[ANCONST.MAX_IDSIZE]));
        }
    }
}
