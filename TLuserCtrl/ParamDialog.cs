/*
 * Edits one Parameter object in a dialog. The caller sets param before the form loads, and Load
 * copies its values into the ValueUC slider, the three text boxes and the two check boxes. Every
 * later change is written straight back into that same object. Dragging a slider marker raises a
 * ValueUC event whose handler stores the value and reformats its box. Leaving a box parses and
 * range-checks the text, then pushes it into the slider and the parameter. The OK and Cancel
 * buttons only set DialogResult, so edits already made stay in param either way.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TLftn;

namespace TLuserCtrl {
	/// <summary>
	/// Summary description for ParamDialog.
	/// </summary>
	public class ParamDialog : System.Windows.Forms.Form {

		/// <summary>
		/// Shared with the caller and edited in place; it must be assigned before the form is shown
		/// because Load reads it.
		/// </summary>
		public Parameter param;

		private System.Windows.Forms.CheckBox cbIsLogScale;
		private System.Windows.Forms.CheckBox cbIsFixed;
		private System.Windows.Forms.TextBox tbMaxVal;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbMinVal;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbVal;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private TLuserCtrl.ValueUC vsParam;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Constructors, Destructor, Initialization

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ParamDialog() {
			//
			// Required for Windows.Forms Class Composition Designer support.
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		private void ParamDialog_Load(object sender, System.EventArgs e) {
			vsParam.setParameter(param);
			// "{0,5:E}" gives scientific notation with six decimals, so 100000 shows as
			// 1.000000E+005; every box uses this format.
			tbVal.Text = string.Format("{0,5:E}", param.val);
			tbMinVal.Text = string.Format("{0,5:E}", param.minVal);
			tbMaxVal.Text = string.Format("{0,5:E}", param.maxVal);
			// Setting Checked raises CheckedChanged when it differs from the box's current state,
			// and the handler writes the same value back into param.
			cbIsFixed.Checked = param.isFixed;
			cbIsLogScale.Checked = param.isLogScale;
		}

		/// <summary>
		/// Raised on each mouse move while the value marker is dragged; ValueUC has already clamped
		/// e.Val to [minVal, maxVal].
		/// </summary>
		private void vsParam_ValChange(object sender, ValChangeEventArgs e) {
			param.val = e.Val;
			tbVal.Text = String.Format("{0,5:E}", param.val);
		}

		private void vsParam_MinValChange(object sender, ValChangeEventArgs e) {
			param.minVal = e.Val;
			tbMinVal.Text = String.Format("{0,5:E}", param.minVal);
		}

		private void vsParam_MaxValChange(object sender, ValChangeEventArgs e) {
			param.maxVal = e.Val;
			tbMaxVal.Text = String.Format("{0,5:E}", param.maxVal);
		}

		private void tbVal_Leave(object sender, System.EventArgs e) {
			try {
				double val = Double.Parse(tbVal.Text);
				// The value must stay within [minVal, maxVal]; to go beyond, the user widens a
				// limit first.
				if(val > param.maxVal || val < param.minVal) {
					MessageBox.Show("허용 범위를 넘었습니다. 다시 입력하십시오.\n\n" +
						"입력할 수 있는 수의 범위는 \n" +
						param.minVal + "부터 " + param.maxVal + " 사이의 값입니다.\n\n" +
						"이 범위를 벗어난 값을 설정하려면 Lower Limit 나 Upper Limit 를 먼저 " +
						"변경하십시오.", 
						"입력범위 초과", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Information 
						);
				}  else {
					// ValueUC setters neither repaint nor raise events, so Refresh is called
					// explicitly and param is updated here.
					vsParam.Val = val;
					vsParam.Refresh();
					param.val = val;
				}
			} catch( Exception ex) {
				MessageBox.Show( "적합한 수의 표현이 아닙니다. 다시 입력하십시오");
			} finally {
				// Runs after success, rejection and parse failure alike, so a rejected entry
				// reverts to the stored value.
				tbVal.Text = String.Format("{0,5:E}", param.val);
			}	
		}

		private void tbMaxVal_Leave(object sender, System.EventArgs e) {
			try {
				double val = Double.Parse(tbMaxVal.Text);
				// The upper limit may range from the current value up to upperVal, keeping val <=
				// maxVal <= upperVal.
				if( val > param.upperVal || val < param.val ) {
					MessageBox.Show( "허용 범위를 넘었습니다. 다시 입력하십시오.\n\n" +
						"입력할 수 있는 수의 범위는 \n" +
						param.val + "부터 " + param.upperVal + " 사이의 값입니다." ,
						"입력범위 초과", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Information );
				} else {
					vsParam.MaxVal = val;
					vsParam.Refresh();
					param.maxVal = val;
				}
			} catch( Exception ex) {
				MessageBox.Show( "적합한 수의 표현이 아닙니다. 다시 입력하십시오");
			} finally {
				tbMaxVal.Text = String.Format("{0,5:E}", param.maxVal);
			}	
		}

		private void tbMinVal_Leave(object sender, System.EventArgs e) {
			try {
				double val = Double.Parse(tbMinVal.Text);
				// The lower limit may range from lowerVal up to the current value, keeping
				// lowerVal <= minVal <= val.
				if( val < param.lowerVal || val > param.val) {
					MessageBox.Show( "허용 범위를 넘었습니다. 다시 입력하십시오.\n\n" +
						"입력할 수 있는 수의 범위는 \n" +
						param.lowerVal + "부터 " + param.val + " 사이의 값입니다.", 
						"입력범위 초과", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Information );
				} else {
					vsParam.MinVal = val;
					vsParam.Refresh();
					param.minVal = val;
				}
			} catch( Exception ex) {
				MessageBox.Show( "적합한 수의 표현이 아닙니다. 다시 입력하십시오");
			} finally {
				tbMinVal.Text = String.Format("{0,5:E}", param.minVal);
			}	
		}

		private void cbIsFixed_CheckedChanged(object sender, System.EventArgs e) {
			param.isFixed = cbIsFixed.Checked;
		}

		private void cbIsLogScale_CheckedChanged(object sender, System.EventArgs e) {
			param.isLogScale = cbIsLogScale.Checked;
			// The slider switches between log and linear mapping, so it must repaint to move its
			// markers.
			vsParam.IsLogScale = cbIsLogScale.Checked;
			vsParam.Refresh();		
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.cbIsLogScale = new System.Windows.Forms.CheckBox();
			this.cbIsFixed = new System.Windows.Forms.CheckBox();
			this.tbMaxVal = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbMinVal = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tbVal = new System.Windows.Forms.TextBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.vsParam = new TLuserCtrl.ValueUC();
			this.SuspendLayout();
			// 
			// cbIsLogScale
			// 
			this.cbIsLogScale.Enabled = false;
			this.cbIsLogScale.Location = new System.Drawing.Point(13, 133);
			this.cbIsLogScale.Name = "cbIsLogScale";
			this.cbIsLogScale.Size = new System.Drawing.Size(136, 24);
			this.cbIsLogScale.TabIndex = 24;
			this.cbIsLogScale.Text = "Log Scale";
			this.cbIsLogScale.CheckedChanged += new System.EventHandler(this.cbIsLogScale_CheckedChanged);
			// 
			// cbIsFixed
			// 
			this.cbIsFixed.Location = new System.Drawing.Point(13, 109);
			this.cbIsFixed.Name = "cbIsFixed";
			this.cbIsFixed.Size = new System.Drawing.Size(136, 24);
			this.cbIsFixed.TabIndex = 23;
			this.cbIsFixed.Text = "Fixed Parameter";
			this.cbIsFixed.CheckedChanged += new System.EventHandler(this.cbIsFixed_CheckedChanged);
			// 
			// tbMaxVal
			// 
			this.tbMaxVal.Location = new System.Drawing.Point(333, 77);
			this.tbMaxVal.Name = "tbMaxVal";
			this.tbMaxVal.Size = new System.Drawing.Size(136, 21);
			this.tbMaxVal.TabIndex = 22;
			this.tbMaxVal.Text = "textBox1";
			this.tbMaxVal.Leave += new System.EventHandler(this.tbMaxVal_Leave);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(333, 61);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 16);
			this.label3.TabIndex = 21;
			this.label3.Text = "Upper Limit";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(13, 61);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 20;
			this.label2.Text = "Lower Limit";
			// 
			// tbMinVal
			// 
			this.tbMinVal.Location = new System.Drawing.Point(13, 77);
			this.tbMinVal.Name = "tbMinVal";
			this.tbMinVal.Size = new System.Drawing.Size(128, 21);
			this.tbMinVal.TabIndex = 19;
			this.tbMinVal.Text = "textBox1";
			this.tbMinVal.Leave += new System.EventHandler(this.tbMinVal_Leave);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(129)));
			this.label1.ForeColor = System.Drawing.Color.Red;
			this.label1.Location = new System.Drawing.Point(173, 61);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 18;
			this.label1.Text = "Value";
			// 
			// tbVal
			// 
			this.tbVal.Location = new System.Drawing.Point(173, 77);
			this.tbVal.Name = "tbVal";
			this.tbVal.Size = new System.Drawing.Size(136, 21);
			this.tbVal.TabIndex = 17;
			this.tbVal.Text = "textBox1";
			this.tbVal.Leave += new System.EventHandler(this.tbVal_Leave);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(397, 141);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(96, 24);
			this.btCancel.TabIndex = 16;
			this.btCancel.Text = "Cancel";
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(277, 141);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(104, 24);
			this.btOK.TabIndex = 15;
			this.btOK.Text = "&Ok";
			// 
			// vsParam
			// 
			this.vsParam.IsLogScale = true;
			this.vsParam.Location = new System.Drawing.Point(8, 24);
			this.vsParam.LowerVal = 1;
			this.vsParam.MaxVal = 10000000;
			this.vsParam.MinVal = 1000;
			this.vsParam.Name = "vsParam";
			this.vsParam.Size = new System.Drawing.Size(504, 32);
			this.vsParam.TabIndex = 25;
			this.vsParam.UpperVal = 10000000000D;
			this.vsParam.Val = 100000;
			this.vsParam.MinValChange += new ValueUC.MinValChangeHandler(this.vsParam_MinValChange);
			this.vsParam.MaxValChange += new ValueUC.MaxValChangeHandler(this.vsParam_MaxValChange);
			this.vsParam.ValChange += new ValueUC.ValChangeHandler(this.vsParam_ValChange);
			// 
			// ParamDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(518, 172);
			this.Controls.Add(this.vsParam);
			this.Controls.Add(this.cbIsLogScale);
			this.Controls.Add(this.cbIsFixed);
			this.Controls.Add(this.tbMaxVal);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbMinVal);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbVal);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ParamDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ParamDialog";
			this.Load += new System.EventHandler(this.ParamDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
