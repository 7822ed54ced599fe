// Stand-in for the host framework's settings panels (NationalInstruments.InstrumentFramework.RFSigAn and
// .RFmx.RFSigAn): the panel contracts a mode and a measurement implement, the builders that turn attribute
// tags into plain view-model attributes, tier-two list items, and the base RFSigAn mode settings panel.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFSigAn
{
    /// <summary>An attribute, a group of them or an empty cell, as a settings panel shows it.</summary>
    public interface IViewModelAttribute
    {
        string Label { get; }

        /// <summary>Gets the attribute shown, or null for a group or an empty cell.</summary>
        IDriverAttribute Attribute { get; }

        IReadOnlyList<IViewModelAttribute> Children { get; }
    }

    public sealed class ViewModelAttribute : IViewModelAttribute
    {
        public ViewModelAttribute(string label, IDriverAttribute attribute, IEnumerable<IViewModelAttribute> children = null)
        {
            Label = label;
            Attribute = attribute;
            Children = (children ?? Enumerable.Empty<IViewModelAttribute>()).ToList();
        }

        public string Label { get; }

        public IDriverAttribute Attribute { get; }

        public IReadOnlyList<IViewModelAttribute> Children { get; }
    }

    public delegate IEnumerable<IViewModelAttribute> ViewModelAttributeListCreatorDelegate();

    /// <summary>An entry of a settings panel's second tier.</summary>
    public interface IInstrumentPanelsTierTwoListItem
    {
        string Label { get; }

        string Identifier { get; }

        bool IsPersonalityItem { get; }

        IEnumerable<IViewModelAttribute> CreateViewModelAttributes();

        IEnumerable<IViewModelAttribute> CreateHeaderViewModelAttributes();
    }

    public static class InstrumentPanelsTierTwoListItemFactory
    {
        public static IInstrumentPanelsTierTwoListItem CreateInstrumentPanelsTierTwoListItem(string label, string identifier, ViewModelAttributeListCreatorDelegate viewModelAttributeListCreator, ViewModelAttributeListCreatorDelegate headerViewModelAttributeListCreator = null, bool isPersonalityItem = false)
        {
            return new TierTwoListItem(label, identifier, viewModelAttributeListCreator, headerViewModelAttributeListCreator ?? Enumerable.Empty<IViewModelAttribute>, isPersonalityItem);
        }

        private sealed record TierTwoListItem(string Label, string Identifier, ViewModelAttributeListCreatorDelegate Creator, ViewModelAttributeListCreatorDelegate HeaderCreator, bool IsPersonalityItem) : IInstrumentPanelsTierTwoListItem
        {
            public IEnumerable<IViewModelAttribute> CreateViewModelAttributes() => Creator();

            public IEnumerable<IViewModelAttribute> CreateHeaderViewModelAttributes() => HeaderCreator();
        }
    }

    /// <summary>Builds the first tier: rows of attributes.</summary>
    public interface ITierOneSettingsPanelBuilder
    {
        IEnumerable<IViewModelAttribute> CreateViewModelAttributesFromTags(IEnumerable<IEnumerable<string>> rows, Dictionary<string, IDriverAttribute> attributeDictionary);
    }

    /// <summary>Builds the second tier: lists and groups of attributes.</summary>
    public interface ITierTwoSettingsPanelBuilder
    {
        IEnumerable<IViewModelAttribute> CreateViewModelAttributesFromTags(IEnumerable<string> tags, Dictionary<string, IDriverAttribute> attributeDictionary);

        IEnumerable<IViewModelAttribute> CreateGroupViewModelAttributes(Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IList<string>> tagsByGroup);

        IEnumerable<IViewModelAttribute> CreateGroupWithAttributes(string groupName, IEnumerable<IViewModelAttribute> viewModelAttributes);
    }

    /// <summary>Collects the items of a settings panel section.</summary>
    public interface ISettingsPanelViewModelAttributeBuilder
    {
        void AddItem(IViewModelAttribute viewModelAttribute);
    }

    /// <summary>The framework's builder of both tiers: one view-model attribute per tag found, groups for named groups.</summary>
    public sealed class SettingsPanelBuilder : ITierOneSettingsPanelBuilder, ITierTwoSettingsPanelBuilder, ISettingsPanelViewModelAttributeBuilder
    {
        public List<IViewModelAttribute> Items { get; } = new List<IViewModelAttribute>();

        /// <summary>One row per row of tags; an empty or unknown tag leaves an empty cell.</summary>
        public IEnumerable<IViewModelAttribute> CreateViewModelAttributesFromTags(IEnumerable<IEnumerable<string>> rows, Dictionary<string, IDriverAttribute> attributeDictionary)
        {
            return rows.Select(row => new ViewModelAttribute(string.Empty, null, row.Select(tag => attributeDictionary.TryGetValue(tag, out var attribute) ? Create(attribute) : new ViewModelAttribute(string.Empty, null)))).ToList();
        }

        public IEnumerable<IViewModelAttribute> CreateViewModelAttributesFromTags(IEnumerable<string> tags, Dictionary<string, IDriverAttribute> attributeDictionary)
        {
            return tags.Where(attributeDictionary.ContainsKey).Select(tag => Create(attributeDictionary[tag])).ToList();
        }

        /// <summary>The attributes of the unnamed group first, then a group per named group that has any.</summary>
        public IEnumerable<IViewModelAttribute> CreateGroupViewModelAttributes(Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IList<string>> tagsByGroup)
        {
            var result = new List<IViewModelAttribute>();
            foreach (var group in tagsByGroup)
            {
                var attributes = CreateViewModelAttributesFromTags(group.Value, attributeDictionary);
                result.AddRange(string.IsNullOrEmpty(group.Key) ? attributes : CreateGroupWithAttributes(group.Key, attributes));
            }

            return result;
        }

        public IEnumerable<IViewModelAttribute> CreateGroupWithAttributes(string groupName, IEnumerable<IViewModelAttribute> viewModelAttributes)
        {
            var children = viewModelAttributes.ToList();
            return children.Count == 0 ? Enumerable.Empty<IViewModelAttribute>() : new[] { new ViewModelAttribute(groupName, null, children) };
        }

        public void AddItem(IViewModelAttribute viewModelAttribute) => Items.Add(viewModelAttribute);

        private static IViewModelAttribute Create(IDriverAttribute attribute) => new ViewModelAttribute(attribute.Name, attribute);
    }

    /// <summary>A measurement's settings panel.</summary>
    public interface IMeasurementSettingsPanel
    {
    }

    public interface IMeasurementSettingsPanelMultipleMeasurements : IMeasurementSettingsPanel
    {
        IEnumerable<IViewModelAttribute> CreateTier1ViewModelAttributes(ITierOneSettingsPanelBuilder tierOneSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary);

        IEnumerable<IInstrumentPanelsTierTwoListItem> CreateTierTwoListItems(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary);
    }

    /// <summary>A mode's settings panel.</summary>
    public interface IModeSettingsPanel
    {
        string ModeName { get; }

        void CreateTriggerSection(ISettingsPanelViewModelAttributeBuilder builder, ITierOneSettingsPanelBuilder tierOneSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Func<IEnumAttribute<long>, IBooleanAttribute, IDisposable> createTriggerHeaderSectionAction);

        ViewModelAttributeListCreatorDelegate CreateTriggerTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary);

        IEnumerable<IInstrumentPanelsTierTwoListItem> CreateAdditionalModeTierTwoListItems(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary);
    }

    public interface IModeSettingsPanelMultipleMeasurements : IModeSettingsPanel
    {
        string PersonalityTier2PanelIdentifier { get; }

        IEnumerable<IViewModelAttribute> CreatePersonalityTier1ViewModelAttributes(ITierOneSettingsPanelBuilder tierOneSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary);

        ViewModelAttributeListCreatorDelegate CreateFrequencyTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary);

        ViewModelAttributeListCreatorDelegate CreateAmplitudeTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary);

        ViewModelAttributeListCreatorDelegate CreateBandwidthTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary);
    }
}

namespace NationalInstruments.InstrumentFramework.RFmx.RFSigAn
{
    using NationalInstruments.InstrumentFramework.RFSigAn;

    /// <summary>Tags of the instrument attributes the host adds to every RFmx mode.</summary>
    public enum InstrAttributeTag
    {
        FrequencyOffset,
        FrequencyReference_Source,
        LO_Source,
        FrequencySettling_Mode,
        MechanicalAttenuation,
        IFFilterBandwidth,
        Trigger_StartTermination,
        Trigger_Timeout
    }

    /// <summary>The settings panel parts every RFSigAn mode shares: the instrument's groups and the de-embedding list.</summary>
    public abstract class BaseRFSigAnModeSettingsPanel : IModeSettingsPanel
    {
        protected BaseRFSigAnModeSettingsPanel(RFmxAttributeInfo selectedPortAttributeInfo, RFmxAttributeInfo deembeddingFilePathAttributeInfo)
        {
            SelectedPortAttributeInfo = selectedPortAttributeInfo;
            DeembeddingFilePathAttributeInfo = deembeddingFilePathAttributeInfo;
        }

        public RFmxAttributeInfo SelectedPortAttributeInfo { get; }

        public RFmxAttributeInfo DeembeddingFilePathAttributeInfo { get; }

        public abstract string ModeName { get; }

        public abstract void CreateTriggerSection(ISettingsPanelViewModelAttributeBuilder builder, ITierOneSettingsPanelBuilder tierOneSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Func<IEnumAttribute<long>, IBooleanAttribute, IDisposable> createTriggerHeaderSectionAction);

        public abstract ViewModelAttributeListCreatorDelegate CreateTriggerTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary);

        public virtual IEnumerable<IInstrumentPanelsTierTwoListItem> CreateAdditionalModeTierTwoListItems(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary)
        {
            return Enumerable.Empty<IInstrumentPanelsTierTwoListItem>();
        }

        protected IEnumerable<IViewModelAttribute> CreateInstrumentTier2FrequencyReferenceGroup(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary)
            => CreateGroup(builder, attributeDictionary, "Frequency Reference", InstrAttributeTag.FrequencyReference_Source);

        protected IEnumerable<IViewModelAttribute> CreateInstrumentTier2LOGroup(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary)
            => CreateGroup(builder, attributeDictionary, "LO", InstrAttributeTag.LO_Source);

        /// <summary>The instrument's LOs repeated per port; the host adds none for the stand-in instrument.</summary>
        protected IEnumerable<IViewModelAttribute> CreateInstrumentTier2RepeatedLOGroup(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary)
            => Enumerable.Empty<IViewModelAttribute>();

        protected IEnumerable<IViewModelAttribute> CreateInstrumentTier2FrequencySettlingGroup(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary)
            => CreateGroup(builder, attributeDictionary, "Frequency Settling", InstrAttributeTag.FrequencySettling_Mode);

        protected IEnumerable<IViewModelAttribute> CreateInstrumentTier2BandwidthGroup(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary, string groupName)
            => CreateGroup(builder, attributeDictionary, groupName, InstrAttributeTag.IFFilterBandwidth);

        protected IEnumerable<IViewModelAttribute> CreateInstrumentTier2StartTriggerGroup(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary)
            => CreateGroup(builder, attributeDictionary, "Start Trigger", InstrAttributeTag.Trigger_StartTermination);

        protected IEnumerable<IViewModelAttribute> CreateInstrumentTier2AdvanceTriggerGroup(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary)
            => CreateGroup(builder, attributeDictionary, "Advanced", InstrAttributeTag.Trigger_Timeout);

        /// <summary>The selected port and de-embedding file of the mode.</summary>
        protected IEnumerable<IViewModelAttribute> CreateDeembeddingViewModelAttributeList(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary)
        {
            return builder.CreateGroupWithAttributes("De-embedding", builder.CreateViewModelAttributesFromTags(new[] { SelectedPortAttributeInfo.Tag, DeembeddingFilePathAttributeInfo.Tag }, attributeDictionary));
        }

        protected IEnumerable<IViewModelAttribute> GetAmplitudeTier2Attributes(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary)
            => builder.CreateViewModelAttributesFromTags(new[] { InstrAttributeTag.MechanicalAttenuation.ToString() }, attributeDictionary);

        private static IEnumerable<IViewModelAttribute> CreateGroup(ITierTwoSettingsPanelBuilder builder, Dictionary<string, IDriverAttribute> attributeDictionary, string groupName, InstrAttributeTag tag)
        {
            return builder.CreateGroupWithAttributes(groupName, builder.CreateViewModelAttributesFromTags(new[] { tag.ToString() }, attributeDictionary));
        }
    }
}
