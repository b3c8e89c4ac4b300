/*
 * View model for editing one ExecutionData: it exposes parts of the data for binding, keeps four
 * train-info choice lists built from the device setting, and offers commands that add, insert and
 * delete entries. The static constructor finds the executable directory and maps each device
 * setting file in the configured directory, by lowercased full path, to its title. Commands are
 * nested classes deriving from ExecutionDataCommand, whose CanExecuteChanged is tied to
 * CommandManager.RequerySuggested, so raising it asks WPF to re-query every command. Some change
 * notifications from the data are re-raised under this view model's property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PelveDor.NextStation.Data;
using System.Windows.Input;
using PelveDor.NextStation.Collections;
using PelveDor.NextStation.Properties;
using System.Windows;
using System.Reflection;
using System.Xml.Schema;
using PelveDor.NextStation.ViewModel;
using System.ComponentModel;

namespace PelveDor.NextStation.ViewModel
{
    public class TrainSettingEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Executable directory with a trailing separator, so IsBaseOf and MakeRelativeUri treat it
        /// as a directory; relative device setting paths are resolved against it.
        /// </summary>
        static Uri basePath;
        /// <summary>
        /// One shared placeholder instance, placed first in each of the four selection lists by
        /// every editor.
        /// </summary>
        static TrainInfoSetting noChange;
        static TrainSettingEditorViewModel()
        {
            string execDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            basePath = new Uri(execDir + Path.DirectorySeparatorChar, UriKind.Absolute);

            noChange = new TrainInfoSetting() {
                Kanji = "変更しない",
                MetaData = "NoChange"
            };


            DeviceSettings = new Dictionary<string, string>();
            // The configured device settings directory must exist when this type is first used;
            // only its top level is searched.
            foreach (string path in Directory.GetFiles(Settings.Default.DeviceSettingsDirectory, "*.xml")) {
                try {
                    // Keys use the same lowercased full-path form the DeviceSettingFile getter
                    // returns, so that value can look up a title. A file that fails to load, or
                    // whose key is already present, is skipped by the empty catch.
                    DeviceSettings.Add(Path.GetFullPath(path).ToLower(), FileLoader.LoadDeviceSetting(path).Title);
                } catch {
                }
            }
        }

        public static Dictionary<string, string> DeviceSettings { get; private set; }

        private ExecutionData data;

        public ObservableCollection<TrainInfoSetting> TrainTypesSelection { get; set; }
        public ObservableCollection<TrainInfoSetting> TrainNamesSelection { get; set; }
        public ObservableCollection<TrainInfoSetting> ServiceInfosSelection { get; set; }
        public ObservableCollection<TrainInfoSetting> DestinationsSelection { get; set; }


        /// <summary>
        /// Holds the selected positions in the route list and in the line's station list, read by
        /// the station reference commands; both start at 0, and only Route raises a change
        /// notification.
        /// </summary>
        public class SelectedIndexInfo : NextStationData
        {
            int route;

            public int Route
            {
                get
                {
                    return route;
                }
                set
                {
                    if (route != value) {
                        route = value;
                        OnPropertyChanged("Route");
                    }
                }
            }

            public int StationList { get; set; }
        }

        /// <summary>
        /// Links each route element whose Ref lies within the line's station list to that station;
        /// elements with a larger Ref keep their current StationInfo. Whenever Line is set, Route
        /// must be too.
        /// </summary>
        internal TrainSettingEditorViewModel(ExecutionData data)
        {
			if (data != null && data.Line != null) {
				foreach (RouteElement re in data.Route.Stations.Where(e => e.Ref < data.Line.Stations.Count)) {
					re.StationInfo = data.Line.Stations[re.Ref];
				}
			}
            this.data = data;


            // These are the project's own ObservableCollection type, which provides the AddRange
            // used in ApplyDeviceSetting.
            TrainTypesSelection = new NextStation.Collections.ObservableCollection<TrainInfoSetting>();
            TrainNamesSelection = new NextStation.Collections.ObservableCollection<TrainInfoSetting>();
            ServiceInfosSelection = new NextStation.Collections.ObservableCollection<TrainInfoSetting>();
            DestinationsSelection = new NextStation.Collections.ObservableCollection<TrainInfoSetting>();

            // Must run after the four lists are created, since it clears and fills them.
            ApplyDeviceSetting();

            // Set before the commands are created because their CanExecute methods read
            // SelectedIndex.
            SelectedIndex = new SelectedIndexInfo();


            AddStationRefCommand = new AddStationRefCommandImpl(this);
            InsertStationRefCommand = new InsertStationRefCommandImpl(this);
            DeleteStationRefCommand = new DeleteStationRefCommandImpl(this);
            UpdateFileInfoCommand = new UpdateFileInfoCommandImpl(this);

            // data is dereferenced here and in ApplyDeviceSetting, so a null argument is not
            // accepted.
            this.data.PropertyChanged += data_PropertyChanged;
        }

        void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Line is forwarded under the same name; a DeviceSetting change refreshes both routine
            // list properties. Other property names are ignored.
            switch (e.PropertyName) {
                case "Line":
                    OnPropertyChanged("Line");
                    break;
                case "DeviceSetting":
                    OnPropertyChanged("MainAreaRoutines");
                    OnPropertyChanged("OptionalAreaRoutines");
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the four lists from scratch: each starts with the placeholder, followed by the
        /// device setting's definitions when one is loaded. With no device setting, each list holds
        /// only the placeholder.
        /// </summary>
        void ApplyDeviceSetting()
        {
            TrainTypesSelection.Clear();
            TrainNamesSelection.Clear();
            ServiceInfosSelection.Clear();
            DestinationsSelection.Clear();

            TrainTypesSelection.Add(noChange);
            TrainNamesSelection.Add(noChange);
            ServiceInfosSelection.Add(noChange);
            DestinationsSelection.Add(noChange);

            if (data.DeviceSetting != null) {
                // Requires TrainInfoDefinition to be set whenever DeviceSetting is.
                TrainTypesSelection.AddRange(data.DeviceSetting.TrainInfoDefinition.TrainTypes);
                TrainNamesSelection.AddRange(data.DeviceSetting.TrainInfoDefinition.TrainNames);
                ServiceInfosSelection.AddRange(data.DeviceSetting.TrainInfoDefinition.ServiceInfos);
                DestinationsSelection.AddRange(data.DeviceSetting.TrainInfoDefinition.Destinations);
            }
        }

        public void SaveFile()
        {
            data.Save();
        }

        public string Title
        {
            get
            {
                return data.Title;
            }
            set
            {
                // Writes straight through to the data and notifies only when the value actually
                // differs.
                if (data.Title != value) {
                    data.Title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public ExecutionData.ReferenceFileInfo FileInfo
        {
            get
            {
                return data.FileInfo;
            }
        }

        public TrainInfo TrainInfo
        {
            get
            {
                return data.TrainInfo;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Routine> MainAreaRoutines
        {
            get
            {
                // Null when the data has no routine definition, and so is OptionalAreaRoutines.
                return data.RoutineDefinition?.MainAreaRoutines;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Routine> OptionalAreaRoutines
        {
            get
            {
                return data.RoutineDefinition?.OptionalAreaRoutines;
            }
        }

        public Route Route
        {
            get
            {
                return data.Route;
            }
        }

        public Line Line
        {
            get
            {
                return data.Line;
            }
        }

        
        /// <summary>
        /// Resolves a relative stored path against the executable directory, then normalizes and
        /// lowercases it. For example, stored "Devices\a.xml" with executable directory C:\App\
        /// gives "c:\app\devices\a.xml", matching a DeviceSettings key.
        /// </summary>
        public string DeviceSettingFile
        {
            get
            {
                string path = data.FileInfo.DeviceSettingFile;
                path = Path.IsPathRooted(path)
                    ? path : Path.Combine(basePath.LocalPath, path);
                return Path.GetFullPath(path).ToLower();
            }
            set
            {
                // A relative value is first made absolute against the process's current directory
                // by GetFullPath.
                Uri uri = new Uri(Path.GetFullPath(value), UriKind.Absolute);
                // Paths under the executable directory are stored relative to it with platform
                // separators, for example "Devices/a.xml" becomes "Devices\a.xml". Other paths
                // stay absolute local paths.
                string path = basePath.IsBaseOf(uri)
                    ? Uri.UnescapeDataString(basePath.MakeRelativeUri(uri).ToString()).Replace('/', Path.DirectorySeparatorChar)
                    : uri.LocalPath;


                // The check is an ordinal comparison with the stored form, so writing back the
                // lowercased getter value replaces a stored path that differs only in case.
                if (path != data.FileInfo.DeviceSettingFile) {
                    data.FileInfo.DeviceSettingFile = path;
                    OnPropertyChanged("DeviceSettingFile");
                }
                    
            }
        }
        public SelectedIndexInfo SelectedIndex { get; set; }


        public ExecutionSetting Setting
        {
            get
            {
                return data.Setting;
            }
        }


        public AddTrainInfoSettingCommandImpl AddTrainTypeCommand { get; private set; }
        public AddTrainInfoSettingCommandImpl AddTrainNameCommand { get; private set; }
        public AddTrainInfoSettingCommandImpl AddServiceInfoCommand { get; private set; }
        public AddTrainInfoSettingCommandImpl AddDestinationCommand { get; private set; }

        public DeleteTrainInfoSettingCommandImpl DeleteTrainTypeCommand { get; private set; }
        public DeleteTrainInfoSettingCommandImpl DeleteTrainNameCommand { get; private set; }
        public DeleteTrainInfoSettingCommandImpl DeleteServiceInfoCommand { get; private set; }
        public DeleteTrainInfoSettingCommandImpl DeleteDestinationCommand { get; private set; }

        public AddCarCommandImpl AddCarCommand { get; private set; }
        public DeleteCarCommandImpl DeleteCarCommand { get; private set; }
        public AddStationRefCommandImpl AddStationRefCommand { get; private set; }
        public InsertStationRefCommandImpl InsertStationRefCommand { get; private set; }
        public DeleteStationRefCommandImpl DeleteStationRefCommand { get; private set; }
        public UpdateFileInfoCommandImpl UpdateFileInfoCommand { get; private set; }


        #region CommandImpl

        /// <summary>
        /// Appends an empty TrainInfoSetting to the given list; the optional paired delete command
        /// is re-queried because the list got longer.
        /// </summary>
        public class AddTrainInfoSettingCommandImpl : ExecutionDataCommand
        {
            ObservableCollection<TrainInfoSetting> list;
            DeleteTrainInfoSettingCommandImpl deleteCommand;

            public override bool CanExecute(object parameter)
            {
                // The parameter is ignored by both methods.
                return owner != null && list != null;
            }

            public override void Execute(object parameter)
            {
                if (owner != null && list != null) {
                    list.Add(new TrainInfoSetting());
                    if (deleteCommand != null) {
                        deleteCommand.RaiseCanExecuteChanged();
                    }
                }
            }

            public AddTrainInfoSettingCommandImpl(TrainSettingEditorViewModel owner,
                ObservableCollection<TrainInfoSetting> list, DeleteTrainInfoSettingCommandImpl deleteCommand)
                : base(owner)
            {
                this.list = list;
                this.deleteCommand = deleteCommand;
            }
        }

        public class DeleteTrainInfoSettingCommandImpl : ExecutionDataCommand
        {
            ObservableCollection<TrainInfoSetting> list;

            public override bool CanExecute(object parameter)
            {
                // The parameter must be a boxed int; any other type throws. -1 means nothing is
                // selected.
                int index = (int)parameter;
                // With [noChange, A, B], Count is 3: index 0 and index 1 pass and index 2 fails,
                // so each entry after the placeholder can be deleted and the placeholder never
                // can.
                return owner != null && list != null && index >= 0
					&& list.Count > 1 && index < list.Count - 1; //最後の要素は削除しない
            }

            public override void Execute(object parameter)
            {
                int index = (int)parameter;
                if (owner != null && list != null && index >= 0
                    && list.Count > 1 && index < list.Count - 1) { //最後の要素は削除しない
                    // Removes the element after the given index, so index 0 removes the first
                    // entry after the placeholder.
                    list.RemoveAt(index + 1);
                }
            }

            public DeleteTrainInfoSettingCommandImpl(TrainSettingEditorViewModel owner,
                ObservableCollection<TrainInfoSetting> list)
                : base(owner)
            {
                this.list = list;
            }
        }

        /// <summary>
        /// Appends an empty Car; the owner's DeleteCarCommand is dereferenced without a check, so
        /// it must be set before Execute runs.
        /// </summary>
        public class AddCarCommandImpl : ExecutionDataCommand
        {
			ObservableCollection<Car> list;

            public override bool CanExecute(object parameter)
            {
                return owner != null && list != null;
            }

            public override void Execute(object parameter)
            {
                if (owner != null && list != null) {
					list.Add(new Car());
					owner.DeleteCarCommand.RaiseCanExecuteChanged();
                }
            }

			public AddCarCommandImpl(TrainSettingEditorViewModel owner, ObservableCollection<Car> list)
				: base(owner)
			{
				this.list = list;
			}
        }

        /// <summary>
        /// Unlike the train-info delete, the index addresses the car list directly with no offset;
        /// the parameter must be a boxed int.
        /// </summary>
        public class DeleteCarCommandImpl : ExecutionDataCommand
        {
            ObservableCollection<Car> list;

            public override bool CanExecute(object parameter)
            {
                int index = (int)parameter;
                return owner != null && list != null && list.Count > 0 && index >= 0 && index < list.Count;
            }

            public override void Execute(object parameter)
            {
                int index = (int)parameter;
                if (owner != null && list != null && list.Count > 0 && index >= 0 && index < list.Count) {
                    list.RemoveAt(index);
                }
            }

            public DeleteCarCommandImpl(TrainSettingEditorViewModel owner, ObservableCollection<Car> list)
                : base(owner)
            {
                this.list = list;
            }
        }

        /// <summary>
        /// Appends a route element referring to the station selected in the line's station list,
        /// with default durations and an empty omission list.
        /// </summary>
        public class AddStationRefCommandImpl : ExecutionDataCommand
        {
            public override bool CanExecute(object parameter)
            {
                int stationIndex = owner.SelectedIndex.StationList;
                // Checks Line, while Execute checks Route; both must be set for Execute to add
                // anything.
                return owner.Line != null && stationIndex >= 0 && stationIndex < owner.Line.Stations.Count;
            }

            public override void Execute(object parameter)
            {
                if (owner != null && owner.Route != null) {
                    int stationIndex = owner.SelectedIndex.StationList;
                    if (stationIndex >= 0 && stationIndex < owner.Line.Stations.Count) {
                        RouteElement re = new RouteElement();
                        // Stored as ushort, so the index is kept exactly only while the line has
                        // at most 65536 stations.
                        re.Ref = (ushort)stationIndex;
                        re.StationInfo = owner.Line.Stations[stationIndex];
						// The same defaults (60, 30, 20, 6) are repeated in
						// InsertStationRefCommandImpl; keep both in step.
						re.Running   = new RoutineInfo() { Duration = 60 };
						re.Arriving  = new RoutineInfo() { Duration = 30 };
						re.Stopping  = new RoutineInfo() { Duration = 20 };
						re.Departing = new RoutineInfo() { Duration = 6 };
						re.Omissions = new ObservableCollection<Omission>();


                        owner.Route.Stations.Add(re);
                        owner.DeleteStationRefCommand.RaiseCanExecuteChanged();
                    }

                }
            }

            public AddStationRefCommandImpl(TrainSettingEditorViewModel owner)
                : base(owner)
            { }
        }

        /// <summary>
        /// Inserts a new route element before the selected route position, built with the same
        /// defaults as AddStationRefCommandImpl.
        /// </summary>
        public class InsertStationRefCommandImpl : ExecutionDataCommand
        {
            public override bool CanExecute(object parameter)
            {
                int stationIndex = owner.SelectedIndex.StationList;
                // A route position must be selected too, since the station is inserted before it.
                return owner.Line != null && stationIndex >= 0 && stationIndex < owner.Line.Stations.Count && owner.SelectedIndex.Route >= 0;
            }

            public override void Execute(object parameter)
            {
                if (owner != null && owner.Route != null) {
                    int stationIndex = owner.SelectedIndex.StationList;
                    int routeIndex = owner.SelectedIndex.Route;
                    if (stationIndex >= 0 && stationIndex < owner.Line.Stations.Count && routeIndex >= 0) {
                        RouteElement re = new RouteElement();
                        re.Ref = (ushort)stationIndex;
                        re.StationInfo = owner.Line.Stations[stationIndex];
                        re.Running = new RoutineInfo() { Duration = 60 };
                        re.Arriving = new RoutineInfo() { Duration = 30 };
                        re.Stopping = new RoutineInfo() { Duration = 20 };
                        re.Departing = new RoutineInfo() { Duration = 6 };
                        re.Omissions = new ObservableCollection<Omission>();

                        // routeIndex is not checked against the route's length: Insert accepts up
                        // to Count, which appends, and throws ArgumentOutOfRangeException beyond
                        // it.
                        owner.Route.Stations.Insert(routeIndex, re);
                        owner.DeleteStationRefCommand.RaiseCanExecuteChanged();
                    }

                }
            }

            public InsertStationRefCommandImpl(TrainSettingEditorViewModel owner)
                : base(owner)
            { }
        }

        /// <summary>
        /// Removes the route element at the selected route position; the selection index itself is
        /// left unchanged.
        /// </summary>
        public class DeleteStationRefCommandImpl : ExecutionDataCommand
        {
            public override bool CanExecute(object parameter)
            {
                int routeIndex = owner.SelectedIndex.Route;
                return owner != null && owner.data.Route != null
                    && owner.data.Route.Stations.Count > routeIndex && routeIndex >= 0;
            }

            public override void Execute(object parameter)
            {

                if (owner != null && owner.Route != null) {
                    int routeIndex = owner.SelectedIndex.Route;
                    if (routeIndex >= 0 && routeIndex < owner.Route.Stations.Count) {
                        owner.Route.Stations.RemoveAt(routeIndex);
                    }

                }
            }

            public DeleteStationRefCommandImpl(TrainSettingEditorViewModel owner)
                : base(owner)
            { }
        }


        public class UpdateFileInfoCommandImpl : ExecutionDataCommand
        {
            public override bool CanExecute(object parameter)
            {
                // File.Exists resolves a relative stored path against the process's current
                // directory, not against basePath as the DeviceSettingFile getter does.
                return File.Exists(owner.data.FileInfo.DeviceSettingFile);
            }

            public override void Execute(object parameter)
            {
                if (owner != null) {
                    try {
                        // The file info is updated first, then the choice lists are rebuilt from
                        // the resulting device setting; if UpdateFileInfo throws, the lists are
                        // not rebuilt and the message is shown instead.
                        owner.data.UpdateFileInfo();
                        owner.ApplyDeviceSetting();
                    } catch (Exception ex) {
                        MessageBox.Show(ex.Message, "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            public UpdateFileInfoCommandImpl(TrainSettingEditorViewModel owner)
                : base(owner)
            { }
        }

        public class SaveCommand : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
            }

            public event EventHandler CanExecuteChanged;
        }

        /// <summary>
        /// Base for the editor's commands, holding the owning view model they act on.
        /// </summary>
        public abstract class ExecutionDataCommand : ICommand
        {
            protected TrainSettingEditorViewModel owner;

            public abstract bool CanExecute(object parameter);

            public abstract void Execute(object parameter);

            /// <summary>
            /// Handlers go to CommandManager.RequerySuggested, so WPF also re-queries CanExecute by
            /// itself after input and focus changes.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add
                {
                    CommandManager.RequerySuggested += value;
                }
                remove
                {
                    CommandManager.RequerySuggested -= value;
                }
            }

            /// <summary>
            /// Invalidates every command that uses CommandManager, not only this one.
            /// </summary>
            public void RaiseCanExecuteChanged()
            {
                CommandManager.InvalidateRequerySuggested();
            }

            public ExecutionDataCommand(TrainSettingEditorViewModel owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Leaves owner null.
            /// </summary>
            public ExecutionDataCommand()
                : this(null)
            { }
        }

        #endregion







    }
}
