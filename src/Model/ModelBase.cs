/*
 * Lets derived models raise INotifyPropertyChanged notifications by property name through
 * OnPropertyChanged, which does nothing while no handler is attached.
 */
using System.ComponentModel;

namespace PelveDor.NextStation.Model
{
	public class ModelBase : INotifyPropertyChanged
	{
		/// <summary>
		/// プロパティが変更された際に通知するイベント
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// PropertyChangedイベントを発火させるメソッド
		/// </summary>
		/// <param name="propertyName">値が変更されたプロパティの名前</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
