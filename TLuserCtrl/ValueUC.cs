/*
 * Draws a horizontal slider with a red value marker between two black limit markers, and lets the
 * user drag any of them. Pixel positions map to values on a log or linear scale between lowerVal
 * and upperVal. The geometry comes from ValueUC_Load, so Load has to run before painting or mouse
 * handling gives meaningful positions. MouseDown picks a marker into whichPress. MouseMove
 * converts the pointer x to a value, clamps it to its neighbours, repaints and raises the matching
 * event, and MouseUp ends the drag. Setting the properties directly skips clamping, events and
 * repainting.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TLftn;

namespace TLuserCtrl {
    #region Class Declaration
    /// <summary>
    /// Summary description for ValueUC.
    /// </summary>
    public class ValueUC : System.Windows.Forms.UserControl {

        #region User-defined delegates

        public delegate void ValChangeHandler(object sender, ValChangeEventArgs e);
        public delegate void MinValChangeHandler(object sender, ValChangeEventArgs e);
        public delegate void MaxValChangeHandler(object sender, ValChangeEventArgs e);

        #endregion

        #region Variable Declaration

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>Val Change event.</summary>
        private event ValChangeHandler ValChangeEvent;

        /// <summary>Min Val Change event.</summary>
        private event MinValChangeHandler MinValChangeEvent;

        /// <summary>Max Val Change event.</summary>
        private event MaxValChangeHandler MaxValChangeEvent;
        #endregion

        #region Private variables
        /// <summary>
        /// Dragging keeps lowerVal &lt;= minVal &lt;= val &lt;= maxVal &lt;= upperVal; the property
        /// setters below store values unchecked.
        /// </summary>
        private double lowerVal=1.0;
        /// <summary>
        /// Get or Set the lowerVal
        /// </summary>
        public double LowerVal {
            get { return lowerVal; }
            set { lowerVal = value; }
        }

        private double upperVal=10000000000.0;
        /// <summary>
        /// Get or Set the upperVal
        /// </summary>
        public double UpperVal {
            get { return upperVal; }
            set { upperVal = value; }
        }

        private double minVal=1000.0;
        /// <summary>
        /// Get or Set the minVal
        /// </summary>
        public double MinVal {
            get { return minVal; }
            set { minVal = value; }
        }

        private double maxVal=10000000.0;
        /// <summary>
        /// Get or Set the maxVal
        /// </summary>
        public double MaxVal {
            get { return maxVal; }
            set { maxVal = value; }
        }

        private double val=100000.0;
        /// <summary>
        /// Get or Set the val;
        /// </summary>
        public double Val {
            get { return val; }
            set { val = value; }
        }

        /// <summary>
        /// Selects the mapping in getPosition and getPositionVal; on log scale, lowerVal and every
        /// mapped value must be positive for Math.Log to give a finite result.
        /// </summary>
        private bool isLogScale=true;
        /// <summary>
        /// Get or Set the isLogScale
        /// </summary>
        public bool IsLogScale {
            get { return isLogScale; }
            set { isLogScale = value; }
        }

        /// <summary>
        /// Pixel x of the axis start and end, the axis length ep - sp, and the axis y; all are zero
        /// until Load runs.
        /// </summary>
        private double sp;
        private double ep;
        private double len;
        private double yp;
        private string text = "Value Slider";
        /// <summary>
        /// Kept in its own field rather than the base control's Text and drawn by OnPaint as a
        /// green caption; setParameter fills it from param.tag.
        /// </summary>
        public override string Text {
            get { return text; } 
            set { text = value; }
        }

        
        /// <summary>
        /// Flag to store which Value was pressed;
        /// </summary>
        private int whichPress=0;

        #endregion    

        #region Constructor, Destructor, Initialization

        /// <summary>
        /// Default constructor
        /// </summary>
        public ValueUC() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // ValueUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ValueUC";
            this.Size = new System.Drawing.Size(528, 24);
            this.Load += new System.EventHandler(this.ValueUC_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ValueUC_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ValueUC_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ValueUC_MouseUp);
            this.ResumeLayout(false);
        }
        #endregion

        #region Event Declarations

        /// <summary>
        /// ValChange Event
        /// </summary>
        public event ValChangeHandler ValChange {
            // The public events forward subscriptions to the private backing events, which the
            // On... methods invoke.
            add {
                ValChangeEvent += value;
            }
            remove {
                ValChangeEvent -= value;
            }
        }

        /// <summary>
        /// MinValChange Event
        /// </summary>
        public event MinValChangeHandler MinValChange {
            add {
                MinValChangeEvent += value;
            }
            remove {
                MinValChangeEvent -= value;
            }
        }

        /// <summary>
        /// MaxValChange Event
        /// </summary>
        public event MaxValChangeHandler MaxValChange {
            add {
                MaxValChangeEvent += value;
            }
            remove {
                MaxValChangeEvent -= value;
            }
        }
        #endregion

        #region Graph drawing
        protected override void OnPaint(PaintEventArgs e) {
            Graphics dc = e.Graphics;           
            using (Pen pen = new Pen(Color.Blue,2))
                dc.DrawLine(pen,
                    (int)sp, (int)yp, (int)ep, (int)yp);

            // The limit markers are drawn before the red value marker, so the value marker sits on
            // top where they overlap.
            drawMarker(dc, Color.Black, false, minVal);
            drawMarker(dc, Color.Black, false, maxVal);
            drawMarker(dc, Color.Red, true, val);     
            using (Font valFont = new Font("Courier", 10,FontStyle.Regular), textFont = new Font("Courier", 10, FontStyle.Bold)) {
                // The value text goes at the left edge just below the axis, and the caption 14
                // pixels higher.
                dc.DrawString(getStr(val), 
                    valFont, 
                    Brushes.Red, 0f, (float)yp - 1 );
                dc.DrawString(this.Text,
                    textFont,
                    Brushes.Green, 0f, (float)yp - 15);
            }
        }

        private string getStr(double val) {
            return String.Format("{0,5:E}", val);
        }

        /// <summary>
        /// Fills a 10-pixel-wide, 15-pixel-tall box centred on the value's x. The value marker
        /// starts at yp - 10, 5 pixels higher than the limit markers at yp - 5, which is what
        /// MouseDown's height bands test for.
        /// </summary>
        private void drawMarker(Graphics dc, Color col, bool isVal, double vl) {
             double x=getPosition(vl);      
            float xp = (float) (x - 5.0);
            RectangleF rect;
            if( isVal )
                rect = new RectangleF(xp, (float) (yp - 10), 10, 15);
            else
                rect = new RectangleF(xp, (float) (yp - 5), 10, 15);
            using (SolidBrush brush = new SolidBrush(col))
                dc.FillRectangle(brush, rect);
        }

        /// <summary>
        /// Maps a value to pixel x as sp plus its fraction of the axis. With the dialog's 504-pixel
        /// width (sp 5, len 494), lowerVal 1, upperVal 1e10 and log scale, 1e5 gives
        /// ln(1e5)/ln(1e10) = 0.5 and x = 5 + 247 = 252. Linear scale uses (vl -
        /// lowerVal)/(upperVal - lowerVal) instead.
        /// </summary>
        private double getPosition( double vl ) {
            double val2;
            if( isLogScale ) {
                val2 = (System.Math.Log(vl/lowerVal) / System.Math.Log( upperVal / lowerVal));
            } else {
                val2 = (vl - lowerVal) / ( upperVal -lowerVal);
            }         
            return sp+val2*len;
        }

        /// <summary>
        /// Inverse of getPosition: x = 252 gives d = 247/494 = 0.5 and exp(0.5 * ln(1e10)) * 1 =
        /// 1e5. Pixels outside the axis give d below 0 or above 1, so the result can fall outside
        /// [lowerVal, upperVal]; MouseMove clamps it.
        /// </summary>
        private double getPositionVal( int x) {
            double val;
            double d = (x-sp)/len;
            if( isLogScale ) {
                 val = System.Math.Exp( System.Math.Log( upperVal / lowerVal) * d)*lowerVal;
 
            } else {
                val = (upperVal - lowerVal)*d + lowerVal;
            }

            return val;
        }

        #endregion

        /// <summary>
        /// Runs once when the control loads, using its size at that time; a 32-pixel-high control
        /// gives yp = 16, and integer division drops the half for odd heights.
        /// </summary>
        private void ValueUC_Load(object sender, System.EventArgs e) {
            sp = 5.0;
            ep = this.Width - 5;
            yp = this.Height /2;
            len = ep - sp;
        }

        /// <summary>
        /// Copies a Parameter's fields through the setters; nothing repaints, so a caller whose
        /// control is already visible must refresh it.
        /// </summary>
        public void setParameter( Parameter param ) {
            Val = param.val;
            MinVal = param.minVal;
            MaxVal = param.maxVal;
            LowerVal = param.lowerVal;
            UpperVal = param.upperVal;
            IsLogScale = param.isLogScale;
            Text = param.tag;
        }



        #region User Control Events

        /// <summary>
        /// Stores the dragged marker in whichPress (1 minVal, 2 val, 3 maxVal). The value marker is
        /// tested first so it wins where markers overlap, then minVal before maxVal. A click on no
        /// marker leaves whichPress as it was, which is 0 after a MouseUp.
        /// </summary>
        private void ValueUC_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            int x = e.X;
            int y = e.Y;
           
            // Each test accepts x within 5 pixels of the marker centre, matching the 10-pixel
            // marker width.
            if( y >= yp - 10 && y <= yp + 5 &&
                x > getPosition(val) - 5 && x < getPosition(val) + 5 ) {
                whichPress = 2;
            } else if(y>= yp-5 && y <= yp+15) {
                if( x> getPosition(minVal) - 5 && x < getPosition(minVal) +5 ) {
                    whichPress = 1;
                } else if( x > getPosition(maxVal) -5 && x< getPosition(maxVal) +5 ) {
                    whichPress = 3;
                }
            }

           
        }

        private void ValueUC_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Ends any drag; MouseMove does nothing while whichPress is 0.
            whichPress = 0;
        }

        private void ValueUC_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            int x = e.X;
            if( whichPress == 2 ) {
                val = getPositionVal(x);
                // The value is clamped between the current limits, so dragging past the max marker
                // pins val at maxVal.
                if( val > maxVal ) {
                    val = maxVal;                 
                } else if( val < minVal ) {
                    val = minVal;
                }
                Invalidate();
                // Raised on every move while dragging, even when the clamped value did not change.
                OnValChange(new ValChangeEventArgs(val));
            } else if (whichPress == 1) {
                minVal = getPositionVal(x);
                // minVal may not pass val nor drop below lowerVal.
                if( minVal > val ) {
                    minVal = val;
                } else if (minVal < lowerVal) {
                    minVal = lowerVal;
                }
                Invalidate();
                OnMinValChange(new ValChangeEventArgs(minVal));
            } else if (whichPress ==3 ) {
                maxVal = getPositionVal(x);
                // maxVal may not fall below val nor exceed upperVal.
                if( maxVal < val ) {
                    maxVal = val;
                } else if( maxVal > upperVal ) {
                    maxVal = upperVal;
                }
                Invalidate();
                OnMaxValChange(new ValChangeEventArgs(maxVal));
            }
        }
        /// <summary>
        /// Valchnage Event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnValChange(ValChangeEventArgs e) {
            // Subscribers receive this control as sender; nothing is raised when none are
            // attached.
            if( ValChangeEvent != null ) ValChangeEvent(this, e);
        }

        protected virtual void OnMinValChange(ValChangeEventArgs e) {
            if( MinValChangeEvent != null ) MinValChangeEvent(this, e);
        }

        protected virtual void OnMaxValChange(ValChangeEventArgs e) {
            if( MaxValChangeEvent != null ) MaxValChangeEvent(this, e);
        }

        #endregion
    }

    #endregion
}
