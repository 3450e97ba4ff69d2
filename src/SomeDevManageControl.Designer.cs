using SomeUsbDev.Properties;

namespace SomeUsbDev
{
    partial class SomeDevManageControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.offTimeTextBox = new System.Windows.Forms.TextBox();
            this.onTimeTextBox = new System.Windows.Forms.TextBox();
            this.offTimeTrackBar = new System.Windows.Forms.TrackBar();
            this.onTimeTrackBar = new System.Windows.Forms.TrackBar();
            this.led4checkbox = new System.Windows.Forms.CheckBox();
            this.led3checkbox = new System.Windows.Forms.CheckBox();
            this.led2checkbox = new System.Windows.Forms.CheckBox();
            this.led1checkbox = new System.Windows.Forms.CheckBox();
            this.blinkButton = new System.Windows.Forms.Button();
            this.offButton = new System.Windows.Forms.Button();
            this.onButton = new System.Windows.Forms.Button();
            this.locationLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.offTimeTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.onTimeTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // offTimeTextBox
            // 
            this.offTimeTextBox.Location = new System.Drawing.Point(3, 200);
            this.offTimeTextBox.Name = "offTimeTextBox";
            this.offTimeTextBox.ReadOnly = true;
            this.offTimeTextBox.Size = new System.Drawing.Size(100, 20);
            this.offTimeTextBox.TabIndex = 21;
            // 
            // onTimeTextBox
            // 
            this.onTimeTextBox.Location = new System.Drawing.Point(3, 123);
            this.onTimeTextBox.Name = "onTimeTextBox";
            this.onTimeTextBox.ReadOnly = true;
            this.onTimeTextBox.Size = new System.Drawing.Size(100, 20);
            this.onTimeTextBox.TabIndex = 20;
            // 
            // offTimeTrackBar
            // 
            this.offTimeTrackBar.Location = new System.Drawing.Point(3, 226);
            this.offTimeTrackBar.Maximum = 100;
            this.offTimeTrackBar.Name = "offTimeTrackBar";
            this.offTimeTrackBar.Size = new System.Drawing.Size(364, 45);
            this.offTimeTrackBar.TabIndex = 19;
            this.offTimeTrackBar.Value = 25;
            this.offTimeTrackBar.Scroll += new System.EventHandler(this.OffTimeTrackBarScroll);
            // 
            // onTimeTrackBar
            // 
            this.onTimeTrackBar.Location = new System.Drawing.Point(3, 149);
            this.onTimeTrackBar.Maximum = 100;
            this.onTimeTrackBar.Name = "onTimeTrackBar";
            this.onTimeTrackBar.Size = new System.Drawing.Size(364, 45);
            this.onTimeTrackBar.TabIndex = 18;
            this.onTimeTrackBar.Value = 25;
            this.onTimeTrackBar.Scroll += new System.EventHandler(this.OnTimeTrackBarScroll);
            // 
            // led4checkbox
            // 
            this.led4checkbox.AutoSize = true;
            this.led4checkbox.Checked = true;
            this.led4checkbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.led4checkbox.Location = new System.Drawing.Point(3, 76);
            this.led4checkbox.Name = "led4checkbox";
            this.led4checkbox.Size = new System.Drawing.Size(56, 17);
            this.led4checkbox.TabIndex = 17;
            this.led4checkbox.Text = "LED 4";
            this.led4checkbox.UseVisualStyleBackColor = true;
            this.led4checkbox.CheckedChanged += new System.EventHandler(this.Led4CheckboxCheckedChanged);
            // 
            // led3checkbox
            // 
            this.led3checkbox.AutoSize = true;
            this.led3checkbox.Checked = true;
            this.led3checkbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.led3checkbox.Location = new System.Drawing.Point(3, 53);
            this.led3checkbox.Name = "led3checkbox";
            this.led3checkbox.Size = new System.Drawing.Size(56, 17);
            this.led3checkbox.TabIndex = 16;
            this.led3checkbox.Text = "LED 3";
            this.led3checkbox.UseVisualStyleBackColor = true;
            this.led3checkbox.CheckedChanged += new System.EventHandler(this.Led3CheckboxCheckedChanged);
            // 
            // led2checkbox
            // 
            this.led2checkbox.AutoSize = true;
            this.led2checkbox.Checked = true;
            this.led2checkbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.led2checkbox.Location = new System.Drawing.Point(3, 30);
            this.led2checkbox.Name = "led2checkbox";
            this.led2checkbox.Size = new System.Drawing.Size(56, 17);
            this.led2checkbox.TabIndex = 15;
            this.led2checkbox.Text = "LED 2";
            this.led2checkbox.UseVisualStyleBackColor = true;
            this.led2checkbox.CheckedChanged += new System.EventHandler(this.Led2CheckboxCheckedChanged);
            // 
            // led1checkbox
            // 
            this.led1checkbox.AutoSize = true;
            this.led1checkbox.Checked = true;
            this.led1checkbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.led1checkbox.Location = new System.Drawing.Point(3, 7);
            this.led1checkbox.Name = "led1checkbox";
            this.led1checkbox.Size = new System.Drawing.Size(56, 17);
            this.led1checkbox.TabIndex = 14;
            this.led1checkbox.Text = "LED 1";
            this.led1checkbox.UseVisualStyleBackColor = true;
            this.led1checkbox.CheckedChanged += new System.EventHandler(this.Led1CheckboxCheckedChanged);
            // 
            // blinkButton
            // 
            this.blinkButton.Location = new System.Drawing.Point(292, 61);
            this.blinkButton.Name = "blinkButton";
            this.blinkButton.Size = new System.Drawing.Size(75, 23);
            this.blinkButton.TabIndex = 13;
            this.blinkButton.Text = "Мигать";
            this.blinkButton.UseVisualStyleBackColor = true;
            this.blinkButton.Click += new System.EventHandler(this.BlinkButtonClick);
            // 
            // offButton
            // 
            this.offButton.Location = new System.Drawing.Point(292, 32);
            this.offButton.Name = "offButton";
            this.offButton.Size = new System.Drawing.Size(75, 23);
            this.offButton.TabIndex = 12;
            this.offButton.Text = "Выключить";
            this.offButton.UseVisualStyleBackColor = true;
            this.offButton.Click += new System.EventHandler(this.OffButtonClick);
            // 
            // onButton
            // 
            this.onButton.Location = new System.Drawing.Point(292, 3);
            this.onButton.Name = "onButton";
            this.onButton.Size = new System.Drawing.Size(75, 23);
            this.onButton.TabIndex = 11;
            this.onButton.Text = "Включить";
            this.onButton.UseVisualStyleBackColor = true;
            this.onButton.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // locationLabel
            // 
            this.locationLabel.AutoSize = true;
            this.locationLabel.Location = new System.Drawing.Point(65, 8);
            this.locationLabel.Name = "locationLabel";
            this.locationLabel.Size = new System.Drawing.Size(28, 13);
            this.locationLabel.TabIndex = 22;
            this.locationLabel.Text = "Loc:";
            // 
            // SomeDevManageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.locationLabel);
            this.Controls.Add(this.offTimeTextBox);
            this.Controls.Add(this.onTimeTextBox);
            this.Controls.Add(this.offTimeTrackBar);
            this.Controls.Add(this.onTimeTrackBar);
            this.Controls.Add(this.led4checkbox);
            this.Controls.Add(this.led3checkbox);
            this.Controls.Add(this.led2checkbox);
            this.Controls.Add(this.led1checkbox);
            this.Controls.Add(this.blinkButton);
            this.Controls.Add(this.offButton);
            this.Controls.Add(this.onButton);
            this.Name = "SomeDevManageControl";
            this.Size = new System.Drawing.Size(370, 275);
            ((System.ComponentModel.ISupportInitialize)(this.offTimeTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.onTimeTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox offTimeTextBox;
        private System.Windows.Forms.TextBox onTimeTextBox;
        private System.Windows.Forms.TrackBar offTimeTrackBar;
        private System.Windows.Forms.TrackBar onTimeTrackBar;
        private System.Windows.Forms.CheckBox led4checkbox;
        private System.Windows.Forms.CheckBox led3checkbox;
        private System.Windows.Forms.CheckBox led2checkbox;
        private System.Windows.Forms.CheckBox led1checkbox;
        private System.Windows.Forms.Button blinkButton;
        private System.Windows.Forms.Button offButton;
        private System.Windows.Forms.Button onButton;
        private readonly bool[] ledChecked = new bool[4];

        private int ledBlinkOnTime = 500;
        private int ledBlinkOffTime = 500;
        private System.Windows.Forms.Label locationLabel;
        private readonly int ledCount;
        private SomeDev someDev;

        public SomeDev SampleSomeDev
        {
            get { return someDev; }
            set { someDev = value; }
        }

        public SomeDevManageControl(LibUsbDotNet.UsbDevice _usbDevice, string _loc)
        {
            SampleSomeDev = new SomeDev(_usbDevice);

            InitializeComponent();
            locationLabel.Text = @"Loc: " + _loc;

            ledBlinkOnTime = onTimeTrackBar.Value * 10;
            ledBlinkOffTime = offTimeTrackBar.Value * 10;
            onTimeTextBox.Text = ledBlinkOnTime.ToString();
            offTimeTextBox.Text = ledBlinkOffTime.ToString();

            SampleSomeDev.Led(out ledCount);
            if (ledCount <= 0) { led1checkbox.Checked = false; led1checkbox.Visible = false; }
            if (ledCount <= 1) { led2checkbox.Checked = false; led2checkbox.Visible = false; }
            if (ledCount <= 2) { led3checkbox.Checked = false; led3checkbox.Visible = false; }
            if (ledCount <= 3) { led4checkbox.Checked = false; led4checkbox.Visible = false; }


            ledChecked[0] = led1checkbox.Checked;
            ledChecked[1] = led2checkbox.Checked;
            ledChecked[2] = led3checkbox.Checked;
            ledChecked[3] = led4checkbox.Checked;
        }

        private void OnButtonClick(object _sender, System.EventArgs _e)
        {
            var led = SomeDev.LedState.LedOn;

            for (int i = 0; i < 4; i++)
                if (ledChecked[i])
                    SampleSomeDev.Led(ref led, i);
        }

        private void OffButtonClick(object _sender, System.EventArgs _e)
        {
            var led = SomeDev.LedState.LedOff;

            for (int i = 0; i < 4; i++)
                if (ledChecked[i])
                    SampleSomeDev.Led(ref led, i);
        }

        private void BlinkButtonClick(object _sender, System.EventArgs _e)
        {
            var led = SomeDev.LedState.LedBlink;

            for (int i = 0; i < 4; i++)
                if (ledChecked[i])
                    SampleSomeDev.Led(ref led, i, ledBlinkOnTime, ledBlinkOffTime);
        }

        private void Led1CheckboxCheckedChanged(object _sender, System.EventArgs _e)
        {
            ledChecked[0] = led1checkbox.Checked;
        }

        private void Led2CheckboxCheckedChanged(object _sender, System.EventArgs _e)
        {
            ledChecked[1] = led2checkbox.Checked;
        }

        private void Led3CheckboxCheckedChanged(object _sender, System.EventArgs _e)
        {
            ledChecked[2] = led3checkbox.Checked;
        }

        private void Led4CheckboxCheckedChanged(object _sender, System.EventArgs _e)
        {
            ledChecked[3] = led4checkbox.Checked;
        }

        private void OnTimeTrackBarScroll(object _sender, System.EventArgs _e)
        {
            ledBlinkOnTime = onTimeTrackBar.Value * 10;
            onTimeTextBox.Text = ledBlinkOnTime.ToString();
        }

        private void OffTimeTrackBarScroll(object _sender, System.EventArgs _e)
        {
            ledBlinkOffTime = offTimeTrackBar.Value * 10;
            offTimeTextBox.Text = ledBlinkOffTime.ToString();
        }

        public void CloseAll()
        {
            SampleSomeDev.Dispose();
        }
    }
}
