/*
 * Nested ICommand on the editor view model whose CanExecute always returns true, so any control
 * bound to it stays enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelveDor.NextStation.Data;
using PelveDor.NextStation.Model;

namespace PelveDor.NextStation.ViewModel
{
	public partial class RouteEditorViewModel
	{
		/// <summary>
		/// 編集を保存するコマンドを、
		/// 提供するサービスクラスです。
		/// </summary>
		public class SaveCommand : System.Windows.Input.ICommand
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
	}
}
