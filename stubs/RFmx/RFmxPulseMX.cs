// Stand-in for the RFmx Pulse personality (NationalInstruments.RFmx.PulseMX): the pulse signal configuration with its
// attributes, measurement control and results. Measurements are computed at once from the session's input record.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.RFmx.InstrMX;
using Id = NationalInstruments.RFmx.PulseMX.RFmxPulseMXPropertyId;

namespace NationalInstruments.RFmx.PulseMX
{
    /// <summary>Gets the pulse signal configurations of an instrument session.</summary>
    public static class RFmxPulseMXExtension
    {
        /// <summary>Gets the default pulse signal configuration, creating it on first call.</summary>
        public static RFmxPulseMX GetPulseSignalConfiguration(this RFmxInstrMX instr) => GetPulseSignalConfiguration(instr, string.Empty);

        /// <summary>Gets the named pulse signal configuration, creating it on first call.</summary>
        public static RFmxPulseMX GetPulseSignalConfiguration(this RFmxInstrMX instr, string signalName)
        {
            signalName = signalName ?? string.Empty;
            if (!instr.PulseSignals.TryGetValue(signalName, out var signal))
            {
                signal = new RFmxPulseMX(instr, signalName);
                instr.PulseSignals[signalName] = signal;
            }

            return signal;
        }
    }

    /// <summary>The measurements of the pulse personality.</summary>
    public enum RFmxPulseMXMeasurementTypes
    {
        Timing = 1,
    }

    /// <summary>A pulse signal configuration.</summary>
    public sealed class RFmxPulseMX : IDisposable
    {
        /// <summary>The lowest result attribute id; result ids are read from a measured result.</summary>
        internal const int FirstResultId = 12589056;

        private static readonly Dictionary<Id, double> Defaults = new Dictionary<Id, double>
        {
            [Id.AcquisitionLength] = 1e-3, [Id.MaximumPulseCount] = 100, [Id.DetectionThreshold] = -20, [Id.DetectionHysteresis] = 1,
            [Id.MinimumOffDuration] = 5e-8, [Id.LevelComputationMethod] = 1, [Id.LevelUpperThreshold] = 90, [Id.LevelWidthThreshold] = 50,
            [Id.LevelLowerThreshold] = 10, [Id.MeasurementPointReference] = 1, [Id.DeviationRangeReference] = 1, [Id.DeviationRangeLength] = 75,
            [Id.StabilityEnabled] = 1, [Id.StabilityPulseToPulseOffset] = 1, [Id.MetricsEnabled] = 1, [Id.MultiburstLength] = 10,
            [Id.MultipleMeasurementPointsWindowStart] = 20, [Id.MultipleMeasurementPointsWindowStop] = 80,
            [Id.MultipleMeasurementPointsWindowStepSize] = 10, [Id.TimeSidelobeMinimumCorrelation] = 0.5,
        };

        private readonly RFmxInstrMX _instr;
        private readonly Dictionary<int, double> _numbers = new Dictionary<int, double>();
        private readonly Dictionary<int, string> _strings = new Dictionary<int, string>();
        private readonly Dictionary<string, PulseMeasurement> _results = new Dictionary<string, PulseMeasurement>();

        internal RFmxPulseMX(RFmxInstrMX instr, string signalName)
        {
            _instr = instr;
            SignalName = signalName;
            Pulse = new RFmxPulseMXPulse(this);
        }

        /// <summary>Gets the signal name ("" for the default signal).</summary>
        public string SignalName { get; }

        /// <summary>Gets the pulse measurement.</summary>
        public RFmxPulseMXPulse Pulse { get; }

        /// <summary>The result most recently measured.</summary>
        internal string ActiveResultName { get; private set; } = string.Empty;

        /// <summary>How many measurements this signal has made.</summary>
        internal ulong MeasurementCount { get; private set; }

        /// <summary>Builds the result part of a selector string: "" for the default result, else "result::NAME".</summary>
        public static string BuildResultString(string resultName) => string.IsNullOrEmpty(resultName) ? string.Empty : "result::" + resultName;

        /// <summary>Sets a double configuration attribute.</summary>
        public int SetAttributeDouble(string selectorString, int attributeId, double value) => SetNumber(attributeId, value);

        /// <summary>Gets a double configuration attribute, or a result (statistic or scalar) of the result named in the selector.</summary>
        public int GetAttributeDouble(string selectorString, int attributeId, out double value)
        {
            value = ReadNumber(selectorString, attributeId);
            return 0;
        }

        /// <summary>Sets an integer configuration attribute.</summary>
        public int SetAttributeInt(string selectorString, int attributeId, int value) => SetNumber(attributeId, value);

        /// <summary>Gets an integer configuration attribute, or an integer result such as the pulse count.</summary>
        public int GetAttributeInt(string selectorString, int attributeId, out int value)
        {
            double number = ReadNumber(selectorString, attributeId);
            value = double.IsNaN(number) ? 0 : (int)number;
            return 0;
        }

        /// <summary>Sets a string configuration attribute.</summary>
        public int SetAttributeString(string selectorString, int attributeId, string value)
        {
            _strings[attributeId] = value ?? string.Empty;
            return 0;
        }

        /// <summary>Gets a string configuration attribute ("" when unset).</summary>
        public int GetAttributeString(string selectorString, int attributeId, out string value)
        {
            value = _strings.TryGetValue(attributeId, out var text) ? text : string.Empty;
            return 0;
        }

        /// <summary>Gets a per-pulse result array of the result named in the selector (a configuration attribute reads as one element).</summary>
        public int GetAttributeDoubleArray(string selectorString, int attributeId, ref double[] value)
        {
            value = attributeId >= FirstResultId ? Result(selectorString).GetArray(attributeId) : new[] { Config(attributeId) };
            return 0;
        }

        /// <summary>Returns a configuration attribute to its default.</summary>
        public int ResetAttribute(string selectorString, RFmxPulseMXPropertyId attributeId)
        {
            _numbers.Remove((int)attributeId);
            _strings.Remove((int)attributeId);
            return 0;
        }

        /// <summary>Enables the measurement and, if asked, all its traces.</summary>
        public int SelectMeasurements(string selectorString, RFmxPulseMXMeasurementTypes measurements, bool enableAllTraces)
        {
            SetNumber((int)Id.MeasurementEnabled, 1);
            return SetNumber((int)Id.AllTracesEnabled, enableAllTraces ? 1 : 0);
        }

        /// <summary>Commits the configuration (nothing to do for the stand-in).</summary>
        public int Commit(string selectorString) => 0;

        /// <summary>
        /// Acquires the first AcquisitionLength seconds of the session's input (all of it if shorter) and measures it into
        /// the result of that name. With nothing connected the acquisition is empty and finds no pulses.
        /// </summary>
        public int Initiate(string selectorString, string resultName)
        {
            var input = _instr.Input;
            var samples = input?.GetRawData() ?? new ComplexSingle[0];
            var timing = input?.PrecisionTiming ?? PrecisionWaveformTiming.CreateWithRegularInterval(1e-6);
            double length = Config((int)Id.AcquisitionLength);
            int count = length > 0 ? (int)Math.Min(samples.Length, Math.Round(length / timing.SampleInterval)) : samples.Length;
            Measure(resultName, samples.Take(count).ToArray(), timing);
            return 0;
        }

        /// <summary>Waits for the measurement of the result named in the selector; measurements finish within Initiate.</summary>
        public int WaitForMeasurementComplete(string selectorString, double timeout)
        {
            Result(selectorString);
            return 0;
        }

        /// <summary>Gets whether the measurement is done; it always is, as measurements finish within Initiate.</summary>
        public int CheckMeasurementStatus(string selectorString, out bool isDone)
        {
            isDone = true;
            return 0;
        }

        /// <summary>Stops a measurement (none is ever running).</summary>
        public int AbortMeasurements(string selectorString) => 0;

        /// <summary>Sends a software trigger (acquisitions do not wait for one).</summary>
        public int SendSoftwareEdgeTrigger() => 0;

        /// <summary>Gets the SelectedPorts attribute.</summary>
        public int GetSelectedPorts(string selectorString, out string selectedPorts) => GetAttributeString(selectorString, (int)Id.SelectedPorts, out selectedPorts);

        /// <summary>Gets the named results measured so far, and whether the default (unnamed) one exists.</summary>
        public int GetAllNamedResultNames(string selectorString, out string[] resultNames, out bool defaultResultExists)
        {
            resultNames = _results.Keys.Where(name => name.Length > 0).ToArray();
            defaultResultExists = _results.ContainsKey(string.Empty);
            return 0;
        }

        /// <summary>Sets the reference level to the input's peak power (dBm) over the first measurementInterval seconds, plus the headroom.</summary>
        public int AutoLevel(string selectorString, double measurementBandwidth, double measurementInterval, out double referenceLevel)
        {
            var input = _instr.Input;
            var samples = input?.GetRawData() ?? new ComplexSingle[0];
            int count = input == null || measurementInterval <= 0 ? samples.Length : (int)Math.Min(samples.Length, Math.Round(measurementInterval / input.PrecisionTiming.SampleInterval));
            double peak = samples.Take(count).Select(s => (double)s.Magnitude).DefaultIfEmpty(0).Max();
            referenceLevel = PulseMeasurement.Dbm(peak) + Config((int)Id.ReferenceLevelHeadroom);
            return SetNumber((int)Id.ReferenceLevel, referenceLevel);
        }

        /// <summary>Measures the record handed in (no acquisition) into the result of that name.</summary>
        public int AnalyzeIQ1Waveform(string selectorString, string resultName, ComplexWaveform<ComplexSingle> iq, bool reset, long reserved)
        {
            Measure(resultName, (ComplexSingle[])iq.GetRawData().Clone(), iq.PrecisionTiming);
            return 0;
        }

        /// <summary>Releases the object; the signal configuration stays in the session.</summary>
        public void Dispose()
        {
        }

        /// <summary>Gets the measured result named in the selector, or throws when it was never measured.</summary>
        internal PulseMeasurement Result(string selectorString)
        {
            string name = RFmxSelector.Part(selectorString, "result") ?? string.Empty;
            if (_results.TryGetValue(name, out var result))
            {
                return result;
            }

            throw new RFmxException($"The result '{name}' of signal '{SignalName}' has not been measured: initiate the measurement before fetching its results.");
        }

        private double Config(int attributeId) =>
            _numbers.TryGetValue(attributeId, out var value) ? value : Defaults.TryGetValue((Id)attributeId, out var initial) ? initial : 0;

        private double ReadNumber(string selectorString, int attributeId) => attributeId >= FirstResultId ? Result(selectorString).GetDouble(attributeId) : Config(attributeId);

        private int SetNumber(int attributeId, double value)
        {
            if (attributeId >= FirstResultId)
            {
                throw new RFmxException($"The attribute {(Id)attributeId} is a result and cannot be set.");
            }

            _numbers[attributeId] = value;
            return 0;
        }

        private void Measure(string resultName, ComplexSingle[] samples, PrecisionWaveformTiming timing)
        {
            var snapshot = new Dictionary<int, double>(_numbers);
            double Committed(Id id) => snapshot.TryGetValue((int)id, out var value) ? value : Defaults.TryGetValue(id, out var initial) ? initial : 0;
            resultName = resultName ?? string.Empty;
            _results[resultName] = new PulseMeasurement(samples, timing, Committed);
            ActiveResultName = resultName;
            MeasurementCount++;
        }
    }

    /// <summary>The pulse measurement of a signal configuration.</summary>
    public sealed class RFmxPulseMXPulse
    {
        internal RFmxPulseMXPulse(RFmxPulseMX signal)
        {
            Results = new RFmxPulseMXPulseResults(signal);
        }

        /// <summary>Gets the results of the pulse measurement.</summary>
        public RFmxPulseMXPulseResults Results { get; }
    }

    /// <summary>Fetches the traces of a measured result; the selector holds the result part ("result::NAME" or "").</summary>
    public sealed class RFmxPulseMXPulseResults
    {
        private readonly RFmxPulseMX _signal;

        internal RFmxPulseMXPulseResults(RFmxPulseMX signal)
        {
            _signal = signal;
        }

        /// <summary>Fetches the amplitude of the whole acquired record in the AmplitudeTraceUnit (dBm, volts or watts).</summary>
        public int FetchAmplitudeTrace(string selectorString, double timeout, ref AnalogWaveform<float> amplitude) => Fetch(selectorString, result => result.AmplitudeTrace(), out amplitude);

        /// <summary>Fetches the instantaneous frequency (Hz) of the whole acquired record.</summary>
        public int FetchFrequencyTrace(string selectorString, double timeout, ref AnalogWaveform<float> frequency) => Fetch(selectorString, result => result.FrequencyTrace(), out frequency);

        /// <summary>Fetches the phase (degrees, wrapped to ±180) of the whole acquired record.</summary>
        public int FetchPhaseWrappedTrace(string selectorString, double timeout, ref AnalogWaveform<float> phase) => Fetch(selectorString, result => result.PhaseWrappedTrace(), out phase);

        /// <summary>Fetches the correlation (dB) of the selected pulse with the reference pulse against lag.</summary>
        public int FetchTimeSidelobeTrace(string selectorString, double timeout, ref AnalogWaveform<float> timeSidelobe) => Fetch(selectorString, result => result.TimeSidelobeTrace(), out timeSidelobe);

        /// <summary>Fetches the acquired IQ record.</summary>
        public int FetchIQTrace(string selectorString, double timeout, ref ComplexWaveform<ComplexSingle> iq) => Fetch(selectorString, result => result.IQTrace(), out iq);

        /// <summary>Fetches the per-sample stability (dB) of every pulse against the reference pulse.</summary>
        public int FetchStabilityTrace(string selectorString, double timeout, ref AnalogWaveform<float> amplitudeStability, ref AnalogWaveform<float> phaseStability, ref AnalogWaveform<float> totalStability) =>
            Stability(selectorString, StabilityTraceKind.Pulse, ref amplitudeStability, ref phaseStability, ref totalStability);

        /// <summary>Fetches the per-sample stability (dB) of the pulses at the selected position of every burst against the first burst's.</summary>
        public int FetchBurstSelectedPositionStabilityTrace(string selectorString, double timeout, ref AnalogWaveform<float> amplitudeStability, ref AnalogWaveform<float> phaseStability, ref AnalogWaveform<float> totalStability) =>
            Stability(selectorString, StabilityTraceKind.BurstSelectedPosition, ref amplitudeStability, ref phaseStability, ref totalStability);

        /// <summary>Fetches the stability (dB) of every pulse against the reference pulse at each point of the measurement-point window.</summary>
        public int FetchMultipleMeasurementPointsStabilityTrace(string selectorString, double timeout, ref AnalogWaveform<float> amplitudeStability, ref AnalogWaveform<float> phaseStability, ref AnalogWaveform<float> totalStability) =>
            Stability(selectorString, StabilityTraceKind.MultipleMeasurementPoints, ref amplitudeStability, ref phaseStability, ref totalStability);

        /// <summary>Fetches the per-sample stability (dB) of the selected pulse against the reference pulse.</summary>
        public int FetchIntrapulseStabilityTrace(string selectorString, double timeout, ref AnalogWaveform<float> amplitudeStability, ref AnalogWaveform<float> phaseStability, ref AnalogWaveform<float> totalStability) =>
            Stability(selectorString, StabilityTraceKind.Intrapulse, ref amplitudeStability, ref phaseStability, ref totalStability);

        /// <summary>Fetches the per-sample stability (dB) of the selected burst's pulses against the first burst's, position by position.</summary>
        public int FetchBurstIntrapulseStabilityTrace(string selectorString, double timeout, ref AnalogWaveform<float> amplitudeStability, ref AnalogWaveform<float> phaseStability, ref AnalogWaveform<float> totalStability) =>
            Stability(selectorString, StabilityTraceKind.BurstIntrapulse, ref amplitudeStability, ref phaseStability, ref totalStability);

        /// <summary>Fetches the stability (dB) of each pulse against the one StabilityPulseToPulseOffset before it, with its pulse index.</summary>
        public int FetchPulseToPulseStabilityTrace(string selectorString, double timeout, ref int[] pulseIndex, ref double[] amplitudeStability, ref double[] phaseStability, ref double[] totalStability)
        {
            _signal.Result(selectorString).PulseToPulseStability(out pulseIndex, out amplitudeStability, out phaseStability, out totalStability);
            return 0;
        }

        private int Fetch<T>(string selectorString, Func<PulseMeasurement, T> trace, out T value)
        {
            value = trace(_signal.Result(selectorString));
            return 0;
        }

        private int Stability(string selectorString, StabilityTraceKind kind, ref AnalogWaveform<float> amplitude, ref AnalogWaveform<float> phase, ref AnalogWaveform<float> total)
        {
            var traces = _signal.Result(selectorString).StabilityTrace(kind);
            amplitude = traces[0];
            phase = traces[1];
            total = traces[2];
            return 0;
        }
    }
}
