/*
 * Editor view model that wraps one ExecutionData and exposes its parts to WPF bindings, mostly as
 * pass-through properties that read the wrapped object on each access. For the four lists of
 * multi-language texts it keeps separate working copies whose index 0 is a placeholder entry
 * meaning no change. Changes to which items are in those lists stay in the working copies until
 * SaveFile copies them back without the placeholder and calls data.Save. Nested command classes
 * share the ExecutionDataCommand base and take this view model as owner. After each add, the
 * matching delete command is asked to re-evaluate CanExecute.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.ViewModel
{
	public partial class RouteEditorViewModel : ViewModelBase
	{
		/// <summary>
		/// Internal so the nested command classes, such as DeleteStationRefCommandImpl and
		/// UpdateFileInfoCommandImpl, can reach the wrapped object directly.
		/// </summary>
		internal ExecutionData data;

		internal RouteEditorViewModel(ExecutionData data)
		{
			this.data = data;
			// Forwards selected change notifications of the wrapped object as this view model's
			// own; the filtering happens in data_PropertyChanged.
			data.PropertyChanged += data_PropertyChanged;

			// The new collection holds the same item references as the data list, so edits inside
			// an item reach the data immediately, while adding or removing items does not until
			// SaveFile.
			TrainTypesSelection = new ObservableCollection<MultiLanguageText>(data.TrainInfo.TrainTypes);
			// The placeholder is inserted at index 0, and the delete commands and SaveFile both
			// rely on it being there.
			TrainTypesSelection.Insert(0, new MultiLanguageText() { Kanji = "変更しない", MetaData = "NoChange" });
			TrainNamesSelection = new ObservableCollection<MultiLanguageText>(data.TrainInfo.TrainNames);
			TrainNamesSelection.Insert(0, new MultiLanguageText() { Kanji = "変更しない", MetaData = "NoChange" });
			ServiceInfosSelection = new ObservableCollection<MultiLanguageText>(data.TrainInfo.ServiceInfos);
			ServiceInfosSelection.Insert(0, new MultiLanguageText() { Kanji = "変更しない", MetaData = "NoChange" });
			DestinationsSelection = new ObservableCollection<MultiLanguageText>(data.TrainInfo.Destinations);
			DestinationsSelection.Insert(0, new MultiLanguageText() { Kanji = "変更しない", MetaData = "NoChange" });

			// Delete commands are created first because each add command is handed its matching
			// delete command.
			DeleteTrainTypeCommand = new DeleteMultiLanguageTextCommandImpl(this, TrainTypesSelection);
			DeleteTrainNameCommand = new DeleteMultiLanguageTextCommandImpl(this, TrainNamesSelection);
			DeleteServiceInfoCommand = new DeleteMultiLanguageTextCommandImpl(this, ServiceInfosSelection);
			DeleteDestinationCommand = new DeleteMultiLanguageTextCommandImpl(this, DestinationsSelection);
			AddTrainTypeCommand = new AddMultiLanguageTextCommandImpl(this, TrainTypesSelection, DeleteTrainTypeCommand);
			AddTrainNameCommand = new AddMultiLanguageTextCommandImpl(this, TrainNamesSelection, DeleteTrainNameCommand);
			AddServiceInfoCommand = new AddMultiLanguageTextCommandImpl(this, ServiceInfosSelection, DeleteServiceInfoCommand);
			AddDestinationCommand = new AddMultiLanguageTextCommandImpl(this, DestinationsSelection, DeleteDestinationCommand);
			// Car commands work on the data's own car list, so car additions and removals apply
			// immediately without waiting for SaveFile.
			AddCarCommand = new AddCarCommandImpl(this, this.data.TrainInfo.Cars);
			DeleteCarCommand = new DeleteCarCommandImpl(this, this.data.TrainInfo.Cars);
			AddStationRefCommand = new AddStationRefCommandImpl(this);
			DeleteStationRefCommand = new DeleteStationRefCommandImpl(this);
			UpdateFileInfoCommand = new UpdateFileInfoCommandImpl(this);
		}

		void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Only these names are forwarded; any other property change on the data, including
				// Title, is ignored here.
				case "Line":
					OnPropertyChanged("Line");
					break;

				// A replaced DisplayDeviceSetting is announced as changes to these three
				// pass-through properties so bindings read them again.
				case "DisplayDeviceSetting":
					OnPropertyChanged("TransferDisplayDefinitions");
					OnPropertyChanged("MainInfoRoutines");
					OnPropertyChanged("OptionalInfoRoutines");
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// 編集した内容をファイルに保存します。
		/// </summary>
		public void SaveFile()
		{
			// 先頭の「変更しない」要素を除いて書き戻す処理を抽象化。
			Action<ObservableCollection<MultiLanguageText>, ObservableCollection<MultiLanguageText>> removeUid = (source, target) =>
				{
					// An empty working copy leaves the data list untouched, since there is no
					// placeholder to strip.
					if (source.Count > 0)
					{
						target.Clear();
						foreach (var item in source)
						{
							target.Add(item);
						}

						// Removes the placeholder copied from index 0. For example, a working copy
						// of [placeholder, A, B] leaves [A, B] in the data list.
						target.RemoveAt(0);
					}
				};

			// The working copies themselves keep their placeholders, so editing can continue after
			// saving.
			removeUid(TrainTypesSelection, data.TrainInfo.TrainTypes);
			removeUid(TrainNamesSelection, data.TrainInfo.TrainNames);
			removeUid(ServiceInfosSelection, data.TrainInfo.ServiceInfos);
			removeUid(DestinationsSelection, data.TrainInfo.Destinations);

			// 保存します。
			data.Save();
		}


		/// <summary>
		/// These are the bound lists used for editing, and each starts with the placeholder entry
		/// inserted by the constructor.
		/// </summary>
		public ObservableCollection<MultiLanguageText> TrainTypesSelection { get; set; }
		public ObservableCollection<MultiLanguageText> TrainNamesSelection { get; set; }
		public ObservableCollection<MultiLanguageText> ServiceInfosSelection { get; set; }
		public ObservableCollection<MultiLanguageText> DestinationsSelection { get; set; }

		/// <summary>
		/// 行路のタイトルを取得したり、設定します。
		/// </summary>
		/// <seealso cref="NextStation.Data.ExecutionData.Title"/>
		public string Title
		{
			// Reads and writes go straight to the wrapped data, and the setter raises Title on
			// this view model only when the value differs.
			get { return data.Title; }
			set
			{
				if (data.Title != value)
				{
					data.Title = value;
					OnPropertyChanged("Title");
				}
			}
		}

		/// <summary>
		/// 行路設定の読み込みを行ったファイルを表す
		/// <see cref="NextStation.Data.ExecutionData.ReadingFileInfo"/>を
		/// 取得します。
		/// </summary>
		/// <seealso cref="NextStation.Data.ExecutionData.ReadingFileInfo"/>
		public ExecutionData.ReadingFileInfo FileInfo { get { return data.FileInfo; } }

		/// <summary>
		/// 使用する案内表示スタジオ資源の構成を表す
		/// <see cref="NextStation.Data.TrainInfo"/>を取得します。
		/// </summary>
		/// <seealso cref="NextStation.Data.TrainInfo"/>
		public TrainInfo TrainInfo { get { return data.TrainInfo; } }

		/// <summary>
		/// 自動案内メインルーチン定義を取得します。
		/// </summary>
		public ObservableCollection<Routine> MainInfoRoutines { get { return data.RoutineDefinition.MainInfoRoutines; } }

		/// <summary>
		/// 自動案内オプションルーチン定義を取得します。
		/// </summary>
		public ObservableCollection<Routine> OptionalInfoRoutines { get { return data.RoutineDefinition.OptionalInfoRoutines; } }

		/// <summary>
		/// 編成とルートの構成状態を設定する
		/// <see cref="NextStation.Data.StationRef"/>を取得します。
		/// </summary>
		/// <seealso cref="NextStation.Data.StationRef"/>
		public ObservableCollection<StationRef> Route { get { return data.Route; } }

		/// <summary>
		/// 設定を適用する路線情報を表す
		/// <see cref="NextStation.Data.Line"/>を取得します。
		/// </summary>
		/// <seealso cref="NextStation.Data.Line"/>
		public Line Line { get { return data.Line; } }

		/// <summary>
		/// 実行時の表示に使用する、アラート案内情報のリストを取得、設定します。
		/// </summary>
		/// <seealso cref="NextStation.Data.DisplayDeviceSetting.TransferDisplayDefinitions"/>
		public ObservableCollection<TransferDiaplayDefinition> TransferDisplayDefinitions { get { return data.DisplayDeviceSetting.TransferDisplayDefinitions; } }

		/// <summary>
		/// 実行時の各種設定を保持している
		/// <see cref="NextStation.Data.ExecutionSetting"/>を取得します。
		/// </summary>
		/// <seealso cref="NextStation.Data.ExecutionSetting"/>
		public ExecutionSetting Setting { get { return data.Setting; } }

		public AddMultiLanguageTextCommandImpl AddTrainTypeCommand { get; private set; }
		public AddMultiLanguageTextCommandImpl AddTrainNameCommand { get; private set; }
		public AddMultiLanguageTextCommandImpl AddServiceInfoCommand { get; private set; }
		public AddMultiLanguageTextCommandImpl AddDestinationCommand { get; private set; }
		public DeleteMultiLanguageTextCommandImpl DeleteTrainTypeCommand { get; private set; }
		public DeleteMultiLanguageTextCommandImpl DeleteTrainNameCommand { get; private set; }
		public DeleteMultiLanguageTextCommandImpl DeleteServiceInfoCommand { get; private set; }
		public DeleteMultiLanguageTextCommandImpl DeleteDestinationCommand { get; private set; }
		public AddCarCommandImpl AddCarCommand { get; private set; }
		public DeleteCarCommandImpl DeleteCarCommand { get; private set; }
		public AddStationRefCommandImpl AddStationRefCommand { get; private set; }
		public DeleteStationRefCommandImpl DeleteStationRefCommand { get; private set; }
		public UpdateFileInfoCommandImpl UpdateFileInfoCommand { get; private set; }

		/// <summary>
		/// <see cref="NextStation.Data.ExecutionData"/>用のコマンドの基本抽象クラスです。
		/// <para></para>
		/// WPFとNextStationのData名前空間。間の中継を担います。
		/// </summary>
		public abstract class ExecutionDataCommand : ICommand
		{
			/// <summary>
			/// Set once by the constructor; the parameterless constructor leaves it null.
			/// </summary>
			protected RouteEditorViewModel owner;

			public event EventHandler CanExecuteChanged
			{
				// Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries
				// CanExecute on its own triggers such as focus and input changes.
				add { CommandManager.RequerySuggested += value; }
				remove { CommandManager.RequerySuggested -= value; }
			}


			public void RaiseCanExecuteChanged()
			{
				// Invalidating asks WPF to re-query every command hooked to RequerySuggested, not
				// only this one.
				CommandManager.InvalidateRequerySuggested();
			}

			public ExecutionDataCommand(RouteEditorViewModel owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Chains to the owner constructor with null, leaving the owner unset.
			/// </summary>
			public ExecutionDataCommand()
				: this(null)
			{
			}

			public abstract bool CanExecute(object parameter);

			public abstract void Execute(object parameter);
		}
		/// <summary>
		/// <see cref="MultiLanguageText"/>を追加するコマンドを、
		/// 提供するサービスクラスです。
		/// </summary>
		/// <seealso cref="MultiLanguageText"/>
		public class AddMultiLanguageTextCommandImpl : ExecutionDataCommand
		{
			private ObservableCollection<MultiLanguageText> list;

			private DeleteMultiLanguageTextCommandImpl deleteCommand;

			public override bool CanExecute(object parameter)
			{
				return owner != null && list != null;
			}

			public override void Execute(object parameter)
			{
				if (owner != null && list != null)
				{
					// Appends an empty text after the existing items, so the placeholder keeps
					// index 0.
					list.Add(new MultiLanguageText());

					// Lets a delete button that an empty list had disabled become enabled now that
					// an item exists.
					if (deleteCommand != null)
					{
						deleteCommand.RaiseCanExecuteChanged();
					}
				}
			}

			public AddMultiLanguageTextCommandImpl(RouteEditorViewModel owner, ObservableCollection<MultiLanguageText> list, DeleteMultiLanguageTextCommandImpl deleteCommand)
				: base(owner)
			{
				this.list = list;
				this.deleteCommand = deleteCommand;
			}
		}
		/// <summary>
		/// <see cref="MultiLanguageText"/>を削除するコマンドを、
		/// 提供するサービスクラスです。
		/// </summary>
		/// <remarks>削除に使用する<see cref="CommandParameter"/>は、<see cref="Int32"/>
		/// の値を流します。要素が削除されないからといって巨大な値を入れないこと。</remarks>
		/// <seealso cref="MultiLanguageText"/>
		public class DeleteMultiLanguageTextCommandImpl : ExecutionDataCommand
		{
			private ObservableCollection<MultiLanguageText> list;

			/// <summary>
			/// The parameter is an index into the list without its placeholder. The last valid
			/// index is Count - 2. For example, with Count 4 (placeholder plus 3 items), indexes 0
			/// to 2 are allowed; -1 (nothing selected) is not.
			/// </summary>
			public override bool CanExecute(object parameter)
			{
				// The parameter must be a boxed int; any other type, including null, makes the
				// unboxing throw.
				var index = (int)parameter;
				return owner != null && list != null && index >= 0 && list.Count > 1 && index < list.Count - 1;
			}

			public override void Execute(object parameter)
			{
				var index = (int)parameter;
				if (owner != null && list != null && index >= 0 && list.Count > 1 && index < list.Count - 1)
				{
					// The +1 skips the placeholder: a parameter of 0 removes list element 1, the
					// first real item, and the placeholder at 0 is never removed.
					list.RemoveAt(index + 1);
				}
			}

			public DeleteMultiLanguageTextCommandImpl(RouteEditorViewModel owner, ObservableCollection<MultiLanguageText> list)
				: base(owner)
			{
				this.list = list;
			}
		}
		/// <summary>
		/// <see cref="Car"/>を追加するコマンドを、
		/// 提供するサービスクラスです。
		/// </summary>
		/// <seealso cref="Car"/>
		public class AddCarCommandImpl : ExecutionDataCommand
		{
			private ObservableCollection<Car> list;
			public override bool CanExecute(object parameter)
			{
				return owner != null && list != null;
			}

			public override void Execute(object parameter)
			{
				if (owner != null && list != null)
				{
					list.Add(new Car());
					// Goes through the owner's property, so DeleteCarCommand must already be
					// assigned when this runs; the owner's constructor assigns it right after this
					// command.
					owner.DeleteCarCommand.RaiseCanExecuteChanged();
				}
			}

			public AddCarCommandImpl(RouteEditorViewModel owner, ObservableCollection<Car> list)
				: base(owner)
			{
				this.list = list;
			}
		}
		/// <summary>
		/// <see cref="Car"/>を削除するコマンドを、
		/// 提供するサービスクラスです。
		/// </summary>
		/// <seealso cref="Car"/>
		public class DeleteCarCommandImpl : ExecutionDataCommand
		{
			private ObservableCollection<Car> list;
			public override bool CanExecute(object parameter)
			{
				var index = (int)parameter;
				// Unlike the text lists, the car list has no placeholder, so the index maps
				// directly: with 3 cars, indexes 0 to 2 are accepted.
				return owner != null && list != null && list.Count > 0 && index >= 0 && index < list.Count;
			}

			public override void Execute(object parameter)
			{
				var index = (int)parameter;
				if (owner != null && list != null && list.Count > 0 && index >= 0 && index < list.Count)
				{
					list.RemoveAt(index);
				}
			}

			public DeleteCarCommandImpl(RouteEditorViewModel owner, ObservableCollection<Car> list)
				: base(owner)
			{
				this.list = list;
			}
		}
		/// <summary>
		/// <see cref="StationRef"/>を追加するコマンドを、
		/// 提供するサービスクラスです。
		/// </summary>
		/// <remarks><see cref="Line.Station"/>に登録された駅のみ追加できます。
		/// これを超える/満たない値の場合はなにもしない。</remarks>
		/// <seealso cref="StationRef"/>
		public class AddStationRefCommandImpl : ExecutionDataCommand
		{
			public override bool CanExecute(object parameter)
			{
				var index = (int)parameter;
				// The parameter is an index into the line's station list, so with 10 stations the
				// values 0 to 9 enable the command.
				return owner.Line != null && index >= 0 && index < owner.Line.Stations.Count;
			}

			public override void Execute(object parameter)
			{
				if (owner != null && owner.Route != null)
				{
					var index = (int)parameter;
					// The range is checked again because Execute can be invoked without a prior
					// CanExecute call.
					if (index >= 0 && index < owner.Line.Stations.Count)
					{
						// The new entry stores the station index as a ushort and the station
						// object itself. It starts with empty routine settings for running,
						// arriving, stopping and departing, and with an empty omission list.
						owner.Route.Add(new StationRef()
						{
							Ref = (ushort)index,
							StationInfo = owner.Line.Stations[index],
							Running = new RoutineSetting(),
							Arriving = new RoutineSetting(),
							Stopping = new RoutineSetting(),
							Departing = new RoutineSetting(),
							Omissions = new ObservableCollection<Omission>()
						});
						owner.DeleteStationRefCommand.RaiseCanExecuteChanged();
					}
				}
			}

			public AddStationRefCommandImpl(RouteEditorViewModel owner)
				: base(owner)
			{
			}
		}
		/// <summary>
		/// <see cref="StationRef"/>を削除するコマンドを、
		/// 提供するサービスクラスです。
		/// </summary>
		/// <remarks>行路に登録された駅のみ削除できます。
		/// これを超える/満たない値の場合はなにもしない。</remarks>
		/// <seealso cref="StationRef"/>
		public class DeleteStationRefCommandImpl : ExecutionDataCommand
		{
			public override bool CanExecute(object parameter)
			{
				var index = (int)parameter;
				// Checks the wrapped data's route directly, while Execute uses the Route
				// pass-through; both refer to data.Route.
				return owner != null && owner.data.Route != null && owner.data.Route.Count > index && index >= 0;
			}

			public override void Execute(object parameter)
			{
				if (owner != null && owner.Route != null)
				{
					var index = (int)parameter;
					if (index >= 0 && index < owner.Route.Count)
					{
						// Removes by position in the route, so with a route of [A, B, C] an index
						// of 1 removes B.
						owner.Route.RemoveAt(index);
					}
				}
			}

			public DeleteStationRefCommandImpl(RouteEditorViewModel owner)
				: base(owner)
			{
			}
		}
		/// <summary>
		/// <see cref="Invalid"/>になった<see cref="AudioFileRef"/>オブジェクトの、
		/// <see cref="AudioFileRef.Path"/>を更新するコマンドを、
		/// 提供するサービスクラスです。
		/// </summary>
		/// <seealso cref="AudioFileRef"/>
		public class UpdateFileInfoCommandImpl : ExecutionDataCommand
		{
			public override bool CanExecute(object parameter)
			{
				// Always executable; the owner check happens in Execute instead.
				return true;
			}

			public override void Execute(object parameter)
			{
				if (owner != null)
				{
					try
					{
						// Any exception from the update is shown to the user in a message box
						// instead of propagating to the WPF command system.
						owner.data.UpdateFileInfo();
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "エラー", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
				}
			}

			public UpdateFileInfoCommandImpl(RouteEditorViewModel owner)
				: base(owner)
			{
			}
		}
	}
}
