/*
 * Checks that switching off a feature toggle removes the pulse mode, the time sidelobe trace, or
 * the auto level attributes and settings-panel entries. LoadWithTogglesOff sets the toggles
 * through the FeatureToggleManager of the freshly loaded NationalInstruments.Stubs assembly, then
 * loads the host example into the same context and builds a PulseHost there. Types in that context
 * are distinct from the ones this test assembly was compiled against, so the tests reach every
 * object through dynamic or reflection and look interface types up by name in the loaded assembly
 * instead of casting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using NationalInstruments.FeatureToggles;
using Xunit;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Tests
{
    /// <summary>
    /// Each test loads the host example, the plug-in and the stand-ins afresh in a context of its own, turns feature
    /// toggles off there before anything reads them, and drives the plug-in as the host example does.
    /// </summary>
    public class FeatureToggleTests
    {
        [Fact]
        public void PulseModeIsNotFoundWhileItsFeatureToggleIsOff()
        {
            // The toggle is named by its string here. The host built with it off is expected to
            // have no mode factory at all.
            var (host, _) = LoadWithTogglesOff("InstrumentFramework.RFSigAn.FeatureToggle.PulseMode");

            Assert.Null(host.ModeFactory);
        }

        [Fact]
        public void TimeSidelobeTraceIsLeftOutWhileItsToggleIsOff()
        {
            var (host, stubs) = LoadWithTogglesOff(IFRFSigAnFeatureToggles.PulseTimeSidelobe);
            // Reading Traces through the IMeasurement type from the loaded assembly works whether
            // or not the measurement implements that property explicitly, which a dynamic call
            // would not see.
            var traces = ((IEnumerable)Interface(stubs, "IMeasurement").GetProperty("Traces").GetValue(host.Measurement)).Cast<object>().ToList();

            // With the toggle on, the measurement has 13 traces, as MeasurementTests expects, so
            // exactly one is dropped here.
            Assert.Equal(12, traces.Count);
            Assert.DoesNotContain(traces, trace => (string)Interface(stubs, "ITrace").GetProperty("Name").GetValue(trace) == "Time Sidelobe Trace");
            // The Apply result is ignored. What matters is that the enable attribute stays
            // unavailable even after being set to true.
            host.Apply("Pulse_TimeSidelobe_Enabled=true");
            Assert.False(Available(stubs, host, "Pulse_TimeSidelobe_Enabled"));
        }

        [Fact]
        public void AutoLevelAttributesAndGroupAreAbsentWhileTheAutoLevelToggleIsOff()
        {
            // Only the auto level toggle is turned off here, so the other pulse features stay
            // present.
            var (host, stubs) = LoadWithTogglesOff(IFRFSigAnFeatureToggles.PulseAutoLevel);
            var attributes = (IDictionary)host.Attributes;

            // Both the auto level attribute and its action button must be absent from the
            // dictionary, not merely unavailable.
            Assert.DoesNotContain("AutoLevel", attributes.Keys.Cast<string>());
            Assert.DoesNotContain("AutoLevel_ActionButton", attributes.Keys.Cast<string>());
            // The related initial reference level attribute stays in the dictionary but is
            // expected to report itself unavailable.
            Assert.False(Available(stubs, host, "Advanced_AutoLevelInitialReferenceLevel"));

            var panel = host.ModeFactory.CreateSettingsPanel();
            // The builder and the dictionary are created from types of the loaded assembly,
            // because instances of this test assembly's own types would not match the delegate
            // creator's parameter types.
            var builder = Activator.CreateInstance(stubs.GetType("NationalInstruments.InstrumentFramework.RFSigAn.SettingsPanelBuilder"));
            var collections = Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), Interface(stubs, "IRepeatedAttributesCollection")));
            // This calls the panel's creator for the amplitude tier-two list and gets back a
            // delegate, which is then invoked with no arguments to produce the list items.
            var amplitude = (Delegate)Interface(stubs, "IModeSettingsPanelMultipleMeasurements").GetMethod("CreateAmplitudeTier2ViewModelAttributeListCreatorDelegate").Invoke(panel, new[] { builder, attributes, collections });
            var labels = ((IEnumerable)amplitude.DynamicInvoke()).Cast<dynamic>().Select(item => (string)item.Label).ToList();

            // With auto level off, the amplitude list is expected to hold exactly these four
            // labels in this order.
            Assert.Equal(new[] { "Reference Level", "External Attenuation", "Reference Level Headroom", "De-embedding" }, labels);
        }

        /// <summary>
        /// Every interface the tests touch lives in the RFSigAn namespace of the loaded assembly.
        /// </summary>
        private static Type Interface(Assembly stubs, string name) => stubs.GetType("NationalInstruments.InstrumentFramework.RFSigAn." + name);

        private static bool Available(Assembly stubs, dynamic host, string tag)
        {
            return (bool)Interface(stubs, "IDriverAttribute").GetProperty("Available").GetValue(((IDictionary)host.Attributes)[tag]);
        }

        /// <summary>
        /// Toggles are set before the example assembly is loaded, so the host is built only after
        /// every toggle named here is already off.
        /// </summary>
        private static (dynamic Host, Assembly Stubs) LoadWithTogglesOff(params string[] toggles)
        {
            var context = new FreshContext();
            var stubs = context.LoadFromAssemblyName(new AssemblyName("NationalInstruments.Stubs"));
            foreach (var toggle in toggles)
            {
                // SetEnabled is called as a static method, with null as the target.
                stubs.GetType(typeof(FeatureToggleManager).FullName).GetMethod(nameof(FeatureToggleManager.SetEnabled)).Invoke(null, new object[] { toggle, false });
            }

            var example = context.LoadFromAssemblyName(typeof(Examples.RFmxPulse.PulseHost).Assembly.GetName());
            // The PulseHost constructor is found by reflection and receives null and the resource
            // string "PXI1Slot2" as its two arguments.
            return (Activator.CreateInstance(example.GetType(typeof(Examples.RFmxPulse.PulseHost).FullName), null, "PXI1Slot2"), stubs);
        }

        private sealed class FreshContext : AssemblyLoadContext
        {
            /// <summary>
            /// A non-collectible context is never unloaded, so each test's copies of the assemblies
            /// stay loaded for the rest of the run.
            /// </summary>
            public FreshContext()
                : base(isCollectible: false)
            {
            }

            protected override Assembly Load(AssemblyName assemblyName)
            {
                // MEF too, since it keeps the metadata views it generates.
                var path = Path.Combine(AppContext.BaseDirectory, assemblyName.Name + ".dll");
                // Only NationalInstruments assemblies and MEF get a fresh copy. Everything else,
                // including xUnit and the base library, is shared with the default context.
                var fresh = assemblyName.Name.StartsWith("NationalInstruments.", StringComparison.Ordinal) || assemblyName.Name == "System.ComponentModel.Composition";
                // Returning null makes the runtime fall back to the default context, which also
                // happens when no matching file exists in the base directory.
                return fresh && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
