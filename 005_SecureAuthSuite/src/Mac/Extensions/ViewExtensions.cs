/*
 * AppKit helpers for converting hex colors, toggling visibility, enabling controls, setting text,
 * focusing fields and styling placeholders.
 */
using AppKit;
using Foundation;
using Secure.Auth.Suite.Common.Extensions;

namespace Secure.Auth.Suite.Mac.Extensions {
    public static class ViewExtensions
    {
		/// <summary>
		/// Splits the low 24 bits into 0–1 channel values. For example, 0x336699 gives R
		/// 51/255=0.2, G 102/255=0.4, B 153/255=0.6. Higher bits are ignored.
		/// </summary>
		public static NSColor ToNSColor(this int hexValue)
		{
			return NSColor.FromRgb(
                ((hexValue & 0xFF0000) >> 16) / 255.0f,
                ((hexValue & 0xFF00) >> 8) / 255.0f,
                (hexValue & 0xFF) / 255.0f);
		}

        public static CoreGraphics.CGColor ToCGColor(this int hexValue) {
            return ToNSColor(hexValue).CGColor;
		}

        //If isVisible = true, view will be visible else hidden.
        public static void ShowHide(this NSView view, bool isVisible)
        {
            view.Hidden = !isVisible;
        }

        public static void Show(this NSView view)
        {
            view.Hidden = false;
        }

        public static void Hide(this NSView view)
        {
            view.Hidden = true;
        }

        /// <summary>
        /// Shows the indicator and starts spinning; the matching Hide stops it as well as hiding
        /// it.
        /// </summary>
        public static void Show(this NSProgressIndicator pi, NSObject sender)
        {
            pi.Hidden = false;
            pi.StartAnimation(sender);
        }

        public static void Hide(this NSProgressIndicator pi, NSObject sender)
        {
            pi.Hidden = true;
            pi.StopAnimation(sender);
        }

        //Set the text to the view
        public static void SetText(this NSTextField tv, string msg = "")
        {
            // Null becomes an empty string.
            tv.StringValue = string.IsNullOrEmpty(msg) ? "" : msg;
        }

        //Set the text to the view
        public static void SetSafeText(this NSTextField tv, string msg = "")
        {
            // Null or empty text shows "-" so the field is never blank.
            tv.StringValue = msg.IsNotNullNorEmpty() ? msg : "-";
        }

        public static void SetText(this NSButton btn, string msg)
        {
            btn.Title = msg;
        }

		//Enable the view
		public static void Enable(this NSControl nsCtrl)
        {
            nsCtrl.Enabled = true;
        }

        //Disable the view
        public static void Disable(this NSControl nsCtrl)
        {
			nsCtrl.Enabled = false;
        }

        //Focus on the View
        public static void Focus(this NSTextField tv)
        {
            // SelectText focuses the field and selects all text. The selection is then collapsed
            // to the end, leaving the caret after the text. CurrentEditor is null when the field
            // is not being edited.
            tv.SelectText(tv);

            if (tv.CurrentEditor != null)
            {
                tv.CurrentEditor.SelectedRange = new NSRange(tv.StringValue.Length, 0);
            }
        }

        //Set the PlaceHolder color to the view
        public static void SetPlaceHolderColor(this NSTextField tf, NSColor color)
        {
			// Rebuilds the placeholder as an attributed string spanning its full length, with the
			// given color and a system font at the field's point size. Any earlier placeholder
			// styling is replaced.
			var placeholderString = tf.PlaceholderString;
			var attrString = new NSMutableAttributedString(placeholderString);
			attrString.BeginEditing();
			attrString.AddAttribute(NSStringAttributeKey.ForegroundColor, color, new NSRange(0, placeholderString.Length));
			attrString.AddAttribute(NSStringAttributeKey.Font, NSFont.SystemFontOfSize(tf.Font.PointSize), new NSRange(0, placeholderString.Length));
			attrString.EndEditing();
			tf.Cell.PlaceholderAttributedString = attrString;
        }
    }
}
