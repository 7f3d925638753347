/*
 * Edits the filter's iteration count and alternating flag through a raw pointer to a settings
 * block, as two ints at fixed byte offsets. The constructor loads both into the controls, the
 * handlers write them back as the user changes them, and FilterCancelled stays true unless Apply
 * closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace FilterTemplate {
	public class SettingsForm : Form {
		/// <summary>
		/// Every read and write of the two settings goes through these byte offsets, so they have
		/// to match the block's layout.
		/// </summary>
		private const int IterationsOffset = 76;
		private const int AlternatingOffset = 80;

		private System.Windows.Forms.CheckBox CheckBoxAlternate;
		private System.Windows.Forms.HScrollBar HScrollBarIterations;
		private System.Windows.Forms.Button ButtonApply;
		private System.Windows.Forms.Button ButtonCancel;
		private System.Windows.Forms.Label LabelIterations;
		private System.Windows.Forms.Label LabelInfo;
		private System.ComponentModel.Container components = null;

		public unsafe filtersettings* FilterSetting;
		public bool FilterCancelled;

		public bool MouseButtonDown;

		/// <summary>
		/// True while the constructor fills the controls, so the handlers neither update labels nor
		/// write the block.
		/// </summary>
		public bool init;

		public unsafe SettingsForm(filtersettings* fs) {
			try
			{
                init = true;
				InitializeComponent();
				FilterSetting = fs;
				FilterCancelled = true;

                CheckBoxAlternate.Checked = (*(int*)((byte*)fs + AlternatingOffset) == 1);
				int it = *(int*)((byte*)FilterSetting + IterationsOffset);
				int value;
				// Dilation counts 1..25 sit on slider values 0..24, so a positive count is shifted
				// down by one, while erosion counts map to themselves: 3 gives 2, and -3 gives -3.
				if (it > 0)
					value = it - 1;
				else
					value = it;
				// The slider spans -25..24; outside that range this setter throws, and the catch
				// disposes the form before rethrowing.
				HScrollBarIterations.Value = value;
				init = false;
				// Setting Value in code does not raise Scroll, so it is called by hand to fill the
				// labels and write both settings back; a stored count of 0 lands on slider 0 and
				// is written back as 1.
				HScrollBarIterations_Scroll(null, null);
			} catch { Dispose(); throw; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing)
            {
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		public void InitializeComponent() {
			this.ButtonApply = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.LabelInfo = new System.Windows.Forms.Label();
			this.HScrollBarIterations = new System.Windows.Forms.HScrollBar();
			this.LabelIterations = new System.Windows.Forms.Label();
			this.CheckBoxAlternate = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// ButtonApply
			// 
			this.ButtonApply.Location = new System.Drawing.Point(314, 10);
			this.ButtonApply.Name = "ButtonApply";
			this.ButtonApply.Size = new System.Drawing.Size(75, 23);
			this.ButtonApply.TabIndex = 2;
			this.ButtonApply.Text = "Apply";
			this.ButtonApply.UseVisualStyleBackColor = true;
			this.ButtonApply.Click += new System.EventHandler(this.ButtonApply_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.Location = new System.Drawing.Point(314, 39);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			this.ButtonCancel.UseVisualStyleBackColor = true;
			this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
			// 
			// LabelInfo
			// 
			this.LabelInfo.Location = new System.Drawing.Point(12, 10);
			this.LabelInfo.Name = "LabelInfo";
			this.LabelInfo.Size = new System.Drawing.Size(296, 33);
			this.LabelInfo.TabIndex = 4;
			this.LabelInfo.Text = "A csúszka középtől való balra húzásával az Erózió mértéke, jobbra húzásával pedig" +
			    " a Kiterjedés mértéke állítható be.";
            // 
            // HScrollBarIterations
            // 
            this.HScrollBarIterations.LargeChange = 1;
            this.HScrollBarIterations.Location = new System.Drawing.Point(9, 74);
            this.HScrollBarIterations.Maximum = 24;
            this.HScrollBarIterations.Minimum = -25;
            this.HScrollBarIterations.Name = "HScrollBarIterations";
            this.HScrollBarIterations.Size = new System.Drawing.Size(380, 17);
            this.HScrollBarIterations.TabIndex = 6;
            this.HScrollBarIterations.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HScrollBarIterations_Scroll);
            // 
            // LabelIterations
            // 
            this.LabelIterations.AutoSize = true;
            this.LabelIterations.Location = new System.Drawing.Point(12, 49);
            this.LabelIterations.Name = "LabelIterations";
            this.LabelIterations.Size = new System.Drawing.Size(93, 13);
            this.LabelIterations.TabIndex = 7;
            this.LabelIterations.Text = "Aktuális beállítás: ";
            // 
            // CheckBoxAlternate
            // 
            this.CheckBoxAlternate.AutoSize = true;
            this.CheckBoxAlternate.Location = new System.Drawing.Point(9, 103);
            this.CheckBoxAlternate.Name = "CheckBoxAlternate";
            this.CheckBoxAlternate.Size = new System.Drawing.Size(134, 17);
            this.CheckBoxAlternate.TabIndex = 8;
            this.CheckBoxAlternate.Text = "Váltakozó végrehajtás:";
            this.CheckBoxAlternate.UseVisualStyleBackColor = true;
            this.CheckBoxAlternate.CheckedChanged += new System.EventHandler(this.CheckBoxAlternate_CheckedChanged);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(395, 132);
            this.Controls.Add(this.CheckBoxAlternate);
            this.Controls.Add(this.LabelIterations);
            this.Controls.Add(this.HScrollBarIterations);
            this.Controls.Add(this.LabelInfo);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonApply);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Kiterjedés, Erózió (Dilation, Erosion)";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void ButtonApply_Click(object sender, EventArgs e) {
			FilterCancelled = false;
			Close();
		}

		private void ButtonCancel_Click(object sender, EventArgs e) {
			Close();
		}

		private unsafe void HScrollBarIterations_Scroll(object sender, ScrollEventArgs e)
		{
			if (init == false)
			{
				LabelIterations.Text = "Aktuális beállítás: ";
				if (HScrollBarIterations.Value < 0)
				{
					int val = (-1) * HScrollBarIterations.Value;
					LabelIterations.Text += "Erózió mértéke: " + val.ToString() + " iteráció";
					*(int*)((byte*)FilterSetting + IterationsOffset) = HScrollBarIterations.Value;
				}
				else
				{
					int val = HScrollBarIterations.Value + 1;
					LabelIterations.Text += "Kiterjedés mértéke: " + val.ToString() + " iteráció";
					*(int*)((byte*)FilterSetting + IterationsOffset) = HScrollBarIterations.Value + 1;
				}
				CheckBoxAlternate_CheckedChanged(null, null);
			}
		}

		private unsafe void CheckBoxAlternate_CheckedChanged(object sender, EventArgs e) {
			if (init == false) {
				string msg = "Váltakozó végrehajtás: ";
				int* itr = (int*)((byte*)FilterSetting + IterationsOffset);
				if (*itr < 0)
				{
					int val = -1 * (*itr);
					msg += "(Erózió->Kiterjedés) X " + val.ToString();
				}
				else
				{
					int val = *itr;
					msg += "(Kiterjedés->Erózió) X " + val.ToString();
				}
				CheckBoxAlternate.Text = msg;
				*(int*)((byte*)FilterSetting + AlternatingOffset) = (CheckBoxAlternate.Checked ? 1 : 0);
			}
		}
	}
}
