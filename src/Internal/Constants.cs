/*
 * Holds the fixed strings that name the Pulse mode and its display text, and the specifiers for
 * its signal, its results and its tier-two identifier.
 */
namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal
{
    internal sealed class Constants
    {
        public const string ModeName = "Pulse";
        public const string ModeDisplayName = "Pulse";
        public const string SignalSpecifier = "PulseSignal";
        public const string ResultsSpecifier = "PulseResult";
        public const string PulseTierTwoIdentifier = "Pulse Identifier";
    }
}
