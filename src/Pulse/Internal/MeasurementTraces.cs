/*
 * Builds the list of trace descriptors for the pulse measurement. Each descriptor pairs a driver
 * attribute, which fetches data through a StaticModeOperations delegate, with the axis, label and
 * plot settings passed to TraceFactory. CreateMeasurementTraces is the only public method; the
 * static helpers below it build the attributes and axis descriptions. Every attribute they create
 * uses Internal access, IfFetchChangesOrMeasurementReconfigures updates and the one shared static
 * selector dictionary. Each attribute's availability comes from a CompositeStateChecker that
 * combines the measurement/all-traces checker with per-trace checkers keyed to mode attribute
 * tags. The time sidelobe trace is added only when a feature toggle read during the call is on.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Resources;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using static NationalInstruments.InstrumentFramework.RFmx.RFSigAn.AttributeFactory;
using static NationalInstruments.InstrumentFramework.RFSigAn.AxisInformationFactory;
using static NationalInstruments.InstrumentFramework.RFmx.RFSigAn.AttributeUtility;
using static NationalInstruments.InstrumentFramework.RFSigAn.AxisValueFormatterFactory;
using AttributeTag = NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal.AttributeTag;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    /// <summary>
    /// Holds no instance state. Every member is static, so the class only houses
    /// CreateMeasurementTraces and the helpers it calls.
    /// </summary>
    internal sealed class MeasurementTraces
    {
        public static IEnumerable<ITrace> CreateMeasurementTraces(IEnumerable<IDriverAttribute> modeAttributes,
            IEnumerable<IRepeatedAttributesCollection> measurementResultCollections, IMarkerCollection modeMarkerCollection)
        {
            // State checker for disabling when it's unavailable.
            var rFmx240FeaturesAvailabilityStateChecker = new FeatureToggleBasedAvailabilityStateChecker("InstrumentFramework.RFSigAn.FeatureToggle.RFmx240Features");

            // This one shared instance gates the six stability traces and the time sidelobe trace.
            // It is keyed to the same two tags that CreateAttributesDeterminingTraceAvailability
            // looks up. The amplitude, frequency, phase wrapped and IQ attributes each build their
            // own checker with identical tags instead.
            var traceAvailabilityStateChecker = new MeasurementTraceStateChecker(_measurementEnabledTag, _measurementAllTracesEnabledTag);
            // Keyed to Pulse_Stability_Enabled with true. It is shared by all six stability
            // traces, pulse-to-pulse included, and none of the other traces use it.
            var pulseStabilityTraceCreationStateChecker = new AutoAttributeBasedVisibilityStateChecker(_measurementPulseStabilityEnabledTag, true);
            // Only the Pulse Stability trace consumes this mutable list. The multiburst checker is
            // appended before the CompositeStateChecker is built from the list, so the composite
            // receives all three checkers.
            var stabilityTraceAvailabilityCompositeStateChecker = new List<IStateChecker>() { traceAvailabilityStateChecker, pulseStabilityTraceCreationStateChecker };
            // Keyed to Pulse_Multiburst_Enabled with false. The Burst Selected Position trace
            // builds the same checker with true, so those two traces are tied to opposite values
            // of that attribute.
            var multiburstTraceCreationStateChecker = new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_Multiburst_Enabled.ToString(), false);
            // The list order becomes trace availability, pulse stability, then multiburst.
            stabilityTraceAvailabilityCompositeStateChecker.Add(multiburstTraceCreationStateChecker);
            // Only the time sidelobe trace consumes this checker, inside the feature-toggle branch
            // below. It is keyed to Pulse_TimeSidelobe_Enabled with true.
            var timeSideLobeAvailabilityStateChecker = new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_TimeSidelobe_Enabled.ToString(), true);

            // The five stability traces differ in checkers, fetch delegates, legends and plot
            // type. Pulse Stability and Burst Selected Position plot as XY; the other three plot
            // as Timing. Both intrapulse traces add the RFmx240 toggle checker on top of the
            // Pulse_MultipleMeasurementPoints_Enabled condition they share with Multiple
            // Measurement Points. Multiple Measurement Points alone replaces the shared dB
            // presenter with an SI formatter, while keeping the same -120.0 and 0 arguments.
            var measurementTraces = new List<ITrace>
            {
                // Pulse Stability Trace.
                TraceFactory.CreateAnalogWaveformArrayTrace(
                    CreateWaveformArrayAttributes(Strings.PulseStabilityTrace, AttributeTag.Pulse_Trace_Stability.ToString(),
                        new CompositeStateChecker(stabilityTraceAvailabilityCompositeStateChecker),
                        StaticModeOperations.FetchPulseStabilityTrace,
                        new List<string>() { Strings.AmplitudeStability, Strings.PhaseStability, Strings.TotalStability }),
                    CreateAttributesDeterminingTraceAvailability(modeAttributes),
                    Strings.PulseStabilityTrace,
                    ConfigurationLexicon.PulseStabilityTrace,
                    CreateStabilityTraceXAxisInfo(),
                    CreateStabilityTraceYAxisInfo(),
                    PlotType.XY),

                // Burst Selected Position Stability Trace.
                TraceFactory.CreateAnalogWaveformArrayTrace(
                    CreateWaveformArrayAttributes(Strings.BurstSelectedPositionStability, AttributeTag.Pulse_Trace_BurstSelectedPositionStability.ToString(),
                        new CompositeStateChecker(new IStateChecker[] { traceAvailabilityStateChecker, pulseStabilityTraceCreationStateChecker, new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_Multiburst_Enabled.ToString(), true) }),
                        StaticModeOperations.FetchBurstSelectedPositionStabilityTrace,
                        new List<string>() { Strings.AmplitudeStability, Strings.PhaseStability, Strings.TotalStability }),
                    CreateAttributesDeterminingTraceAvailability(modeAttributes),
                    Strings.BurstSelectedPositionStability,
                    ConfigurationLexicon.BurstSelectedPositionStabilityTrace,
                    CreateStabilityTraceXAxisInfo(),
                    CreateStabilityTraceYAxisInfo(),
                    PlotType.XY),

                // Multiple Measurement Points Stability Trace.
                TraceFactory.CreateAnalogWaveformArrayTrace(
                    CreateWaveformArrayAttributes(Strings.MultipleMeasurementPointsStability, AttributeTag.Pulse_Trace_MultipleMeasurementPointsStability.ToString(),
                        new CompositeStateChecker(new IStateChecker[] { traceAvailabilityStateChecker, pulseStabilityTraceCreationStateChecker, new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_MultipleMeasurementPoints_Enabled.ToString(), true) }),
                        StaticModeOperations.FetchMultiplMeasurementPointsStabilityTrace,
                        new List<string>() { Strings.AverageAmplitudeStability, Strings.AveragePhaseStability, Strings.AverageTotalStability }),
                    CreateAttributesDeterminingTraceAvailability(modeAttributes),
                    Strings.MultipleMeasurementPointsStability,
                    ConfigurationLexicon.MultipleMeasurementPointsStabilityTrace,
                    CreateStabilityTraceXAxisInfo(),
                    CreateYAxisInformation(NationalInstruments.InstrumentFramework.Resources.Strings.Db, AxisType.Linear, Units.Decibels, CreateSIValueFormatter(2, true), -120.0, 0),
                    PlotType.Timing),

                // Intrapulse Stability Trace.
                TraceFactory.CreateAnalogWaveformArrayTrace(
                    CreateWaveformArrayAttributes(Strings.IntrapulseStability, AttributeTag.Pulse_Trace_IntrapulseStability.ToString(),
                        new CompositeStateChecker(new IStateChecker[] { traceAvailabilityStateChecker, pulseStabilityTraceCreationStateChecker, rFmx240FeaturesAvailabilityStateChecker, new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_MultipleMeasurementPoints_Enabled.ToString(), true)}),
                        StaticModeOperations.FetchIntraPulseStabilityTrace,
                        new List<string>() { Strings.AmplitudeStability, Strings.PhaseStability, Strings.TotalStability }),
                    CreateAttributesDeterminingTraceAvailability(modeAttributes),
                    Strings.IntrapulseStability,
                    ConfigurationLexicon.IntrapulseStabilityTrace,
                    CreateStabilityTraceXAxisInfo(),
                    CreateStabilityTraceYAxisInfo(),
                    PlotType.Timing),

                // Burst Intrapulse Stability Trace.
                TraceFactory.CreateAnalogWaveformArrayTrace(
                    CreateWaveformArrayAttributes(Strings.BurstIntrapulseStability, AttributeTag.Pulse_Trace_BurstIntrapulseStability.ToString(),
                        new CompositeStateChecker(new IStateChecker[] { traceAvailabilityStateChecker, pulseStabilityTraceCreationStateChecker, rFmx240FeaturesAvailabilityStateChecker, new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_MultipleMeasurementPoints_Enabled.ToString(), true) }),
                        StaticModeOperations.FetchBurstIntraPulseStabilityTrace,
                        new List<string>() { Strings.AverageAmplitudeStability, Strings.AveragePhaseStability, Strings.AverageTotalStability }),
                    CreateAttributesDeterminingTraceAvailability(modeAttributes),
                    Strings.BurstIntrapulseStability,
                    ConfigurationLexicon.BurstIntrapulseStabilityTrace,
                    CreateStabilityTraceXAxisInfo(),
                    CreateStabilityTraceYAxisInfo(),
                    PlotType.Timing)
            };

            // Pulse To Pulse Stability Trace.
            measurementTraces.Add(TraceFactory.CreatePointWaveformArrayTrace(
                    CreatePulseToPulseStabilityTraceAttributes(Strings.PulseToPulseStability, AttributeTag.Pulse_Trace_PulseToPulseStabilityTrace.ToString(),
                        new CompositeStateChecker(new IStateChecker[] { traceAvailabilityStateChecker, pulseStabilityTraceCreationStateChecker }),
                        StaticModeOperations.FetchPulseToPulseStabilityTrace,
                        new string[] { Strings.AmplitudeStability, Strings.PhaseStability, Strings.TotalStability }),
                    CreateAttributesDeterminingTraceAvailability(modeAttributes),
                    Strings.PulseToPulseStability,
                    CreateXAxisInformation("Pulse Index", AxisType.Logarithmic, Units.None, new NationalInstruments.InstrumentFramework.RFSigAn.Converters.RealValueFormatter(1)),
                    CreateYAxisInformation(NationalInstruments.InstrumentFramework.Resources.Strings.Db, AxisType.Linear, Units.Decibels, CreateSIValueFormatter(2, true), -120.0, 0),
                    ConfigurationLexicon.PulseToPulseStabilityTrace
        ));

            //Amplitude Trace
            measurementTraces.Add(TraceFactory.CreatePulseAmplitudeTrace(
                    CreateAmplitudeTraceAttribute(),
                    modeAttributes.GetAttributeFromTag(AttributeTag.Pulse_ReferenceLevelInPowerUnit.ToString()),
                    CreateAttributesDeterminingTraceAvailability(modeAttributes),
                    false,
                    modeMarkerCollection,
                    -1L,
                    Strings.AmplitudeTraceLabel,
                    Strings.AmplitudeTraceLabel,
                    ConfigurationLexicon.AmplitudeTrace
                ));

            //Frequency Trace
            measurementTraces.Add(TraceFactory.CreateModAccTrace(
                CreateAnalogWaveformAttribute(
                    Strings.FrequencyTraceLabel,
                    AttributeTag.Pulse_Trace_Frequency.ToString(),
                    StaticModeOperations.FetchFrequencyTrace,
                    new CompositeStateChecker(new IStateChecker[] { new MeasurementTraceStateChecker(_measurementEnabledTag, _measurementAllTracesEnabledTag), new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_MetricsEnabled.ToString(), true) }),
                    Units.Hertz),
                CreateAttributesDeterminingTraceAvailability(modeAttributes),
                NationalInstruments.InstrumentFramework.RFSigAn.Resources.Strings.SecondsAxisLabel, // X axis label
                Strings.FrequencyTraceLabel,
                ConfigurationLexicon.FrequencyTrace,
                AxisType.Linear,
                CreateYAxisInformation(NationalInstruments.InstrumentFramework.Resources.Strings.Hz, AxisType.Linear, Units.Hertz, CreateSIValueFormatter(1, true), 0, 100),
                PlotType.XY));

            //Phase Wrapped Trace
            measurementTraces.Add(TraceFactory.CreateModAccTrace(
                CreateAnalogWaveformAttribute(
                    Strings.PhaseWrappedTraceLabel,
                    AttributeTag.Pulse_Trace_PhaseWrapped.ToString(),
                    StaticModeOperations.FetchPhaseWrappedTrace,
                    new CompositeStateChecker(new IStateChecker[] { new MeasurementTraceStateChecker(_measurementEnabledTag, _measurementAllTracesEnabledTag), new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_MetricsEnabled.ToString(), true) }),
                    Units.Degrees),
                CreateAttributesDeterminingTraceAvailability(modeAttributes),
                NationalInstruments.InstrumentFramework.RFSigAn.Resources.Strings.SecondsAxisLabel, // X axis label
                Strings.PhaseWrappedTraceLabel,
                ConfigurationLexicon.PhaseWrappedTrace,
                AxisType.Linear,
                PlotType.XY));

            //IQ vs Time trace
            measurementTraces.Add(TraceFactory.CreateIQVsTimeTrace(
            CreateIQVsTimeDataAttributes(),
            CreateAttributesDeterminingTraceAvailability(modeAttributes),
            Strings.IQvsTimeTraceLabel,
            ConfigurationLexicon.IQVsTimeTrace));

            //I vs Time trace
            measurementTraces.Add(TraceFactory.CreateIVsTimeTrace(
                CreateIVsTimeDataAttributes(),
                CreateAttributesDeterminingTraceAvailability(modeAttributes),
                Strings.IvsTimeTraceLabel,
                ConfigurationLexicon.IVsTimeTrace));

            //Q vs Time trace
            measurementTraces.Add(TraceFactory.CreateQVsTimeTrace(
                CreateQVsTimeDataAttributes(),
                CreateAttributesDeterminingTraceAvailability(modeAttributes),
                Strings.QvsTimeTraceLabel,
                ConfigurationLexicon.QVsTimeTrace));

            // The toggle is read once per call, so a later toggle change only affects trace lists
            // built afterwards. The trace is appended last, so leaving it out does not shift the
            // positions of the other twelve. Its checker pairs the shared trace-availability
            // checker with the Pulse_TimeSidelobe_Enabled checker. Unlike the other fetched
            // traces, it adds neither a stability condition nor a metrics condition.
            if (IFRFSigAnFeatureToggles.IsPulseTimeSidelobeEnabled)
            {
                //Time Sidelobe Trace
                measurementTraces.Add(TraceFactory.CreateModAccTrace(
                    CreateAnalogWaveformAttribute(
                        Strings.TimeSidelobeTraceLabel,
                        AttributeTag.Pulse_Trace_TimeSidelobe.ToString(),
                        StaticModeOperations.FetchTimeSidelobeTrace,
                        new CompositeStateChecker(new IStateChecker[]{ traceAvailabilityStateChecker, timeSideLobeAvailabilityStateChecker}),
                        Units.DecibelReferenceOne),
                    CreateAttributesDeterminingTraceAvailability(modeAttributes),
                    NationalInstruments.InstrumentFramework.RFSigAn.Resources.Strings.SecondsAxisLabel, // X axis label
                    Strings.TimeSidelobeTraceLabel,
                    ConfigurationLexicon.TimeSidelobeTrace,
                    AxisType.Linear,
                    PlotType.XY));
            }

            // The concrete List is returned as IEnumerable, so callers see the traces in exactly
            // the order they were added above.
            return measurementTraces;
        }

        /// <summary>
        /// X axis for all five stability waveform-array traces: linear, with the data in seconds.
        /// </summary>
        static IXAxisInformation CreateStabilityTraceXAxisInfo()
        {
            // RealValueFormatter(1) is the same formatter the pulse-to-pulse Pulse Index axis
            // uses. That axis, however, is logarithmic and has Units.None.
            return CreateXAxisInformation(NationalInstruments.InstrumentFramework.Resources.Strings.S, AxisType.Linear, Units.Seconds, new NationalInstruments.InstrumentFramework.RFSigAn.Converters.RealValueFormatter(1));
        }

        /// <summary>
        /// Four stability traces use this axis. Multiple Measurement Points builds its own Y axis
        /// with an SI formatter in place of this dB presenter.
        /// </summary>
        static IYAxisInformation CreateStabilityTraceYAxisInfo()
        {
            // A linear decibel axis taking -120.0 and 0. These are the same two values passed to
            // the Multiple Measurement Points and pulse-to-pulse Y axes.
            return CreateYAxisInformation(
                    NationalInstruments.InstrumentFramework.Resources.Strings.Db,
                    AxisType.Linear,
                    Units.Decibels,
                    CreateDbUnitsValuePresenter(), -120.0, 0);            
        }

        /// <summary>
        /// Tag strings come from the AttributeTag enum names. This field and the next are read both
        /// by every MeasurementTraceStateChecker and by
        /// CreateAttributesDeterminingTraceAvailability. Both sides must keep using these same
        /// fields, or the availability attributes and the checker tags will diverge.
        /// </summary>
        static readonly string _measurementEnabledTag = AttributeTag.Pulse_MeasurementEnabled.ToString();
        static readonly string _measurementAllTracesEnabledTag = AttributeTag.Pulse_AllTracesEnabled.ToString();
        /// <summary>
        /// Read only by the shared pulse stability checker in CreateMeasurementTraces.
        /// </summary>
        static readonly string _measurementPulseStabilityEnabledTag = AttributeTag.Pulse_Stability_Enabled.ToString();
        /// <summary>
        /// A single dictionary instance with both entries set to 0. Every attribute this class
        /// creates shares it, and so does every SingleElementSelectorStringsBuilder built here.
        /// Changing its contents therefore changes the selector setup of all traces at once.
        /// </summary>
        static readonly Dictionary<string, int> _selectorStringDictionary = new Dictionary<string, int>() { { "PulseSignal", 0 }, { "PulseResult", 0 } };


        /// <summary>
        /// Wraps the pulse-to-pulse point-waveform-array attribute in a one-element sequence, the
        /// form passed to TraceFactory.CreatePointWaveformArrayTrace. Values are checked as
        /// decibels. The X data carries Units.None, which matches the unitless Pulse Index axis.
        /// </summary>
        static IEnumerable<IDriverAttribute> CreatePulseToPulseStabilityTraceAttributes(string label, string traceTag, IStateChecker stateChecker, FetchPointArrayDelegate fetchPointTraceDelegate, IEnumerable<string> plotLegends)
        {
            // fetchPointTraceDelegate and the following arguments come positionally after the
            // named selectorStringsBuilder argument. C# accepts this only while that named
            // argument sits in its own declared position, so reordering it breaks the call.
            return EnumerableHelper.ToEnumerable(
                              CreatePointWaveformArrayAttribute(
                                  NationalInstruments.InstrumentFramework.AttributeAccess.Internal,
                                  NationalInstruments.InstrumentFramework.UpdateBehavior.IfFetchChangesOrMeasurementReconfigures,
                                  0,
                                  _selectorStringDictionary,
                                  true,
                                  label,
                                  traceTag,
                                  string.Empty,
                                  stateChecker,
                                  selectorStringsBuilder: new SingleElementSelectorStringsBuilder(_selectorStringDictionary),
                                  fetchPointTraceDelegate,
                                  new DefaultMetricUnitsChecker(Units.Decibels),
                                  Units.None,
                                  plotLegends
                                  )
                              );
        }

        /// <summary>
        /// Builds the complex IQ attribute behind all three IQ-based traces. Each call creates a
        /// fresh attribute and fresh checkers, always tagged Pulse_Trace_IQ. The attribute is gated
        /// by the measurement/all-traces checker together with Pulse_MetricsEnabled set to true,
        /// and its values are checked as volts.
        /// </summary>
        static IEnumerable<IDriverAttribute> CreateIQTraceAttribute(IEnumerable<string> plotLegendLabels)
        {
            return EnumerableHelper.ToEnumerable(
                new ComplexSingleEnumerableArrayAttribute(
                    NationalInstruments.InstrumentFramework.AttributeAccess.Internal,
                    NationalInstruments.InstrumentFramework.UpdateBehavior.IfFetchChangesOrMeasurementReconfigures,
                    0,
                    _selectorStringDictionary,
                    true,
                    Strings.IQTrace,
                    AttributeTag.Pulse_Trace_IQ.ToString(),
                    string.Empty,
                    new CompositeStateChecker(new IStateChecker[] 
                        { new MeasurementTraceStateChecker(_measurementEnabledTag, _measurementAllTracesEnabledTag), new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_MetricsEnabled.ToString(), true) }),
                    selectorStringsBuilder: new SingleElementSelectorStringsBuilder(_selectorStringDictionary),
                    fetchIQTraceDelegate: StaticModeOperations.FetchIQTrace,
                    unitsChecker: new DefaultMetricUnitsChecker(Units.Volts),
                    plotLegendLabels: plotLegendLabels)
            );
        }

        static IEnumerable<IDriverAttribute> CreateIQVsTimeDataAttributes()
        {
            return CreateIQTraceAttribute(new[] { Strings.IvsTimeTracePlotLabel, Strings.QvsTimeTracePlotLabel });
        }

        static IEnumerable<IDriverAttribute> CreateIVsTimeDataAttributes()
        {
            return CreateIQTraceAttribute(Enumerable.Empty<string>());
        }

        static IEnumerable<IDriverAttribute> CreateQVsTimeDataAttributes()
        {
            // Identical to CreateIVsTimeDataAttributes; the result goes to
            // TraceFactory.CreateQVsTimeTrace.
            return CreateIQTraceAttribute(Enumerable.Empty<string>());
        }

        /// <summary>
        /// Unlike the other attributes here, this one has no fixed units. The
        /// EnumValueBasedUnitsChecker reads Pulse_AmplitudeTraceUnit and maps its long value
        /// through the dictionary. For example, AmplitudeTraceUnit.Voltage cast to long gives
        /// Units.Volts, and AmplitudeTraceUnit.Power gives Units.Watts.
        /// </summary>
        static IDriverAttribute CreateAmplitudeTraceAttribute()
        {
            // The label is a literal string rather than a resource. X data is in seconds, and
            // double.NaN is passed last, as CreateAnalogWaveformAttribute also does.
            return CreateFloatWaveformAttribute(
                            NationalInstruments.InstrumentFramework.AttributeAccess.Internal,
                            NationalInstruments.InstrumentFramework.UpdateBehavior.IfFetchChangesOrMeasurementReconfigures,
                            0,
                            _selectorStringDictionary,
                            true,
                            "Amplitude Trace",
                            AttributeTag.Pulse_Trace_Amplitude.ToString(),
                            string.Empty,
                            new CompositeStateChecker(new IStateChecker[] { new MeasurementTraceStateChecker(_measurementEnabledTag, _measurementAllTracesEnabledTag), new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_MetricsEnabled.ToString(), true) }),
                            StaticModeOperations.FetchAmplitudeAnalogWaveform,
                            new EnumValueBasedUnitsChecker<long>(
                                AttributeTag.Pulse_AmplitudeTraceUnit.ToString(),
                                new Dictionary<long, Units>()
                                {
                                    {(long)AmplitudeTraceUnit.dBm, Units.Dbm},
                                    {(long)AmplitudeTraceUnit.Voltage, Units.Volts},
                                    {(long)AmplitudeTraceUnit.Power, Units.Watts}
                                }), Units.Seconds, double.NaN);
        }

        /// <summary>
        /// Shared builder for the five stability waveform-array traces. Its parameters put the
        /// state checker before the fetch delegate, the reverse of CreateAnalogWaveformAttribute.
        /// Values are always checked as decibels, and every caller supplies three legend labels.
        /// </summary>
        static IDriverAttribute CreateWaveformArrayAttributes(
            string label,
            string traceTag,
            IStateChecker stateChecker,
            FetchWaveformArrayDelegate fetchWaveformArrayTraceDelegate,
            IEnumerable<string> plotLegends)
        {
            // The fetch delegate and the following arguments come positionally after the named
            // selectorStringsBuilder argument. This compiles only while that named argument stays
            // in its declared position.
            return CreateFloatWaveformArrayAttribute(
                            NationalInstruments.InstrumentFramework.AttributeAccess.Internal,
                            NationalInstruments.InstrumentFramework.UpdateBehavior.IfFetchChangesOrMeasurementReconfigures,
                            0,
                            _selectorStringDictionary,
                            true,
                            label,
                            traceTag,
                            string.Empty,
                            stateChecker,
                            selectorStringsBuilder: new SingleElementSelectorStringsBuilder(_selectorStringDictionary),
                            fetchWaveformArrayTraceDelegate,
                            new DefaultMetricUnitsChecker(Units.Decibels), plotLegends);
        }

        /// <summary>
        /// Used by the frequency, phase wrapped and time sidelobe traces. The caller chooses the
        /// value units: Units.Hertz, Units.Degrees or Units.DecibelReferenceOne. The X units are
        /// fixed to seconds, and unlike the array-based helpers, no selector strings builder is
        /// passed.
        /// </summary>
        static IDriverAttribute CreateAnalogWaveformAttribute(
            string label,
            string traceTag,
            FetchAnalogWaveformDelegate fetchAnalogWaveformDelegate,
            IStateChecker stateChecker,
            Units units)
        {
            return CreateFloatWaveformAttribute(
                            NationalInstruments.InstrumentFramework.AttributeAccess.Internal,
                            NationalInstruments.InstrumentFramework.UpdateBehavior.IfFetchChangesOrMeasurementReconfigures,
                            0,
                            _selectorStringDictionary,
                            true,
                            label,
                            traceTag,
                            string.Empty,
                            stateChecker,
                            fetchAnalogWaveformDelegate,
                            new DefaultMetricUnitsChecker(units), Units.Seconds, double.NaN);
        }

        static IEnumerable<IDriverAttribute> CreateAttributesDeterminingTraceAvailability(IEnumerable<IDriverAttribute> modeAttributes)
        {
            // Builds a new two-element list on every call from the measurement-enabled and
            // all-traces-enabled tags. These are the same tags the MeasurementTraceStateChecker
            // instances read, so the attributes each trace receives match the pair its checker
            // evaluates.
            return new List<IDriverAttribute>() { modeAttributes.GetAttributeFromTag(_measurementEnabledTag), modeAttributes.GetAttributeFromTag(_measurementAllTracesEnabledTag) };
        }
    }
}
