/*
 * Code-behind for a dialog that hosts the search-target customization and returns OK or Cancel
 * through DialogResult. On load and whenever the display configuration changes, it caps the
 * window's maximum size to the base class's fullRect and pulls the window back inside it.
 * Subscribing in the constructor and unsubscribing on Closed pairs the handler with the window's
 * lifetime.
 */
using System.Windows;
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search {
	/// <summary>
	/// CustomizeSearchTargetWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class CustomizeSearchTargetWindow:WindowBase {
		public CustomizeSearchTargetWindow() {
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(customizeSearchTargetWindow_Loaded);
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new System.EventHandler(systemEvents_DisplaySettingsChanged);
			// The display-settings event is static, so it holds a reference to this window until
			// the handler is removed in the Closed handler.
			Closed += new System.EventHandler(customizeSearchTargetWindow_Closed);
		}
		private void buttonOK_Click(object sender, RoutedEventArgs e) {
			DialogResult = true;
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e) {
			DialogResult = false;
		}

		private void buttonHelp_Click(object sender, RoutedEventArgs e) {
			// Opens the help file at a fixed topic id, with no owner control.
			System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath,
				System.Windows.Forms.HelpNavigator.TopicId, "0797");
		}
		
		private void customizeSearchTargetWindow_Loaded(object sender, RoutedEventArgs e) {
			// ウインドウサイズをスクリーン内におさめる
			setWindowSize();
		}

		/// <summary>
		/// ディスプレイの構成が変更した時
		/// </summary>
		private void systemEvents_DisplaySettingsChanged(object sender, System.EventArgs e) {
			// The minimum size is adjusted before the size is clamped, so the clamp works against
			// limits computed for the new display.
			adjustWindowMinSize();
			setWindowSize();
		}

		/// <summary>
		/// ウインドウのサイズや位置をスクリーン内（wpf上のスクリーンサイズ）におさめる
		/// </summary>
		protected override void setWindowSize() {
			// Clamps each coordinate to the range from 0 to the screen extent minus the window
			// size, applying Max before Min; for example, with width 1920, window width 800 and
			// Left 1500, Left becomes min(1500, 1120) = 1120.
			Rect rect = fullRect;

			MaxWidth = rect.Width;
			MaxHeight = rect.Height;

			Left = System.Math.Min(System.Math.Max(Left, 0), MaxWidth - Width);
			Top = System.Math.Min(System.Math.Max(Top, 0), MaxHeight - Height);
		}

		private void customizeSearchTargetWindow_Closed(object sender, System.EventArgs e) {
			// A newly created delegate removes the earlier subscription because delegates compare
			// equal by target and method.
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new System.EventHandler(systemEvents_DisplaySettingsChanged);
		}
	}
}
