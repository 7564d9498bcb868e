/*
 * Code-behind for a user control that only loads its XAML content and has no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search {
	/// <summary>
	/// UCLoadingSpinner.xaml の相互作用ロジック
	/// </summary>
	public partial class UCLoadingSpinner:UserControl {
		public UCLoadingSpinner() {
			InitializeComponent();
		}
	}
}
