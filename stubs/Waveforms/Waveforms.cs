// Stand-in for NI's waveform data types (NationalInstruments.Common): ComplexSingle, the analog and
// complex waveforms with their precision timing, and Spectrum. Only the members the plug-in, the RFmx
// stand-in and the host example use.
using System;

namespace NationalInstruments
{
    /// <summary>A complex number of two single-precision parts.</summary>
    public struct ComplexSingle
    {
        public ComplexSingle(float real, float imaginary)
        {
            Real = real;
            Imaginary = imaginary;
        }

        public float Real { get; set; }

        public float Imaginary { get; set; }

        /// <summary>Gets |z|.</summary>
        public float Magnitude => MathF.Sqrt(Real * Real + Imaginary * Imaginary);

        /// <summary>Gets the angle of z in radians.</summary>
        public float Phase => MathF.Atan2(Imaginary, Real);

        public override string ToString() => $"{Real}{(Imaginary < 0 ? "-" : "+")}{Math.Abs(Imaginary)}i";
    }

    /// <summary>Timing of a waveform sampled at a regular interval.</summary>
    public sealed class PrecisionWaveformTiming
    {
        private PrecisionWaveformTiming(double sampleInterval, double timeOffset)
        {
            SampleInterval = sampleInterval;
            TimeOffset = timeOffset;
        }

        /// <summary>Gets the time between two samples, in seconds.</summary>
        public double SampleInterval { get; }

        /// <summary>Gets the time of the first sample, in seconds.</summary>
        public double TimeOffset { get; }

        public static PrecisionWaveformTiming CreateWithRegularInterval(double sampleInterval, double timeOffset = 0)
        {
            return new PrecisionWaveformTiming(sampleInterval, timeOffset);
        }
    }

    /// <summary>Samples of one channel with their timing.</summary>
    public class Waveform<T>
    {
        private readonly T[] _data;

        protected Waveform(T[] data, PrecisionWaveformTiming timing)
        {
            _data = data;
            PrecisionTiming = timing ?? PrecisionWaveformTiming.CreateWithRegularInterval(1);
        }

        public int SampleCount => _data.Length;

        public string ChannelName { get; set; } = string.Empty;

        public PrecisionWaveformTiming PrecisionTiming { get; set; }

        public T[] GetRawData() => _data;
    }

    /// <summary>A real-valued waveform.</summary>
    public sealed class AnalogWaveform<T> : Waveform<T>
    {
        private AnalogWaveform(T[] data, PrecisionWaveformTiming timing) : base(data, timing)
        {
        }

        public static AnalogWaveform<T> FromArray1D(T[] data, PrecisionWaveformTiming timing = null) => new AnalogWaveform<T>(data, timing);
    }

    /// <summary>A complex-valued (IQ) waveform.</summary>
    public sealed class ComplexWaveform<T> : Waveform<T>
    {
        private ComplexWaveform(T[] data, PrecisionWaveformTiming timing) : base(data, timing)
        {
        }

        public static ComplexWaveform<T> FromArray1D(T[] data, PrecisionWaveformTiming timing = null) => new ComplexWaveform<T>(data, timing);
    }

    /// <summary>A power spectrum.</summary>
    public sealed class Spectrum<T>
    {
        public Spectrum(T[] data, double startFrequency, double frequencyIncrement)
        {
            Data = data;
            StartFrequency = startFrequency;
            FrequencyIncrement = frequencyIncrement;
        }

        public T[] Data { get; }

        public double StartFrequency { get; }

        public double FrequencyIncrement { get; }
    }
}
