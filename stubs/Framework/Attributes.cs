// Stand-in for the host framework's attribute model (NationalInstruments.InstrumentFramework.RFSigAn and
// .RFmx.RFSigAn): attributes that keep their initial value, refuse a value outside their range, evaluate
// their availability against the other attributes, and are committed to or queried from the RFmx driver
// by their id; the state, units and range checkers and the value formatters they are built with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.RFmx.InstrMX;

namespace NationalInstruments.InstrumentFramework.RFSigAn
{
    /// <summary>An attribute of a mode or measurement.</summary>
    public interface IDriverAttribute
    {
        string Name { get; }

        string Tag { get; }

        int AttributeId { get; }

        string Folder { get; }

        AttributeAccess Access { get; }

        /// <summary>Gets or sets the attributes the availability and units are evaluated against.</summary>
        IDictionary<string, IDriverAttribute> Context { get; set; }

        bool Available { get; }

        Units Units { get; }

        object Value { get; }

        string FormattedValue { get; }

        /// <summary>Sets the value from its text, refusing one outside the attribute's range.</summary>
        void SetValue(string text);

        void Commit(IDriverOperations driverOperations);

        void Query(IDriverOperations driverOperations, IChannelParameters channelParameter = null);

        void QueryUnvalidated(IDriverOperations driverOperations);
    }

    public interface IDoubleAttribute : IDriverAttribute
    {
        double CurrentValue { get; set; }
    }

    public interface IIntegerAttribute : IDriverAttribute
    {
        long CurrentValue { get; set; }
    }

    public interface IBooleanAttribute : IDriverAttribute
    {
        bool CurrentValue { get; set; }
    }

    public interface IEnumAttribute<T> : IDriverAttribute
    {
        T CurrentValue { get; set; }

        IDictionary<T, string> ValueToString { get; }
    }

    public interface IArrayAttribute<T> : IDriverAttribute
    {
        T[] CurrentValue { get; set; }
    }

    /// <summary>Decides whether an attribute is available from the other attributes.</summary>
    public interface IStateChecker
    {
        bool IsAvailable(IDictionary<string, IDriverAttribute> attributes);
    }

    /// <summary>Channel of a multi-channel query.</summary>
    public interface IChannelParameters
    {
    }

    /// <summary>Attributes repeated per index.</summary>
    public interface IRepeatedAttributesCollection
    {
    }

    /// <summary>What the host hands attribute creation.</summary>
    public sealed class AttributeCreationInfo
    {
    }

    /// <summary>Coerces a value to one the driver accepts.</summary>
    public interface ICoercionStrategy
    {
        double Coerce(double value);
    }

    /// <summary>Keeps values as they are.</summary>
    public sealed class NoCoercionStrategy : ICoercionStrategy
    {
        public double Coerce(double value) => value;
    }

    /// <summary>Formats a value for display.</summary>
    public interface IValueFormatter
    {
        string Format(double value);
    }

    /// <summary>Creates a sequence of one item.</summary>
    public static class EnumerableHelper
    {
        public static IEnumerable<T> ToEnumerable<T>(T item)
        {
            yield return item;
        }
    }
}

namespace NationalInstruments.InstrumentFramework.RFSigAn.Converters
{
    /// <summary>Formats a real value with a number of decimals.</summary>
    public class RealValueFormatter : IValueFormatter
    {
        private readonly int _decimals;

        public RealValueFormatter(int decimals)
        {
            _decimals = decimals;
        }

        public virtual string Format(double value) => value.ToString("F" + _decimals, CultureInfo.InvariantCulture);
    }
}

namespace NationalInstruments.InstrumentFramework.RFmx.RFSigAn
{
    using NationalInstruments.InstrumentFramework.RFSigAn;
    using NationalInstruments.InstrumentFramework.RFSigAn.Converters;

    public interface IRFmxAttribute : IDriverAttribute
    {
    }

    /// <summary>The attributes the framework creates.</summary>
    public abstract class DriverAttribute : IRFmxAttribute
    {
        protected DriverAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, string name, string tag, string folder, IStateChecker availabilityChecker, IUnitsChecker units)
        {
            Access = attributeAccess;
            UpdateBehavior = updateBehavior;
            AttributeId = attributeId;
            SelectorStringBuilder = selectorStringBuilder ?? new EmptySelectorStringBuilder();
            Name = name;
            Tag = tag;
            Folder = folder;
            AvailabilityChecker = availabilityChecker ?? new DefaultStateChecker();
            UnitsChecker = units ?? new DefaultMetricUnitsChecker(Units.None);
        }

        public string Name { get; }

        public string Tag { get; }

        public int AttributeId { get; }

        public string Folder { get; }

        public AttributeAccess Access { get; }

        public UpdateBehavior UpdateBehavior { get; }

        public ISelectorStringBuilder SelectorStringBuilder { get; }

        public IStateChecker AvailabilityChecker { get; }

        public IUnitsChecker UnitsChecker { get; }

        public IDictionary<string, IDriverAttribute> Context { get; set; }

        public bool Available => AvailabilityChecker.IsAvailable(Context ?? new Dictionary<string, IDriverAttribute>());

        public Units Units => UnitsChecker.GetUnits(Context ?? new Dictionary<string, IDriverAttribute>());

        public abstract object Value { get; }

        public virtual string FormattedValue => Convert.ToString(Value, CultureInfo.InvariantCulture);

        public virtual void SetValue(string text)
        {
            throw new InvalidOperationException($"{Name} can't be set.");
        }

        /// <summary>Writes the value to the driver under the attribute's id.</summary>
        public virtual void Commit(IDriverOperations driverOperations)
        {
            if (AttributeId != 0 && Access != AttributeAccess.ReadOnly)
            {
                Write(driverOperations.Session, SelectorStringBuilder.Build(driverOperations.ModeOperations));
            }
        }

        /// <summary>Reads the value from the driver under the attribute's id.</summary>
        public virtual void Query(IDriverOperations driverOperations, IChannelParameters channelParameter = null)
        {
            if (AttributeId != 0)
            {
                Read(driverOperations.Session, SelectorStringBuilder.Build(driverOperations.ModeOperations));
            }
        }

        public virtual void QueryUnvalidated(IDriverOperations driverOperations)
        {
            Query(driverOperations);
        }

        protected virtual void Write(RFmxInstrMX session, string selectorString)
        {
        }

        protected virtual void Read(RFmxInstrMX session, string selectorString)
        {
        }
    }

    /// <summary>An attribute holding a value of type T.</summary>
    public abstract class DriverAttribute<T> : DriverAttribute
    {
        private T _currentValue;

        protected DriverAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, string name, string tag, string folder, IStateChecker availabilityChecker, T initialValue, IUnitsChecker units)
            : base(attributeAccess, updateBehavior, attributeId, selectorStringBuilder, name, tag, folder, availabilityChecker, units)
        {
            _currentValue = initialValue;
            InitialValue = initialValue;
        }

        public T InitialValue { get; }

        /// <summary>Gets or sets the value; a value the attribute refuses throws.</summary>
        public T CurrentValue
        {
            get => _currentValue;
            set
            {
                Validate(value);
                _currentValue = value;
            }
        }

        public override object Value => _currentValue;

        public override void SetValue(string text)
        {
            CurrentValue = Parse(text);
        }

        /// <summary>Sets a value read from the driver, without validation.</summary>
        protected void SetQueriedValue(T value)
        {
            _currentValue = value;
        }

        protected virtual void Validate(T value)
        {
        }

        protected virtual T Parse(string text)
        {
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class DoubleAttribute : DriverAttribute<double>, IDoubleAttribute
    {
        private readonly IValueFormatter _formatter;
        private readonly int _digits;
        private readonly DoubleFormattingMode _formattingMode;

        public DoubleAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, bool isInternalVerification, bool isClonable, string name, string tag, string folder, IStateChecker availabilityChecker, double initialValue, IUnitsChecker units, DefaultDoubleRangeChecker rangeChecker, IValueFormatter formatter, bool isPersistedInConfiguration)
            : this(attributeAccess, updateBehavior, attributeId, selectorStringBuilder, name, tag, folder, availabilityChecker, initialValue, units, rangeChecker, formatter, 6, DoubleFormattingMode.DigitsOfPrecision)
        {
        }

        internal DoubleAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, string name, string tag, string folder, IStateChecker availabilityChecker, double initialValue, IUnitsChecker units, DefaultDoubleRangeChecker rangeChecker, IValueFormatter formatter, int digits, DoubleFormattingMode formattingMode)
            : base(attributeAccess, updateBehavior, attributeId, selectorStringBuilder, name, tag, folder, availabilityChecker, initialValue, units)
        {
            RangeChecker = rangeChecker;
            _formatter = formatter;
            _digits = digits;
            _formattingMode = formattingMode;
        }

        public DefaultDoubleRangeChecker RangeChecker { get; }

        public override string FormattedValue => _formatter?.Format(CurrentValue) ?? ValueFormatting.Format(CurrentValue, _digits, _formattingMode);

        protected override void Validate(double value) => RangeChecker?.Check(Name, value);

        protected override void Write(RFmxInstrMX session, string selectorString) => session.SetAttributeDouble(selectorString, AttributeId, CurrentValue);

        protected override void Read(RFmxInstrMX session, string selectorString)
        {
            session.GetAttributeDouble(selectorString, AttributeId, out var value);
            SetQueriedValue(value);
        }
    }

    public class IntegerAttribute : DriverAttribute<long>, IIntegerAttribute
    {
        public IntegerAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, string name, string tag, string folder, IStateChecker availabilityChecker, long initialValue, IUnitsChecker units, DefaultIntegerRangeChecker rangeChecker)
            : base(attributeAccess, updateBehavior, attributeId, selectorStringBuilder, name, tag, folder, availabilityChecker, initialValue, units)
        {
            RangeChecker = rangeChecker;
        }

        public DefaultIntegerRangeChecker RangeChecker { get; }

        protected override void Validate(long value) => RangeChecker?.Check(Name, value);

        protected override void Write(RFmxInstrMX session, string selectorString) => session.SetAttributeInt(selectorString, AttributeId, checked((int)CurrentValue));

        protected override void Read(RFmxInstrMX session, string selectorString)
        {
            session.GetAttributeInt(selectorString, AttributeId, out var value);
            SetQueriedValue(value);
        }
    }

    public class BooleanAttribute : DriverAttribute<bool>, IBooleanAttribute
    {
        public BooleanAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, string name, string tag, string folder, IStateChecker availabilityChecker, bool initialValue)
            : base(attributeAccess, updateBehavior, attributeId, selectorStringBuilder, name, tag, folder, availabilityChecker, initialValue, null)
        {
        }

        protected override bool Parse(string text) => text.Trim().ToLowerInvariant() switch
        {
            "1" or "true" or "on" => true,
            "0" or "false" or "off" => false,
            _ => throw new FormatException($"{Name} takes true or false, not '{text}'."),
        };

        protected override void Write(RFmxInstrMX session, string selectorString) => session.SetAttributeInt(selectorString, AttributeId, CurrentValue ? 1 : 0);

        protected override void Read(RFmxInstrMX session, string selectorString)
        {
            session.GetAttributeInt(selectorString, AttributeId, out var value);
            SetQueriedValue(value != 0);
        }
    }

    /// <summary>An attribute whose values are the keys of a list of named values.</summary>
    public class EnumAttribute<T> : DriverAttribute<T>, IEnumAttribute<T>
    {
        public EnumAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, string name, string tag, string folder, IStateChecker availabilityChecker, IDictionary<T, string> valueToString, T initialValue)
            : base(attributeAccess, updateBehavior, attributeId, selectorStringBuilder, name, tag, folder, availabilityChecker, initialValue, null)
        {
            ValueToString = valueToString;
        }

        public IDictionary<T, string> ValueToString { get; }

        public override string FormattedValue => ValueToString.TryGetValue(CurrentValue, out var text) ? text : Convert.ToString(CurrentValue, CultureInfo.InvariantCulture);

        protected override void Validate(T value)
        {
            if (!ValueToString.ContainsKey(value))
            {
                throw new ArgumentOutOfRangeException(Name, value, $"{Name} must be one of: {string.Join(", ", ValueToString.Values)}.");
            }
        }

        protected override T Parse(string text)
        {
            var named = ValueToString.FirstOrDefault(pair => string.Equals(pair.Value, text, StringComparison.OrdinalIgnoreCase));
            return named.Value != null ? named.Key : base.Parse(text);
        }

        protected override void Write(RFmxInstrMX session, string selectorString)
        {
            if (CurrentValue is string text)
            {
                session.SetAttributeString(selectorString, AttributeId, text);
            }
            else
            {
                session.SetAttributeInt(selectorString, AttributeId, Convert.ToInt32(CurrentValue, CultureInfo.InvariantCulture));
            }
        }

        protected override void Read(RFmxInstrMX session, string selectorString)
        {
            if (typeof(T) == typeof(string))
            {
                session.GetAttributeString(selectorString, AttributeId, out var text);
                SetQueriedValue((T)(object)text);
            }
            else
            {
                session.GetAttributeInt(selectorString, AttributeId, out var value);
                SetQueriedValue((T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture));
            }
        }
    }

    public class StringAttribute : DriverAttribute<string>
    {
        public StringAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, string name, string tag, string folder, IStateChecker availabilityChecker, string initialValue)
            : base(attributeAccess, updateBehavior, attributeId, selectorStringBuilder, name, tag, folder, availabilityChecker, initialValue, null)
        {
        }

        protected override void Write(RFmxInstrMX session, string selectorString) => session.SetAttributeString(selectorString, AttributeId, CurrentValue);

        protected override void Read(RFmxInstrMX session, string selectorString)
        {
            session.GetAttributeString(selectorString, AttributeId, out var value);
            SetQueriedValue(value);
        }
    }

    public class DoubleArrayAttribute : DriverAttribute<double[]>, IArrayAttribute<double>
    {
        private readonly ICoercionStrategy _coercionStrategy;
        private readonly int _digits;
        private readonly DoubleFormattingMode _formattingMode;

        public DoubleArrayAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, ISelectorStringBuilder selectorStringBuilder, bool isInternalVerification, bool isClonable, string name, string tag, string folder, IStateChecker availabilityChecker, double[] initialValue, double elementInitialValue, ICoercionStrategy coercionStrategy, IUnitsChecker units, DefaultDoubleRangeChecker rangeChecker, int digits, DoubleFormattingMode formattingMode, bool isPersistedInConfiguration)
            : base(attributeAccess, updateBehavior, attributeId, selectorStringBuilder, name, tag, folder, availabilityChecker, initialValue, units)
        {
            _coercionStrategy = coercionStrategy;
            _digits = digits;
            _formattingMode = formattingMode;
        }

        public override string FormattedValue => "[" + string.Join(", ", CurrentValue.Select(value => ValueFormatting.Format(value, _digits, _formattingMode))) + "]";

        protected override void Read(RFmxInstrMX session, string selectorString)
        {
            double[] values = null;
            session.GetAttributeDoubleArray(selectorString, AttributeId, ref values);
            SetQueriedValue(values.Select(_coercionStrategy.Coerce).ToArray());
        }
    }

    /// <summary>Sets the reference level from the input: runs the mode's auto level when committed while set.</summary>
    public sealed class AutoLevelAttribute : BooleanAttribute
    {
        private readonly IDoubleAttribute _measurementInterval;
        private readonly IDoubleAttribute _measurementBandwidth;

        public AutoLevelAttribute(string tag, IStateChecker availabilityChecker, IDoubleAttribute measurementInterval, IDoubleAttribute measurementBandwidth)
            : base(AttributeAccess.Internal, UpdateBehavior.UpdateImmediately, 0, null, "Auto Level", tag, string.Empty, availabilityChecker, false)
        {
            _measurementInterval = measurementInterval;
            _measurementBandwidth = measurementBandwidth;
        }

        public override void Commit(IDriverOperations driverOperations)
        {
            if (CurrentValue)
            {
                driverOperations.ModeOperations.AutoLevel(_measurementInterval.CurrentValue, _measurementBandwidth.CurrentValue);
                CurrentValue = false;
            }
        }
    }

    /// <summary>A button: runs its action when invoked.</summary>
    public sealed class ActionAttribute : DriverAttribute
    {
        private readonly Action _action;

        public ActionAttribute(string name, string tag, IStateChecker availabilityChecker, Action action)
            : base(AttributeAccess.Internal, UpdateBehavior.UpdateImmediately, 0, null, name, tag, string.Empty, availabilityChecker, null)
        {
            _action = action;
        }

        public override object Value => null;

        public void Invoke() => _action();
    }

    /// <summary>Forces a trigger while the trigger type is not None.</summary>
    public sealed class ForceTriggerAttribute : BooleanAttribute
    {
        public const string ForceTriggerAttributeTag = "ForceTrigger";

        public ForceTriggerAttribute(string triggerTypeTag)
            : base(AttributeAccess.Internal, UpdateBehavior.UpdateImmediately, 0, null, "Force Trigger", ForceTriggerAttributeTag, string.Empty, new TriggerEnabledStateChecker(triggerTypeTag), false)
        {
        }
    }

    /// <summary>The reference level expressed in the unit a mode's power-unit attribute selects.</summary>
    public sealed class ReferenceLevelInPowerUnitAttribute : DoubleAttribute
    {
        private readonly int _powerUnitAttributeId;
        private readonly IPowerUnitToInstrUnitConverter _converter;

        public ReferenceLevelInPowerUnitAttribute(ISelectorStringBuilder selectorStringBuilder, string tag, string folder, int referenceLevelAttributeId, int powerUnitAttributeId, IPowerUnitToInstrUnitConverter converter)
            : base(AttributeAccess.Internal, UpdateBehavior.RefreshFromInstrument, referenceLevelAttributeId, selectorStringBuilder, "Reference Level In Power Unit", tag, folder, null, 0, null, null, null, 6, DoubleFormattingMode.DigitsOfPrecision)
        {
            _powerUnitAttributeId = powerUnitAttributeId;
            _converter = converter;
        }

        public RFmxInstrMXPowerUnits PowerUnit { get; private set; }

        public override void Commit(IDriverOperations driverOperations)
        {
        }

        protected override void Read(RFmxInstrMX session, string selectorString)
        {
            session.GetAttributeDouble(selectorString, AttributeId, out var referenceLevelDbm);
            session.GetAttributeInt(selectorString, _powerUnitAttributeId, out var powerUnit);
            PowerUnit = _converter.ConvertUnit(powerUnit);
            var watts = Math.Pow(10, (referenceLevelDbm - 30) / 10);

            // The instrument's power of an IQ voltage v is |v|^2 / 50 ohm.
            SetQueriedValue(PowerUnit switch
            {
                RFmxInstrMXPowerUnits.Watts => watts,
                RFmxInstrMXPowerUnits.VoltsPeak => Math.Sqrt(watts * 50),
                _ => referenceLevelDbm,
            });
        }
    }

    /// <summary>Creates the framework's attributes.</summary>
    public static class AttributeFactory
    {
        private static ISelectorStringBuilder Selector(IDictionary<string, int> signalTypeMap) => new DefaultSelectorStringBuilder(signalTypeMap);

        public static DoubleAttribute CreateDoubleAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, double initialValue, IUnitsChecker units, DefaultDoubleRangeChecker rangeChecker, IValueFormatter formatter, bool isClonable)
        {
            return new DoubleAttribute(attributeAccess, updateBehavior, attributeId, Selector(signalTypeMap), attributeName, tag, availableFolder, availabilityChecker, initialValue, units, rangeChecker, formatter, 6, DoubleFormattingMode.DigitsOfPrecision);
        }

        public static DoubleAttribute CreateDoubleAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, double initialValue, IUnitsChecker units, DefaultDoubleRangeChecker rangeChecker, int digits, DoubleFormattingMode formattingMode, bool isClonable)
        {
            return new DoubleAttribute(attributeAccess, updateBehavior, attributeId, Selector(signalTypeMap), attributeName, tag, availableFolder, availabilityChecker, initialValue, units, rangeChecker, null, digits, formattingMode);
        }

        public static IntegerAttribute CreateIntegerAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, long initialValue, IUnitsChecker units, DefaultIntegerRangeChecker rangeChecker, bool isClonable)
        {
            return new IntegerAttribute(attributeAccess, updateBehavior, attributeId, Selector(signalTypeMap), attributeName, tag, availableFolder, availabilityChecker, initialValue, units, rangeChecker);
        }

        public static EnumAttribute<long> CreateEnumAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, IDictionary<long, string> enumValueToString, long initialValue, bool isClonable, bool resetOnDeviceClear)
        {
            return new EnumAttribute<long>(attributeAccess, updateBehavior, attributeId, Selector(signalTypeMap), attributeName, tag, availableFolder, availabilityChecker, enumValueToString, initialValue);
        }

        public static EnumAttribute<string> CreateEnumAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, IDictionary<string, string> enumValueToString, string initialValue, bool isClonable, bool resetOnDeviceClear)
        {
            return new EnumAttribute<string>(attributeAccess, updateBehavior, attributeId, Selector(signalTypeMap), attributeName, tag, availableFolder, availabilityChecker, enumValueToString, initialValue);
        }

        public static BooleanAttribute CreateBooleanAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, bool initialValue, bool isClonable)
        {
            return new BooleanAttribute(attributeAccess, updateBehavior, attributeId, Selector(signalTypeMap), attributeName, tag, availableFolder, availabilityChecker, initialValue);
        }

        /// <summary>A boolean shown as a False/True list.</summary>
        public static BooleanAttribute CreateBooleanEnumAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, bool initialValue, bool isClonable)
        {
            return CreateBooleanAttribute(attributeAccess, updateBehavior, attributeId, signalTypeMap, perInstance, isInternalVerification, attributeName, tag, availableFolder, availabilityChecker, initialValue, isClonable);
        }

        public static StringAttribute CreateStringAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, string initialValue, bool isClonable)
        {
            return new StringAttribute(attributeAccess, updateBehavior, attributeId, Selector(signalTypeMap), attributeName, tag, availableFolder, availabilityChecker, initialValue);
        }

        /// <summary>The trigger type; the digital-edge and IQ-power-edge source attributes go with their types.</summary>
        public static EnumAttribute<long> CreateTriggerTypeAttribute(int attributeId, IDictionary<string, int> loadClassificationMap, string triggerTypeMode, string visibleFolder, long defaultValue, int triggerDigitalEdgeModeAttributeId, int triggerIQPowerEdgeAttributeId)
        {
            var triggerTypes = new Dictionary<long, string>
            {
                { (long)RFmxTriggerType.None, "None" },
                { (long)RFmxTriggerType.DigitalEdge, "Digital Edge" },
                { (long)RFmxTriggerType.IQPowerEdge, "IQ Power Edge" },
                { (long)RFmxTriggerType.Software, "Software" },
            };
            return new EnumAttribute<long>(AttributeAccess.ReadWrite, UpdateBehavior.UpdateImmediately, attributeId, Selector(loadClassificationMap), "Trigger Type", triggerTypeMode, visibleFolder, null, triggerTypes, defaultValue);
        }

        /// <summary>The attribute that enables a measurement; allTracesEnabledAttributeId names the traces switch that goes with it.</summary>
        public static BooleanAttribute CreateMeasurementEnabledAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, int allTracesEnabledAttributeId, IDictionary<string, int> signalTypeMap, bool perInstance, bool isInternalVerification, string attributeName, string tag, string availableFolder, IStateChecker availabilityChecker, bool initialValue)
        {
            return new BooleanAttribute(attributeAccess, updateBehavior, attributeId, Selector(signalTypeMap), attributeName, tag, availableFolder, availabilityChecker, initialValue);
        }

        public static ReferenceLevelInPowerUnitAttribute CreateReferenceLevelInPowerUnitAttribute(IDictionary<string, int> signalTypeMap, string tag, string folder, int referenceLevelAttributeId, int powerUnitAttributeId, IPowerUnitToInstrUnitConverter converter)
        {
            return new ReferenceLevelInPowerUnitAttribute(Selector(signalTypeMap), tag, folder, referenceLevelAttributeId, powerUnitAttributeId, converter);
        }

        /// <summary>The interval the auto level measures over; it is handed to the mode's AutoLevel, not committed.</summary>
        public static DoubleAttribute CreateAutoLevelMeasurementIntervalAttribute(IDictionary<string, int> signalTypeMap, string tag, double defaultRfmxFitDuration, DefaultDoubleRangeChecker rangeChecker)
        {
            return new DoubleAttribute(AttributeAccess.ReadWrite, UpdateBehavior.UpdateImmediately, 0, Selector(signalTypeMap), "Measurement Interval", tag, string.Empty, new FeatureToggleBasedAvailabilityStateChecker(IFRFSigAnFeatureToggles.PulseAutoLevel), defaultRfmxFitDuration, new DefaultMetricUnitsChecker(Units.Seconds), rangeChecker, new SecondsFormatter(), 6, DoubleFormattingMode.DigitsOfPrecision);
        }

        public static AutoLevelAttribute CreateAutoLevelAttributeWithBandwidth(string tag, IStateChecker availabilityChecker, IDoubleAttribute measurementIntervalAttribute, IDoubleAttribute measurementBandwidthAttribute)
        {
            return new AutoLevelAttribute(tag, availabilityChecker, measurementIntervalAttribute, measurementBandwidthAttribute);
        }

        public static ActionAttribute CreateAutoLevelActionAttribute(string modeAttribute, Action action)
        {
            return new ActionAttribute("Auto Level", modeAttribute, new FeatureToggleBasedAvailabilityStateChecker(IFRFSigAnFeatureToggles.PulseAutoLevel), action);
        }

        public static IDriverAttribute CreateFloatWaveformAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool isClonable, string label, string tag, string folder, IStateChecker availabilityChecker, FetchAnalogWaveformDelegate fetchAnalogWaveformDelegate, IUnitsChecker units, Units xUnits, double defaultValue)
        {
            return new TraceDataAttribute<AnalogWaveform<float>>(attributeAccess, updateBehavior, attributeId, label, tag, folder, availabilityChecker, new SingleElementSelectorStringsBuilder(signalTypeMap), units, null,
                (IDriverOperations driverOperations, string[] selectorStrings, out AnalogWaveform<float> data) =>
                {
                    data = null;
                    return fetchAnalogWaveformDelegate(driverOperations, selectorStrings[0], TraceDataAttribute.Timeout, ref data);
                });
        }

        public static IDriverAttribute CreateFloatWaveformArrayAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool isClonable, string label, string tag, string folder, IStateChecker availabilityChecker, ISelectorStringsBuilder selectorStringsBuilder, FetchWaveformArrayDelegate fetchWaveformArrayDelegate, IUnitsChecker units, IEnumerable<string> plotLegends)
        {
            return new TraceDataAttribute<AnalogWaveform<float>[]>(attributeAccess, updateBehavior, attributeId, label, tag, folder, availabilityChecker, selectorStringsBuilder, units, plotLegends,
                (IDriverOperations driverOperations, string[] selectorStrings, out AnalogWaveform<float>[] data) => fetchWaveformArrayDelegate(driverOperations, selectorStrings, TraceDataAttribute.Timeout, out data));
        }

        public static IDriverAttribute CreatePointWaveformArrayAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool isClonable, string label, string tag, string folder, IStateChecker availabilityChecker, ISelectorStringsBuilder selectorStringsBuilder, FetchPointArrayDelegate fetchPointArrayDelegate, IUnitsChecker units, Units xUnits, IEnumerable<string> plotLegends)
        {
            return new TraceDataAttribute<IEnumerable<PointWaveform>>(attributeAccess, updateBehavior, attributeId, label, tag, folder, availabilityChecker, selectorStringsBuilder, units, plotLegends,
                (IDriverOperations driverOperations, string[] selectorStrings, out IEnumerable<PointWaveform> data) => fetchPointArrayDelegate(driverOperations, selectorStrings, TraceDataAttribute.Timeout, out data));
        }
    }

    public delegate int FetchAnalogWaveformDelegate(IDriverOperations driverOperations, string selectorString, double timeout, ref AnalogWaveform<float> analogWaveform);

    public delegate int FetchWaveformArrayDelegate(IDriverOperations driverOperations, string[] selectorStrings, double timeout, out AnalogWaveform<float>[] analogWaveforms);

    public delegate int FetchPointArrayDelegate(IDriverOperations driverOperations, string[] selectorStrings, double timeout, out IEnumerable<PointWaveform> pointWaveforms);

    public delegate int FetchIQTraceDelegate(IDriverOperations driverOperations, string[] selectorStrings, double timeout, out IEnumerable<GenericWaveform<ComplexSingle>> dataArray);

    public delegate int TraceFetch<T>(IDriverOperations driverOperations, string[] selectorStrings, out T data);

    public static class TraceDataAttribute
    {
        /// <summary>How long a trace fetch waits, in seconds.</summary>
        public const double Timeout = 10;
    }

    public interface ITraceDataAttribute
    {
        /// <summary>Gets the status the last fetch returned.</summary>
        int Status { get; }
    }

    /// <summary>The data of a trace, fetched through the mode's fetch method when queried.</summary>
    public class TraceDataAttribute<T> : DriverAttribute<T>, ITraceDataAttribute
        where T : class
    {
        private readonly ISelectorStringsBuilder _selectorStringsBuilder;
        private readonly TraceFetch<T> _fetch;

        public TraceDataAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, string label, string tag, string folder, IStateChecker availabilityChecker, ISelectorStringsBuilder selectorStringsBuilder, IUnitsChecker units, IEnumerable<string> plotLegends, TraceFetch<T> fetch)
            : base(attributeAccess, updateBehavior, attributeId, null, label, tag, folder, availabilityChecker, null, units)
        {
            _selectorStringsBuilder = selectorStringsBuilder;
            PlotLegends = plotLegends ?? Enumerable.Empty<string>();
            _fetch = fetch;
        }

        public IEnumerable<string> PlotLegends { get; }

        public int Status { get; private set; }

        public override void Commit(IDriverOperations driverOperations)
        {
        }

        public override void Query(IDriverOperations driverOperations, IChannelParameters channelParameter = null)
        {
            Status = _fetch(driverOperations, _selectorStringsBuilder.Build(driverOperations.ModeOperations), out var data);
            SetQueriedValue(data);
        }
    }

    /// <summary>The IQ data of a trace.</summary>
    public sealed class ComplexSingleEnumerableArrayAttribute : TraceDataAttribute<IEnumerable<GenericWaveform<ComplexSingle>>>
    {
        public ComplexSingleEnumerableArrayAttribute(AttributeAccess attributeAccess, UpdateBehavior updateBehavior, int attributeId, IDictionary<string, int> signalTypeMap, bool isClonable, string label, string tag, string folder, IStateChecker availabilityChecker, ISelectorStringsBuilder selectorStringsBuilder, FetchIQTraceDelegate fetchIQTraceDelegate, IUnitsChecker unitsChecker, IEnumerable<string> plotLegendLabels)
            : base(attributeAccess, updateBehavior, attributeId, label, tag, folder, availabilityChecker, selectorStringsBuilder, unitsChecker, plotLegendLabels,
                (IDriverOperations driverOperations, string[] selectorStrings, out IEnumerable<GenericWaveform<ComplexSingle>> data) => fetchIQTraceDelegate(driverOperations, selectorStrings, TraceDataAttribute.Timeout, out data))
        {
        }
    }

    public static class AttributeUtility
    {
        /// <summary>Gets the attribute with the tag, or null.</summary>
        public static IDriverAttribute GetAttributeFromTag(this IEnumerable<IDriverAttribute> attributes, string tag)
        {
            return attributes.FirstOrDefault(attribute => attribute.Tag == tag);
        }
    }

    /// <summary>Always available.</summary>
    public sealed class DefaultStateChecker : IStateChecker
    {
        public bool IsAvailable(IDictionary<string, IDriverAttribute> attributes) => true;
    }

    /// <summary>Available while another attribute has a value.</summary>
    public class EnumValueBasedVisibilityStateChecker<T> : IStateChecker
    {
        private readonly string _tag;
        private readonly Func<object, bool> _rule;

        public EnumValueBasedVisibilityStateChecker(string tag, T value)
            : this(tag, current => Equals(current, value))
        {
        }

        protected EnumValueBasedVisibilityStateChecker(string tag, Func<object, bool> rule)
        {
            _tag = tag;
            _rule = rule;
        }

        public bool IsAvailable(IDictionary<string, IDriverAttribute> attributes)
        {
            return attributes.TryGetValue(_tag, out var attribute) && _rule(attribute.Value);
        }
    }

    /// <summary>Available while a boolean (such as an "Auto" switch) has a value: by default while it is off.</summary>
    public sealed class AutoAttributeBasedVisibilityStateChecker : EnumValueBasedVisibilityStateChecker<bool>
    {
        public AutoAttributeBasedVisibilityStateChecker(string tag, bool availableWhen = false)
            : base(tag, availableWhen)
        {
        }
    }

    /// <summary>Available while the trigger type is the given one.</summary>
    public sealed class TriggerTypeStateChecker : EnumValueBasedVisibilityStateChecker<long>
    {
        public TriggerTypeStateChecker(string triggerTypeTag, RFmxTriggerType triggerType)
            : base(triggerTypeTag, (long)triggerType)
        {
        }
    }

    /// <summary>Available while there is a trigger.</summary>
    public sealed class TriggerEnabledStateChecker : EnumValueBasedVisibilityStateChecker<long>
    {
        public TriggerEnabledStateChecker(string triggerTypeTag)
            : base(triggerTypeTag, value => !Equals(value, (long)RFmxTriggerType.None))
        {
        }
    }

    /// <summary>Available while all of its checkers are.</summary>
    public class CompositeStateChecker : IStateChecker
    {
        private readonly IStateChecker[] _checkers;

        public CompositeStateChecker(params IStateChecker[] checkers)
        {
            _checkers = checkers;
        }

        public CompositeStateChecker(IEnumerable<IStateChecker> checkers)
            : this(checkers.ToArray())
        {
        }

        public bool IsAvailable(IDictionary<string, IDriverAttribute> attributes) => _checkers.All(checker => checker.IsAvailable(attributes));
    }

    public sealed class VisibilityStateChecker : CompositeStateChecker
    {
        public VisibilityStateChecker(IEnumerable<IStateChecker> checkers)
            : base(checkers)
        {
        }
    }

    /// <summary>The minimum quiet time is set by hand while its auto mode is off and the trigger checker holds.</summary>
    public sealed class MinQuietTimeStateChecker : CompositeStateChecker
    {
        public MinQuietTimeStateChecker(string minimumQuietTimeModeTag, IStateChecker triggerStateChecker)
            : base(triggerStateChecker, new AutoAttributeBasedVisibilityStateChecker(minimumQuietTimeModeTag))
        {
        }
    }

    /// <summary>The measurement's traces are available while it and its traces are enabled.</summary>
    public sealed class MeasurementTraceStateChecker : CompositeStateChecker
    {
        public MeasurementTraceStateChecker(string measurementEnabledTag, string allTracesEnabledTag)
            : base(new AutoAttributeBasedVisibilityStateChecker(measurementEnabledTag, true), new AutoAttributeBasedVisibilityStateChecker(allTracesEnabledTag, true))
        {
        }
    }

    /// <summary>Available while the feature toggle is on.</summary>
    public sealed class FeatureToggleBasedAvailabilityStateChecker : IStateChecker
    {
        private readonly string _toggleName;

        public FeatureToggleBasedAvailabilityStateChecker(string toggleName)
        {
            _toggleName = toggleName;
        }

        public bool IsAvailable(IDictionary<string, IDriverAttribute> attributes) => FeatureToggleManager.IsEnabled(_toggleName);
    }

    /// <summary>The headroom applies to instruments that support it, as the stand-in instrument does.</summary>
    public sealed class ReferenceLevelHeadroomStateChecker : IStateChecker
    {
        public bool IsAvailable(IDictionary<string, IDriverAttribute> attributes) => true;
    }

    /// <summary>Gives an attribute's units.</summary>
    public interface IUnitsChecker
    {
        Units GetUnits(IDictionary<string, IDriverAttribute> attributes);
    }

    public class DefaultMetricUnitsChecker : IUnitsChecker
    {
        private readonly Units _units;

        public DefaultMetricUnitsChecker(Units units)
        {
            _units = units;
        }

        public Units GetUnits(IDictionary<string, IDriverAttribute> attributes) => _units;
    }

    /// <summary>The reference level is in dBm.</summary>
    public sealed class ReferenceLevelUnitsChecker : DefaultMetricUnitsChecker
    {
        public ReferenceLevelUnitsChecker()
            : base(Units.Dbm)
        {
        }
    }

    /// <summary>Units that follow another attribute's value.</summary>
    public class EnumValueBasedUnitsChecker<T> : IUnitsChecker
    {
        private readonly string _tag;
        private readonly IDictionary<T, Units> _units;

        public EnumValueBasedUnitsChecker(string tag, IDictionary<T, Units> units)
        {
            _tag = tag;
            _units = units;
        }

        public Units GetUnits(IDictionary<string, IDriverAttribute> attributes)
        {
            return attributes.TryGetValue(_tag, out var attribute) && attribute.Value is T value && _units.TryGetValue(value, out var units) ? units : Units.None;
        }
    }

    /// <summary>A trigger level: dB for a relative level type (0), dBm for an absolute one (1).</summary>
    public sealed class LevelTypeUnitsChecker : EnumValueBasedUnitsChecker<long>
    {
        public LevelTypeUnitsChecker(string levelTypeTag)
            : base(levelTypeTag, new Dictionary<long, Units> { { 0, Units.Decibel }, { 1, Units.Dbm } })
        {
        }
    }

    /// <summary>Refuses a value outside [minimum, maximum].</summary>
    public class RangeChecker<T>
        where T : IComparable<T>
    {
        public RangeChecker(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public T Minimum { get; }

        public T Maximum { get; }

        public bool IsInRange(T value) => value.CompareTo(Minimum) >= 0 && value.CompareTo(Maximum) <= 0;

        public void Check(string name, T value)
        {
            if (!IsInRange(value))
            {
                throw new ArgumentOutOfRangeException(name, value, $"{name} must be between {Minimum} and {Maximum}.");
            }
        }
    }

    public sealed class DefaultDoubleRangeChecker : RangeChecker<double>
    {
        public DefaultDoubleRangeChecker(double minimum, double maximum)
            : base(minimum, maximum)
        {
        }
    }

    public sealed class DefaultIntegerRangeChecker : RangeChecker<long>
    {
        public DefaultIntegerRangeChecker(long minimum, long maximum)
            : base(minimum, maximum)
        {
        }
    }

    internal static class ValueFormatting
    {
        private static readonly string[] _prefixes = { "p", "n", "u", "m", string.Empty, "k", "M", "G", "T" };

        public static string Format(double value, int digits, DoubleFormattingMode mode)
        {
            return value.ToString(mode == DoubleFormattingMode.FixedDecimalPlaces ? "F" + digits : "G" + (digits > 0 ? digits : 6), CultureInfo.InvariantCulture);
        }

        /// <summary>Formats with an SI prefix, e.g. 1.5 M.</summary>
        public static string FormatSI(double value, int digits)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            var exponent = Math.Clamp((int)Math.Floor(Math.Log10(Math.Abs(value)) / 3), -4, 4);
            return (value / Math.Pow(1000, exponent)).ToString("G" + digits, CultureInfo.InvariantCulture) + " " + _prefixes[exponent + 4];
        }
    }

    /// <summary>Formats with an SI prefix.</summary>
    public class SIValueFormatter : IValueFormatter
    {
        private readonly int _digits;

        public SIValueFormatter(int digits)
        {
            _digits = digits;
        }

        public string Format(double value) => ValueFormatting.FormatSI(value, _digits).TrimEnd();
    }

    public sealed class FrequencyFormatter : SIValueFormatter
    {
        public FrequencyFormatter()
            : base(9)
        {
        }
    }

    public sealed class SecondsFormatter : SIValueFormatter
    {
        public SecondsFormatter()
            : base(6)
        {
        }
    }

    public sealed class PowerLevelFormatter : RealValueFormatter
    {
        public PowerLevelFormatter()
            : base(2)
        {
        }
    }

    public sealed class LogUnitsFormatter : RealValueFormatter
    {
        public LogUnitsFormatter()
            : base(2)
        {
        }
    }

    public sealed class PercentageFormatter : RealValueFormatter
    {
        public PercentageFormatter()
            : base(2)
        {
        }
    }
}
