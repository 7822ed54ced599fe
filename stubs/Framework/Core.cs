// Stand-in for the host framework's plain services: NationalInstruments.Core (Log and the collection
// extensions), NationalInstruments.FeatureToggles, the framework's shared enums and resource strings,
// and the plug-in contracts of NationalInstruments.InstrumentFramework.Plugin and .RFmx.Plugin.
using System;
using System.Collections.Generic;
using System.IO;

namespace NationalInstruments.Core
{
    /// <summary>The framework's error log.</summary>
    public static class Log
    {
        /// <summary>Gets or sets where reported errors are written.</summary>
        public static TextWriter Writer { get; set; } = Console.Error;

        /// <summary>Reports an internal error.</summary>
        public static void ReportErrorInternal(uint code, string message)
        {
            Writer.WriteLine($"error {code}: {message}");
        }
    }

    /// <summary>Collection helpers.</summary>
    public static class EnumerableExtensions
    {
        /// <summary>Runs the action on each item.</summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>Removes the items that match and returns how many were removed.</summary>
        public static int RemoveWhere<T>(this List<T> items, Predicate<T> match)
        {
            return items.RemoveAll(match);
        }
    }
}

namespace NationalInstruments.FeatureToggles
{
    /// <summary>The feature toggles of the application: each is on unless turned off.</summary>
    public static class FeatureToggleManager
    {
        private static readonly HashSet<string> _disabled = new HashSet<string>();

        public static bool IsEnabled(string toggleName)
        {
            lock (_disabled)
            {
                return !_disabled.Contains(toggleName);
            }
        }

        public static void SetEnabled(string toggleName, bool enabled)
        {
            lock (_disabled)
            {
                if (enabled)
                {
                    _disabled.Remove(toggleName);
                }
                else
                {
                    _disabled.Add(toggleName);
                }
            }
        }
    }

    /// <summary>The RFSigAn feature toggles the Pulse plug-in reads.</summary>
    public static class IFRFSigAnFeatureToggles
    {
        public const string PulseAutoLevel = "InstrumentFramework.RFSigAn.FeatureToggle.PulseAutoLevel";
        public const string PulseTimeSidelobe = "InstrumentFramework.RFSigAn.FeatureToggle.PulseTimeSidelobe";

        public static bool IsPulseAutoLevelEnabled => FeatureToggleManager.IsEnabled(PulseAutoLevel);

        public static bool IsPulseTimeSidelobeEnabled => FeatureToggleManager.IsEnabled(PulseTimeSidelobe);
    }
}

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>Who may read and write an attribute.</summary>
    public enum AttributeAccess
    {
        Normal,
        ReadWrite,
        ReadOnly,
        Internal
    }

    /// <summary>When an attribute's value goes to or comes from the driver.</summary>
    public enum UpdateBehavior
    {
        UpdateImmediately,
        RefreshFromInstrument,
        InvalidatesConfiguration,
        ConfigurationRelated,
        IfFetchChangesOrMeasurementReconfigures
    }

    /// <summary>Units of attribute values and axes.</summary>
    public enum Units
    {
        None,
        Hertz,
        Seconds,
        Dbm,
        Decibel,
        Decibels,
        DecibelReferenceOne,
        Degrees,
        Volts,
        Watts,
        LinearGainRatio,
        Percentage
    }

    /// <summary>How a double is shown.</summary>
    public enum DoubleFormattingMode
    {
        DigitsOfPrecision,
        FixedDecimalPlaces,
        Adaptive
    }
}

namespace NationalInstruments.InstrumentFramework.Resources
{
    /// <summary>Unit labels.</summary>
    public static class Strings
    {
        public static string Db => "dB";

        public static string Hz => "Hz";

        public static string S => "s";
    }
}

namespace NationalInstruments.InstrumentFramework.RFSigAn.Resources
{
    /// <summary>RFSigAn texts.</summary>
    public static class Strings
    {
        public static string SpectrumDataNotSupported => "Spectrum data is not supported by this measurement.";

        public static string TraceLabel => "Trace";

        public static string AmplitudeTrace => "Amplitude Trace";

        public static string SecondsAxisLabel => "Time (s)";
    }
}

namespace NationalInstruments.InstrumentFramework.Plugin
{
    /// <summary>Notifications that an operation reports to the user.</summary>
    public interface IInstrumentNotificationCollection
    {
        void Add(string notification);
    }
}

namespace NationalInstruments.InstrumentFramework.RFmx.Plugin
{
    /// <summary>MEF contract names of the RFmx attribute infos.</summary>
    public static class RFmxAttributeMetadata
    {
        public const string SelectedPortContractName = "RFmx.SelectedPortAttributeInfo";
        public const string DeembeddingFilePathContractName = "RFmx.DeembeddingFilePathAttributeInfo";
    }
}
