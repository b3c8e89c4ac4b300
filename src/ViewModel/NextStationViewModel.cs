/*
 * Wraps a NextStationModel for a view. The constructor subscribes to the model's PropertyChanged
 * and ExecutionFinished events. Only selected model property changes and the finished event are
 * re-raised to this object's listeners, while most other properties just read through to the model
 * on each get. Three nested ICommand classes send start/stop, next and previous actions back to
 * the model through internal methods. The chosen Side and the current station's door together set
 * ThisSideWillOpen and choose which optional area is exposed.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using PelveDor.NextStation.Data;
using PelveDor.NextStation.Model;

#endregion

namespace PelveDor.NextStation.ViewModel
{
    public class NextStationViewModel : ViewModelBase
    {
        #region Initializer

        /// <summary>
        /// The model is dereferenced at once, so a null argument throws here. IsExecutable only
        /// checks the internal Model field, which other code can reassign later.
        /// </summary>
        public NextStationViewModel(NextStationModel model)
        {
            this.Model = model;
            this.Model.PropertyChanged += Model_PropertyChanged;
            this.Model.ExecutionFinished += Model_ExecutionFinished;

            this.StartStopCommand = new StartStopCommandImpl(this);
            this.NextCommand = new NextCommandImpl(this);
            this.PrevCommand = new PrevCommandImpl(this);

            // Only the first WindowSettings entry is read, so an empty collection throws. Width
            // and Height raise no change notification, so a view sees them only as set here,
            // unless it reads them again.
            this.Width = Model.Data.DeviceSetting.WindowSettings[0].Width;
            this.Height = Model.Data.DeviceSetting.WindowSettings[0].Height;
        }

        #endregion

        #region Forwards for View Access

        // Self-defined properties

        string carNumber;
        public string CarNumber
        {
            get { return this.carNumber; }
            set
            {
                if (this.carNumber != value)
                {
                    this.carNumber = value;
                    OnPropertyChanged(nameof(this.CarNumber));
                }
            }
        }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// The forwarding properties from here on raise a change notification only if their name is
        /// listed in Model_PropertyChanged. Time, TrainInfo, MainArea, Title and Train are never
        /// re-raised by this class.
        /// </summary>
        public Time Time => Model.Time;
        public bool IsExecutable => Model != null;

        public TrainInfo TrainInfo => Model.TrainInfo;
        public RuntimeStationInfo StationInfo => Model.StationInfo;

        public DisplayInfo MainArea
        {
            get
            {
                return Model.MainArea;
            }
        }

        Side side;
        /// <summary>
        /// Setting Side recomputes ThisSideWillOpen only when station info exists; otherwise the
        /// previous flag is kept. OptionalArea is notified as well because its value depends on
        /// Side. Example: Side becomes Left while the station's Door is Left, so ThisSideWillOpen
        /// becomes true.
        /// </summary>
        public Side Side
        {
            get { return this.side; }
            set
            {
                if (this.side != value)
                {
                    this.side = value;
                    if (this.StationInfo != null)
                    {
                        this.ThisSideWillOpen = value == this.StationInfo.Door;
                    }

                    OnPropertyChanged(nameof(this.Side));
                    OnPropertyChanged(nameof(this.OptionalArea));
                }
            }
        }
        public OptionalAreaDisplayInfo OptionalArea
        {
            get
            {
                // Any Side value other than Left gives the right-hand area.
                return (this.Side == Side.Left ? Model.OptionalAreaLeft : Model.OptionalAreaRight);
            }
        }

        bool thisSideWillOpen;
        public bool ThisSideWillOpen
        {
            get { return this.thisSideWillOpen; }
            // Only the Side setter and a StationInfo change from the model update this flag.
            private set
            {
                if (this.thisSideWillOpen != value)
                {
                    this.thisSideWillOpen = value;
                    OnPropertyChanged(nameof(this.ThisSideWillOpen));
                }
            }
        }

        public int ElapsedTimeOfCurrentRoutine => Model.ElapsedTimeOfCurrentRoutine;
        public bool IsTrainStateChanging => Model.IsTrainStateChanging;

        public string Title => Model.Data.Title;

        public bool IsRunning => Model.IsRunning;
        public List<DetailedRouteMapElement> DetailedRouteMap => Model.DetailedRouteMap;
        public ObservableCollection<RouteMapDisplayDefinition> RouteMaps => Model.RouteMapDisplayDefs;
        public IEnumerable<Car> Train => Model.Train;

        bool isInitialized;
        public bool IsInitialized
        {
            get { return this.isInitialized; }
            set
            {
                if (this.isInitialized != value)
                {
                    this.isInitialized = value;
                    OnPropertyChanged(nameof(this.IsInitialized));
                }
            }
        }
        #endregion

        #region Commands

        public ICommand StartStopCommand { get; private set; }
        public ICommand NextCommand { get; private set; }
        public ICommand PrevCommand { get; private set; }

        class StartStopCommandImpl : ICommand
        {
            internal NextStationViewModel viewModel;

            /// <summary>
            /// CanExecute is constant and CanExecuteChanged is never raised, so bound controls stay
            /// enabled whatever the model state.
            /// </summary>
            public bool CanExecute(object parameter) => true;
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                if (viewModel != null)
                {
                    // Toggles on the model's current IsRunning. The model's resulting IsRunning
                    // change is forwarded to the view by Model_PropertyChanged.
                    if (viewModel.IsRunning)
                    {
                        viewModel.Stop();
                    }
                    else
                    {
                        viewModel.Start();
                    }
                }
            }

            public StartStopCommandImpl(NextStationViewModel vm)
            {
                viewModel = vm;
            }
        }
        class NextCommandImpl : ICommand
        {
            internal NextStationViewModel viewModel;

            public bool CanExecute(object parameter) => true;
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                if (viewModel != null)
                {
                    viewModel.NextRoutine();
                }
            }

            public NextCommandImpl(NextStationViewModel vm)
            {
                viewModel = vm;
            }
        }
        class PrevCommandImpl : ICommand
        {
            internal NextStationViewModel viewModel;

            public bool CanExecute(object parameter) => true;
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                if (viewModel != null)
                {
                    viewModel.PrevRoutine();
                }
            }

            public PrevCommandImpl(NextStationViewModel vm)
            {
                viewModel = vm;
            }
        }
        #endregion

        #region Model Accessors

        internal NextStationModel Model;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Re-raises with this view model as sender, in place of the model, and passes the original
        /// arguments through.
        /// </summary>
        void Model_ExecutionFinished(object sender, EventArgs e)
        {
            if (ExecutionFinished != null)
            {
                ExecutionFinished(this, e);
            }
        }
        /// <summary>
        /// A plain delegate field rather than an event, so any code with internal access can invoke
        /// or overwrite it.
        /// </summary>
        internal EventHandler ExecutionFinished;

        /// <summary>
        /// Forwards event from Model to View
        /// </summary>
        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Notification is raised first, then the flag is recomputed from the stored side
                // against the new station's door. This way the flag follows station changes
                // without Side being set again.
                case nameof(this.StationInfo):
                    OnPropertyChanged(e.PropertyName);
                    this.ThisSideWillOpen = this.side == StationInfo.Door;
                    break;
                // These names are identical on the model and this class, so e.PropertyName is
                // forwarded unchanged. Model property names not listed in this switch are dropped.
                case nameof(this.DetailedRouteMap):
                case nameof(this.IsRunning):
                case nameof(this.ElapsedTimeOfCurrentRoutine):
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

        #endregion

        #region Model Interactions

        /// <summary>
        /// Writes to the model's IsRunning property; any view update depends on the model raising
        /// PropertyChanged for it.
        /// </summary>
        internal void Start()
        {
            this.Model.IsRunning = true;
        }
        internal void Stop()
        {
            this.Model.IsRunning = false;
        }
        internal void Reset()
        {
            this.Model.Reset();
        }

        internal void NextRoutine() => this.Model.NextRoutine();
        internal void PrevRoutine() => this.Model.PrevRoutine();
        #endregion

        /// <summary>
        /// Detach event handlers from <see cref="Model"/>.
        /// </summary>
        internal void RemoveReferences()
        {
            // Unsubscribes both handlers added in the constructor, so the model no longer holds a
            // reference to this instance through them.
            this.Model.PropertyChanged -= this.Model_PropertyChanged;
            this.Model.ExecutionFinished -= this.Model_ExecutionFinished;
        }
    }
}
