/*
 * Checks ModeOperations against the driver session of the host example. The tests cover: detecting
 * pulses with committed settings, passing driver calls and status through, monitor-mode setup,
 * switching signals and results, listing results, building selector strings, snapshot results,
 * analyzing an IQ record handed in, and refusing spectrum data. NewOperations builds extra
 * ModeOperations instances on the host's session for a named signal. Results initiated by one
 * instance are therefore seen by the next instance on the same signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.RFmx.Mode;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.RFmx.InstrMX;
using NationalInstruments.RFmx.PulseMX;
using Xunit;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Tests
{
    public class ModeOperationsTests
    {
        /// <summary>
        /// Specifier dictionaries map a specifier name to its index. Index 0 is used throughout.
        /// </summary>
        private static readonly Dictionary<string, int> _signal = new Dictionary<string, int> { { "PulseSignal", 0 } };
        private static readonly Dictionary<string, int> _signalAndResult = new Dictionary<string, int> { { "PulseSignal", 0 }, { "PulseResult", 0 } };

        [Fact]
        public void MeasurementOnTheInstrumentFindsThePulsesAtItsInputWithTheCommittedSettings()
        {
            // The third pulse, at 0.01 V, is 20 dB below the others, so with the default settings
            // only three pulses count. The first interval is 250 samples (25e-6 s), and the second
            // spans the missed pulse, giving 500 samples (50e-6 s). Values are rounded to 7
            // decimals before comparing.
            using var host = TestHost.Measure(new[] { 0.1, 0.1, 0.01, 0.1 });

            Assert.True(host.ModeOperations.IsMeasurementDone());
            Assert.Equal(3L, host.Value<long>("Pulse_Results_PulseCount"));
            Assert.Equal(new[] { 25e-6, 50e-6 }, host.Value<double[]>("Pulse_Results_Time_PulseRepetitionInterval").Take(2).Select(value => Math.Round(value, 7)));

            // A -40 threshold also catches the weak pulse. Capping the count at 2 stops detection
            // after two pulses.
            using var lowThreshold = TestHost.Measure(new[] { 0.1, 0.1, 0.01, 0.1 }, "Pulse_DetectionThreshold=-40");
            Assert.Equal(4L, lowThreshold.Value<long>("Pulse_Results_PulseCount"));
            using var limited = TestHost.Measure(new[] { 0.1, 0.1, 0.01, 0.1 }, "MaximumPulseCount_Enabled=true", "MaximumPulseCount_Value=2");
            Assert.Equal(2L, limited.Value<long>("Pulse_Results_PulseCount"));
            // Referenced to the peak, the weak pulse sits at -20 dB, below the -10 threshold, so
            // the count stays at 3.
            using var peakReferenced = TestHost.Measure(new[] { 0.1, 0.1, 0.01, 0.1 }, "Pulse_DetectionReference=Peak", "Pulse_DetectionThreshold=-10");
            Assert.Equal(3L, peakReferenced.Value<long>("Pulse_Results_PulseCount"));
        }

        [Fact]
        public void ModeOperationsPassDriverCallsAndStatusThrough()
        {
            using var host = TestHost.Create();
            var operations = host.ModeOperations;
            var pulse = host.Session.GetPulseSignalConfiguration();

            // Enabling the default measurement must show up as 1 in the driver's
            // MeasurementEnabled attribute.
            Assert.Equal(0, operations.EnableDefaultMeasurement());
            pulse.GetAttributeInt(string.Empty, (int)RFmxPulseMXPropertyId.MeasurementEnabled, out var enabled);
            Assert.Equal(1, enabled);
            // The selected port only shows up in GetSelectedPorts after a run.
            Assert.Null(host.Apply("SelectedPort=if1"));
            host.Run();
            operations.GetSelectedPorts(out var ports);
            Assert.Equal("if1", ports);
            Assert.Equal(0, operations.AbortMeasurements(string.Empty));
            operations.SendSoftwareEdgeTrigger();
            Assert.Equal(0, operations.ConfigureFrequencyStartStop(string.Empty, 1, 2));
            Assert.Equal(0, operations.ImportGenerationConfiguration("none"));
            Assert.False(operations.CachedResultAvailable);

            // After the attribute is set to -3, a reset through the "signal::" selector brings it
            // back to -20.
            pulse.SetAttributeDouble(string.Empty, 12587011, -3);
            Assert.Equal(0, operations.ResetAttribute("signal::", 12587011));
            pulse.GetAttributeDouble(string.Empty, 12587011, out var threshold);
            Assert.Equal(-20, threshold);

            // A second Dispose must not throw.
            operations.Dispose();
            operations.Dispose();
        }

        [Fact]
        public void InitializeForMonitorModeTakesTheSignalAndResultItIsGiven()
        {
            using var host = TestHost.Create();
            var operations = new ModeOperations(host.ModeFactory.LimitedConfigurationChangeAttributeInfo);

            // Monitor mode takes its signal and result names from the arguments instead of
            // choosing them itself.
            operations.InitializeForMonitorMode("Monitor", new Result("Watch", ResultType.Named), host.Session);
            operations.EnableDefaultMeasurement();
            operations.Initiate();

            Assert.Equal(("Monitor", "Watch"), (operations.ActiveSignalName, operations.CurrentResultName));
            Assert.Equal(new[] { "Watch" }, operations.GetAllResults().Select(result => result.ResultName));
            // Asking twice for the same signal name returns the same configuration object.
            Assert.Same(host.Session.GetPulseSignalConfiguration("Monitor"), host.Session.GetPulseSignalConfiguration("Monitor"));
        }

        [Fact]
        public void ChangeSignalConfigurationNameTakesTheActiveResultOfAWarmStartedSignalOnly()
        {
            using var host = TestHost.Create();
            var measuring = NewOperations(host, "A");
            // Results are initiated in the order empty, R2, R1, so R1 is the last one initiated on
            // signal A.
            foreach (var resultName in new[] { string.Empty, "R2", "R1" })
            {
                measuring.ChangeResult(new Result(resultName, ResultType.Named));
                measuring.Initiate();
            }

            // A new instance on signal A adopts R1 as its current result. It lists R1 as Named,
            // and R2 and the unnamed result as Temporary. The unnamed result appears under the
            // name "Result" with the display name "**Result".
            var operations = NewOperations(host, "A");
            Assert.Equal("R1", operations.CurrentResultName);
            Assert.Equal(
                new[] { ("R1", "R1", ResultType.Named), ("R2", "R2", ResultType.Temporary), ("Result", "**Result", ResultType.Temporary) },
                operations.GetAllResults().Select(result => (result.ResultName, result.DisplayName, result.ResultType)));

            // A signal nobody has initiated comes with only the unnamed result.
            operations.ChangeSignalConfigurationName("Fresh", host.Session);
            Assert.Equal(("Fresh", string.Empty), (operations.ActiveSignalName, operations.CurrentResultName));
            Assert.Equal(new[] { string.Empty }, operations.GetAllResults().Select(result => result.ResultName));

            // The empty signal name maps to the default signal configuration.
            operations.ChangeSignalConfigurationName(string.Empty, host.Session);
            Assert.Same(host.Session.GetPulseSignalConfiguration(), host.Session.GetPulseSignalConfiguration(string.Empty));
            Assert.Equal(string.Empty, operations.CurrentResultName);
        }

        [Fact]
        public void GetAllResultsPutsTheUnnamedActiveResultFirst()
        {
            using var host = TestHost.Create();
            var operations = NewOperations(host, "B");
            operations.ChangeResult(new Result("Named", ResultType.Named));
            operations.Initiate();
            operations.ChangeResult(new Result(string.Empty, ResultType.Named));
            operations.Initiate();

            // When the unnamed result was initiated last, a fresh instance lists it first, as
            // Named. The other results follow as Temporary.
            var results = NewOperations(host, "B").GetAllResults().ToList();

            Assert.Equal(new[] { (string.Empty, ResultType.Named), ("Named", ResultType.Temporary), ("Result", ResultType.Temporary) }, results.Select(result => (result.ResultName, result.ResultType)));
        }

        [Fact]
        public void SelectorStringsAreBuiltFromTheActiveNamesAndUnknownSpecifiersAreLogged()
        {
            using var host = TestHost.Create();
            var operations = NewOperations(host, "S");
            operations.ChangeResult(new Result("R", ResultType.Named));

            // The same signal and result names yield "signal::", "signal::/result::" or "result::"
            // forms, depending on which specifiers are asked for.
            Assert.Equal(0, operations.GetSelectorString(_signal, out var signalOnly));
            operations.GetSelectorString(_signalAndResult, out var signalAndResult);
            operations.GetSelectorString(new Dictionary<string, int> { { "PulseResult", 0 } }, out var resultOnly);
            Assert.Equal(("signal::S", "signal::S/result::R", "result::R"), (signalOnly, signalAndResult, resultOnly));

            var builder = new NationalInstruments.InstrumentFramework.RFmx.RFSigAn.SelectorStringActionBuilder();
            // The action appends only "port::if0", so the slash before it does not come from the
            // action.
            builder.ModeSelectorStringAppendActions.Add((IModeOperations mode, IDictionary<string, int> specifiers, ref string selector) => selector += "port::if0");
            operations.GetSelectorString(_signal, out var appended, builder);
            Assert.Equal("signal::S/port::if0", appended);

            var log = new StringWriter();
            // Log output goes to a StringWriter so the message can be checked. The unknown
            // "Carrier" specifier is left out of the string and logged, while the known one is not
            // logged.
            Log.Writer = log;
            operations.GetSelectorString(new Dictionary<string, int> { { "PulseSignal", 0 }, { "Carrier", 2 } }, out var withUnknown);
            Assert.Equal("signal::S", withUnknown);
            Assert.Contains("Could not find prefix for the specifier: '[Carrier, 2]'.", log.ToString());
            Assert.DoesNotContain("PulseSignal", log.ToString());
        }

        [Fact]
        public void SnapshotResultsAreSelectedByTheirSnapshotName()
        {
            using var host = TestHost.Create();
            var operations = NewOperations(host, "S");
            // For a snapshot result, selector strings use the snapshot name "Snap" instead of the
            // result name "R".
            operations.ChangeResult(new Result("R", ResultType.Snapshot) { SnapshotResultName = "Snap" });

            operations.GetSelectorString(_signalAndResult, out var withResult);
            var signalOnly = "signal::S";
            // Appending the snapshot result only happens when no result part is present yet. A
            // string that already has one is left unchanged, and a named result leaves the string
            // alone.
            operations.GetSnapshotStringSpecifiers(_signal, ref signalOnly);
            var alreadyWithResult = "signal::S/result::R";
            operations.GetSnapshotStringSpecifiers(_signalAndResult, ref alreadyWithResult);

            Assert.Equal(("signal::S/result::Snap", "signal::S/result::Snap", "signal::S/result::R"), (withResult, signalOnly, alreadyWithResult));
            operations.ChangeResult(new Result("R", ResultType.Named));
            var named = "signal::S";
            operations.GetSnapshotStringSpecifiers(_signal, ref named);
            Assert.Equal("signal::S", named);
        }

        [Fact]
        public void AnalyzeIQWaveformMeasuresTheRecordHandedInWithoutAcquiring()
        {
            // The host's own input has one 0.1 V pulse, but the record handed in has five 0.2 V
            // pulses, 30 samples wide. The count of 5 and the mean width of 3e-6 s (30 × 1e-7)
            // show that the record was measured. The IQ trace length matches the record's 1350
            // samples.
            using var host = TestHost.Create(0.1);
            var record = TestHost.Pulses(new[] { 0.2, 0.2, 0.2, 0.2, 0.2 }, width: 30);

            Assert.Equal(0, host.Run(record));
            host.QueryResults();

            Assert.Equal(5L, host.Value<long>("Pulse_Results_PulseCount"));
            Assert.Equal(3e-6, host.Value<double>("Pulse_Results_Time_PulseWidth_Mean"), 7);
            var trace = host.Measurement.Traces.Single(candidate => candidate.Name == "IQ vs. Time Trace");
            trace.Fetch(host.DriverOperations);
            Assert.Equal(record.SampleCount, ((IEnumerable<NationalInstruments.InstrumentFramework.RFSigAn.GenericWaveform<ComplexSingle>>)trace.Data).Single().Data.Length);
        }

        [Fact]
        public void AnalyzeSpectrumWaveformIsRefusedWithTheFrameworkMessage()
        {
            using var host = TestHost.Create();

            // Assert.Throws requires the exact type Exception, not a subclass, with the
            // framework's spectrum message.
            var exception = Assert.Throws<Exception>(() => host.ModeOperations.AnalyzeSpectrumWaveform(new Spectrum<float>(new float[8], 0, 1e3)));

            Assert.Equal(NationalInstruments.InstrumentFramework.RFSigAn.Resources.Strings.SpectrumDataNotSupported, exception.Message);
        }

        /// <summary>
        /// Each helper instance is initialized on the given signal of the host's session and has
        /// its default measurement enabled before use.
        /// </summary>
        private static ModeOperations NewOperations(Examples.RFmxPulse.PulseHost host, string signalName)
        {
            var operations = new ModeOperations(host.ModeFactory.LimitedConfigurationChangeAttributeInfo);
            operations.Initialize(signalName, host.Session);
            operations.EnableDefaultMeasurement();
            return operations;
        }
    }
}
