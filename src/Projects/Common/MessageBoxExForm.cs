/*
 * The window of the product's own message box: the system icon, the text and the buttons in the
 * order added. Enter takes the default button; Esc and closing the window answer with
 * CustomCancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.Projects.Common {
	/// <summary>
	/// Controls are only positioned in OnLoad, so Message, MessageIcon and the buttons can be set
	/// in any order before the form is shown.
	/// </summary>
	internal class MessageBoxExForm : Form {
		/// <summary>
		/// Margin in pixels around and between the icon, the text and the buttons.
		/// </summary>
		private const int Gap = 12;
		private const int ButtonWidth = 75;
		private const int ButtonHeight = 23;
		private const int ButtonSpacing = 6;
		/// <summary>
		/// Text wider than this wraps onto more lines.
		/// </summary>
		private const int MaxTextWidth = 400;

		private PictureBox iconBox = new PictureBox();
		private Label messageLabel = new Label();
		private Panel buttonPanel = new Panel();
		private MessageBoxExButton customCancelButton;
		/// <summary>
		/// Value of the clicked button; it is null until a click, and ShowMessage resets it.
		/// </summary>
		private string result;

		public MessageBoxExForm() {
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ShowIcon = false;
			iconBox.SizeMode = PictureBoxSizeMode.AutoSize;
			Controls.Add(iconBox);
			Controls.Add(messageLabel);
			Controls.Add(buttonPanel);
		}

		public string Message {
			get { return messageLabel.Text; }
			set { messageLabel.Text = value; }
		}

		/// <summary>
		/// None or any value not listed leaves icon null and hides the icon box, so OnLoad starts
		/// the text at the left margin. Stop shows the same icon as Hand.
		/// </summary>
		public MessageBoxExIcon MessageIcon {
			set {
				Icon icon = null;
				switch (value) {
					case MessageBoxExIcon.Asterisk: icon = SystemIcons.Asterisk; break;
					case MessageBoxExIcon.Error: icon = SystemIcons.Error; break;
					case MessageBoxExIcon.Exclamation: icon = SystemIcons.Exclamation; break;
					case MessageBoxExIcon.Hand: icon = SystemIcons.Hand; break;
					case MessageBoxExIcon.Information: icon = SystemIcons.Information; break;
					case MessageBoxExIcon.Question: icon = SystemIcons.Question; break;
					case MessageBoxExIcon.Stop: icon = SystemIcons.Hand; break;
					case MessageBoxExIcon.Warning: icon = SystemIcons.Warning; break;
				}
				iconBox.Image = icon == null ? null : icon.ToBitmap();
				iconBox.Visible = icon != null;
			}
		}

		/// <summary>
		/// The button that Esc or closing the window answers with.
		/// </summary>
		public MessageBoxExButton CustomCancelButton {
			get { return customCancelButton; }
			// Finds the button whose Tag is the same item object, so this must be set after
			// AddButton. Otherwise CancelButton stays unset, though ShowMessage still falls back
			// to this item's Value.
			set {
				customCancelButton = value;
				foreach (Button button in buttonPanel.Controls)
					if (button.Tag == value)
						CancelButton = button;
			}
		}

		public void AddButton(MessageBoxExButton item) {
			Button button = new Button();
			button.Text = item.Text;
			button.Tag = item;
			// The Value is stored before Close, so ShowMessage can read it once ShowDialog
			// returns.
			button.Click += delegate {
				result = item.Value;
				Close();
			};
			buttonPanel.Controls.Add(button);
			// If more than one item is marked as default, the last one added wins.
			if (item.IsDefaultButton) {
				AcceptButton = button;
				ActiveControl = button;
			}
		}

		/// <summary>
		/// Shows the window modal to owner and returns the Value of the button that answered.
		/// </summary>
		public string ShowMessage(IWin32Window owner) {
			result = null;
			ShowDialog(owner);
			// Closing the window without a button leaves result null. The answer then falls back
			// to the CustomCancelButton's Value, or to an empty string when none is set.
			if (result == null)
				result = customCancelButton != null ? customCancelButton.Value : string.Empty;
			return result;
		}

		protected override void OnLoad(EventArgs e) {
			iconBox.Location = new Point(Gap, Gap);
			int textLeft = iconBox.Image != null ? Gap + iconBox.Width + Gap : Gap;
			// A height of 0 with WordBreak measures the text wrapped at 400 pixels.
			Size textSize = TextRenderer.MeasureText(messageLabel.Text, Font, new Size(MaxTextWidth, 0), TextFormatFlags.WordBreak);
			messageLabel.Bounds = new Rectangle(textLeft, Gap, textSize.Width, textSize.Height);
			// Three buttons give 3 * (75 + 6) - 6 = 237 pixels.
			int buttonsWidth = buttonPanel.Controls.Count * (ButtonWidth + ButtonSpacing) - ButtonSpacing;
			// With the text ending at 300, the width is max(300, 237 + 12) + 12 = 312.
			int width = Math.Max(messageLabel.Right, buttonsWidth + Gap) + Gap;
			int top = Math.Max(messageLabel.Bottom, iconBox.Image != null ? iconBox.Bottom : 0) + Gap;
			// The buttons are right-aligned: 312 - 12 - 237 = 63.
			buttonPanel.Bounds = new Rectangle(width - Gap - buttonsWidth, top, buttonsWidth, ButtonHeight);
			// Buttons are placed left to right in the order added, 81 pixels apart.
			for (int i = 0; i < buttonPanel.Controls.Count; i++)
				buttonPanel.Controls[i].Bounds = new Rectangle(i * (ButtonWidth + ButtonSpacing), 0, ButtonWidth, ButtonHeight);
			ClientSize = new Size(width, top + ButtonHeight + Gap);
			base.OnLoad(e);
		}
	}
}
