/*
 * Base for view models that report property changes: derived classes call OnPropertyChanged with
 * the property name, and nothing is raised while no handler is attached.
 */
using System.ComponentModel;

namespace DBCommon
{
    /// <summary>
    /// プロパティの変更を通知するビューモデルの基底クラス
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティの変更を通知する
        /// </summary>
        /// <param name="propertyName">変更されたプロパティ名</param>
        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
