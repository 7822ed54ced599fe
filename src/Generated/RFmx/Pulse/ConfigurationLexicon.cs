using NationalInstruments.InstrumentFramework.RFmx;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse
{
	/// <summary> Provides access to post measurement results configuration lexicons.</summary>
	public static class ConfigurationLexicon
	{
		/// <summary>
		/// These values are the keys actually stored and matched. Renaming a property leaves the
		/// key unchanged, but editing a value here changes what every caller configures.
		/// </summary>
		private const string PulseToPulseStabilityTraceKey = "PulseToPulseStabilityTrace";
		/// <summary>
		/// The I, Q and IQ time trace keys are shortened forms that do not match their property
		/// names. Callers must read the key through the property and never rebuild it from the
		/// property name.
		/// </summary>
		private const string IQVsTimeTraceKey = "IQTTrace";
		private const string IVsTimeTraceKey = "ITTrace";
		private const string QVsTimeTraceKey = "QTTrace";
		private const string AmplitudeTraceKey = "AmplitudeTrace";
		private const string PulseStabilityTraceKey = "PulseStabilityTrace";
		private const string BurstSelectedPositionStabilityTraceKey = "BurstSelectedPositionStabilityTrace";
		private const string FrequencyTraceKey = "FrequencyTrace";
		private const string PhaseWrappedTraceKey = "PhaseWrappedTrace";
		private const string MultipleMeasurementPointsStabilityTraceKey = "MultipleMeasurementPointsStabilityTrace";
		private const string IntrapulseStabilityTraceKey = "IntrapulseStabilityTrace";
		private const string BurstIntrapulseStabilityTraceKey = "BurstIntrapulseStabilityTrace";
		private const string TimeSidelobeTraceKey = "TimeSidelobeTrace";

		/// <summary> Gets the key used to configure the PulseToPulseStabilityTrace Post Measurement results.</summary>
		public static string PulseToPulseStabilityTrace
		{
			// Each getter returns its constant unchanged, so the key stays the same for the
			// lifetime of the process.
			get { return PulseToPulseStabilityTraceKey; }
		}

		/// <summary> Gets the key used to configure the I vs Time Trace Post Measurement results.</summary>
		public static string IVsTimeTrace
		{
			get { return IVsTimeTraceKey; }
		}

		/// <summary> Gets the key used to configure the IQ vs Time Trace Post Measurement results.</summary>
		public static string IQVsTimeTrace
		{
			get { return IQVsTimeTraceKey; }
		}

		/// <summary> Gets the key used to configure the Q vs Time Trace Post Measurement results.</summary>
		public static string QVsTimeTrace
		{
			get { return QVsTimeTraceKey; }
		}

		/// <summary> Gets the key used to configure the AmplitudeTrace Post Measurement results.</summary>
		public static string AmplitudeTrace
		{
			get { return AmplitudeTraceKey; }
		}

		/// <summary> Gets the key used to configure the PulseStabilityTrace Post Measurement results.</summary>
		public static string PulseStabilityTrace
		{
			get { return PulseStabilityTraceKey; }
		}

		/// <summary> Gets the key used to configure the BurstSelectedPositionStabilityTrace Post Measurement results.</summary>
		public static string BurstSelectedPositionStabilityTrace
		{
			get { return BurstSelectedPositionStabilityTraceKey; }
		}

		/// <summary> Gets the key used to configure the FrequencyTrace Post Measurement results.</summary>
		public static string FrequencyTrace
		{
			get { return FrequencyTraceKey; }
		}

		/// <summary> Gets the key used to configure the PhaseWrappedTrace Post Measurement results.</summary>
		public static string PhaseWrappedTrace
		{
			get { return PhaseWrappedTraceKey; }
		}

		/// <summary> Gets the key used to configure the MultipleMeasurementPointsStabilityTrace Post Measurement results.</summary>
		public static string MultipleMeasurementPointsStabilityTrace
		{
			get { return MultipleMeasurementPointsStabilityTraceKey; }
		}

		/// <summary> Gets the key used to configure the IntrapulseStabilityTrace Post Measurement results.</summary>
		public static string IntrapulseStabilityTrace
		{
			get { return IntrapulseStabilityTraceKey; }
		}

		/// <summary> Gets the key used to configure the BurstIntrapulseStabilityTrace Post Measurement results.</summary>
		public static string BurstIntrapulseStabilityTrace
		{
			get { return BurstIntrapulseStabilityTraceKey; }
		}

		/// <summary> Gets the key used to configure the TimeSidelobeTrace Post Measurement results.</summary>
		public static string TimeSidelobeTrace
		{
			get { return TimeSidelobeTraceKey; }
		}
	}
}
