/*
 * Builds the list of train settings by deserializing each XML file under the configured directory
 * tree into an ExecutionData object, and tracks which one is selected. The constructor loads the
 * list and then selects the first entry, if there is one. When the directory is missing, the user
 * is asked whether to create it, and the list stays empty either way.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using PelveDor.NextStation.Properties;
using System.Windows;
using PelveDor.NextStation.Data;
using System.Xaml;
using System.Xml.Xsl;
using System.Xml.XPath;
using PelveDor.NextStation.ViewModel;

namespace PelveDor.NextStation.Model
{
	public class TrainSettingManager : ModelBase
	{
		public ObservableCollection<ExecutionData> TrainSettings { get; set; }
		ExecutionData selectedData;
		XmlSerializer xmlSerializer;

		internal TrainSettingManager()
		{
			TrainSettings = new ObservableCollection<ExecutionData>();
			// One serializer is created here and reused by LoadTrainSetting for every file, so it
			// must exist before LoadTrainSettings runs.
			xmlSerializer = new XmlSerializer(typeof(ExecutionData));
			LoadTrainSettings();

			// With no loaded file, selectedData stays null.
			if (TrainSettings.Count > 0) {
				selectedData = TrainSettings[0];
			}

		}

		void LoadTrainSettings()
		{
			if (Directory.Exists(Settings.Default.TrainSettingsDirectory)) {
				// Subdirectories are searched too, so nested XML files are loaded as well.
				foreach (string path in Directory.GetFiles(Settings.Default.TrainSettingsDirectory, "*.xml", SearchOption.AllDirectories)) {
					// A file that fails to load is left out of the list.
					var data = LoadTrainSetting(path);
					if (data != null) TrainSettings.Add(data);
				}
			} else {
				if (MessageBox.Show("列車設定ファイルのディレクトリが見つかりません。作成しますか？", "NextStation",
					MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) {
					Directory.CreateDirectory(Settings.Default.TrainSettingsDirectory);
				}
			}
		}


		internal ExecutionData LoadTrainSetting(string path)
		{
			// The CanDeserialize probe runs inside the try, so a malformed file gets the message
			// instead of throwing; a file whose root element is not a train setting is skipped.
			if (File.Exists(path)) {
				// Two readers are opened on the same file because CanDeserialize advances the
				// probe to the root element, while deserialization needs a fresh stream from the
				// start, read as UTF-8.
				using (XmlTextReader probe = new XmlTextReader(path))
				using (StreamReader stream = new StreamReader(path, new UTF8Encoding(false))) {
					try {
						if (!xmlSerializer.CanDeserialize(probe)) return null;
						ExecutionData data = (ExecutionData)xmlSerializer.Deserialize(stream);
						// Records in the object's file info the path it was read from.
						data.FileInfo.TrainSettingFile = path;
						return data;
					} catch {
						MessageBox.Show("列車設定ファイルの読み込みに失敗しました。形式が不適切です。\n" + path, "読み込みエラー", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}
				
			}
			return null;
		}

		public ExecutionData SelectedData
		{
			get
			{
				return selectedData;
			}
			set
			{
				// Reference comparison, so only assigning a different object raises the
				// notification.
				if (selectedData != value) {
					selectedData = value;
					OnPropertyChanged("SelectedData");
				}
			}
		}



	}
}
