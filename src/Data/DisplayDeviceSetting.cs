/*
 * Holds one display device configuration that is read and written as XML under its own root
 * element and namespace. It carries a title, a nested pair of theme and line file paths, the
 * routine definition used for automatic announcements, and a list of transfer display definitions.
 * Properties with backing fields raise change notification through the inherited OnPropertyChanged
 * only when the value actually differs, so bound views refresh without redundant events.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using PelveDor.NextStation.Model;

namespace PelveDor.NextStation.Data
{
	/// <summary>
	/// 案内装置で使用する各種スタジオ資源ファイル名と、案内メインルーチンなどの情報を
	/// 保持する為のクラスです。
	/// </summary>
	[XmlRoot("DisplayDeviceSetting", Namespace = "http://pelvedor.example/xml/schema/NextStation/Display")]
	public class DisplayDeviceSetting : NextStationData
	{
		/// <summary>
		/// テーマファイル、路線ファイルをスタジオ資源ファイルのパスで保持する為のクラスです。
		/// </summary>
		public class ReadingFileInfo : NextStationData
		{
			private string themeFile;
			/// <summary>
			/// テーマファイルのパスを取得、設定します。
			/// </summary>
			public string ThemeFile
			{
				get { return themeFile; }
				set
				{
					// Comparison is by string value, so assigning an equal path raises nothing.
					if (themeFile != value)
					{
						themeFile = value;
						OnPropertyChanged("ThemeFile");
					}
				}
			}
			private string lineFile;
			/// <summary>
			/// 路線ファイルのパスを取得、設定します。
			/// </summary>
			public string LineFile
			{
				get { return lineFile; }
				set
				{
					if (lineFile != value)
					{
						lineFile = value;
						OnPropertyChanged("LineFile");
					}
				}
			}
		}

		private string title;
		/// <summary>
		/// この設定の名称を取得、設定します。
		/// </summary>
		public string Title
		{
			get { return title; }
			set
			{
				if (title != value)
				{
					title = value;
					OnPropertyChanged("Title");
				}
			}
		}

		/// <summary>
		/// 案内装置で使用する、スタジオ資源ファイル名を保持している、
		/// <see cref="DisplayDeviceSetting.ReadingFileInfo"/>を取得、
		/// 設定します。
		/// </summary>
		/// <seealso cref="DisplayDeviceSetting.ReadingFileInfo"/>
		public ReadingFileInfo FileInfo { get; set; }

		/// <summary>
		/// The constructor sets this backing field directly, so the initial instance is created
		/// without a change notification.
		/// </summary>
		private RoutineDefinition routineDefinition;

		/// <summary>
		/// 自動案内に使用する、<see cref="Routine"/>を保持している、
		/// <see cref="RoutineDefinition"/>を取得、設定します。
		/// </summary>
		/// <seealso cref="RoutineDefinition"/>
		public RoutineDefinition RoutineDefinition
		{
			get { return routineDefinition; }
			set
			{
				if (routineDefinition != value)
				{
					routineDefinition = value;
					OnPropertyChanged("RoutineDefinition");
				}
			}
		}

		/// <summary>
		/// 乗り換え案内で使用する、アラート案内情報のリストを取得、設定します。
		/// </summary>
		[XmlArrayItem("TransferDisplayDef")]
		public ObservableCollection<TransferDiaplayDefinition> TransferDisplayDefinitions { get; set; }

		/// <summary>
		/// 事前に初期化済みのオブジェクトで、<see cref="DisplayDeviceSetting"/>、
		/// のインスタンスを初期化します。
		/// </summary>
		public DisplayDeviceSetting()
		{
			// Both objects exist from construction, so code reading FileInfo or RoutineDefinition
			// on a freshly constructed instance gets an empty object rather than null.
			FileInfo = new ReadingFileInfo();
			routineDefinition = new RoutineDefinition();
		}
	}
}
