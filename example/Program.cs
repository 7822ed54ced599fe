/*
 * Reads an IQ record and builds a PulseHost around it. Applies any Tag=value settings and can
 * press auto-level. It then prints the mode description, both settings panels, a run's status, the
 * result tables, the traces and a pulse-index attribute. Every step reads the host's Attributes
 * dictionary, which holds mode, measurement and result attributes by tag, so settings applied
 * early show in the panels and in what Run commits. Order matters: settings and auto-level come
 * before Run, and results are queried after Run and before the tables are printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.RFmx.Mode;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;

namespace NationalInstruments.InstrumentFramework.Examples.RFmxPulse
{
    /// <summary>
    /// Usage: IQFILE [Tag=value ...] [--analyze] [--autolevel]
    /// Loads the Pulse plug-in as the host does, prints its mode, settings panels, results and traces for the IQ record at the input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments there is no IQ file to read; exit code 2 marks a usage error,
            // distinct from 1 for a missing mode.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: IQFILE [Tag=value ...] [--analyze] [--autolevel]");
                return 2;
            }

            // The record is read first because the host connects it as the instrument input; the
            // same record is handed to Run when --analyze is given.
            var record = PulseHost.ReadIQFile(args[0]);
            // The using declaration disposes the host on every return below, including the early
            // return for a missing mode, where Dispose skips the null operations and session.
            using var host = new PulseHost(record);
            // The host stops composing when no exported factory has a Pulse measurement, for
            // example when a feature toggle filters the part out, so its other members stay null.
            if (host.ModeFactory == null)
            {
                Console.WriteLine("No Pulse mode: its feature toggle is off.");
                return 1;
            }

            PrintMode(host);
            // Arguments after the file that start with "--" are flags, skipped here and tested
            // with Contains below, so they may appear anywhere. Apply returns null on success,
            // printed as "kept"; an unknown tag or a rejected value prints the refusal text.
            foreach (var setting in args.Skip(1).Where(arg => !arg.StartsWith("--", StringComparison.Ordinal)))
            {
                Console.WriteLine($"set {setting}: {host.Apply(setting) ?? "kept"}");
            }

            // Auto-level is pressed after the settings; the reference level it produces is
            // committed by Run.
            if (args.Contains("--autolevel"))
            {
                host.PressAutoLevel();
            }

            // Both panels are printed before Run, so they show the values as set, not as
            // committed.
            PrintModePanel(host);
            PrintMeasurementPanel(host);

            // With --analyze the file's record is analysed directly; otherwise Run commits,
            // initiates and waits for an acquisition from the connected input.
            var status = host.Run(args.Contains("--analyze") ? record : null);
            // ReferenceLevel was queried inside Run after the commit, so this shows the value the
            // driver holds.
            Console.WriteLine($"\n== Run: status {status}, reference level {Show(host.Attributes["ReferenceLevel"])}, done {host.ModeOperations.IsMeasurementDone()}");
            Console.WriteLine("Results: " + string.Join(", ", host.ModeOperations.GetAllResults().Select(result => $"'{result.DisplayName}' {result.ResultType}")));

            // Results are queried once here so the tables below print the values of this run.
            host.QueryResults();
            PrintResultTables(host);
            PrintTraces(host);

            // This attribute is built on the pulse count result, so it is created after
            // QueryResults. Its Context is set to the host's dictionary before Query, as the host
            // does for mode attributes.
            var pulseIndex = NationalInstruments.InstrumentFramework.RFmx.Pulse.AttributeFactory.CreatePulseIndexAttribute("PulseIndex", host.Attributes["Pulse_Results_PulseCount"]);
            pulseIndex.Context = host.Attributes;
            pulseIndex.Query(host.DriverOperations);
            Console.WriteLine($"\n== Pulse index attribute: {Show(pulseIndex)}");
            return 0;
        }

        /// <summary>
        /// Prints what the factory declares: supported measurements, the enabled-attribute id for
        /// each measurement name, the three host-owned attributes with their ids and repeated
        /// capability, and tag lists computed from the host's attributes.
        /// </summary>
        private static void PrintMode(PulseHost host)
        {
            var factory = host.ModeFactory;
            Console.WriteLine("== Pulse mode");
            Console.WriteLine("Measurements: " + string.Join(", ", factory.GetSupportedMeasurements()));
            Console.WriteLine("Enabled attribute ids: " + string.Join(", ", factory.MeasurementEnabledAttributeIdentifiersByName.Select(pair => $"{pair.Key}={pair.Value}")));
            foreach (var info in new[] { factory.SelectedPortAttributeInfo, factory.DeembeddingFilePathAttributeInfo, factory.LimitedConfigurationChangeAttributeInfo })
            {
                Console.WriteLine($"Host attribute {info.Tag}: id {info.AttributeId}, {info.RepeatedCapability}");
            }

            // This host builds no repeated attribute collections, so an empty dictionary is
            // passed.
            Console.WriteLine("Override driver default: " + string.Join(", ", factory.GetAttributesThatOverrideDriverDefault(host.Attributes, new Dictionary<string, IRepeatedAttributesCollection>()).Select(attribute => attribute.Tag)));
            // Every host attribute is offered as a candidate, and the factory picks the ones to
            // query in an errored state.
            Console.WriteLine("Queried in errored state: " + string.Join(", ", factory.GetAttributesThatNeedToBeQueriedInErroredState(host.Attributes, host.Attributes.Values).Select(attribute => attribute.Tag)));
            // Tags from the mode and from its one measurement are concatenated without removing
            // duplicates.
            Console.WriteLine("Data capture tags: " + string.Join(", ", factory.GetDataCaptureConfigurationAttributesTag().Concat(host.Measurement.GetDataCaptureConfigurationAttributesTag())));
            Console.WriteLine($"Measurement {host.Measurement.Name} ({host.Measurement.ShortName}), enabled by {host.Measurement.MeasurementEnabledAttribute.Tag}");
        }

        private static void PrintModePanel(PulseHost host)
        {
            // The cast requires the panel to support multiple measurements; any other panel throws
            // InvalidCastException.
            var panel = (IModeSettingsPanelMultipleMeasurements)host.ModeFactory.CreateSettingsPanel();
            var builder = new SettingsPanelBuilder();
            var collections = new Dictionary<string, IRepeatedAttributesCollection>();
            Console.WriteLine($"\n== {panel.ModeName} mode settings panel\n-- Tier 1: personality");
            Print(panel.CreatePersonalityTier1ViewModelAttributes(builder, host.Attributes), 1);
            // The callback only prints the trigger type and force-trigger availability and returns
            // null; the builder's Items are printed afterwards as this section.
            panel.CreateTriggerSection(builder, builder, host.Attributes, (type, force) =>
            {
                Console.WriteLine($"-- Tier 1: trigger ({type.FormattedValue}, force trigger {(force.Available ? "available" : "unavailable")})");
                return null;
            });
            Print(builder.Items, 1);
            // Each call returns a delegate that is invoked at once with (), so each Tier-2 list is
            // built here.
            Print("Frequency", panel.CreateFrequencyTier2ViewModelAttributeListCreatorDelegate(builder, host.Attributes, collections)());
            Print("Amplitude", panel.CreateAmplitudeTier2ViewModelAttributeListCreatorDelegate(builder, host.Attributes, collections)());
            Print("Bandwidth", panel.CreateBandwidthTier2ViewModelAttributeListCreatorDelegate(builder, host.Attributes, collections)());
            Print("Trigger", panel.CreateTriggerTier2ViewModelAttributeListCreatorDelegate(builder, host.Attributes)());
            foreach (var item in panel.CreateAdditionalModeTierTwoListItems(builder, host.Attributes, collections))
            {
                Print($"{item.Label} [{item.Identifier}]", item.CreateViewModelAttributes());
            }
        }

        private static void PrintMeasurementPanel(PulseHost host)
        {
            var panel = (IMeasurementSettingsPanelMultipleMeasurements)host.Measurement.SettingsPanel;
            var builder = new SettingsPanelBuilder();
            var collections = new Dictionary<string, IRepeatedAttributesCollection>();
            Console.WriteLine($"\n== {host.Measurement.Name} measurement settings panel\n-- Tier 1");
            Print(panel.CreateTier1ViewModelAttributes(builder, host.Attributes, collections), 1);
            foreach (var item in panel.CreateTierTwoListItems(builder, host.Attributes, collections))
            {
                Print($"{item.Label} [{item.Identifier}]", item.CreateViewModelAttributes());
            }
        }

        /// <summary>
        /// Prints each table through its formatter. When a group has no subgroups, each tag in it
        /// is printed on its own line. Otherwise each subgroup gets one line of display name, value
        /// and unit. ToDictionary throws on a duplicate result tag, and results[tag] throws
        /// KeyNotFoundException for a tag that is not a result.
        /// </summary>
        private static void PrintResultTables(PulseHost host)
        {
            var results = host.Measurement.Results.ToDictionary(result => result.Tag);
            foreach (var table in host.Measurement.ResultsTablesGroupings)
            {
                Console.WriteLine($"\n== {table.Name} ({table.Results.Count()} results)");
                foreach (var group in table.Formatter.GetResultGroupings())
                {
                    // An empty group key is shown as "(ungrouped)".
                    Console.WriteLine($"-- {(group.Key.Length == 0 ? "(ungrouped)" : group.Key)}");
                    var subgroups = table.Formatter.GetSubgroups(group.Key).ToList();
                    if (subgroups.Count == 0)
                    {
                        group.Value.ForEach(tag => Console.WriteLine($"  {Show(results[tag])}"));
                    }

                    foreach (var subgroup in subgroups)
                    {
                        // Only pairs whose identifier is in this group's tag list are kept, so a
                        // subgroup line is limited to the current group.
                        var pairs = table.Formatter.GetAttributeIdentifierAndDisplayNamePairsForSubGroup(subgroup).Where(pair => group.Value.Contains(pair.attributeIdentifier));
                        // TrimEnd drops the trailing space when UnitText returns an empty string.
                        Console.WriteLine($"  {subgroup}: " + string.Join("; ", pairs.Select(pair => $"{pair.displayName} {results[pair.attributeIdentifier].FormattedValue} {UnitText(results[pair.attributeIdentifier].Units)}".TrimEnd())));
                    }
                }
            }
        }

        /// <summary>
        /// Unavailable traces are listed but not fetched; the others are fetched through the driver
        /// operations, and Describe summarises their data.
        /// </summary>
        private static void PrintTraces(PulseHost host)
        {
            var visible = host.Measurement.DefaultVisibleTraces.ToList();
            Console.WriteLine($"\n== Traces ({host.Measurement.Traces.Count()}), visible by default: {string.Join(", ", visible.Select(trace => trace.Name))}");
            foreach (var trace in host.Measurement.Traces)
            {
                if (!trace.Available)
                {
                    Console.WriteLine($"  {trace.Name}: unavailable");
                    continue;
                }

                var status = trace.Fetch(host.DriverOperations);
                Console.WriteLine($"  {trace.Name} [{trace.ConfigurationKey}] status {status}: {Describe(trace.Data)}");
            }
        }

        /// <summary>
        /// Handles a single float waveform, an array of them described one by one, point waveforms
        /// printed in full, and complex IQ waveforms summarised by magnitude. The IQ sample
        /// interval comes from the PrecisionWaveformTiming extended property. Anything else,
        /// including null, is "no data".
        /// </summary>
        private static string Describe(object data) => data switch
        {
            AnalogWaveform<float> waveform => $"'{waveform.ChannelName}' {Summary(waveform.GetRawData().Select(value => (double)value))}, dt {waveform.PrecisionTiming.SampleInterval:G4} s",
            AnalogWaveform<float>[] waveforms => string.Join("; ", waveforms.Select(Describe)),
            IEnumerable<PointWaveform> points => string.Join("; ", points.Select(waveform => $"'{waveform.Name}' {waveform.Points.Length} points {string.Join(" ", waveform.Points.Select(point => $"({point.X:G4}, {point.Y:G4})"))}")),
            IEnumerable<GenericWaveform<ComplexSingle>> iq => string.Join("; ", iq.Select(waveform => $"'{waveform.Name}' {Summary(waveform.Data.Select(sample => (double)sample.Magnitude))} (|IQ|), dt {((PrecisionWaveformTiming)waveform.ExtendedProperties["PrecisionWaveformTiming"]).SampleInterval:G4} s")),
            _ => "no data",
        };

        /// <summary>
        /// Values 1, 3, 2 give "3 points, first 1, last 2, range 1 to 3"; an empty list returns
        /// early because Min and Max throw on an empty sequence.
        /// </summary>
        private static string Summary(IEnumerable<double> values)
        {
            var list = values.ToList();
            return list.Count == 0 ? "0 points" : $"{list.Count} points, first {list[0]:G4}, last {list[^1]:G4}, range {list.Min():G4} to {list.Max():G4}";
        }

        private static void Print(string tier2Label, IEnumerable<IViewModelAttribute> items)
        {
            Console.WriteLine($"-- Tier 2: {tier2Label}");
            Print(items, 1);
        }

        /// <summary>
        /// An item with an attribute prints as one line. An item with a non-empty label is a
        /// heading, and its children print one level deeper. Otherwise the children form a row,
        /// with cells joined by " | " and "-" for a cell with no attribute. Indent is two spaces
        /// per depth, so depth 2 gives four.
        /// </summary>
        private static void Print(IEnumerable<IViewModelAttribute> items, int depth)
        {
            var indent = new string(' ', 2 * depth);
            foreach (var item in items)
            {
                if (item.Attribute != null)
                {
                    Console.WriteLine(indent + Show(item.Attribute));
                }
                else if (item.Label.Length > 0)
                {
                    Console.WriteLine($"{indent}[{item.Label}]");
                    Print(item.Children, depth + 1);
                }
                else
                {
                    Console.WriteLine(indent + string.Join(" | ", item.Children.Select(cell => cell.Attribute == null ? "-" : Show(cell.Attribute))));
                }
            }
        }

        /// <summary>
        /// A name N with value 5 in Hertz gives "N = 5 Hz"; with no unit symbol the trailing space
        /// is trimmed, and " (unavailable)" is appended when the attribute is unavailable.
        /// </summary>
        private static string Show(IDriverAttribute attribute)
        {
            return $"{attribute.Name} = {attribute.FormattedValue} {UnitText(attribute.Units)}".TrimEnd() + (attribute.Available ? string.Empty : " (unavailable)");
        }

        /// <summary>
        /// Units not listed here print nothing, so Show and the tables drop the unit; Decibel and
        /// Decibels both print as dB.
        /// </summary>
        private static string UnitText(Units units) => units switch
        {
            Units.Hertz => "Hz",
            Units.Seconds => "s",
            Units.Dbm => "dBm",
            Units.Decibel or Units.Decibels => "dB",
            Units.DecibelReferenceOne => "dB1",
            Units.Degrees => "deg",
            Units.Volts => "V",
            Units.Watts => "W",
            Units.Percentage => "%",
            _ => string.Empty,
        };
    }
}
