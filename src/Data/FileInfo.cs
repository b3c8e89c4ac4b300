/*
 * Holds theme, line and routine file paths as XML-serialized properties that report changes
 * through OnPropertyChanged, plus a route path and a dirty flag that XML serialization skips.
 */
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    public class FileInfo : NextStationData
    {
        #region プロパティ

        private string themeFile;

        private string lineFile;

        private string routineFile;

        public string ThemeFile
        {
            get { return this.themeFile; }
            set
            {
                // Notifies only when the value actually differs, so assigning the same path again
                // raises no change event.
                if (this.themeFile != value)
                {
                    this.themeFile = value;
                    this.OnPropertyChanged("ThemeFile");
                }
            }
        }

        public string LineFile
        {
            get { return this.lineFile; }
            set
            {
                if (this.lineFile != value)
                {
                    this.lineFile = value;
                    this.OnPropertyChanged("LineFile");
                }
            }
        }

        public string RoutineFile
        {
            get { return this.routineFile; }
            set
            {
                if (this.routineFile != value)
                {
                    this.routineFile = value;
                    this.OnPropertyChanged("RoutineFile");
                }
            }
        }

        /// <summary>
        /// Left out of XML, and as an auto-property its setter raises no change notification.
        /// </summary>
        [XmlIgnore]
        public string RouteFile { get; set; }

        bool dirtyFlag;

        /// <summary>
        /// Runtime-only state: not written to XML, yet it notifies on change like the path
        /// properties.
        /// </summary>
        [XmlIgnore()]
        public bool DirtyFlag
        {
            get { return dirtyFlag; }
            set
            {
                if (dirtyFlag != value)
                {
                    dirtyFlag = value;
                    this.OnPropertyChanged("DirtyFlag");
                }
            }
        }

        #endregion プロパティ
    }
}
