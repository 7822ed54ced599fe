// Stand-in for the RFmx Pulse measurement engine: finds the pulses of an IQ record and computes every per-pulse result,
// their statistics and the traces from the samples. Power is P = |v|^2 / 50 ohm throughout (v the IQ sample in volts),
// levels in dBm are 10·log10(P / 1 mW), floored at -200 dBm so a silent record stays finite.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Id = NationalInstruments.RFmx.PulseMX.RFmxPulseMXPropertyId;

namespace NationalInstruments.RFmx.PulseMX
{
    /// <summary>The stability traces a result gives.</summary>
    internal enum StabilityTraceKind
    {
        Pulse,
        BurstSelectedPosition,
        MultipleMeasurementPoints,
        Intrapulse,
        BurstIntrapulse,
    }

    /// <summary>One measured result: the analysed record, the pulses found in it and what is computed from them.</summary>
    internal sealed class PulseMeasurement
    {
        private const double Ohms = 50;
        private const double FloorDb = -200;
        private static readonly string[] StatisticNames = { "Mean", "Maximum", "Minimum", "StandardDeviation" };

        /// <summary>Each statistic result id with the per-pulse result it summarises and which statistic it is (index into StatisticNames).</summary>
        private static readonly Dictionary<int, (int Base, int Kind)> Statistics = new Dictionary<int, (int, int)>();

        /// <summary>The result ids holding one value per pulse.</summary>
        private static readonly List<int> PerPulseIds = new List<int>();

        private readonly ComplexSingle[] _iq;
        private readonly PrecisionWaveformTiming _timing;
        private readonly Func<Id, double> _cfg;
        private readonly double _dt;
        private readonly double[] _amp;   // |v|, volts
        private readonly double[] _phase; // unwrapped phase, radians
        private readonly double[] _freq;  // instantaneous frequency from the phase step to each sample, Hz
        private readonly List<Edges> _pulses = new List<Edges>();
        private readonly Dictionary<int, double[]> _perPulse = new Dictionary<int, double[]>();
        private readonly Dictionary<int, double> _scalars = new Dictionary<int, double>();

        static PulseMeasurement()
        {
            foreach (Id id in Enum.GetValues(typeof(Id)).Cast<Id>().Where(id => (int)id >= RFmxPulseMX.FirstResultId))
            {
                string name = id.ToString();
                int kind = Array.FindIndex(StatisticNames, s => name.EndsWith(s, StringComparison.Ordinal) && Enum.IsDefined(typeof(Id), name[..^s.Length]));
                if (kind >= 0)
                {
                    Statistics[(int)id] = ((int)Enum.Parse<Id>(name[..^StatisticNames[kind].Length]), kind);
                }
                else if (id != Id.ResultsPulseCount && !name.StartsWith("ResultsStabilityAverage", StringComparison.Ordinal))
                {
                    PerPulseIds.Add((int)id);
                }
            }
        }

        /// <summary>Measures the record with the committed configuration.</summary>
        public PulseMeasurement(ComplexSingle[] iq, PrecisionWaveformTiming timing, Func<Id, double> configuration)
        {
            _iq = iq;
            _timing = timing;
            _cfg = configuration;
            _dt = timing.SampleInterval;
            int n = iq.Length;
            _amp = new double[n];
            _phase = new double[n];
            _freq = new double[n];
            for (int k = 0; k < n; k++)
            {
                _amp[k] = Math.Sqrt((double)iq[k].Real * iq[k].Real + (double)iq[k].Imaginary * iq[k].Imaginary);
                double angle = Math.Atan2(iq[k].Imaginary, iq[k].Real);
                double step = k == 0 ? 0 : Wrap(angle - _phase[k - 1]);
                _phase[k] = k == 0 ? angle : _phase[k - 1] + step;
                _freq[k] = step / (2 * Math.PI * _dt);
            }

            if (n > 1)
            {
                _freq[0] = _freq[1];
            }

            Detect();
            foreach (int id in PerPulseIds)
            {
                _perPulse[id] = Enumerable.Repeat(double.NaN, _pulses.Count).ToArray();
            }

            _scalars[(int)Id.ResultsPulseCount] = _pulses.Count;
            Measure();
        }

        /// <summary>A detected pulse: its samples and threshold crossings.</summary>
        private sealed class Edges
        {
            public int Start, Stop;       // detected on-samples [Start, Stop)
            public int GapStart, GapStop; // the off-samples before it start at GapStart, those after it end at GapStop
            public double Top, Base;      // levels, volts
            public double LowerRise, WidthRise, UpperRise, UpperFall, WidthFall, LowerFall; // threshold crossings, fractional sample index
        }

        private int Count => _pulses.Count;

        /// <summary>The pulse the stability, pulse-to-pulse and time-sidelobe results compare against.</summary>
        private int Reference => Math.Clamp((int)C(Id.StabilityReferenceOffset), 0, Math.Max(Count - 1, 0));

        private int BurstLength => C(Id.MultiburstEnabled) != 0 ? Math.Max(1, (int)C(Id.MultiburstLength)) : Math.Max(Count, 1);

        /// <summary>The pulse the traces show: SelectedPulseTrace (within SelectedBurstTrace when multiburst is on).</summary>
        private int Selected => Math.Clamp((C(Id.MultiburstEnabled) != 0 ? (int)C(Id.SelectedBurstTrace) * BurstLength : 0) + (int)C(Id.SelectedPulseTrace), 0, Math.Max(Count - 1, 0));

        /// <summary>Gets a scalar result: the pulse count, a stability average or a statistic over the pulses' non-NaN values (NaN when there are none).</summary>
        public double GetDouble(int id)
        {
            if (_scalars.TryGetValue(id, out var value))
            {
                return value;
            }

            if (Statistics.TryGetValue(id, out var statistic))
            {
                var values = _perPulse[statistic.Base].Where(v => !double.IsNaN(v)).DefaultIfEmpty(double.NaN).ToArray();
                double mean = values.Average();
                return statistic.Kind switch { 0 => mean, 1 => values.Max(), 2 => values.Min(), _ => Math.Sqrt(values.Average(v => (v - mean) * (v - mean))) };
            }

            // A per-pulse result read as one number gives the first pulse's value.
            return _perPulse.TryGetValue(id, out var array) && array.Length > 0 ? array[0] : double.NaN;
        }

        /// <summary>Gets a per-pulse result (empty without pulses); a scalar result reads as one element.</summary>
        public double[] GetArray(int id) => _perPulse.TryGetValue(id, out var array) ? (double[])array.Clone() : new[] { GetDouble(id) };

        /// <summary>Gets the amplitude of the whole record in the AmplitudeTraceUnit: 0 dBm, 1 volts, 2 watts.</summary>
        public AnalogWaveform<float> AmplitudeTrace()
        {
            int unit = (int)C(Id.AmplitudeTraceUnit);
            return Trace(_amp.Select(a => unit == 1 ? a : unit == 2 ? a * a / Ohms : Dbm(a)), _timing);
        }

        /// <summary>Gets the instantaneous frequency of the whole record, Hz.</summary>
        public AnalogWaveform<float> FrequencyTrace() => Trace(_freq, _timing);

        /// <summary>Gets the phase of the whole record, degrees wrapped to ±180.</summary>
        public AnalogWaveform<float> PhaseWrappedTrace() => Trace(_phase.Select(WrapDegrees), _timing);

        /// <summary>Gets the acquired IQ record.</summary>
        public ComplexWaveform<ComplexSingle> IQTrace() => ComplexWaveform<ComplexSingle>.FromArray1D((ComplexSingle[])_iq.Clone(), _timing);

        /// <summary>Gets the correlation of the selected pulse with the reference pulse, 20·log10 of the normalized magnitude, against lag.</summary>
        public AnalogWaveform<float> TimeSidelobeTrace()
        {
            if (Count == 0)
            {
                return Trace(new double[0], Timing(_dt));
            }

            var correlation = Correlation(Selected, out int zeroLag);
            return Trace(correlation.Select(DbAmplitude), Timing(_dt, -zeroLag * _dt));
        }

        /// <summary>Gets the amplitude, phase and total stability traces (dB) of that kind; empty when there is nothing to compare.</summary>
        public AnalogWaveform<float>[] StabilityTrace(StabilityTraceKind kind)
        {
            int position = (int)C(Id.SelectedPulseTrace), burst = (int)C(Id.SelectedBurstTrace);
            var compared = kind switch
            {
                // The selected pulse against the reference pulse.
                StabilityTraceKind.Intrapulse => Enumerable.Range(Selected, Math.Min(Count, 1)).Select(i => (Pulse: i, Reference: Reference)),

                // The pulse at the selected position of every later burst against the first burst's.
                StabilityTraceKind.BurstSelectedPosition => Enumerable.Range(1, Count).Select(b => (Pulse: PulseAt(b, position), Reference: PulseAt(0, position))),

                // The selected burst's pulses against the first burst's, position by position.
                StabilityTraceKind.BurstIntrapulse => Enumerable.Range(0, BurstLength).Select(q => (Pulse: PulseAt(burst, q), Reference: PulseAt(0, q))),

                // Every pulse but the reference against the reference.
                _ => Enumerable.Range(0, Count).Where(i => i != Reference).Select(i => (Pulse: i, Reference: Reference)),
            };

            Func<int, Complex[]> window = Segment;
            var timing = Timing(_dt);
            if (kind == StabilityTraceKind.MultipleMeasurementPoints && Count > 0)
            {
                // One point every step (percent of the pulse width) from window start to stop; the trace steps in seconds of the mean width.
                double start = C(Id.MultipleMeasurementPointsWindowStart), stop = C(Id.MultipleMeasurementPointsWindowStop), step = C(Id.MultipleMeasurementPointsWindowStepSize);
                var points = step > 0 ? Enumerable.Range(0, (int)Math.Floor((stop - start) / step + 1e-9) + 1).Select(j => start + j * step).ToArray() : new[] { start };
                double width = _pulses.Average(p => p.WidthFall - p.WidthRise) * _dt;
                window = i => Points(i, points);
                timing = Timing(step / 100 * width, start / 100 * width);
            }

            var pairs = compared.Where(c => c.Pulse >= 0 && c.Reference >= 0).Select(c => (window(c.Pulse), window(c.Reference))).ToList();
            return Stability(pairs, true).Select(values => Trace(values, timing)).ToArray();
        }

        /// <summary>Gets the stability (dB) of each pulse against the one StabilityPulseToPulseOffset before it.</summary>
        public void PulseToPulseStability(out int[] pulseIndex, out double[] amplitude, out double[] phase, out double[] total)
        {
            int offset = Math.Max(0, (int)C(Id.StabilityPulseToPulseOffset));
            pulseIndex = Enumerable.Range(offset, Math.Max(Count - offset, 0)).ToArray();
            var values = pulseIndex.Select(i => Stability(new List<(Complex[], Complex[])> { (Segment(i), Segment(i - offset)) }, false)).ToArray();
            amplitude = values.Select(v => v[0][0]).ToArray();
            phase = values.Select(v => v[1][0]).ToArray();
            total = values.Select(v => v[2][0]).ToArray();
        }

        /// <summary>The level in dBm of an amplitude in volts.</summary>
        internal static double Dbm(double volts) => DbmOfPower(volts * volts / Ohms);

        private static double DbmOfPower(double watts) => Math.Max(10 * Math.Log10(watts * 1000), FloorDb);

        private static double Db(double ratio) => Math.Max(10 * Math.Log10(ratio), FloorDb);

        private static double DbAmplitude(double ratio) => Math.Max(20 * Math.Log10(ratio), FloorDb);

        private static double Wrap(double radians) => Math.IEEERemainder(radians, 2 * Math.PI);

        private static double WrapDegrees(double radians) => Wrap(radians) * 180 / Math.PI;

        private static int Ceil(double x) => (int)Math.Ceiling(x);

        private static int Floor(double x) => (int)Math.Floor(x);

        private static double Max(double[] y, int from, int to) => to > from ? y.Skip(from).Take(to - from).Max() : double.NaN;

        private static double Min(double[] y, int from, int to) => to > from ? y.Skip(from).Take(to - from).Min() : double.NaN;

        private static double Mean(double[] y, int from, int to) => to > from ? y.Skip(from).Take(to - from).Average() : double.NaN;

        private static PrecisionWaveformTiming Timing(double interval, double offset = 0) => PrecisionWaveformTiming.CreateWithRegularInterval(interval, offset);

        private static AnalogWaveform<float> Trace(IEnumerable<double> values, PrecisionWaveformTiming timing) => AnalogWaveform<float>.FromArray1D(values.Select(v => (float)v).ToArray(), timing);

        private double C(Id id) => _cfg(id);

        private void Put(Id id, int pulse, double value) => _perPulse[(int)id][pulse] = value;

        /// <summary>Finds the pulses: where the power rises to the detection threshold until it falls below it by the hysteresis.</summary>
        private void Detect()
        {
            int n = _amp.Length;
            double peak = n == 0 ? FloorDb : Dbm(_amp.Max());
            double on = C(Id.DetectionThreshold) + (int)C(Id.DetectionReference) switch { 0 => C(Id.ReferenceLevel), 2 => peak, _ => 0 };
            double off = on - C(Id.DetectionHysteresis);
            var found = new List<(int Start, int Stop)>();
            for (int k = 0, start = -1; k < n; k++)
            {
                double level = Dbm(_amp[k]);
                if (start < 0 && level >= on)
                {
                    start = k;
                }
                else if (start >= 0 && level < off)
                {
                    found.Add((start, k));
                    start = -1;
                }
            }

            // Pulses apart by less than the minimum off duration are one pulse.
            var merged = new List<(int Start, int Stop)>();
            foreach (var pulse in found)
            {
                if (merged.Count > 0 && (pulse.Start - merged[^1].Stop) * _dt < C(Id.MinimumOffDuration))
                {
                    merged[^1] = (merged[^1].Start, pulse.Stop);
                }
                else
                {
                    merged.Add(pulse);
                }
            }

            // A pulse on at the first sample began before the record, one still on at the end never ended: both are left out.
            int max = C(Id.MaximumPulseCountEnabled) != 0 ? (int)C(Id.MaximumPulseCount) : int.MaxValue;
            for (int j = 0; j < merged.Count && _pulses.Count < max; j++)
            {
                if (merged[j].Start > 0)
                {
                    _pulses.Add(new Edges { Start = merged[j].Start, Stop = merged[j].Stop, GapStart = j == 0 ? 0 : merged[j - 1].Stop, GapStop = j + 1 < merged.Count ? merged[j + 1].Start : n });
                }
            }
        }

        private void Measure()
        {
            int method = (int)C(Id.LevelComputationMethod);
            foreach (var p in _pulses)
            {
                p.Top = Level(p.Start, p.Stop, method);
                p.Base = Level(p.GapStart, p.Start, method);
                p.LowerRise = Crossing(p, Threshold(p, Id.LevelLowerThreshold), true);
                p.WidthRise = Crossing(p, Threshold(p, Id.LevelWidthThreshold), true);
                p.UpperRise = Crossing(p, Threshold(p, Id.LevelUpperThreshold), true);
                p.UpperFall = Crossing(p, Threshold(p, Id.LevelUpperThreshold), false);
                p.WidthFall = Crossing(p, Threshold(p, Id.LevelWidthThreshold), false);
                p.LowerFall = Crossing(p, Threshold(p, Id.LevelLowerThreshold), false);
            }

            for (int i = 0; i < Count; i++)
            {
                Put(Id.ResultsBurstIndex, i, i / BurstLength);
                Put(Id.ResultsPulsePositionIndex, i, i % BurstLength);
                if (C(Id.MetricsEnabled) != 0)
                {
                    MeasureLevelAndTime(i);
                    MeasureFrequencyAndPhase(i);
                }
            }

            // Pulse-to-pulse differences: of each pulse's average phase and frequency from the reference pulse's.
            int reference = Reference;
            var phase = _perPulse[(int)Id.ResultsFrequencyAndPhaseAveragePhase];
            var frequency = _perPulse[(int)Id.ResultsFrequencyAndPhaseAverageFrequency];
            for (int i = 0; i < Count; i++)
            {
                Put(Id.ResultsFrequencyAndPhasePulseToPulsePhaseDifference, i, WrapDegrees((phase[i] - phase[reference]) * Math.PI / 180));
                Put(Id.ResultsFrequencyAndPhasePulseToPulseFrequencyDifference, i, frequency[i] - frequency[reference]);
            }

            if (C(Id.StabilityEnabled) != 0)
            {
                // Stability of each pulse against the reference pulse (the reference itself stays NaN); the averages pool all pulses.
                var others = Enumerable.Range(0, Count).Where(i => i != reference).ToList();
                var pairs = others.Select(i => (Segment(i), Segment(reference))).ToList();
                for (int j = 0; j < others.Count; j++)
                {
                    var single = Stability(pairs.GetRange(j, 1), false);
                    Put(Id.ResultsStabilityAmplitude, others[j], single[0][0]);
                    Put(Id.ResultsStabilityPhase, others[j], single[1][0]);
                    Put(Id.ResultsStabilityTotal, others[j], single[2][0]);
                }

                var average = Stability(pairs, false);
                _scalars[(int)Id.ResultsStabilityAverageAmplitude] = average[0].DefaultIfEmpty(double.NaN).First();
                _scalars[(int)Id.ResultsStabilityAveragePhase] = average[1].DefaultIfEmpty(double.NaN).First();
                _scalars[(int)Id.ResultsStabilityAverageTotal] = average[2].DefaultIfEmpty(double.NaN).First();
            }

            for (int i = 0; i < Count && C(Id.TimeSidelobeEnabled) != 0; i++)
            {
                MeasureTimeSidelobe(i);
            }
        }

        private void MeasureLevelAndTime(int i)
        {
            var p = _pulses[i];
            var next = i + 1 < Count ? _pulses[i + 1] : null;
            int on0 = Ceil(p.WidthRise), on1 = Floor(p.WidthFall) + 1, body0 = Ceil(p.UpperRise), body1 = Floor(p.UpperFall) + 1;
            Put(Id.ResultsLevelTopLevel, i, Dbm(p.Top));                      // the LevelComputationMethod statistic of the detected on-samples' amplitude
            Put(Id.ResultsLevelBaseLevel, i, Dbm(p.Base));                    // the same statistic of the off-samples before the pulse
            Put(Id.ResultsLevelAverageOnLevel, i, DbmOfPower(MeanPower(on0, on1)));  // mean power between the width-threshold crossings
            Put(Id.ResultsLevelPeakLevel, i, Dbm(Max(_amp, p.Start, p.Stop))); // highest power of the detected on-samples
            Put(Id.ResultsLevelAverageLevel, i, DbmOfPower(MeanPower(on0, next == null ? p.GapStop : Ceil(next.WidthRise)))); // mean power over one repetition interval (last pulse: to the end of its off time)

            // Body: the samples between the upper-threshold crossings, with a straight line fitted to their amplitude.
            var residual = new double[Math.Max(body1 - body0, 0)];
            var line = Fit(_amp, body0, body1, 1, residual);
            double half = (body1 - body0 - 1) / 2.0;
            Put(Id.ResultsLevelOvershoot, i, Deviation(Max(_amp, body0, body1), p.Top, p.Top));               // highest body amplitude above the top level
            Put(Id.ResultsLevelDroop, i, Deviation(line[0] - line[1] * half, line[0] + line[1] * half, p.Top)); // fall of the line from the body's start to its end
            Put(Id.ResultsLevelRipple, i, Deviation(p.Top + Max(residual, 0, residual.Length), p.Top + Min(residual, 0, residual.Length), p.Top)); // peak-to-peak of the body about the line

            double width = (p.WidthFall - p.WidthRise) * _dt;
            double repetition = next == null ? double.NaN : (next.WidthRise - p.WidthRise) * _dt; // the last pulse has no next one: NaN
            Put(Id.ResultsTimeRiseTime, i, (p.UpperRise - p.LowerRise) * _dt);   // lower to upper threshold crossing on the rising edge
            Put(Id.ResultsTimeFallTime, i, (p.LowerFall - p.UpperFall) * _dt);   // upper to lower threshold crossing on the falling edge
            Put(Id.ResultsTimePulseWidth, i, width);                             // between the width-threshold crossings
            Put(Id.ResultsTimePulseOffDuration, i, next == null ? double.NaN : (next.WidthRise - p.WidthFall) * _dt); // from this pulse's fall to the next one's rise
            Put(Id.ResultsTimePulseRepetitionInterval, i, repetition);           // from this pulse's rise to the next one's
            Put(Id.ResultsTimeDutyCycle, i, 100 * width / repetition);           // width over repetition interval, percent
        }

        private void MeasureFrequencyAndPhase(int i)
        {
            var p = _pulses[i];
            int n = _amp.Length;
            double point = (int)C(Id.MeasurementPointReference) switch { 0 => p.WidthRise, 2 => p.WidthFall, _ => (p.WidthRise + p.WidthFall) / 2 } + C(Id.MeasurementPointOffset) / _dt;
            double halfAverage = C(Id.MeasurementPointAveragingDuration) / _dt / 2;
            int m0 = Math.Clamp((int)Math.Round(point - halfAverage), 0, n - 1), m1 = Math.Clamp((int)Math.Round(point + halfAverage), m0, n - 1) + 1;
            Put(Id.ResultsFrequencyAndPhaseAveragePhase, i, WrapDegrees(Mean(_phase, m0, m1))); // mean phase over the averaging duration at the measurement point

            // The deviation range: from the edges (width-threshold crossings) inward, or its length in percent of the width about the centre.
            double r0, r1;
            if ((int)C(Id.DeviationRangeReference) == 0)
            {
                r0 = p.WidthRise + C(Id.DeviationRangeEdgeStart) / _dt;
                r1 = p.WidthFall - C(Id.DeviationRangeEdgeStop) / _dt;
            }
            else
            {
                double centre = (p.WidthRise + p.WidthFall) / 2, half = (p.WidthFall - p.WidthRise) * C(Id.DeviationRangeLength) / 200;
                r0 = centre - half;
                r1 = centre + half;
            }

            int d0 = Math.Max(Ceil(r0), 1), d1 = Math.Min(Floor(r1) + 1, n);
            if (d1 - d0 < 4)
            {
                return;
            }

            // Errors against the model ModulationType says: CW a constant frequency, linear FM a straight-line frequency,
            // triangular FM a straight line on each half of the range; the phase model is the integral of that.
            int modulation = (int)C(Id.ModulationType);
            var phaseError = Residual(_phase, d0, d1, modulation == 0 ? 1 : 2, modulation == 2);
            var frequencyError = Residual(_freq, d0, d1, modulation == 0 ? 0 : 1, modulation == 2);
            Put(Id.ResultsFrequencyAndPhaseAverageFrequency, i, Mean(_freq, d0, d1));                                  // mean frequency over the range
            Put(Id.ResultsFrequencyAndPhasePhaseDeviation, i, (Max(_phase, d0, d1) - Min(_phase, d0, d1)) * 180 / Math.PI); // peak-to-peak phase over the range
            Put(Id.ResultsFrequencyAndPhaseFrequencyDeviation, i, Max(_freq, d0, d1) - Min(_freq, d0, d1));          // peak-to-peak frequency over the range
            PutErrors(i, Id.ResultsFrequencyandPhasePhaseErrorRMS, Id.ResultsFrequencyandPhasePhaseErrorPeak, Id.ResultsFrequencyandPhasePhaseErrorPeakLocation, phaseError, 180 / Math.PI, d0 - p.WidthRise);
            PutErrors(i, Id.ResultsFrequencyandPhaseFrequencyErrorRMS, Id.ResultsFrequencyandPhaseFrequencyErrorPeak, Id.ResultsFrequencyandPhaseFrequencyErrorPeakLocation, frequencyError, 1, d0 - p.WidthRise);
            Put(Id.ResultsFMChirpRate, i, Fit(_freq, d0, d1, 1, null)[1] / _dt);          // slope of the straight line fitted to the frequency, Hz/s
            Put(Id.ResultsFMChirpRate2, i, Fit(_freq, d0, d1, 2, null)[2] / (_dt * _dt)); // t² coefficient of the parabola fitted to it, Hz/s²
        }

        /// <summary>Puts the RMS and the largest magnitude of an error, and where the latter is (seconds after the pulse's width-threshold rise).</summary>
        private void PutErrors(int i, Id rms, Id peak, Id location, double[] error, double scale, double startOffset)
        {
            int at = 0;
            for (int k = 1; k < error.Length; k++)
            {
                at = Math.Abs(error[k]) > Math.Abs(error[at]) ? k : at;
            }

            Put(rms, i, scale * Math.Sqrt(error.Average(e => e * e)));
            Put(peak, i, scale * Math.Abs(error[at]));
            Put(location, i, (startOffset + at) * _dt);
        }

        private void MeasureTimeSidelobe(int i)
        {
            var c = Correlation(i, out int zeroLag);
            int peak = Array.IndexOf(c, c.Max());
            Put(Id.ResultsTimeSidelobePeakCorrelation, i, c[peak]); // highest normalized correlation with the reference pulse
            if (c[peak] < C(Id.TimeSidelobeMinimumCorrelation))
            {
                return;
            }

            int a = Walk(c, peak, -1, (j, k) => c[j] >= c[peak] / 2), b = Walk(c, peak, 1, (j, k) => c[j] >= c[peak] / 2);
            double mainlobe = (b - a + 1) * _dt;
            Put(Id.ResultsTimeSidelobeDelay, i, (peak - zeroLag) * _dt);                                        // lag of the correlation peak
            Put(Id.ResultsTimeSidelobeMainlobeWidth, i, mainlobe);                                              // width where the correlation is at least half its peak (-6 dB)
            Put(Id.ResultsTimeSidelobeCompressionRatio, i, (_pulses[i].WidthFall - _pulses[i].WidthRise) * _dt / mainlobe); // pulse width over mainlobe width

            // The sidelobes lie beyond the first minimum on either side of the peak; NaN when there are none.
            a = Walk(c, a, -1, (j, k) => c[j] <= c[k]);
            b = Walk(c, b, 1, (j, k) => c[j] <= c[k]);
            double sidelobe = Math.Max(a > 0 ? Max(c, 0, a) : double.MinValue, b < c.Length - 1 ? Max(c, b + 1, c.Length) : double.MinValue);
            Put(Id.ResultsTimeSidelobePeakSidelobeLevel, i, sidelobe < 0 ? double.NaN : DbAmplitude(sidelobe / c[peak])); // highest sidelobe relative to the peak, dB
        }

        /// <summary>Steps from index k in that direction while keep(next, current) holds; returns where it stopped.</summary>
        private static int Walk(double[] c, int k, int step, Func<int, int, bool> keep)
        {
            while (k + step >= 0 && k + step < c.Length && keep(k + step, k))
            {
                k += step;
            }

            return k;
        }

        /// <summary>The LevelComputationMethod statistic of the amplitude of samples [from, to): 0 mean, 1 median, 2 mode (of 100 bins).</summary>
        private double Level(int from, int to, int method)
        {
            var values = _amp.Skip(from).Take(to - from).OrderBy(v => v).DefaultIfEmpty(0).ToArray();
            double lowest = values[0], bin = (values[^1] - lowest) / 100;
            if (method == 0 || method == 1 || bin == 0)
            {
                return method == 0 ? values.Average() : values[values.Length / 2];
            }

            var counts = new int[100];
            foreach (var v in values)
            {
                counts[Math.Min((int)((v - lowest) / bin), 99)]++;
            }

            return lowest + (Array.IndexOf(counts, counts.Max()) + 0.5) * bin;
        }

        /// <summary>The amplitude (volts) of a percent threshold between base and top level, in the LevelAmplitudeDomain (0 voltage, 1 power).</summary>
        private double Threshold(Edges p, Id id)
        {
            double fraction = C(id) / 100;
            return C(Id.LevelAmplitudeDomain) == 1
                ? Math.Sqrt(p.Base * p.Base + fraction * (p.Top * p.Top - p.Base * p.Base))
                : p.Base + fraction * (p.Top - p.Base);
        }

        /// <summary>Fractional sample index where the amplitude passes through the level on the rising (or falling) edge, nearest the detected edge.</summary>
        private double Crossing(Edges p, double level, bool rising)
        {
            int outward = rising ? -1 : 1, k = rising ? p.Start : p.Stop - 1, outer = rising ? p.GapStart : p.GapStop - 1, inner = rising ? p.Stop - 1 : p.Start;
            while (_amp[k] >= level && k != outer && _amp[k + outward] >= level)
            {
                k += outward;
            }

            while (_amp[k] < level && k != inner)
            {
                k -= outward;
            }

            int beyond = k + outward;
            return beyond < 0 || beyond >= _amp.Length || _amp[beyond] >= level || _amp[k] < level ? k : k + outward * (_amp[k] - level) / (_amp[k] - _amp[beyond]);
        }

        private double MeanPower(int from, int to) => to > from ? _amp.Skip(from).Take(to - from).Average(a => a * a / Ohms) : double.NaN;

        /// <summary>An amplitude deviation in the AmplitudeDeviationUnit: 0 percent of the top level, 1 dB.</summary>
        private double Deviation(double high, double low, double top) => C(Id.AmplitudeDeviationUnit) == 1 ? 20 * Math.Log10(high / low) : 100 * (high - low) / top;

        /// <summary>
        /// Least-squares polynomial fit of y over [from, to) against the sample index; returns the coefficients in per-sample
        /// units about the range centre (NaN when too few samples) and writes y minus the fit to residual[at...] if given.
        /// </summary>
        private static double[] Fit(double[] y, int from, int to, int order, double[] residual, int at = 0)
        {
            int m = order + 1;
            double centre = (from + to - 1) / 2.0, scale = Math.Max((to - from - 1) / 2.0, 1);
            var coefficients = Enumerable.Repeat(double.NaN, 3).ToArray();
            if (to - from > order)
            {
                // Normal equations in x = (k - centre) / scale, solved by Gauss-Jordan elimination.
                var a = new double[m, m + 1];
                for (int k = from; k < to; k++)
                {
                    double x = (k - centre) / scale;
                    for (int r = 0; r < m; r++)
                    {
                        for (int q = 0; q < m; q++)
                        {
                            a[r, q] += Math.Pow(x, r + q);
                        }

                        a[r, m] += Math.Pow(x, r) * y[k];
                    }
                }

                for (int r = 0; r < m; r++)
                {
                    for (int row = 0; row < m; row++)
                    {
                        double factor = row == r ? 0 : a[row, r] / a[r, r];
                        for (int q = 0; q <= m; q++)
                        {
                            a[row, q] -= factor * a[r, q];
                        }
                    }
                }

                for (int r = 0; r < m; r++)
                {
                    coefficients[r] = a[r, m] / a[r, r] / Math.Pow(scale, r);
                }
            }

            for (int k = from; residual != null && k < to; k++)
            {
                double x = k - centre;
                residual[at + k - from] = y[k] - coefficients.Take(m).Select((c, r) => c * Math.Pow(x, r)).Sum();
            }

            return coefficients;
        }

        /// <summary>y over [from, to) minus a polynomial fit of that order, fitted to the whole range or to each half.</summary>
        private static double[] Residual(double[] y, int from, int to, int order, bool halves)
        {
            var residual = new double[to - from];
            int middle = halves ? (from + to) / 2 : to;
            Fit(y, from, middle, order, residual);
            if (halves)
            {
                Fit(y, middle, to, order, residual, middle - from);
            }

            return residual;
        }

        /// <summary>Index of the pulse at that position of that burst, or -1 when there is none.</summary>
        private int PulseAt(int burst, int position)
        {
            int index = burst * BurstLength + position;
            return burst >= 0 && position >= 0 && position < BurstLength && index < Count ? index : -1;
        }

        /// <summary>
        /// The stability window of a pulse: its IQ from the width-threshold rise, as many samples as the narrowest pulse has,
        /// so that all pulses line up sample by sample.
        /// </summary>
        private Complex[] Segment(int i)
        {
            int length = _pulses.Min(p => Floor(p.WidthFall) - Ceil(p.WidthRise) + 1);
            return _iq.Skip(Ceil(_pulses[i].WidthRise)).Take(length).Select(s => new Complex(s.Real, s.Imaginary)).ToArray();
        }

        /// <summary>The pulse's IQ at the given percentages of its width.</summary>
        private Complex[] Points(int i, double[] percents)
        {
            var p = _pulses[i];
            return percents.Select(pc => _iq[Math.Clamp((int)Math.Round(p.WidthRise + pc / 100 * (p.WidthFall - p.WidthRise)), 0, _iq.Length - 1)])
                .Select(s => new Complex(s.Real, s.Imaginary)).ToArray();
        }

        /// <summary>The pulse's IQ between its width-threshold crossings.</summary>
        private Complex[] OnSamples(int i) => _iq.Skip(Ceil(_pulses[i].WidthRise)).Take(Floor(_pulses[i].WidthFall) - Ceil(_pulses[i].WidthRise) + 1).Select(s => new Complex(s.Real, s.Imaginary)).ToArray();

        /// <summary>
        /// Normalized cross-correlation of pulse i's on-samples x with the reference pulse's r, |Σ x[k+m]·conj(r[k])| / √(Ex·Er),
        /// for lags m from -(length of r - 1) (index 0) through zeroLag (m = 0) to length of x - 1.
        /// </summary>
        private double[] Correlation(int i, out int zeroLag)
        {
            var x = OnSamples(i);
            var r = OnSamples(Reference);
            zeroLag = r.Length - 1;
            double norm = Math.Sqrt(x.Sum(v => v.Magnitude * v.Magnitude) * r.Sum(v => v.Magnitude * v.Magnitude));
            var c = new double[Math.Max(x.Length + r.Length - 1, 0)];
            for (int j = 0; j < c.Length; j++)
            {
                int lag = j - zeroLag;
                var sum = Complex.Zero;
                for (int k = Math.Max(0, -lag); k < r.Length && k + lag < x.Length; k++)
                {
                    sum += x[k + lag] * Complex.Conjugate(r[k]);
                }

                c[j] = sum.Magnitude / norm;
            }

            return c;
        }

        /// <summary>
        /// Stability of pulses against their references, in dB: amplitude Σ(|a|-|r|)² / Σ|r|², phase the mean of (∠a-∠r)² in rad²,
        /// total Σ|a-r|² / Σ|r|²; per sample index (perSample) or pooled over all samples. Empty arrays when there are no pairs.
        /// </summary>
        private static double[][] Stability(List<(Complex[] Pulse, Complex[] Reference)> pairs, bool perSample)
        {
            int length = pairs.Count == 0 ? 0 : perSample ? pairs.Min(pair => pair.Pulse.Length) : 1;
            var sums = new double[4, length];
            var counts = new int[length];
            foreach (var (a, r) in pairs)
            {
                for (int k = 0; k < Math.Min(a.Length, r.Length) && (k < length || !perSample); k++)
                {
                    int bucket = perSample ? k : 0;
                    sums[0, bucket] += Math.Pow(a[k].Magnitude - r[k].Magnitude, 2);
                    sums[1, bucket] += Math.Pow(Wrap(a[k].Phase - r[k].Phase), 2);
                    sums[2, bucket] += Math.Pow((a[k] - r[k]).Magnitude, 2);
                    sums[3, bucket] += Math.Pow(r[k].Magnitude, 2);
                    counts[bucket]++;
                }
            }

            return new[]
            {
                Enumerable.Range(0, length).Select(b => Db(sums[0, b] / sums[3, b])).ToArray(),
                Enumerable.Range(0, length).Select(b => Db(sums[1, b] / counts[b])).ToArray(),
                Enumerable.Range(0, length).Select(b => Db(sums[2, b] / sums[3, b])).ToArray(),
            };
        }
    }
}
