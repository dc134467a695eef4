/*
 * Sends text written through a TextWriter into a RichTextBox one character at a time, then scrolls
 * it to the bottom. The constructor finds the owning form, which AppendText later uses to move
 * calls from other threads onto the form's thread.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace RalraRia.UI
{
    public class TextBoxStreamWriter : TextWriter
    {
        private delegate void AppendTextDeletegate(string text);
        private RichTextBox _textBox;
        private Form _parentForm;

        public TextBoxStreamWriter(RichTextBox textBox)
        {
            _textBox = textBox;
            Control control = _textBox.Parent;
            // Walks the whole parent chain without stopping at the first match, so the outermost
            // Form is the one kept.
            while (control != null)
            {
                if (control is Form)
                {
                    _parentForm = (Form)control;
                }
                control = control.Parent;
            }

            if (_parentForm == null)
            {
                throw new Exception("TextBox not associated with a Form.");
            }
        }

        public override void Write(char value)
        {
            // Carriage returns are dropped, so a "\r\n" pair appends only the newline.
            if (value != '\r')
            {
                base.Write(value);
                AppendText(value.ToString());
            }
        }

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        private void AppendText(string text)
        {
            // Off the UI thread, Invoke blocks until AppendText runs again on the form's thread
            // and takes the else branch.
            if (_parentForm.InvokeRequired)
            {
                _parentForm.Invoke(new AppendTextDeletegate(AppendText), new object[] { text });
            }
            else
            {
                _textBox.AppendText(text);
                AutoScroller.ScrollBottom(_textBox);
            }
        }
    }
}
