/*
 * Keeps the in-memory list of route (ExecutionData) settings backed by XML files under a relative
 * Routes folder, plus the currently selected entry. The constructor builds one XmlSerializer for
 * ExecutionData and loads every file at once. LoadRoute reads a single file and SaveRoute writes
 * one back, and both loaders check the root element with CanDeserializeFile before deserializing.
 * Each loaded object records its source path in FileInfo.TrainSettingFile, and SaveRoute writes to
 * that same path.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using PelveDor.NextStation.Data;
using PelveDor.NextStation.ViewModel;

namespace PelveDor.NextStation.Model
{
	/// <summary>
	/// 行路設定ファイルの読み込みと保存を行います。
	/// </summary>
	public class RouteManager : ModelBase
	{
		/// <summary>
		/// 選択されている行路情報のデータを取得、設定します。
		/// <para></para>
		/// 値が変更された場合は、<see cref="ModelBase.OnPropertyChanged"/>
		/// で、Modelの "SelectedData" が変更されたことを通知します。
		/// </summary>
		/// <seealso cref="ExecutionData"/>
		public ExecutionData SelectedData
		{
			get { return selectedData; }
			set
			{
				if (selectedData != value)
				{
					selectedData = value;
					OnPropertyChanged("SelectedData");
				}
			}
		}
		private ExecutionData selectedData;

		/// <summary>
		/// 初期化済みの行路情報リストを取得、設定します。
		/// <para></para>
		/// ファイルから取得した情報をバインドさせています。
		/// </summary>
		/// <seealso cref="ExecutionData"/>
		public ObservableCollection<ExecutionData> Routes { get; set; }

		internal RouteManager()
		{
			// --- 初期化する ----------- //
			Routes = new ObservableCollection<ExecutionData>();
			xmlSerializer = new XmlSerializer(typeof(ExecutionData));
			LoadRoutes();  // データをすべて読み込む
			if (Routes.Count > 0)
			{
				// Sets the field rather than SelectedData, so no change notification fires during
				// construction; with no files loaded the selection stays null.
				selectedData = Routes[0];
			}
		}

		internal void CreateNewRoute()
		{
			var data = new ExecutionData();
			Routes.Add(data);
			// Going through the property raises the SelectedData notification so views move to the
			// new entry.
			SelectedData = data;
		}

		/// <summary>
		/// ExecutionData群をロードする。
		/// </summary>
		/// <seealso cref="ExecutionData"/>
		void LoadRoutes()
		{
			// データベース(フォルダ)を認識する
			if (Directory.Exists("Routes"))
			{
				// データベース・パス内全ファイルを配列で取得
				var files = Directory.GetFiles("Routes", "*.xml", SearchOption.AllDirectories);

				if (files.Length > 0)  // ファイルを見つけた場合
				{
					foreach (var file in files)
					{
						using (var reader = new StreamReader(file, new UTF8Encoding(false)))
						{
							try
							{
								// ファイルの先頭ノードが認識できなければ無視
								if (CanDeserializeFile(file) == false)
									continue;
								// ファイルから読み込み
								var data = (ExecutionData)xmlSerializer.Deserialize(reader);
								// Recording the path here is what lets SaveRoute later overwrite
								// the same file.
								data.FileInfo.TrainSettingFile = file;
								// データベースに追加
								Routes.Add(data);
							}
							catch   // failed to load
							{
								// A malformed file is reported and skipped, and the loop continues
								// with the remaining files.
								MessageBox.Show("行路設定ファイルの読み込みに失敗しました。形式が不適切です。\n" + file, "読み込みエラー", MessageBoxButton.OK, MessageBoxImage.Hand);
							}
						}
					}
				}
			}
			else  // Routesディレクトリがない
			{
				MessageBox.Show("行路設定ファイルのディレクトリが見つかりません。", "NextStation", MessageBoxButton.OK, MessageBoxImage.Warning);
				// After the empty folder is created, Routes stays empty for this run.
				Directory.CreateDirectory("Routes");  // Routesディレクトリを作成
			}
		}
		internal ExecutionData LoadRoute(string path)
		{
			if (File.Exists(path))
			{
				using (var reader = new StreamReader(path, new UTF8Encoding(false)))
				{
					try
					{
						// ファイルの先頭ノードが認識できなければ無視
						if (CanDeserializeFile(path) == false)
							return null;
						// ファイルから読み込み
						var data = (ExecutionData)xmlSerializer.Deserialize(reader);
						data.FileInfo.TrainSettingFile = path;
						return data;
					}
					catch   // failed to load
					{
						MessageBox.Show("行路設定ファイルの読み込みに失敗しました。形式が不適切です。\n" + path, "読み込みエラー", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
				}
			}
			// Null is returned for a missing file, for an unrecognized root element, or for a
			// parse failure that has already been reported to the user.
			return null;
		}

		internal void SaveRoute(ExecutionData data)
		{
			if (data != null)
			{
				// The file is overwritten (append is false) as UTF-8 without a byte order mark,
				// matching how the loaders read it; write errors are not caught here.
				using (var writer = new StreamWriter(data.FileInfo.TrainSettingFile, false, new UTF8Encoding(false)))
				{
					xmlSerializer.Serialize(writer, data);
				}
			}
		}

		/// <summary>
		/// ファイルの先頭ノードが行路設定として読み込めるかを判定する。
		/// </summary>
		bool CanDeserializeFile(string path)
		{
			// Opens its own reader on the path, separate from the caller's StreamReader, and with
			// XmlResolver null no external DTD or entity is fetched while the root is checked.
			using (var xmlReader = new XmlTextReader(path) { XmlResolver = null })
			{
				return xmlSerializer.CanDeserialize(xmlReader);
			}
		}

		readonly XmlSerializer xmlSerializer;
	}
}
