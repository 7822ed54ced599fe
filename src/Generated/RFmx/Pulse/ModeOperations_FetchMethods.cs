using System.Collections.Generic;
using NationalInstruments.RFmx.InstrMX;
using NationalInstruments.InstrumentFramework.Plugin;
using NationalInstruments.InstrumentFramework.RFmx;
using NationalInstruments.InstrumentFramework.RFmx.Pulse;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using rfsigan = NationalInstruments.InstrumentFramework.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse
{
	/// <summary>Provides methods for fetching results from the signal configuration.</summary>
	public static class StaticModeOperations
	{
		/// <summary>Gets the PulseToPulseStabilityTrace Post Measurement results. </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorStrings">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="pulseToPulseStabilityTraces">Returns the PulseToPulseStabilityTrace Post Measurement results. </param>
		public static int FetchPulseToPulseStabilityTrace(IDriverOperations driverOperations, string[] selectorStrings, double timeout, out IEnumerable<rfsigan.PointWaveform> pulseToPulseStabilityTraces)
		{
			// The methods in this class are thin wrappers. Each forwards to the Pulse mode
			// operations of driverOperations and returns that call's integer status unchanged.
			// Overloads that take a selector array return new collections through out. Overloads
			// that take a single selector fill a waveform the caller passes by ref, so the caller
			// must initialize that variable first.
			return driverOperations.GetModeOperations().FetchPulseToPulseStabilityTrace(selectorStrings, timeout, out pulseToPulseStabilityTraces);
		}

		/// <summary>Gets the IQ Trace Post Measurement results.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="dataArray">Returns the IQ Trace Post Measurement results.  </param>
		public static int FetchIQTrace(IDriverOperations driverOperations, string[] selectorString, double timeout, out IEnumerable<rfsigan.GenericWaveform<NationalInstruments.ComplexSingle>> dataArray)
		{
			// This trace is configured through the IQVsTimeTrace key in ConfigurationLexicon,
			// whose stored value differs from its property name.
			return driverOperations.GetModeOperations().FetchIQTrace(selectorString, timeout, out dataArray);
		}

		/// <summary>Gets the AmplitudeTrace Post Measurement results.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="analogWaveform">Returns the AmplitudeTrace Post Measurement results.  </param>
		public static int FetchAmplitudeAnalogWaveform(IDriverOperations driverOperations, string selectorString, double timeout, ref NationalInstruments.AnalogWaveform<float> analogWaveform)
		{
			// The waveform is passed by ref, so the callee may fill the caller's instance or
			// replace it.
			return driverOperations.GetModeOperations().FetchAmplitudeAnalogWaveform(selectorString, timeout, ref analogWaveform);
		}

		/// <summary>Gets the AmplitudeTrace and Phase arrays.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="analogWaveforms">Returns the AmplitudeTrace and Phase arrays.  </param>
		public static int FetchPulseStabilityTrace(IDriverOperations driverOperations, string[] selectorString, double timeout, out NationalInstruments.AnalogWaveform<float>[] analogWaveforms)
		{
			// This method and FetchBurstSelectedPositionStabilityTrace share a signature but
			// forward to different fetches. Swapping the calls would return the other trace with
			// no compile error.
			return driverOperations.GetModeOperations().FetchPulseStabilityTrace(selectorString, timeout, out analogWaveforms);
		}

		/// <summary>Gets the AmplitudeTrace and Phase arrays.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="analogWaveforms">Returns the AmplitudeTrace and Phase arrays.  </param>
		public static int FetchBurstSelectedPositionStabilityTrace(IDriverOperations driverOperations, string[] selectorString, double timeout, out NationalInstruments.AnalogWaveform<float>[] analogWaveforms)
		{
			return driverOperations.GetModeOperations().FetchBurstSelectedPositionStabilityTrace(selectorString, timeout, out analogWaveforms);
		}

		/// <summary>Gets the FrequencyTrace Post Measurement results.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="frequency">Returns the FrequencyTrace Post Measurement results.  </param>
		public static int FetchFrequencyTrace(IDriverOperations driverOperations, string selectorString, double timeout, ref NationalInstruments.AnalogWaveform<float> frequency)
		{
			return driverOperations.GetModeOperations().FetchFrequencyTrace(selectorString, timeout, ref frequency);
		}

		/// <summary>Gets the PhaseWrapped Trace Post Measurement results.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="phase">Returns the PhaseWrapped Trace Post Measurement results.  </param>
		public static int FetchPhaseWrappedTrace(IDriverOperations driverOperations, string selectorString, double timeout, ref NationalInstruments.AnalogWaveform<float> phase)
		{
			return driverOperations.GetModeOperations().FetchPhaseWrappedTrace(selectorString, timeout, ref phase);
		}

		/// <summary>Gets the Multiple Measurement Points Stability Trace Post Measurement results.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="analogWaveforms">Returns the Multiple Measurement Points Stability Trace Post Measurement results.  </param>
		public static int FetchMultiplMeasurementPointsStabilityTrace(IDriverOperations driverOperations, string[] selectorString, double timeout, out NationalInstruments.AnalogWaveform<float>[] analogWaveforms)
		{
			// The public name differs in spelling from the forwarded
			// FetchMultipleMeasurementPointsStabilityTrace. Renaming either one breaks its own
			// callers.
			return driverOperations.GetModeOperations().FetchMultipleMeasurementPointsStabilityTrace(selectorString, timeout, out analogWaveforms);
		}

		/// <summary>Gets the IntraPulse Stability Trace Post Measurement results.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="analogWaveforms">Returns the IntraPulse Stability Trace Post Measurement results.  </param>
		public static int FetchIntraPulseStabilityTrace(IDriverOperations driverOperations, string[] selectorString, double timeout, out NationalInstruments.AnalogWaveform<float>[] analogWaveforms)
		{
			// The public name uses "IntraPulse", while the forwarded call uses "Intrapulse". Both
			// names must stay as they are for their callers.
			return driverOperations.GetModeOperations().FetchIntrapulseStabilityTrace(selectorString, timeout, out analogWaveforms);
		}

		/// <summary>Gets the Burst IntraPulse Stability Trace Post Measurement results.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="analogWaveforms">Returns the Burst IntraPulse Stability Trace Post Measurement results.  </param>
		public static int FetchBurstIntraPulseStabilityTrace(IDriverOperations driverOperations, string[] selectorString, double timeout, out NationalInstruments.AnalogWaveform<float>[] analogWaveforms)
		{
			return driverOperations.GetModeOperations().FetchBurstIntrapulseStabilityTrace(selectorString, timeout, out analogWaveforms);
		}

		/// <summary>Gets the TimeSidelobe Trace Post Measurement results.  </summary>
		/// <param name="driverOperations">An instance implementing <see cref="IDriverOperations"/>.</param>
		/// <param name="selectorString">Specifies result selector string.</param>
		/// <param name="timeout">Defines the timeout value in seconds. Specify -1 to wait indefinitely.</param>
		/// <param name="analogWaveform">Returns the TimeSidelobe Trace Post Measurement results.  </param>
		public static int FetchTimeSidelobeTrace(IDriverOperations driverOperations, string selectorString, double timeout, ref NationalInstruments.AnalogWaveform<float> analogWaveform)
		{
			return driverOperations.GetModeOperations().FetchTimeSidelobeTrace(selectorString, timeout, ref analogWaveform);
		}
		
		/// <summary>
		/// This is an extension method, so a null driverOperations throws NullReferenceException
		/// when ModeOperations is read. The explicit cast throws InvalidCastException when
		/// ModeOperations does not implement IModeOperationsInternal. A null ModeOperations passes
		/// the cast and fails at the forwarded call instead.
		/// </summary>
		private static NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal.IModeOperationsInternal GetModeOperations(this IDriverOperations driverOperations)
		{
			return (NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal.IModeOperationsInternal)driverOperations.ModeOperations;
		}
	}
}
