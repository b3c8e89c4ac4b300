using System;
using System.Collections.Generic;

namespace PelveDor.NextStation.Collections
{
	/// <summary>
	/// コレクションの変更が有った際に通知を提供する汎用コレクションです。
	/// </summary>
	/// <typeparam name="T"><see cref="ObservableCollection{T}"/> に格納されている要素の型を指定します。</typeparam>
	public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
	{
		/// <summary>
		/// <see cref="ObservableCollection{T}"/> クラスの要素に対して、指定のアクションを適用します。
		/// </summary>
		/// <param name="action">適用されるアクション。</param>
		public void ForEach(Action<T> action)
		{
			// A null action fails before any item is visited.
			if (action is null)
			{
				throw new ArgumentException();
			}

			foreach (var item in this)
			{
				action.Invoke(item);
			}
		}

        /// <summary>
        /// 指定のコレクションを <see cref="ObservableCollection{T}"/> に追加します。
        /// </summary>
        /// <param name="collection">追加するコレクション。</param>
        public void AddRange(IEnumerable<T> collection)
		{
            // Each item goes through Add, so one change notification is raised per item, not a
            // single reset.
            foreach (var item in collection)
            {
                this.Add(item);
            }
		}
    }
}
