using System;
using System.Linq;
using NationalInstruments.InstrumentFramework.Examples.RFmxPulse;
using NationalInstruments.InstrumentFramework.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Tests
{
    /// <summary>Inputs for the stand-in instrument, and the host example's objects over them.</summary>
    internal static class TestHost
    {
        public const double SampleRate = 10e6;

        /// <summary>Rectangular pulses at 10 MS/s, one per amplitude (volts), width and period in samples, on a small floor.</summary>
        public static ComplexWaveform<ComplexSingle> Pulses(double[] amplitudes, int width = 50, int period = 250)
        {
            // Pulses start at sample 50, so 50 floor samples lead and 50 trail. Three pulses of
            // period 250 give 850 samples.
            var samples = new ComplexSingle[amplitudes.Length * period + 100];
            for (var i = 0; i < samples.Length; i++)
            {
                // Integer division truncates toward zero, so samples 1 to 49 also give pulse 0,
                // with a negative remainder. The i >= 50 check keeps them off.
                var pulse = (i - 50) / period;
                var on = i >= 50 && pulse < amplitudes.Length && (i - 50) % period < width;
                // Off samples sit at 0.001 V, 40 dB below the default 0.1 V pulses.
                var magnitude = on ? amplitudes[pulse] : 0.001;
                // This is a 100 kHz tone. The phase advances 2π/100 per sample, and the magnitude
                // stays constant.
                var phase = 2 * Math.PI * 1e5 * i / SampleRate;
                samples[i] = new ComplexSingle((float)(magnitude * Math.Cos(phase)), (float)(magnitude * Math.Sin(phase)));
            }

            return ComplexWaveform<ComplexSingle>.FromArray1D(samples, PrecisionWaveformTiming.CreateWithRegularInterval(1 / SampleRate));
        }

        public static PulseHost Create(params double[] amplitudes)
        {
            // Passing no amplitudes gives three 0.1 V pulses.
            return new PulseHost(Pulses(amplitudes.Length == 0 ? new[] { 0.1, 0.1, 0.1 } : amplitudes));
        }

        /// <summary>Runs a measurement with the settings and queries its results.</summary>
        public static PulseHost Measure(double[] amplitudes, params string[] settings)
        {
            var host = Create(amplitudes);
            foreach (var setting in settings)
            {
                Xunit.Assert.Null(host.Apply(setting));
            }

            Xunit.Assert.Equal(0, host.Run());
            host.QueryResults();
            return host;
        }

        /// <summary>
        /// Unboxing needs the exact stored type, so these tests read integer attributes as long.
        /// Reading one as int would throw InvalidCastException.
        /// </summary>
        public static T Value<T>(this PulseHost host, string tag) => (T)host.Attributes[tag].Value;

        /// <summary>The tags of a list of view-model attributes, groups flattened, as "Group/Tag".</summary>
        public static string[] Tags(this System.Collections.Generic.IEnumerable<IViewModelAttribute> items, string group = "")
        {
            // A group with an empty label adds no prefix, so its children appear at the group's
            // own level.
            return items.SelectMany(item => item.Attribute != null
                ? new[] { group + item.Attribute.Tag }
                : item.Children.Tags(item.Label.Length > 0 ? group + item.Label + "/" : group)).ToArray();
        }
    }
}
