#pragma warning disable CS0108
namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal
{
    /// <summary>
    /// Being internal, code outside the assembly cannot use these members through this interface.
    /// </summary>
    internal interface IModeOperationsInternal : Mode.IModeOperations
    {
        /// <summary>
        /// Returns an IEnumerable of point waveforms rather than an array, so callers should not
        /// assume indexing or a known count.
        /// </summary>
        int FetchPulseToPulseStabilityTrace(string[] selectorStrings, double timeout, out System.Collections.Generic.IEnumerable<NationalInstruments.InstrumentFramework.RFSigAn.PointWaveform> pulseToPulseStabilityTraces);

        int FetchIQTrace(string[] selectorString, double timeout, out global::System.Collections.Generic.IEnumerable<global::NationalInstruments.InstrumentFramework.RFSigAn.GenericWaveform<global::NationalInstruments.ComplexSingle>> dataArray);

        /// <summary>
        /// The waveform is passed by ref, so the caller supplies an instance for the implementation
        /// to fill or replace, whereas out parameters must always be assigned by the call.
        /// </summary>
        int FetchAmplitudeAnalogWaveform(string selectorString, double timeout, ref global::NationalInstruments.AnalogWaveform<float> analogWaveform);

        int FetchPulseStabilityTrace(string[] selectorString, double timeout, out global::NationalInstruments.AnalogWaveform<float>[] analogWaveform);

        int FetchBurstSelectedPositionStabilityTrace(string[] selectorString, double timeout, out global::NationalInstruments.AnalogWaveform<float>[] analogWaveform);

        int FetchFrequencyTrace(string selectorString, double timeout, ref global::NationalInstruments.AnalogWaveform<float> frequency);

        int FetchPhaseWrappedTrace(string selectorString, double timeout, ref global::NationalInstruments.AnalogWaveform<float> phase);

        int FetchMultipleMeasurementPointsStabilityTrace(string[] selectorString, double timeout, out global::NationalInstruments.AnalogWaveform<float>[] analogWaveform);

        int FetchIntrapulseStabilityTrace(string[] selectorString, double timeout, out global::NationalInstruments.AnalogWaveform<float>[] analogWaveform);

        int FetchBurstIntrapulseStabilityTrace(string[] selectorString, double timeout, out global::NationalInstruments.AnalogWaveform<float>[] analogWaveform);

        int FetchTimeSidelobeTrace(string selectorString, double timeout, ref global::NationalInstruments.AnalogWaveform<float> analogWaveform);
    }
}
