/*
 * Lets a user build a key sequence from three drop-downs: one held key and two ordinary keys. Each
 * constructor creates the combo boxes, then fills them with choices from KeyConverter, with None
 * first and selected. The three-argument constructor and the SelectedKeys setter then select the
 * given keys by their text. The getter turns the boxes' text back into a new KeySequence through
 * KeyConverter. Filling must come before selecting, since SelectedItem looks up items already in
 * each list.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RalraRia.KeyMapping
{
    public class KeySequenceControl : UserControl
    {
        public KeySequenceControl()
        {
            // The combo box fields are created here, so filling them earlier would touch null
            // fields.
            InitializeComponent();
            InitializeChoices();
        }

        public KeySequenceControl(Keys heldKeys, Keys inputKeys1, Keys inputKeys2)
        {
            InitializeComponent();
            InitializeChoices();
            PrefillSelectOptions(heldKeys, inputKeys1, inputKeys2);
        }

        private void InitializeChoices()
        {
            FillKeyComboBoxHeldKeys(_comboBox_InputHeld);
            FillKeyComboBoxNonHeldKeys(_comboBox_InputKey1);
            FillKeyComboBoxNonHeldKeys(_comboBox_InputKey2);
        }

        private void FillKeyComboBoxHeldKeys(ComboBox comboBox)
        {
            comboBox.Items.Clear();
            // None is always index 0, so the reset to index 0 below means no key chosen.
            comboBox.Items.Add(Keys.None.ToString());
            foreach (var key in KeyConverter.HELD_KEY_OPTIONS)
            {
                comboBox.Items.Add(key.ToString());
            }

            comboBox.SelectedIndex = 0;
        }

        private void FillKeyComboBoxNonHeldKeys(ComboBox comboBox)
        {
            comboBox.Items.Clear();
            comboBox.Items.Add(Keys.None.ToString());
            foreach (var key in KeyConverter.NON_HELD_KEY_OPTIONS.Keys)
            {
                // Non-held items are taken as they stand, and PrefillSelectOptions matches them
                // through NonHeldKeyToString rather than ToString.
                comboBox.Items.Add(key);
            }

            comboBox.SelectedIndex = 0;
        }

        private void PrefillSelectOptions(Keys heldKeys, Keys inputKeys1, Keys inputKeys2)
        {
            // Held items are enum names, so for example Keys.None selects the first entry.
            _comboBox_InputHeld.SelectedItem = heldKeys.ToString();
            _comboBox_InputKey1.SelectedItem = KeyConverter.NonHeldKeyToString(inputKeys1);
            _comboBox_InputKey2.SelectedItem = KeyConverter.NonHeldKeyToString(inputKeys2);
        }

        public KeySequence SelectedKeys
        {
            get
            {
                // Reads Text rather than SelectedItem, so typed text also reaches KeyConverter.
                return new KeySequence
                {
                    InputKeysHeld = KeyConverter.GetHeldKeys(_comboBox_InputHeld.Text),
                    InputKeys1 = KeyConverter.GetNonHeldKeys(_comboBox_InputKey1.Text),
                    InputKeys2 = KeyConverter.GetNonHeldKeys(_comboBox_InputKey2.Text)
                };
            }

            set
            {
                // A null assignment is ignored and the current selections stay.
                if (value != null)
                {
                    PrefillSelectOptions(value.InputKeysHeld, value.InputKeys1, value.InputKeys2);
                }
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private ComboBox _comboBox_InputKey2;
        private ComboBox _comboBox_InputKey1;
        private ComboBox _comboBox_InputHeld;





        #endregion designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._comboBox_InputKey2 = new System.Windows.Forms.ComboBox();
            this._comboBox_InputKey1 = new System.Windows.Forms.ComboBox();
            this._comboBox_InputHeld = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // _comboBox_InputKey2
            // 
            this._comboBox_InputKey2.FormattingEnabled = true;
            this._comboBox_InputKey2.Location = new System.Drawing.Point(198, 3);
            this._comboBox_InputKey2.Name = "_comboBox_InputKey2";
            this._comboBox_InputKey2.Size = new System.Drawing.Size(92, 21);
            this._comboBox_InputKey2.TabIndex = 6;
            // 
            // _comboBox_InputKey1
            // 
            this._comboBox_InputKey1.FormattingEnabled = true;
            this._comboBox_InputKey1.Location = new System.Drawing.Point(100, 3);
            this._comboBox_InputKey1.Name = "_comboBox_InputKey1";
            this._comboBox_InputKey1.Size = new System.Drawing.Size(92, 21);
            this._comboBox_InputKey1.TabIndex = 5;
            // 
            // _comboBox_InputHeld
            // 
            this._comboBox_InputHeld.FormattingEnabled = true;
            this._comboBox_InputHeld.Location = new System.Drawing.Point(2, 3);
            this._comboBox_InputHeld.Name = "_comboBox_InputHeld";
            this._comboBox_InputHeld.Size = new System.Drawing.Size(92, 21);
            this._comboBox_InputHeld.TabIndex = 4;
            // 
            // KeySequenceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._comboBox_InputKey2);
            this.Controls.Add(this._comboBox_InputKey1);
            this.Controls.Add(this._comboBox_InputHeld);
            this.Name = "KeySequenceControl";
            this.Size = new System.Drawing.Size(293, 27);
            this.ResumeLayout(false);

        }
    }
}
