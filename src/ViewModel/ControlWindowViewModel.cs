/*
 * Drives the control window: train settings loaded through TrainSettingManager are wrapped in
 * containers, the selected container yields a NextStationViewModel, and the selected view model
 * gets a MainWindow styled with a cached theme. Selection moves from Models to ViewModels to
 * MainWindows through the three Selected setters, which also add any new item to their collection.
 * ModelDictionary and WindowDictionary hold only view models that own a window, so a model shared
 * by several windows is initialized, reset and stopped once. Closing a window ends in
 * RemoveWindow, except in CloseAllWindows, and RemoveWindow undoes the bookkeeping and moves the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using PelveDor.NextStation.Data;
using PelveDor.NextStation.Model;

namespace PelveDor.NextStation.ViewModel {
	public class ControlWindowViewModel : ViewModelBase {
		private TrainSettingManager trainSettingManager;

		/// <summary>
		/// Theme dictionaries keyed by theme file path, so windows naming the same file share one
		/// loaded ResourceDictionary.
		/// </summary>
		internal Dictionary<string, ResourceDictionary> Themes;
		/// <summary>
		/// Maps each view model that has a window to its model; ContainsValue on it tells whether
		/// any open window still uses a model.
		/// </summary>
		internal Dictionary<NextStationViewModel, NextStationModel> ModelDictionary;
		/// <summary>
		/// Maps each view model to its window; entries are added in CreateNewWindow and removed in
		/// RemoveWindow.
		/// </summary>
		internal Dictionary<NextStationViewModel, MainWindow> WindowDictionary;

		public ObservableCollection<NextStationModelContainer> Models { get; private set; }
		public ObservableCollection<NextStationViewModel> ViewModels { get; private set; }
		public ObservableCollection<MainWindow> MainWindows { get; private set; }

		public ICommand AddViewModelCommand { get; private set; }
		public ICommand CloseWindowCommand { get; private set; }
		public ICommand OpenWindowCommand { get; private set; }

		/// <summary>
		/// True once any container is selected; the SelectedModel setter raises its change notice.
		/// </summary>
		public bool CanEditTrainSetting {
			get { return this.selectedModel != null; }
		}

		private NextStationModelContainer selectedModel;
		public NextStationModelContainer SelectedModel {
			get { return this.selectedModel; }
			set {
				// Null is ignored, so the selection can change but never be cleared through this
				// setter.
				if (value != null && this.selectedModel != value) {
					if(!this.Models.Contains(value))
						this.Models.Add(value);
					this.selectedModel = value;
					this.OnPropertyChanged("SelectedModel");
					this.OnPropertyChanged("CanEditTrainSetting");
				}
			}
		}

		private NextStationViewModel selectedViewModel;
		public NextStationViewModel SelectedViewModel {
			get { return this.selectedViewModel; }
			set {
				if (value != null && this.selectedViewModel != value) {
					if(!this.ViewModels.Contains(value))
						this.ViewModels.Add(value);
					this.selectedViewModel = value;
					this.OnPropertyChanged("SelectedViewModel");
				}
			}
		}

		private MainWindow selectedWindow;
		public MainWindow SelectedWindow {
			get { return this.selectedWindow; }
			set {
				if (value != null && this.selectedWindow != value) {
					if (!this.MainWindows.Contains(value))
						this.MainWindows.Add(value);
					this.selectedWindow = value;
					this.OnPropertyChanged("SelectedWindow");
				}
			}
		}

		/// <summary>
		/// The first container is chosen by writing the field directly, so no change notices are
		/// raised while constructing.
		/// </summary>
		internal ControlWindowViewModel() {
			this.trainSettingManager = new TrainSettingManager();

			this.Themes = new Dictionary<string, ResourceDictionary>();

			this.Models = new ObservableCollection<NextStationModelContainer>(this.trainSettingManager.TrainSettings.Select(d => {
				return new NextStationModelContainer(d);
			}));
			this.ViewModels = new ObservableCollection<NextStationViewModel>();
			this.MainWindows = new ObservableCollection<MainWindow>();

			this.ModelDictionary = new Dictionary<NextStationViewModel, NextStationModel>();
			this.WindowDictionary = new Dictionary<NextStationViewModel, MainWindow>();

			this.AddViewModelCommand = new AddViewModelCommandImpl(this);
			this.OpenWindowCommand = new OpenWindowCommandImpl(this);
			this.CloseWindowCommand = new CloseWindowCommandImpl(this);

			if (this.Models.Count > 0) {
				this.selectedModel = this.Models.First();
			}
		}

		/// <summary>
		/// Builds a view model for the selected container's model but no window; on a load or
		/// initialize error it shows the message and creates nothing.
		/// </summary>
		internal void CreateNewViewModel() {
			if (this.selectedModel != null) {
				try {
					// Device setting and line are loaded lazily, only when one of them is still
					// missing.
					if (this.selectedModel.Model.Data.DeviceSetting == null || this.selectedModel.Model.Data.Line == null)
						this.selectedModel.Model.Data.UpdateFileInfo();
					// A model already shown in a window is running, so it is initialized only for
					// its first view model.
					if (!this.ModelDictionary.ContainsValue(this.selectedModel.Model))
						this.selectedModel.Model.Initialize();
				} catch (Exception ex) {
					MessageBox.Show(ex.Message, "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				this.SelectedViewModel = new NextStationViewModel(this.selectedModel.Model);
			}
		}

		/// <summary>
		/// Needs the selected view model's device setting to be loaded, as its theme file path is
		/// read without a null check.
		/// </summary>
		internal void CreateNewWindow() {
			if (this.SelectedViewModel != null) {
				ResourceDictionary theme;
				// A theme that fails to load is not cached and no window is created, so the next
				// attempt reads the file again.
				if (!this.Themes.TryGetValue(this.SelectedViewModel.Model.Data.DeviceSetting.FileInfo.ThemeFile, out theme)) {
					try {
						theme = FileLoader.LoadTheme(this.SelectedViewModel.Model.Data.DeviceSetting.FileInfo.ThemeFile);
					} catch (Exception ex) {
						MessageBox.Show(ex.Message, "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
					this.Themes.Add(this.SelectedViewModel.Model.Data.DeviceSetting.FileInfo.ThemeFile, theme);
				}

				var window = new MainWindow() {
					ViewModel = this.SelectedViewModel
				};
				window.Container.Resources = theme;
				// Reset runs only for the first window of a model; the check must precede the
				// ModelDictionary.Add below or it would never pass.
				if (!this.ModelDictionary.ContainsValue(window.ViewModel.Model))
					window.ViewModel.Reset();

				this.ModelDictionary.Add(window.ViewModel, window.ViewModel.Model);
				this.WindowDictionary.Add(window.ViewModel, window);
				this.SelectedWindow = window;
				// Closing the window, or the model finishing its run, both end in RemoveWindow
				// through these handlers.
				window.Closed += this.MainWindow_Closed;
				window.ViewModel.ExecutionFinished += this.ViewModel_ExecutionFinished;
				// IsInitialized marks that a window exists, which makes the open command toggle
				// visibility from now on.
				window.ViewModel.IsInitialized = true;
				window.Show();
				window.ViewModel.Start();
				// After the setting was edited and saved to the same file, its container holds a new
				// model, so no container is flagged.
				var container = this.Models.SingleOrDefault(c => c.Model == window.ViewModel.Model);
				if (container != null)
					container.IsViewModelCreated = true;
			}
		}

		/// <summary>
		/// Opens the editor on a fresh copy of the selected setting read from its file, or on an
		/// empty setting when creating or nothing is selected.
		/// </summary>
		internal void ShowTrainSettingEditor(bool createNew) {
			if (!createNew && this.SelectedModel != null) {
				// An existing view model keeps the old model, so the user is warned that edits
				// will not reach it.
				if (this.ViewModels.Any(vm => vm.Model == this.SelectedModel.Model)) {
					if (MessageBox.Show("選択された列車設定を持つウィンドウが作成されています。この列車設定への変更を保存しても、既に作成されているウィンドウには変更は反映されません。また、列車設定一覧からの操作が行えなくなります。続行しますか？", "NextStation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
						return;
				}
			}

			var setting = !createNew && this.SelectedModel != null ? this.trainSettingManager.LoadTrainSetting(this.SelectedModel.Model.Data.FileInfo.TrainSettingFile) : null;
			if (setting != null) {
				// Device setting titles are cached by lower-cased full path, and only for files
				// that exist (a setting saved without a device setting file has none).
				if (System.IO.File.Exists(setting.FileInfo.DeviceSettingFile) &&
					!TrainSettingEditorViewModel.DeviceSettings.ContainsKey(System.IO.Path.GetFullPath(setting.FileInfo.DeviceSettingFile).ToLower())) {
					TrainSettingEditorViewModel.DeviceSettings.Add(System.IO.Path.GetFullPath(setting.FileInfo.DeviceSettingFile).ToLower(), FileLoader.LoadDeviceSetting(setting.FileInfo.DeviceSettingFile).Title);
				}
				// A failure here is ignored and the editor still opens with the setting as loaded.
				try {
					setting.UpdateFileInfo();
				} catch { }
			} else {
				setting = new ExecutionData();
			}
			TrainSettingEditor editor = new TrainSettingEditor() {
				ViewModel = new TrainSettingEditorViewModel(setting)
			};
			var result = editor.ShowDialog();
			if (result ?? false) {
				// Same file is decided by comparing upper-cased full paths, so "a\B.xml" and
				// "A\b.XML" count as equal.
				if (!createNew && this.SelectedModel != null && System.IO.Path.GetFullPath(this.SelectedModel.Model.Data.FileInfo.TrainSettingFile).ToUpper() == System.IO.Path.GetFullPath(setting.FileInfo.TrainSettingFile).ToUpper()) {
					// The container gets a new model instead of a new entry; view models built
					// earlier keep the old model, so it no longer matches this container.
					this.SelectedModel.Model = new NextStationModel(setting);
					this.SelectedModel.IsViewModelCreated = false;
				} else {
					// Going through the setter adds the new container to Models and selects it.
					this.SelectedModel = new NextStationModelContainer(setting);
				}
			}
		}

		internal void ChangeVisibility() {
			// The window toggled is the one made for the selected display; once closed, it has none.
			if (this.selectedViewModel != null && this.WindowDictionary.ContainsKey(this.selectedViewModel)) {
				this.SelectedWindow = this.WindowDictionary[this.selectedViewModel];
				if (this.selectedWindow.Visibility == Visibility.Visible) {
					this.selectedWindow.Hide();
				} else {
					this.selectedWindow.Show();
				}
			}
		}

		internal void CloseAllWindows() {
			foreach (var w in this.WindowDictionary.Values) {
				// Unhooking first keeps RemoveWindow from removing entries while WindowDictionary
				// is being enumerated, which would throw.
				w.Closed -= this.MainWindow_Closed;
				w.Close();
			}
		}

		/// <summary>
		/// Cleanup for a window closed by the user, by the close command or after execution
		/// finished.
		/// </summary>
		private void MainWindow_Closed(object sender, EventArgs e) {
			this.MainWindows.Remove(sender as MainWindow);
			this.RemoveWindow((sender as MainWindow).ViewModel);
		}

		/// <summary>
		/// Closing the window raises Closed, so the usual cleanup in MainWindow_Closed follows.
		/// </summary>
		private void ViewModel_ExecutionFinished(object sender, EventArgs e) {
			this.WindowDictionary[sender as NextStationViewModel].Close();
		}

		/// <summary>
		/// Also used for view models that never got a window; then both dictionary removals do
		/// nothing.
		/// </summary>
		private void RemoveWindow(NextStationViewModel vm) {
			this.ModelDictionary.Remove(vm);
			// The model stops only when no other window still uses it, and its container is then
			// marked as free.
			if (!this.ModelDictionary.ContainsValue(vm.Model)) {
				vm.Stop();

				var container = this.Models.SingleOrDefault(c => c.Model == vm.Model);
				if (container != null)
					container.IsViewModelCreated = false;
			}

			// The index is read before removal so the neighbour can be chosen afterwards.
			var index = this.ViewModels.IndexOf(vm);
			vm.RemoveReferences();
			this.ViewModels.Remove(vm);
			this.WindowDictionary.Remove(vm);

			if (this.SelectedViewModel == vm && this.ViewModels.Count > 0) {
				// The item that moved into the freed slot is chosen, or the previous one at the
				// end: removing index 2 of [A,B,C] leaves count 2, so B is chosen. If the list
				// empties, the old value stays selected.
				this.SelectedViewModel = index < this.ViewModels.Count ? this.ViewModels[index] : this.ViewModels[index - 1];
			}
		}

		/// <summary>
		/// Wraps a model for the settings list and carries flags for whether a view model was made
		/// from it.
		/// </summary>
		public class NextStationModelContainer : NextStationData {
			private NextStationModel model;
			private byte createdViewModelCount;
			private bool isViewModelCreated;

			public NextStationModelContainer(ExecutionData data)
				: base() {
				this.model = new NextStationModel(data);
			}

			public NextStationModelContainer(NextStationModel model)
				: base() {
				this.model = model;
			}

			public NextStationModel Model {
				get { return this.model; }
				set {
					if (this.model != value) {
						this.model = value;
						this.OnPropertyChanged("Model");
					}
				}
			}

			/// <summary>
			/// Changing the count also sends a notice for IsViewModelCreated, though that property
			/// reads its own field.
			/// </summary>
			public byte CreatedViewModelCount {
				get { return this.createdViewModelCount; }
				set {
					if (this.createdViewModelCount != value) {
						this.createdViewModelCount = value;
						this.OnPropertyChanged("CreatedViewModelCount");
						this.OnPropertyChanged("IsViewModelCreated");
					}
				}
			}

			public bool IsViewModelCreated {
				get { return this.isViewModelCreated; }
				set {
					if (this.isViewModelCreated != value) {
						this.isViewModelCreated = value;
						this.OnPropertyChanged("IsViewModelCreated");
					}
				}
			}
		}

		internal class AddViewModelCommandImpl : ICommand {
			internal ControlWindowViewModel viewModel;

			public bool CanExecute(object parameter) {
				return this.viewModel != null && this.viewModel.selectedModel != null;
			}

			/// <summary>
			/// Forwarding to CommandManager.RequerySuggested lets WPF re-query CanExecute on its
			/// own, since selection changes never raise this event.
			/// </summary>
			public event EventHandler CanExecuteChanged {
				add { CommandManager.RequerySuggested += value; }
				remove { CommandManager.RequerySuggested -= value; }
			}

			public void Execute(object parameter) {
				if (this.viewModel != null && this.viewModel.selectedModel != null)
					this.viewModel.CreateNewViewModel();
			}

			public AddViewModelCommandImpl(ControlWindowViewModel vm) {
				this.viewModel = vm;
			}
		}

		internal class OpenWindowCommandImpl : ICommand {
			internal ControlWindowViewModel viewModel;

			public bool CanExecute(object parameter) {
				return this.viewModel != null && this.viewModel.selectedViewModel != null;
			}

			public event EventHandler CanExecuteChanged {
				add { CommandManager.RequerySuggested += value; }
				remove { CommandManager.RequerySuggested -= value; }
			}

			public void Execute(object parameter) {
				// A view model with a window only toggles its visibility; one without gets its
				// window created.
				if (this.viewModel != null && this.viewModel.selectedViewModel != null) {
					if (this.viewModel.selectedViewModel.IsInitialized)
						this.viewModel.ChangeVisibility();
					else
						this.viewModel.CreateNewWindow();
				}
			}

			public OpenWindowCommandImpl(ControlWindowViewModel vm) {
				this.viewModel = vm;
			}
		}

		internal class CloseWindowCommandImpl : ICommand {
			private ControlWindowViewModel viewModel;

			public bool CanExecute(object parameter) {
				return this.viewModel != null && this.viewModel.ViewModels.Contains(this.viewModel.selectedViewModel);
			}

			public event EventHandler CanExecuteChanged {
				add { CommandManager.RequerySuggested += value; }
				remove { CommandManager.RequerySuggested -= value; }
			}

			public void Execute(object parameter) {
				if (this.viewModel != null && this.viewModel.ViewModels.Contains(this.viewModel.selectedViewModel)) {
					// Closing the window lets MainWindow_Closed do the cleanup; a view model
					// without a window is removed directly.
					if (this.viewModel.selectedViewModel.IsInitialized) {
						this.viewModel.WindowDictionary[this.viewModel.selectedViewModel].Close();
					} else {
						this.viewModel.RemoveWindow(this.viewModel.selectedViewModel);
					}
				}
			}

			public CloseWindowCommandImpl(ControlWindowViewModel vm) {
				this.viewModel = vm;
			}
		}

		/// <summary>
		/// Base command whose CanExecute only checks that a view model is attached and whose
		/// Execute does nothing unless overridden.
		/// </summary>
		private class ControlWindowCommand : ICommand {
			protected ControlWindowViewModel viewModel;

			public virtual bool CanExecute(object parameter) {
				return this.viewModel != null;
			}

			public event EventHandler CanExecuteChanged;

			public virtual void Execute(object parameter) {
			}

			public ControlWindowCommand(ControlWindowViewModel vm) {
				this.viewModel = vm;
			}
		}
	}
}
