/*
 * Holds one train operation setting that is read from and written to XML, and links it to the
 * device setting and line data it refers to. Of this class's own members, only Title, FileInfo
 * (its device setting path) and Route are serialized. Line, Setting and DeviceSetting are skipped
 * by the serializer and are filled at run time. UpdateFileInfo loads the device setting named in
 * FileInfo, then loads the line file named inside that device setting, then merges the device
 * setting's station and colour data into the line. Save writes the object back to
 * FileInfo.TrainSettingFile.
 */
using System.IO;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 列車運用情報を表します。
    /// </summary>
    [XmlRoot("NextStation", Namespace = "http://pelvedor.com/xml/schema/NextStation/Train")]
    public class ExecutionData : NextStationData
    {
        private string title;
        private DeviceSetting deviceSetting;
        private Line line;

        /// <summary>列車運用の名前を取得または設定します。</summary>
        public string Title
        {
            get { return title; }
            // The change notification is raised only when the value actually differs, so assigning
            // the same title twice notifies once.
            set { if (title != value) { title = value; OnPropertyChanged("Title"); } }
        }

        /// <summary>列車運用で参照する外部ファイルの情報を取得または設定します。</summary>
        public ReferenceFileInfo FileInfo { get; set; }

        /// <summary>列車運用で使用する経路の情報を取得または設定します。</summary>
        public Route Route { get; set; }

        /// <summary>列車運用が使用する路線の情報を取得または設定します。</summary>
        [XmlIgnore]
        public Line Line
        {
            get { return line; }
            // Only code in this assembly, such as UpdateFileInfo, can replace the line, and the
            // event fires only on a real change.
            internal set
            {
                if (line != value)
                {
                    line = value;
                    OnPropertyChanged("Line");
                }
            }
        }

        /// <summary>列車固有の設定情報を取得または設定します。</summary>
        [XmlIgnore]
        public ExecutionSetting Setting { get; set; }

        /// <summary>列車運用が使用する車両メータ装置の情報を取得または設定します。</summary>
        [XmlIgnore]
        public DeviceSetting DeviceSetting
        {
            get { return deviceSetting; }
            internal set
            {
                if (deviceSetting != value)
                {
                    deviceSetting = value;
                    // Each newly assigned device setting gets the route's direction copied into
                    // its train info, so Route must already be set when this runs; UpdateFileInfo
                    // checks Route first for that reason.
                    deviceSetting.TrainInfoDefinition.Direction = Route.Direction;
                    OnPropertyChanged("DeviceSetting");
                }
            }
        }

        /// <summary>この列車で使用する、列車運行情報へのショートカットを取得します。</summary>
        [XmlIgnore]
        public TrainInfo TrainInfo => deviceSetting?.TrainInfoDefinition;

        /// <summary>TrainInfoから参照されるルーチン定義ファイルの情報を取得します。</summary>
        [XmlIgnore]
        public RoutineDefinition RoutineDefinition => deviceSetting?.RoutineDefinition;

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public ExecutionData()
        {
            // FileInfo and Route start as empty objects and are replaced by deserialized values
            // when the XML contains them; Setting is never read from XML, so this instance is what
            // the object starts with.
            FileInfo = new ReferenceFileInfo();
            Setting = new ExecutionSetting();
            Route = new Route();
        }

        /// <summary>
        /// Serializes this object to FileInfo.TrainSettingFile and overwrites any existing file,
        /// because append is false; the writer is closed in the finally block so the file is
        /// released even when serialization throws.
        /// </summary>
        internal void Save()
        {
            // NOTE: あえてUTF-8(no bom)を指定している
            StreamWriter s = new StreamWriter(FileInfo.TrainSettingFile, false, new System.Text.UTF8Encoding(false));
            XmlSerializer x = new XmlSerializer(typeof(ExecutionData));
            try
            {
                x.Serialize(s, this);
            }
            finally
            {
                s.Close();
            }
        }

        /// <summary>
        /// Loads the referenced files in dependency order: the device setting comes first because
        /// the path of the line file is read from it, and the line must exist before station and
        /// colour data can be merged into it.
        /// </summary>
        internal void UpdateFileInfo()
        {
            if (Route == null) throw new InvalidDataException("経路情報が見つかりません。");

            DeviceSetting = FileLoader.LoadDeviceSetting(FileInfo.DeviceSettingFile);
            if (DeviceSetting != null)
            {
                Line = FileLoader.LoadLine(DeviceSetting.FileInfo.LineFile);
                // An empty station list is treated the same as a missing line, because both merge
                // steps below index into Stations.
                if (Line == null || Line.Stations == null || Line.Stations.Count == 0)
                    throw new InvalidDataException("路線情報が見つかりません。");

                Line.ApplyAdditionalStationInfo(DeviceSetting.AdditionalStationInfos);
                Line.ApplyLineColorInfo(DeviceSetting.ColorDefinition);
            }
        }

        /// <summary>
        /// 外部からのファイル参照情報を表します。
        /// </summary>
        public class ReferenceFileInfo : NextStationData
        {
            private string deviceSettingFile;
            private string trainSettingFile;
            
            /// <summary>列車に対する車上装置の設定ファイルへのパスを取得または設定します。</summary>
            public string DeviceSettingFile
            {
                get { return deviceSettingFile; }
                set { if (deviceSettingFile != value) { deviceSettingFile = value; OnPropertyChanged("DeviceSettingFile"); } }
            }

            /// <summary>この情報を含む列車運用設定ファイルへのパスを取得または設定します。</summary>
            [XmlIgnore]
            public string TrainSettingFile
            {
                // Marked to be skipped by the serializer, so the path is not written into the file
                // it names; it is only the location that Save writes to.
                get { return trainSettingFile; }
                set { if (trainSettingFile != value) { trainSettingFile = value; OnPropertyChanged("TrainSettingFile"); } }
            }
        }
    }
    
    /// <summary>
    /// 列車に対する設定の情報を表します。
    /// </summary>
    public class ExecutionSetting : NextStationData
    {
        private string carNumber;

        /// <summary>車両番号を表す文字列。</summary>
        public string CarNumber
        {
            get { return carNumber; }
            set { if (carNumber != value) { carNumber = value; OnPropertyChanged("CarNumber"); } }
        }

        /// <summary>列車の乗降扉の側を取得または設定します。</summary>
        public Side Side { get; set; }

        /// <summary>終点駅到着後の挙動を表す定義を取得または設定します。</summary>
        public AfterTerminationAction AfterTermination { get; set; }
    }
}
