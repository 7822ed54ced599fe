/*
 * Declares eight internal enums, each numbering its members upward from 0 in steps of one. Every
 * value is written out, so reordering or inserting members in the source leaves the integers of
 * the existing names unchanged.
 */
namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    // Values of the Pulse measurement's enum attributes, as the RFmx Pulse driver takes them.

    internal enum ModulationType
    {
        Cw = 0,
        LinearFm = 1,
        TriangularFm = 2
    }

    internal enum DeviationRangeReference
    {
        Edge = 0,
        Center = 1
    }

    internal enum DetectionReference
    {
        RefLevel = 0,
        Absolute = 1,
        Peak = 2
    }

    internal enum MeasurementPointReference
    {
        Rise = 0,
        Center = 1,
        Fall = 2
    }

    internal enum LevelComputationMethod
    {
        Mean = 0,
        Median = 1,
        Mode = 2
    }

    internal enum AmplitudeTraceUnit
    {
        dBm = 0,
        Voltage = 1,
        Power = 2
    }

    /// <summary>
    /// C# still accepts an integer other than 0 or 1 cast to this type, but that value matches no
    /// named member.
    /// </summary>
    internal enum AmplitudeLevelDomain
    {
        LinearVoltageBased = 0,
        LinearPowerBased = 1
    }

    internal enum AmplitudeDeviationUnit
    {
        Percentage = 0,
        Db = 1
    }
}
