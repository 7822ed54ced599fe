// Stand-in for the RFmx InstrMX session (NationalInstruments.RFmx.InstrMX) and the instrument behind it: the session
// keeps the pulse signal configurations and the IQ record at the instrument's RF input, which acquisitions read.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.RFmx.PulseMX;

namespace NationalInstruments.RFmx.InstrMX
{
    /// <summary>The RFmx personalities a signal configuration can belong to.</summary>
    public enum RFmxInstrMXPersonalities
    {
        None = 0,
        Pulse = 1,
    }

    /// <summary>The state of a signal configuration.</summary>
    public enum RFmxInstrMXSignalConfigurationState
    {
        /// <summary>No such signal configuration.</summary>
        Invalid,

        /// <summary>The signal configuration exists and has never measured.</summary>
        Created,

        /// <summary>The signal configuration has measured at least once.</summary>
        WarmStarted,
    }

    /// <summary>Units of a power value.</summary>
    public enum RFmxInstrMXPowerUnits
    {
        Dbm,
        VoltsPeak,
        Watts,
    }

    /// <summary>The error an RFmx call reports.</summary>
    public sealed class RFmxException : Exception
    {
        /// <summary>Creates the error with its message.</summary>
        public RFmxException(string message) : base(message)
        {
        }
    }

    /// <summary>An RFmx instrument session.</summary>
    public sealed class RFmxInstrMX : IDisposable
    {
        /// <summary>Opens a session to the instrument of that resource name.</summary>
        public RFmxInstrMX(string resourceName, string optionString)
        {
            ResourceName = resourceName;
            OptionString = optionString ?? string.Empty;
        }

        /// <summary>Gets the resource name the session was opened with.</summary>
        public string ResourceName { get; }

        /// <summary>Gets the option string the session was opened with.</summary>
        public string OptionString { get; }

        /// <summary>The pulse signal configurations of the session, by signal name ("" is the default signal).</summary>
        internal Dictionary<string, RFmxPulseMX> PulseSignals { get; } = new Dictionary<string, RFmxPulseMX>();

        /// <summary>The IQ record at the RF input, or null when nothing is connected.</summary>
        internal ComplexWaveform<ComplexSingle> Input { get; private set; }

        /// <summary>
        /// Puts an IQ record (volts into 50 ohm) at the instrument's RF input; acquisitions read it. Only the stand-in
        /// has this member: it takes the place of the signal cabled to the real instrument.
        /// </summary>
        public void ConnectInput(ComplexWaveform<ComplexSingle> iq)
        {
            Input = iq;
        }

        /// <summary>Gets whether the signal configuration named in the selector exists and has measured.</summary>
        public int GetSignalConfigurationState(string selectorString, RFmxInstrMXPersonalities personality, out RFmxInstrMXSignalConfigurationState state, out ulong timestamp)
        {
            state = RFmxInstrMXSignalConfigurationState.Invalid;
            timestamp = 0;
            if (personality == RFmxInstrMXPersonalities.Pulse && PulseSignals.TryGetValue(RFmxSelector.Part(selectorString, "signal") ?? string.Empty, out var signal))
            {
                state = signal.MeasurementCount > 0 ? RFmxInstrMXSignalConfigurationState.WarmStarted : RFmxInstrMXSignalConfigurationState.Created;
                timestamp = signal.MeasurementCount;
            }

            return 0;
        }

        /// <summary>Gets the result most recently measured on the signal ("" when none); resultState is 1 when there is one, else 0.</summary>
        public int GetActiveResultName(string selectorString, RFmxInstrMXPersonalities personality, out string resultName, out int resultState)
        {
            resultName = string.Empty;
            resultState = 0;
            if (personality == RFmxInstrMXPersonalities.Pulse && PulseSignals.TryGetValue(RFmxSelector.Part(selectorString, "signal") ?? string.Empty, out var signal) && signal.MeasurementCount > 0)
            {
                resultName = signal.ActiveResultName;
                resultState = 1;
            }

            return 0;
        }

        /// <summary>Sets a double attribute of the signal named in the selector.</summary>
        public int SetAttributeDouble(string selectorString, int attributeId, double value) => Signal(selectorString).SetAttributeDouble(Rest(selectorString), attributeId, value);

        /// <summary>Gets a double attribute of the signal (and result) named in the selector.</summary>
        public int GetAttributeDouble(string selectorString, int attributeId, out double value) => Signal(selectorString).GetAttributeDouble(Rest(selectorString), attributeId, out value);

        /// <summary>Sets an integer attribute of the signal named in the selector.</summary>
        public int SetAttributeInt(string selectorString, int attributeId, int value) => Signal(selectorString).SetAttributeInt(Rest(selectorString), attributeId, value);

        /// <summary>Gets an integer attribute of the signal (and result) named in the selector.</summary>
        public int GetAttributeInt(string selectorString, int attributeId, out int value) => Signal(selectorString).GetAttributeInt(Rest(selectorString), attributeId, out value);

        /// <summary>Sets a string attribute of the signal named in the selector.</summary>
        public int SetAttributeString(string selectorString, int attributeId, string value) => Signal(selectorString).SetAttributeString(Rest(selectorString), attributeId, value);

        /// <summary>Gets a string attribute of the signal named in the selector.</summary>
        public int GetAttributeString(string selectorString, int attributeId, out string value) => Signal(selectorString).GetAttributeString(Rest(selectorString), attributeId, out value);

        /// <summary>Gets a double-array attribute of the signal (and result) named in the selector.</summary>
        public int GetAttributeDoubleArray(string selectorString, int attributeId, ref double[] value) => Signal(selectorString).GetAttributeDoubleArray(Rest(selectorString), attributeId, ref value);

        /// <summary>Closes the session.</summary>
        public void Dispose()
        {
            PulseSignals.Clear();
            Input = null;
        }

        private RFmxPulseMX Signal(string selectorString) => this.GetPulseSignalConfiguration(RFmxSelector.Part(selectorString, "signal") ?? string.Empty);

        private static string Rest(string selectorString) => RFmxSelector.Without(selectorString, "signal");
    }

    /// <summary>Reads selector strings: parts joined with "/", such as "signal::NAME" and "result::NAME".</summary>
    internal static class RFmxSelector
    {
        /// <summary>Gets the NAME of the "kind::NAME" part, or null when the selector has no such part.</summary>
        public static string Part(string selectorString, string kind)
        {
            var part = Parts(selectorString).FirstOrDefault(p => IsKind(p, kind));
            return part?.Substring(kind.Length + 2);
        }

        /// <summary>Gets the selector without its "kind::NAME" part.</summary>
        public static string Without(string selectorString, string kind) => string.Join("/", Parts(selectorString).Where(p => !IsKind(p, kind)));

        private static bool IsKind(string part, string kind) => part.StartsWith(kind + "::", StringComparison.OrdinalIgnoreCase);

        private static string[] Parts(string selectorString) => (selectorString ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }
}
