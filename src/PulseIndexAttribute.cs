/*
 * Builds a double array attribute whose value is the index list 0 to N-1, where N is the current
 * value of a separate pulse count attribute. Both query paths skip the driver and rebuild the
 * array from that count.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Resources;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse
{
    internal class PulseIndexAttribute : DoubleArrayAttribute
    {
        /// <summary>
        /// Read only at query time through a cast to IIntegerAttribute, so its current value must
        /// be set before this attribute is queried.
        /// </summary>
        private readonly IDriverAttribute _pulseCountAttribute;
        
        public PulseIndexAttribute(string tag, IDriverAttribute pulseCountAttribute,
            AttributeAccess attributeAccess = AttributeAccess.Normal) : base (attributeAccess, UpdateBehavior.ConfigurationRelated, 0, new EmptySelectorStringBuilder(), false, true, Strings.PulseIndexLabel, tag, string.Empty, new VisibilityStateChecker(new List<IStateChecker>
                {new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_MetricsEnabled.ToString(), true), 
                    new AutoAttributeBasedVisibilityStateChecker(AttributeTag.Pulse_Stability_Enabled.ToString(), true)}),
                new double[0], 0d, new NationalInstruments.InstrumentFramework.RFSigAn.NoCoercionStrategy(),
                new DefaultMetricUnitsChecker(Units.None), new DefaultDoubleRangeChecker(0d, double.PositiveInfinity),
                0, DoubleFormattingMode.DigitsOfPrecision, true)
        {
            _pulseCountAttribute = pulseCountAttribute;
        }


        /// <summary>
        /// Ignores the driver operations and channel parameters.
        /// </summary>
        public override void Query(IDriverOperations driverOperations, IChannelParameters channelParameter = null)
        {
            CurrentValue = GetPulseIndices();
        }

        public override void QueryUnvalidated(IDriverOperations driverOperations)
        {
            CurrentValue = GetPulseIndices();
        }

        private double[] GetPulseIndices()
        {
            // The cast throws InvalidCastException if the pulse count attribute is not an
            // IIntegerAttribute.
            var pulseCount = ((IIntegerAttribute)_pulseCountAttribute).CurrentValue;
            // For a pulse count of 3 the result is {0, 1, 2}, and a count of 0 gives an empty
            // array.
            double[] retValue = new double[pulseCount];
            for (var i = 0L; i < pulseCount; i++)
            {
                retValue[i] = i;
            }

            return retValue;
        }
    }
}
