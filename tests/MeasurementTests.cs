/*
 * Checks the pulse measurement as the host example exposes it: its attribute set and defaults,
 * range and availability rules, units that depend on other settings, the settings panel layout,
 * traces and their fetched data, the results tables, and the pulse index attribute. Each test
 * builds a host over synthetic rectangular pulses with TestHost.Create or TestHost.Measure. It
 * then changes settings with "Tag=Value" strings through Apply and reads values back through the
 * host's attribute dictionary. Apply is expected to return null when a setting is accepted and an
 * error message when it is rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using NationalInstruments.RFmx.PulseMX;
using Xunit;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Tests
{
    public class MeasurementTests
    {
        [Fact]
        public void PulseMeasurementIsCreatedWithItsAttributesDefaultsRangesAndRules()
        {
            // With no amplitudes, Create uses three pulses of 0.1 V, and nothing is run before the
            // assertions.
            using var host = TestHost.Create();
            var measurement = host.Measurement;

            Assert.Equal(("Pulse", "Pulse", true), (measurement.Name, measurement.ShortName, measurement.SupportsCompositeMeasurement));
            // Checks the enable attribute's tag, its driver attribute id and that the measurement
            // starts out enabled.
            Assert.Equal(("Pulse_MeasurementEnabled", 12587008, true), (measurement.MeasurementEnabledAttribute.Tag, measurement.MeasurementEnabledAttribute.AttributeId, (bool)measurement.MeasurementEnabledAttribute.Value));
            Assert.Equal(44, measurement.Attributes.Count());
            Assert.Empty(measurement.PrimaryResultsAttributes);
            // The list is compared in order, so changing the order of these four tags breaks this
            // assertion.
            Assert.Equal(new[] { "Pulse_DetectionThreshold", "Pulse_MeasurementPointReference", "Pulse_MeasurementPointOffset", "Pulse_Stability_FrequencyErrorCompensation" }, measurement.GetDataCaptureConfigurationAttributesTag());
            Assert.Equal((-20.0, 0L, 10L), (host.Value<double>("Pulse_DetectionThreshold"), host.Value<long>("Pulse_DetectionReference"), host.Value<long>("Pulse_Multiburst_Length")));

            // The multiburst length is only available while multiburst is enabled.
            Assert.False(host.Attributes["Pulse_Multiburst_Length"].Available);
            host.Apply("Pulse_Multiburst_Enabled=true");
            Assert.True(host.Attributes["Pulse_Multiburst_Length"].Available);
            // A rejected value comes back as a message. A length of 5 falls below the accepted
            // range of 10 to 10000, while 20 falls inside it and returns null.
            Assert.Contains("between 10 and 10000", host.Apply("Pulse_Multiburst_Length=5"));
            Assert.Null(host.Apply("Pulse_Multiburst_Length=20"));

            // The CW frequency offset becomes available once its automatic mode is turned off.
            // Switching the modulation type to Linear FM makes it unavailable again.
            Assert.False(host.Attributes["Pulse_FrequencyAndPhase_CWFrequencyOffset"].Available);
            host.Apply("Pulse_FrequencyAndPhase_CWFrequencyOffsetAuto=false");
            Assert.True(host.Attributes["Pulse_FrequencyAndPhase_CWFrequencyOffset"].Available);
            host.Apply("Pulse_FrequencyAndPhase_ModulationType=Linear FM");
            Assert.False(host.Attributes["Pulse_FrequencyAndPhase_CWFrequencyOffset"].Available);

            // Choosing the Edge reference makes the edge start available but leaves the length
            // unavailable.
            Assert.False(host.Attributes["Pulse_FrequencyAndPhaseDeviationRange_EdgeStart"].Available);
            host.Apply("Pulse_FrequencyAndPhaseDeviationRange_Reference=Edge");
            Assert.True(host.Attributes["Pulse_FrequencyAndPhaseDeviationRange_EdgeStart"].Available);
            Assert.False(host.Attributes["Pulse_FrequencyAndPhaseDeviationRange_Length"].Available);
        }

        [Fact]
        public void UnitsFollowTheAttributesTheyDependOn()
        {
            using var host = TestHost.Create();

            // The threshold is in dBm with the default reference and switches to watts under the
            // Absolute reference. Likewise, droop switches from percent to decibels when the
            // deviation unit is dB.
            Assert.Equal(Units.Dbm, host.Attributes["Pulse_DetectionThreshold"].Units);
            host.Apply("Pulse_DetectionReference=Absolute");
            Assert.Equal(Units.Watts, host.Attributes["Pulse_DetectionThreshold"].Units);
            Assert.Equal(Units.Percentage, host.Attributes["Pulse_Results_Level_Droop"].Units);
            host.Apply("Pulse_Metrics_AmplitudeDeviationUnit=dB");
            Assert.Equal(Units.Decibels, host.Attributes["Pulse_Results_Level_Droop"].Units);
        }

        [Fact]
        public void MeasurementSettingsPanelHasFourTierOneRowsAndTheTierTwoGroups()
        {
            using var host = TestHost.Create();
            var panel = (IMeasurementSettingsPanelMultipleMeasurements)host.Measurement.SettingsPanel;
            var builder = new SettingsPanelBuilder();
            var collections = new Dictionary<string, IRepeatedAttributesCollection>();

            // Tier one has four rows. The first row groups the detection reference and the
            // detection threshold.
            var rows = panel.CreateTier1ViewModelAttributes(builder, host.Attributes, collections).ToList();
            Assert.Equal(4, rows.Count);
            Assert.Equal(new[] { "Pulse_DetectionReference", "Pulse_DetectionThreshold" }, rows[0].Children.Tags());
            var item = Assert.Single(panel.CreateTierTwoListItems(builder, host.Attributes, collections));
            Assert.Equal(("Pulse", "Pulse"), (item.Label, item.Identifier));
            var items = item.CreateViewModelAttributes().ToList();
            // The single tier-two item holds 5 attributes at its top level and nine groups, in the
            // order listed. Flattened through TestHost.Tags, it yields 42 tags in all.
            Assert.Equal(5, items.Count(viewModel => viewModel.Attribute != null));
            Assert.Equal(
                new[] { "Multiburst", "Detection", "Level", "Measurement Point", "Multiple Measurement Points", "Frequency And Phase", "Stability", "Time Sidelobe", "Advanced" },
                items.Where(viewModel => viewModel.Attribute == null).Select(group => group.Label));
            Assert.Equal(42, items.Tags().Length);
        }

        [Fact]
        public void TracesAreAvailableByTheirRulesAndFetchDataComputedFromTheInput()
        {
            // Three 0.1 V pulses of 250 samples each, plus 100 floor samples, give an 850-sample
            // record at 10 MS/s.
            using var host = TestHost.Measure(new[] { 0.1, 0.1, 0.1 });
            var traces = host.Measurement.Traces.ToList();

            Assert.Equal(13, traces.Count);
            // Of the 13 traces, these eight are available by default, in this order, and only the
            // first of them is visible by default.
            Assert.Equal(new[] { "Pulse Stability Trace", "Pulse to Pulse Stability", "Amplitude Trace", "Frequency Trace", "Phase Wrapped Trace", "IQ vs. Time Trace", "I vs. Time Trace", "Q vs. Time Trace" }, traces.Where(trace => trace.Available).Select(trace => trace.Name));
            Assert.Equal("Pulse Stability Trace", Assert.Single(host.Measurement.DefaultVisibleTraces).Name);
            // No data attribute of any trace may appear among the host's attributes.
            Assert.DoesNotContain(traces.SelectMany(trace => trace.DataAttributes).Select(attribute => attribute.Tag), host.Attributes.ContainsKey);
            foreach (var trace in traces.Where(trace => trace.Available))
            {
                // Each available trace must fetch with status 0 and then hold data.
                Assert.Equal(0, trace.Fetch(host.DriverOperations));
                Assert.NotNull(trace.Data);
            }

            var amplitude = (AnalogWaveform<float>)traces.Single(trace => trace.Name == "Amplitude Trace").Data;
            Assert.Equal("Amplitude Trace", amplitude.ChannelName);
            // The peak in dBm for 0.1 V across 50 ohms: 0.1² / 50 = 2e-4 W, which is 0.2 mW, and
            // 10·log10(0.2) ≈ -6.99. The comparison is to two decimal places.
            Assert.Equal(10 * Math.Log10(0.01 / 50 * 1000), amplitude.GetRawData().Max(), 2);
            var iq = Assert.Single((IEnumerable<GenericWaveform<ComplexSingle>>)traces.Single(trace => trace.Name == "IQ vs. Time Trace").Data);
            // 850 is 3 × 250 + 100, the length of the input record. The sample interval is 1 /
            // 10e6 = 1e-7 s.
            Assert.Equal(850, iq.Data.Length);
            Assert.Equal(1e-7, ((PrecisionWaveformTiming)iq.ExtendedProperties["PrecisionWaveformTiming"]).SampleInterval, 12);

            // The traces list was taken before these changes, so availability is re-evaluated on
            // the same trace objects. Multiburst makes the first trace unavailable and the burst
            // stability trace available, and time sidelobe enables its own trace.
            host.Apply("Pulse_Multiburst_Enabled=true");
            host.Apply("Pulse_TimeSidelobe_Enabled=true");
            Assert.False(traces[0].Available);
            Assert.True(traces.Single(trace => trace.Name == "Burst Selected Position Stability").Available);
            Assert.True(traces.Single(trace => trace.Name == "Time Sidelobe Trace").Available);
            // Turning all traces off makes every one of the 13 unavailable.
            host.Apply("Pulse_AllTracesEnabled=false");
            Assert.DoesNotContain(traces, trace => trace.Available);
        }

        [Fact]
        public void PulseToPulseStabilityPairsEachPulseIndexWithItsValue()
        {
            using var host = TestHost.Measure(new[] { 0.1, 0.12, 0.1, 0.08 });
            var trace = host.Measurement.Traces.Single(candidate => candidate.Name == "Pulse to Pulse Stability");
            trace.Fetch(host.DriverOperations);
            int[] index = null;
            double[] amplitude = null, phase = null, total = null;
            // The same trace is fetched straight from the driver's pulse results, so the plug-in's
            // waveforms can be compared value for value.
            host.Session.GetPulseSignalConfiguration().Pulse.Results.FetchPulseToPulseStabilityTrace(string.Empty, 10, ref index, ref amplitude, ref phase, ref total);

            var waveforms = ((IEnumerable<PointWaveform>)trace.Data).ToList();
            Assert.Equal(new[] { "Amplitude Stability", "Phase Stability", "Total Stability" }, waveforms.Select(waveform => waveform.Name));
            // The X values are the pulse indexes converted to double. The Y values of the first
            // and third waveforms are the amplitude and total stability arrays.
            Assert.Equal(index.Select(value => (double)value), waveforms[0].Points.Select(point => point.X));
            Assert.Equal(amplitude, waveforms[0].Points.Select(point => point.Y));
            Assert.Equal(total, waveforms[2].Points.Select(point => point.Y));
        }

        [Fact]
        public void ResultTablesSplitPerPulseArraysFromTheSummaryAndReadValuesFromTheDriver()
        {
            using var host = TestHost.Measure(new[] { 0.1, 0.1, 0.1 });
            var tables = host.Measurement.ResultsTablesGroupings.ToList();

            Assert.Equal(new[] { "Per Pulse Results", "Results Summary" }, tables.Select(table => table.Name));
            // The per-pulse table holds 38 double-array results shown in the array data grid. Its
            // only group, with the empty key, holds exactly those tags, compared after sorting.
            Assert.Equal(38, tables[0].Results.Count());
            Assert.All(tables[0].Results, result => Assert.IsAssignableFrom<IArrayAttribute<double>>(result));
            Assert.True(tables[0].Formatter.UsePerformantDataGridForArrayResults);
            Assert.Equal(tables[0].Results.Select(result => result.Tag).OrderBy(tag => tag), tables[0].Formatter.GetResultGroupings()[string.Empty].OrderBy(tag => tag));
            Assert.Equal(140, tables[1].Results.Count());

            var summary = tables[1].Formatter;
            var groups = summary.GetResultGroupings();
            // The summary's 140 results are spread over these eight groups in this order. Sorting
            // both sides makes the check hold only if each tag appears in exactly one group.
            Assert.Equal(new[] { string.Empty, "Level", "Time", "Frequency and Phase", "FM Chirp", "Average Stability", "Stability", "Time Sidelobe" }, groups.Keys);
            Assert.Equal(tables[1].Results.Select(result => result.Tag).OrderBy(tag => tag), groups.Values.SelectMany(tags => tags).OrderBy(tag => tag));
            // Time has four statistic subgroups and Average Stability has none. A statistic that
            // no result uses, such as Median, yields no pairs.
            Assert.Equal(new[] { "Mean", "Minimum", "Maximum", "Standard Deviation" }, summary.GetSubgroups("Time"));
            Assert.Empty(summary.GetSubgroups("Average Stability"));
            Assert.Contains(("Pulse_Results_Time_PulseWidth_Maximum", "Pulse Width"), summary.GetAttributeIdentifierAndDisplayNamePairsForSubGroup("Maximum"));
            Assert.Empty(summary.GetAttributeIdentifierAndDisplayNamePairsForSubGroup("Median"));
            foreach (var subgroup in summary.GetSubgroups("Level"))
            {
                // Every Level subgroup covers the same 8 level results.
                Assert.Equal(8, summary.GetAttributeIdentifierAndDisplayNamePairsForSubGroup(subgroup).Count(pair => groups["Level"].Contains(pair.attributeIdentifier)));
            }

            // Three pulses give position indexes 0, 1 and 2. The mean width of 5e-6 s is 50
            // samples × 1e-7 s, and the repetition interval of 25e-6 s is the 250-sample period.
            Assert.Equal(3L, host.Value<long>("Pulse_Results_PulseCount"));
            Assert.Equal(new[] { 0.0, 1, 2 }, host.Value<double[]>("Pulse_Results_PulsePositionIndex"));
            Assert.Equal(5e-6, host.Value<double>("Pulse_Results_Time_PulseWidth_Mean"), 7);
            Assert.Equal(25e-6, host.Value<double>("Pulse_Results_Time_PulseRepetitionInterval_Maximum"), 7);
        }

        [Fact]
        public void PulseIndexAttributeCountsFromThePulseCountItWasGivenWhileMetricsAndStabilityAreOn()
        {
            using var host = TestHost.Measure(new[] { 0.1, 0.1, 0.1, 0.1, 0.1 });
            // The pulse index attribute is built from the pulse count attribute, and it needs the
            // host's attributes as its context before it is queried.
            var pulseIndex = AttributeFactory.CreatePulseIndexAttribute("PulseIndex", host.Attributes["Pulse_Results_PulseCount"]);
            pulseIndex.Context = host.Attributes;

            pulseIndex.Query(host.DriverOperations);

            // Five pulses give indexes 0 to 4.
            Assert.Equal(new[] { 0.0, 1, 2, 3, 4 }, ((IArrayAttribute<double>)pulseIndex).CurrentValue);
            Assert.Equal("Pulse {0}", pulseIndex.Name);
            Assert.True(pulseIndex.Available);
            // The index stays available only while stability is on.
            host.Apply("Pulse_Stability_Enabled=false");
            Assert.False(pulseIndex.Available);
            // Built over the top level mean instead of the pulse count, the unvalidated query
            // throws InvalidCastException.
            Assert.Throws<InvalidCastException>(() => AttributeFactory.CreatePulseIndexAttribute("PulseIndex", host.Attributes["Pulse_Results_Level_TopLevel_Mean"]).QueryUnvalidated(host.DriverOperations));
        }
    }
}
