/*
 * Defines the XML device settings document and its nested types: window sizes, referenced theme
 * and line file paths, routine and train info, detailed route map options, route map display
 * blocks, line colors and per-station additions. XmlSerializer builds each object with its
 * parameterless constructor and then assigns whatever the file contains. Values set in
 * constructors therefore act as defaults for elements and attributes the file leaves out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PelveDor.NextStation.ViewModel;
using PelveDor.NextStation.Collections;

namespace PelveDor.NextStation.Data
{
    [XmlRoot("DeviceSetting", Namespace = "http://pelvedor.com/xml/schema/NextStation/Device")]
    public class DeviceSetting : NextStationData
    {
        /// <summary>
        /// These sub-objects exist even when the file lacks their elements. ColorDefinition and
        /// RouteMapDisplayDefinitions are not created here, so they stay null unless the file
        /// supplies them.
        /// </summary>
        public DeviceSetting()
        {
            FileInfo = new ReferenceFileInfo();
            WindowSettings = new WindowSettings();
            TrainInfoDefinition = new TrainInfo();
            RoutineDefinition = new RoutineDefinition();
            DetailedRouteMap = new DetailedRouteMapDefinition();
            this.AdditionalStationInfos = new ObservableCollection<AdditionalStationInfo>();
        }

        private string title;
        public string Title
        {
            set
            {
                // Comparing first means that assigning the same string again raises no
                // PropertyChanged; null and an empty string count as different.
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
            get
            {
                return title;
            }
        }

        public ReferenceFileInfo FileInfo { get; set; }

        /// <summary>
        /// 現在の設定ファイル内における、ウィンドウ情報
        /// </summary>
        [XmlArrayItem("Window")]
        public WindowSettings WindowSettings { get; set; }

        public RoutineDefinition RoutineDefinition { get; set; }

        public TrainInfo TrainInfoDefinition { get; set; }

        public ColorDefinition ColorDefinition { get; set; }

        public DetailedRouteMapDefinition DetailedRouteMap { get; set; }

        [XmlArrayItem("RouteMapDisplayDef")]
        public ObservableCollection<RouteMapDisplayDefinition> RouteMapDisplayDefinitions { get; set; }

        [XmlArrayItem("Station")]
        public ObservableCollection<AdditionalStationInfo> AdditionalStationInfos { get; set; }

        /// <summary>
        /// Each path setter follows the same compare-then-notify rule as Title.
        /// </summary>
        public class ReferenceFileInfo : NextStationData
        {
            private string baseThemeFile, themeFile;
            private string lineFile;
            
            public string BaseThemeFile
            {
                set
                {
                    if (baseThemeFile != value)
                    {
                        baseThemeFile = value;
                        OnPropertyChanged("BaseThemeFile");
                    }
                }
                get
                {
                    return baseThemeFile;
                }
            }

            public string ThemeFile
            {
                set
                {
                    if (themeFile != value)
                    {
                        themeFile = value;
                        OnPropertyChanged("ThemeFile");
                    }
                }
                get
                {
                    return themeFile;
                }
            }
            
            public string LineFile
            {
                set
                {
                    if (lineFile != value)
                    {
                        lineFile = value;
                        OnPropertyChanged("LineFile");
                    }
                }
                get
                {
                    return lineFile;
                }
            }
        }
    }

    /// <summary>
    /// A plain List subclass; together with the XmlArrayItem on the property, each entry is written
    /// as a Window element inside WindowSettings.
    /// </summary>
    public class WindowSettings : List<WindowSetting>
    {
        
    }

    /// <summary>
    /// ウィンドウサイズ情報
    /// </summary>
    public class WindowSetting
    {
        private double width;
        private double height;
        [XmlAttribute]
        public double Width
        {
            set
            {
                // NaN or infinite values are ignored rather than stored, so the previous width
                // stays; setting NaN on a fresh instance leaves 962.
                if (!double.IsNaN(value) && !double.IsInfinity(value))
                {
                    width = value;
                }
            }
            get
            {
                return width;
            }
        }

        [XmlAttribute]
        public double Height
        {
            set
            {
                if (!double.IsNaN(value) && !double.IsInfinity(value))
                {
                    height = value;
                }
            }
            get
            {
                return height;
            }
        }

        /// <summary>
        /// Defaults pass through the validating setters, and the serializer then overwrites them
        /// with the attributes it finds, so a Window element without Height keeps 542.
        /// </summary>
        public WindowSetting()
        {
            Width = 962;
            Height = 542;
        }
    }

    /// <summary>
    /// Unlike DeviceSetting, no constructor creates these collections, so any list element missing
    /// from the file leaves its property null.
    /// </summary>
    public class AdditionalStationInfo
    {
        [XmlAttribute]
        public ushort Ref { get; set; }

        [XmlArrayItem("Alias")]
        public ObservableCollection<StationName> Aliases { get; set; }

        [XmlArrayItem("PlatformInfo")]
        public ObservableCollection<AdditionalPlatformInfo> PlatformInfos { get; set; }

        [XmlArrayItem("TransferDisplayDef")]
        public ObservableCollection<TransferDisplayDefinition> TransferDisplayDefinitions { get; set; }
    }

    public class AdditionalPlatformInfo
    {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlAttribute]
        public byte Ref { get; set; }

        public UpdateInfo UpdateInfo { get; set; }
    }

    public class UpdateInfo
    {
        [XmlAttribute]
        public string UpdateYear { get; set; }

        [XmlAttribute]
        public string UpdateMonth { get; set; }

        [XmlAttribute]
        public string UpdateYearEnglish { get; set; }

        [XmlAttribute]
        public string UpdateMonthEnglish { get; set; }
    }

    public class TransferDisplayDefinition
    {
        /// <summary>
        /// The serializer keeps these values for omitted attributes, so a definition without
        /// TargetDirection or Use gets Both and Always.
        /// </summary>
        public TransferDisplayDefinition()
        {
            // The type name is fully qualified because inside this class the bare name
            // TargetDirection resolves to the property.
            TargetDirection = PelveDor.NextStation.TargetDirection.Both;
            Use = TransferUsingType.Always;
        }

        [XmlAttribute]
        public string Title { get; set; }

        [XmlAttribute]
        public TargetDirection TargetDirection { get; set; }

        [XmlAttribute]
        public TransferUsingType Use { get; set; }

        [XmlElement("TransferDisplay")]
        public ObservableCollection<TransferDisplayRoot> TransferDisplays { get; set; }
    }

    public class RouteMapDisplayDefinition
    {
        /// <summary>
        /// XmlIgnore keeps this out of the file, so after loading it holds its default until code
        /// assigns it.
        /// </summary>
        [XmlIgnore]
        public OptionalAreaMode TargetMode { get; set; }

        [XmlAttribute]
        public byte Page { get; set; }

        [XmlAttribute]
        public byte MaxArrivalTimeToDisplay { get; set; }

        [XmlElement("RouteMapBlock")]
        public ObservableCollection<RouteMapBlock> Blocks { get; set; }

        internal void ApplyLineInfo(Line lineInfo)
        {
            
        }

        /// <summary>
        /// Flattens the blocks into one sequence, block by block in list order; the iterator is
        /// lazy, so a null Blocks throws only when enumeration starts.
        /// </summary>
        internal IEnumerable<RouteMapElementForBlock> AllStations()
        {
            foreach (var block in Blocks)
            {
                foreach (var station in block.Stations)
                {
                    yield return station;
                }
            }
        }
    }

    public class DetailedRouteMapDefinition
    {
        public DetailedRouteMapDefinition()
        {
            MaxLength = 8;
            FillToMaxLength = true;
        }

        [XmlAttribute]
        public byte MaxLength { get; set; }

        [XmlAttribute]
        public bool FillToMaxLength { get; set; }

        /// <summary>
        /// The four phase settings are structs and are never null; a missing element yields
        /// StartFromPrev false.
        /// </summary>
        public DetailedRouteMapSetting Running { get; set; }

        public DetailedRouteMapSetting Arriving { get; set; }

        public DetailedRouteMapSetting Stopping { get; set; }

        public DetailedRouteMapSetting Departing { get; set; }
    }

    /// <summary>
    /// As a value type, reading Running or the other phases returns a copy. Assigning StartFromPrev
    /// through DetailedRouteMap.Running does not compile, so modify a local copy and assign the
    /// whole struct back.
    /// </summary>
    public struct DetailedRouteMapSetting
    {
        [XmlAttribute]
        public bool StartFromPrev { get; set; }
    }

    public class ColorDefinition
    {
        [XmlElement("LineColor")]
        public LineColorDefinition LineColorDefinition { get; set; }
    }

    public class LineColorDefinition
    {
        [XmlElement("LineColorSetting")]
        public ObservableCollection<LineColorSetting> Settings { get; set; }

        /// <summary>
        /// Returns the LineColorIndex of the first setting whose BranchDefinitionRef matches, or 0
        /// when none does. For example, settings {BranchRef 2, index 5} give 5 for ref 2 and 0 for
        /// ref 3. An explicit index of 0 looks the same as no match, and Settings must not be null.
        /// </summary>
        internal byte GetColorIndex(byte branchDefinitionRef)
        {
            var targetSetting = Settings.FirstOrDefault(s => s.BranchDefinitionRef == branchDefinitionRef);
            if (targetSetting != null)
            {
                return targetSetting.LineColorIndex;
            }
            return 0;
        }

        public class LineColorSetting
        {
            /// <summary>
            /// The XML attribute is named BranchRef while the property keeps the longer name.
            /// </summary>
            [XmlAttribute("BranchRef")]
            public byte BranchDefinitionRef { get; set; }

            [XmlAttribute]
            public byte LineColorIndex { get; set; }
        }
    }
}
