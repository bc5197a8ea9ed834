/*
 * Fits the composer's unknowns by lowering an error value from a dialog. A worker thread runs
 * passes of a grid search around a center point and starts a downhill simplex search from every
 * grid point. Every fourth pass it refines one trap group at a time while fixing every other
 * parameter. ErrorF clamps values into 0 to 1, penalizes values outside that range, and sets the
 * composer's parameters on each call. On close, the saved fixed flags are restored and the
 * composer is evaluated at the best or the original values, depending on the button used.
 * OptimaProtocol and SimplexProtocol hold the settings, and Coord, Vertex and Simplex supply the
 * vector steps and the simplex state.
 */
using System; using System.Collections; using System.ComponentModel;
using System.Drawing; using System.Windows.Forms; using TLdata; using TLftn;
namespace Optimize
{
    public class HessianOptima
    {
        public HessianOptima() { }
    }

    /// <summary>
    /// Simplex and Both each run the simplex search at every grid point in Iterate.
    /// </summary>
    public enum OptimaMethod { Simplex, Hessian, Both }

    /// <summary>
    /// Dialog that runs the search on a background thread and, when closed, keeps the best values
    /// or restores the values it was opened with.
    /// </summary>
    public class OptimaDialog : Form
    {
        /// <summary>
        /// Counts taken once at construction; they set the size of isFixedArray and the loops that
        /// read and write it.
        /// </summary>
        int numTrap, numExp;
        /// <summary>
        /// Row 0 holds the three instrument flags in columns 0 to 2. Row j+1 holds trap j's flags:
        /// its per-exposure n0 flags in columns 0 to numExp-1, then its seven parameters from
        /// column numExp. For example, 2 exposures give 9 columns.
        /// </summary>
        bool[,] isFixedArray;
        TLgraph.Graph2D gdGraph;
        Composer composer;
        OptimaProtocol optimaProtocol;
        SimplexOptima simplexOptima;

        /// <summary>
        /// originalUnknowns is the snapshot used on Cancel. bestUnknowns is written by the worker
        /// thread and read when the dialog closes.
        /// </summary>
        double[] originalUnknowns, bestUnknowns;
        int selectedPageNumber;
        private GroupBox groupBox1;
        private Button btCancel;
        private Button btOK;
        /// <summary>
        /// A thread can be started only once, so StartIteration replaces IterationThread with a new
        /// one after each run.
        /// </summary>
        System.Threading.ThreadStart IterationStart;
        System.Threading.Thread IterationThread;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Button btIterate;
        private Label lbTolerate;
        private ProgressBar pbProgress;
        private Label lbProgress;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Both arrays start as copies of composer.unknowns, so Cancel can return to them even
        /// after the search has moved the composer.
        /// </summary>
        public OptimaDialog(Composer  composer, OptimaProtocol optimaProtocol, int selectedPageNumber)
        {
            InitializeComponent();
            this.optimaProtocol = optimaProtocol;
            this.composer = composer;
            simplexOptima = new SimplexOptima( this, optimaProtocol.simplexProtocol);
            int numElem = composer.unknowns.Length;
            originalUnknowns = new double[ numElem];
            Array.Copy( composer.unknowns, originalUnknowns, numElem);
            bestUnknowns = new double[ numElem];
            Array.Copy( composer.unknowns, bestUnknowns, numElem);
            // The label starts with the error of the untouched values; this call also puts the
            // composer at those values.
            lbTolerate.Text = "" + ErrorF( originalUnknowns);
            numTrap = composer.material.trapList.Count;
            numExp = composer.exposureList.Count;
            // This must follow the assignments of numTrap and numExp, which size and bound the
            // array.
            setFixedArray();
            IterationStart = new System.Threading.ThreadStart( StartIteration);
            // The thread is only created here; it starts when Iterate is clicked.
            IterationThread = new System.Threading.Thread( IterationStart);
            this.selectedPageNumber = selectedPageNumber;
        }

        protected override void Dispose(bool disposing)
        {
            if( disposing && components != null) components.Dispose();
            base.Dispose( disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gdGraph = new TLgraph.Graph2D();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lbProgress = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lbTolerate = new System.Windows.Forms.Label();
            this.btIterate = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gdGraph
            // 
            this.gdGraph.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gdGraph.DataBackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.gdGraph.Name = "gdGraph";
            this.gdGraph.Size = new System.Drawing.Size(536, 464);
            this.gdGraph.TabIndex = 7;
            this.gdGraph.Load += new System.EventHandler(this.gdGraph_Load);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lbProgress,
            this.pbProgress,
            this.lbTolerate,
            this.btIterate,
            this.btCancel,
            this.btOK});
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox1.Location = new System.Drawing.Point(0, 454);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(536, 56);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            // 
            // lbProgress
            // 
            this.lbProgress.AutoSize = true;
            this.lbProgress.Location = new System.Drawing.Point(184, 20);
            this.lbProgress.Name = "lbProgress";
            this.lbProgress.Size = new System.Drawing.Size(15, 14);
            this.lbProgress.TabIndex = 15;
            this.lbProgress.Text = "%";
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(8, 17);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(168, 16);
            this.pbProgress.TabIndex = 14;
            // 
            // lbTolerate
            // 
            this.lbTolerate.AutoSize = true;
            this.lbTolerate.Location = new System.Drawing.Point(8, 40);
            this.lbTolerate.Name = "lbTolerate";
            this.lbTolerate.Size = new System.Drawing.Size(61, 14);
            this.lbTolerate.TabIndex = 13;
            this.lbTolerate.Text = "lbTolerate";
            // 
            // btIterate
            // 
            this.btIterate.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btIterate.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(192)));
            this.btIterate.Location = new System.Drawing.Point(224, 24);
            this.btIterate.Name = "btIterate";
            this.btIterate.Size = new System.Drawing.Size(72, 24);
            this.btIterate.TabIndex = 12;
            this.btIterate.Text = "Iterate";
            this.btIterate.Click += new System.EventHandler(this.btIterate_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(408, 24);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(112, 24);
            this.btCancel.TabIndex = 11;
            this.btCancel.Text = "Cancel (Discard)";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOK
            // 
            this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(312, 24);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(80, 24);
            this.btOK.TabIndex = 10;
            this.btOK.Text = "&Ok (Keep)";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // OptimaDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(536, 510);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.groupBox1,
            this.gdGraph});
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(544, 544);
            this.Name = "OptimaDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Deconvolution Status";
            this.Closed += new System.EventHandler(this.OptimaDialog_Closed);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Saves the user's fixed flags, because OptimizationWithCirculationEachPeak overwrites
        /// them while it works.
        /// </summary>
        void setFixedArray()
        {
            isFixedArray = new bool[ numTrap+1, numExp+7];
            for( int i=0; i<3; ++i)
                isFixedArray[ 0, i] = composer.instrument.paramArray[i].isFixed;
            for( int j=0; j<numTrap; ++j)
            {
                for( int i=0; i<numExp; ++i)
                    isFixedArray[ j+1, i] = ((Parameter)((Exposure)composer.exposureList[i]).n0List[j]).isFixed;
                for( int i=0; i<7; ++i)
                    isFixedArray[ j+1, numExp+i] = ((Trap)composer.material.trapList[j]).param[i].isFixed;
            }
        }
        /// <summary>
        /// Writes the saved flags back and then calls composer.resetUnknowns, as
        /// OptimizationWithCirculationEachPeak does after each change of flags.
        /// </summary>
        void resetParametersFixedAttribute()
        {
            for( int i=0; i<3; ++i)
                composer.instrument.paramArray[i].isFixed = isFixedArray[ 0, i];
            for( int j=0; j<numTrap; ++j)
            {
                for( int i=0; i<numExp; ++i)
                    ((Parameter)((Exposure)composer.exposureList[i]).n0List[j]).isFixed = isFixedArray[ j+1, i];
                for( int i=0; i<7; ++i)
                    ((Trap)composer.material.trapList[j]).param[i].isFixed = isFixedArray[ j+1, numExp+i];
            }
            composer.resetUnknowns();
        }
        /// <summary>
        /// Draws the treatment on the selected page and does nothing when that entry is null. It
        /// touches controls, so the worker reaches it only through Invoke.
        /// </summary>
        void plotGraph()
        {
            Treatment treatment = (Treatment)composer.treatmentList[ selectedPageNumber];
            if( treatment != null)
            {
                treatment.setGraph( gdGraph);
                gdGraph.Invalidate();
            }
        }
        /// <summary>
        /// Each pass visits GridNumber^numElem points around center, each refined by the simplex
        /// search. Passes repeat up to RandomLoop times, or until the error reaches Tolerance. With
        /// the default GridNumber of 1, a pass visits only the center.
        /// </summary>
        public double Iterate()
        {
            int numElem = composer.unknowns.Length;

            double[] center = new double[ numElem];
            double[] coord = new double[ numElem];
            Array.Copy( bestUnknowns, center, numElem);
            
            int innerLoop = 0;
            int[] gridIndex = new int[ numElem];
            double minError = double.MaxValue;
            double newError = double.MaxValue;
            do
            {
                // The grid counter starts at all zeros for each pass, which is the center itself.
                for( int i=0; i<numElem; ++i) gridIndex[i] = 0;
                int k=0;
                do
                {
                    for( int i=0; i<numElem; ++i)
                    {
                        // Index 2j gives an offset of +j steps, and index 2j+1 gives -(j+1) steps.
                        // For example, GridNumber 3 gives indices 0, 1 and 2, meaning offsets 0,
                        // -StepSize and +StepSize.
                        int j = gridIndex[ i]/2;
                        if( gridIndex[i]%2 == 0)
                            coord[ i] = center[ i] + j * optimaProtocol.StepSize;
                        else // gridIndex[i] is odd...
                            coord[ i] = center[ i] - (j+1) * optimaProtocol.StepSize;
                    }
                    switch( optimaProtocol.optimaMethod)
                    {
                        case OptimaMethod.Simplex:
                            // The simplex search overwrites coord with its best vertex, so a
                            // better result stores the refined point, not the grid point.
                            newError = simplexOptima.Iterate( coord);
                            break;
                        case OptimaMethod.Hessian:
                            break;
                        case OptimaMethod.Both:
                            newError = simplexOptima.Iterate( coord);
                            break;
                    }
                    if( newError < minError)
                    {
                        minError = newError;
                        Array.Copy( coord, bestUnknowns, numElem);
                        // Evaluating puts the composer at the new best, which is what plotGraph
                        // then draws.
                        ErrorF( bestUnknowns);
                        // The dialog's controls are changed on its own thread; Invoke waits, so
                        // the plot shows the values set here.
                        Invoke( (MethodInvoker)delegate {
                            lbTolerate.Text = "" + minError;
                            plotGraph();
                        });
                    }
                    // Counts like an odometer. Each digit at GridNumber-1 wraps to 0 and carries
                    // into the next, and the first digit below the maximum is incremented. For
                    // example, GridNumber 2 and two unknowns give (0,0), (1,0), (0,1), (1,1); the
                    // last carry leaves k at numElem, which ends the pass.
                    bool done = false;
                    k = 0;
                    do
                    {
                        if( gridIndex[k] >= (optimaProtocol.GridNumber-1))
                            gridIndex[k++] = 0;
                        else
                        {
                            gridIndex[k] = gridIndex[k]+1;
                            done = true;
                        }
                    }
                    while( !done && k<numElem);
                }
                while( k<numElem && minError > optimaProtocol.Tolerance);

                ++innerLoop;

                // On every fourth pass, the per-group refinement runs. ErrorF first places the
                // composer at bestUnknowns and supplies the starting error.
                if( innerLoop/4*4 == innerLoop)
                {
                    newError = OptimizationWithCirculationEachPeak( ErrorF( bestUnknowns));
                    if( newError < minError)
                    {
                        minError = newError;
                        Invoke( (MethodInvoker)delegate { lbTolerate.Text = "" + minError; });
                        // Copies composer.unknowns as the refinement left them, after its flags
                        // were restored.
                        Array.Copy( composer.unknowns, bestUnknowns, numElem);
                    }
                }

                // Chooses the next center. Every ninth pass uses the best point itself. Other
                // multiples of 47 use a jitter of the original values, and all other passes use a
                // jitter of the best. For example, pass 423 (9×47) takes the best, because 9 is
                // tested first.
                if( innerLoop/9*9 == innerLoop)
                    Array.Copy( bestUnknowns, center, numElem);
                else if( innerLoop/47*47 == innerLoop)
                    center = makeRandomUnknowns( originalUnknowns);
                else
                    center = makeRandomUnknowns( bestUnknowns);

                // Integer percent. For example, pass 30 of 2000 shows 1%. It cannot exceed 100,
                // because the loop ends at RandomLoop.
                int progress = 100*innerLoop/optimaProtocol.RandomLoop;
                Invoke( (MethodInvoker)delegate {
                    pbProgress.Value = progress;
                    lbProgress.Text = "" + progress + "%";
                });
            }
            while( innerLoop < optimaProtocol.RandomLoop && minError > optimaProtocol.Tolerance);
            // The bar is filled even when the loop stopped early on Tolerance.
            Invoke( (MethodInvoker)delegate {
                pbProgress.Value = 100;
                lbProgress.Text = "100%";
            });
            // Evaluating once more leaves the composer at the best values.
            return ErrorF( bestUnknowns);
        }

        /// <summary>
        /// Group 0 is the instrument, and group i ≥ 1 is trap i-1. For each group i, that group
        /// gets its saved flags and every other group is fixed. The simplex search then runs on the
        /// remaining unknowns. At the end all flags are restored, and the lowest error is returned.
        /// </summary>
        double OptimizationWithCirculationEachPeak( double minErr)
        {
            for( int i=0; i<(numTrap+1); ++i)
            {
                for( int j=0; j<(numTrap+1); ++j)
                    if( i==j)
                        if(j==0)
                             for( int k=0; k<3; ++k)
                                 composer.instrument.paramArray[k].isFixed = isFixedArray[ 0, k];
                        else
                        {
                            for( int k=0; k<numExp; ++k)
                                ((Parameter)((Exposure)composer.exposureList[k]).n0List[j-1]).isFixed = isFixedArray[ j, k];
                            for( int k=0; k<7; ++k)
                                ((Trap)composer.material.trapList[j-1]).param[k].isFixed = isFixedArray[ j, numExp+k];
                        }
                    else
                        if(j==0)
                             for( int k=0; k<3; ++k)
                                 composer.instrument.paramArray[k].isFixed = true;
                        else
                        {
                            for( int k=0; k<numExp; ++k)
                                ((Parameter)((Exposure)composer.exposureList[k]).n0List[j-1]).isFixed = true;
                            for( int k=0; k<7; ++k)
                                ((Trap)composer.material.trapList[j-1]).param[k].isFixed = true;
                        }
                composer.resetUnknowns();

                int numElem = composer.unknowns.Length;
                // When the reset leaves one unknown or none, the group is skipped and minErr
                // carries over unchanged.
                if( numElem > 1)
                {
                    double[] seedUnknowns = new double[ numElem], trialUnknowns = new double[ numElem];
                    Array.Copy( composer.unknowns, seedUnknowns, numElem);
                    Array.Copy( composer.unknowns, trialUnknowns, numElem);
                    double newErr;
                    // Three tries: the first from the current values, the next two from jitters of
                    // the seed. The seed moves to any trial that beats minErr, and the search
                    // overwrites each trial with its result.
                    for( int k=0; k<3; ++k)
                    {
                        if( k != 0)
                            trialUnknowns = makeRandomUnknowns( seedUnknowns);
                        newErr = simplexOptima.Iterate( trialUnknowns);
                        if( newErr < minErr)
                        {
                            minErr = newErr;
                            Array.Copy( trialUnknowns, seedUnknowns, numElem);
                        }
                    }
                    // Re-evaluating at the seed also leaves the composer there, so the next group
                    // starts from it.
                    minErr = ErrorF( seedUnknowns);
                }
            }
            // Without this, every group but the last would stay fixed after the refinement.
            resetParametersFixedAttribute();
            return minErr;
        }

        /// <summary>
        /// Each value is moved uniformly within plus or minus half a StepSize, e.g. 0.2 gives a
        /// spread of -0.1 to +0.1.
        /// </summary>
        // One generator for the dialog, so calls within one clock tick still get new offsets.
        System.Random random = new System.Random();
        /// <summary>
        /// Returns a new array and leaves the seed as it was, so bestUnknowns and originalUnknowns
        /// can be jittered directly.
        /// </summary>
        double[] makeRandomUnknowns( double[] seedUnknowns)
        {
            double[] trialUnknowns = new double[ seedUnknowns.Length];
            for( int i=0; i<seedUnknowns.Length; ++i)
                trialUnknowns[ i] = seedUnknowns[ i] + optimaProtocol.StepSize * (random.NextDouble()-0.5);
            return trialUnknowns;
        }

        /// <summary>
        /// Values outside the range 0 to 1 add their squared distance from the range to s, and the
        /// error is scaled by 1 + 16*s*s; e.g. one value at 1.5 gives s = 0.25 and a factor of 2.
        /// The composer is evaluated at the values clamped into 0 to 1, so each parameter stays
        /// within its own min and max. Values inside the range leave the error unchanged.
        /// </summary>
        public double ErrorF( double[] ukn)
        {
            int numUkn = ukn.Length;
            double s = 0;
            double[] clamped = new double[ numUkn];
            for( int i=0; i<numUkn; ++i)
            {
                if( ukn[ i] > 1.0)
                    s = s+ (ukn[i]-1)*(ukn[i]-1);
                else if( ukn[i] < 0.0)
                    s = s+ ukn[i]*ukn[i];
                clamped[ i] = Math.Min( 1.0, Math.Max( 0.0, ukn[ i]));
            }
            double kInhibit = 1 + 16*s*s;
            // The composer's error call also takes the clamped values as its current parameters,
            // so every evaluation changes composer state.
            return kInhibit * composer.getErrWithSetPrm( clamped);
        }

        /// <summary>
        /// Draws the selected treatment once, when the graph control loads.
        /// </summary>
        private void gdGraph_Load(object sender, System.EventArgs e)
        {
            plotGraph();
        }
        /// <summary>
        /// The button text holds the state: Iterate starts the worker, and Suspend and Resume pause
        /// and continue it. The worker sets the text back to Iterate when it finishes.
        /// </summary>
        private void btIterate_Click(object sender, System.EventArgs e)
        {
            switch( btIterate.Text)
            {
                case "Iterate":
                    pbProgress.Value = 0;
                    IterationThread.Start();
                    btIterate.Text = "Suspend";
                    break;
                case "Suspend":
                    IterationThread.Suspend();
                    btIterate.Text = "Resume";
                    break;
                case "Resume":
                    IterationThread.Resume();
                    btIterate.Text = "Suspend";
                    break;
            }
        }
        /// <summary>
        /// Runs on the worker thread. The button is reset through Invoke, and a fresh unstarted
        /// thread is stored so the next click can call Start.
        /// </summary>
        private void StartIteration()
        {
            Iterate();
            Invoke( (MethodInvoker)delegate { btIterate.Text = "Iterate"; });
            IterationThread = new System.Threading.Thread( IterationStart);
        }

        private void btOK_Click(object sender, System.EventArgs e)
        {}
        private void btCancel_Click(object sender, System.EventArgs e)
        {}

        /// <summary>
        /// A suspended worker is resumed before Abort so it can be ended.
        /// </summary>
        private void OptimaDialog_Closed(object sender, System.EventArgs e)
        {
            if( IterationThread.ThreadState == System.Threading.ThreadState.Suspended)
                IterationThread.Resume();
            IterationThread.Abort();
            // The worker is waited for, so it no longer changes the composer below.
            if( IterationThread.IsAlive)
                IterationThread.Join();
            // The flags are restored before the final evaluation. OK keeps the best values, and
            // Cancel or any other close returns the composer to the values it opened with.
            resetParametersFixedAttribute();
            if( this.DialogResult == DialogResult.OK)
                ErrorF( bestUnknowns);
            else
                ErrorF( originalUnknowns);
        }
   }
   /// <summary>
   /// Tolerance ends both Iterate's passes and its grid loop. GridNumber sets the points per axis,
   /// StepSize sets both the grid spacing and the jitter width, and RandomLoop caps the passes.
   /// Tolerance and InternalLoop also seed the simplex settings.
   /// </summary>
   public class OptimaProtocol
   {
        public SimplexProtocol simplexProtocol;
        public double Tolerance=0.001;
        public int InternalLoop=100, GridNumber=1;
        public double StepSize=0.2;
        public int RandomLoop = 2000;
        public OptimaMethod optimaMethod = OptimaMethod.Simplex;
        /// <summary>
        /// Field initializers run first, so the simplex settings get Tolerance 0.001 and
        /// InternalLoop 100.
        /// </summary>
        public OptimaProtocol()
        {
            simplexProtocol = new SimplexProtocol( Tolerance, InternalLoop);
        }
        /// <summary>
        /// simplexProtocol is created first because Copy calls its Copy.
        /// </summary>
        public OptimaProtocol( OptimaProtocol optimaProtocol)
        {
            simplexProtocol = new SimplexProtocol( Tolerance, InternalLoop);
            Copy( optimaProtocol);
        }

        /// <summary>
        /// Copies values into this object's own simplexProtocol, so the two protocols never share
        /// that instance.
        /// </summary>
        public void Copy( OptimaProtocol optimaProtocol)
        {
            this.Tolerance = optimaProtocol.Tolerance;
            this.GridNumber = optimaProtocol.GridNumber;
            this.StepSize = optimaProtocol.StepSize;
            this.RandomLoop = optimaProtocol.RandomLoop;
            this.InternalLoop = optimaProtocol.InternalLoop;
            this.optimaMethod = optimaProtocol.optimaMethod;
            this.simplexProtocol.Copy( optimaProtocol.simplexProtocol);
        }
    }

    /// <summary>
    /// Array helpers for the simplex. reflect, expand and contract change origin in place.
    /// </summary>
    public sealed class Coord
    {
        public static double[] copy( double[] origin)
        {
            int numElem = origin.Length;
            double[] copy = new double[ numElem];
            for( int i=0; i<numElem; ++i) copy[ i] = origin[ i];
            return copy;
        }

        /// <summary>
        /// Mirrors origin through center. For example, center 0.5 and origin 0.2 give 0.8.
        /// </summary>
        public static void reflect( double[] center, double[] origin)
        {
            int numElem = center.Length;
            for( int i=0; i<numElem; ++i)
                origin[ i] = getReflectedVal( center[i], origin[i]);
        }

        /// <summary>
        /// Pushes origin away from center by expandFactor. For example, center 0.5, origin 0.8 and
        /// factor 2 give 1.1.
        /// </summary>
        public static void expand( double[] center, double[] origin, double expandFactor)
        {
            int numElem = center.Length;
            for( int i=0; i<numElem; ++i)
                if( center[ i] != origin[ i])
                    origin[ i] = getExpandedVal( center[i], origin[i], expandFactor);
        }

        static double getExpandedVal( double center, double origin, double expandFactor)
        {
            return center + expandFactor * (origin - center);
        }

        static double getReflectedVal( double center, double origin)
        {
            return 2*center - origin;
        }

        /// <summary>
        /// Moves origin toward center by a fraction of the gap. For example, factor 0.5 with origin
        /// 0.2 and center 0.6 gives 0.4.
        /// </summary>
        public static void contract( double[] center, double[] origin, double contractionFactor)
        {
            int numElem = center.Length;
            for( int i=0; i<numElem; ++i)
                origin[ i] = origin[ i] + contractionFactor*(center[i] - origin[i]);
        }

        /// <summary>
        /// Adds offsets between 0 and maxDeviation to each value, using a new generator on each
        /// call.
        /// </summary>
        public static double[] randomize( double[] center, double maxDeviation)
        {
            int numElem = center.Length;
            double[] trialUnknowns = new double[ numElem];
            System.Random random = new System.Random();
            for( int i=0; i<numElem; ++i)
                trialUnknowns[ i] = center[i] + maxDeviation*random.NextDouble();
            return trialUnknowns;
        }

        /// <summary>
        /// Copies the values into a new vertex whose error starts at 0.
        /// </summary>
        public static Vertex fill_vertex( double[] unknowns)
        {
            int dim = unknowns.Length;
            Vertex v = new Vertex( dim);
            for( int i=0; i<dim; ++i) v.coord[i] = unknowns[i];
            return v;
        }

        /// <summary>
        /// Returns a separate copy of the vertex's values.
        /// </summary>
        public static double[] update( Vertex v)
        {
            int dim = v.coord.Length;
            double[] a = new double[ dim];
            for( int i=0; i<dim; ++i) a[i] = v.coord[i];
            return a;
        }
    }

    /// <summary>
    /// coord is an array reference, so copying the struct shares it. The Vertex(Vertex) constructor
    /// makes an independent copy.
    /// </summary>
    public struct Vertex
    {
        public double[] coord;
        public double error;
        public Vertex( int dim)
        {
            coord = new double[ dim];
            error = 0;
        }
        public Vertex( Vertex vtx)
        {
            coord = Coord.copy( vtx.coord);
            error = vtx.error;
        }
    }

    /// <summary>
    /// Downhill simplex search whose every evaluation goes through the dialog's ErrorF.
    /// </summary>
    public class SimplexOptima
    {
        SimplexProtocol simplexProtocol;
        OptimaDialog optima;
        public SimplexOptima( OptimaDialog optima, SimplexProtocol simplexProtocol)
        {
            this.simplexProtocol = simplexProtocol;
            this.optima = optima;
        }

        /// <summary>
        /// Builds numElem+1 vertices around unknowns and evaluates each one. Each step replaces the
        /// worst vertex by reflection, expansion or contraction, or else shrinks the whole simplex.
        /// It stops at Tolerance or after InternalLoop steps, then writes the best vertex back into
        /// unknowns and returns its error.
        /// </summary>
        public double Iterate( double[] unknowns)
        {
            int a, b, numElem = unknowns.Length, innerLoop = 0;
            Simplex simplex = new Simplex( unknowns, simplexProtocol.PrcntInitCoef);
            for( int i=0; i<numElem+1; ++i)
            {
                simplex.s[i].error = optima.ErrorF( simplex.s[i].coord);
            }
            do
            {
                a = simplex.bestVertex();
                b = simplex.worstVertex();
                double[] mid = simplex.midPoint( b);
                // The reflection works on a copy, so s[b] stays as it was if the reflection is
                // rejected.
                Vertex reflected = new Vertex( simplex.s[b]);
                Coord.reflect( mid, reflected.coord);
                reflected.error = optima.ErrorF( reflected.coord);

                // A reflection better than the best is pushed further past mid. On a tie, the
                // expanded point is kept.
                if( reflected.error < simplex.s[a].error)
                {
                    Vertex expanded = new Vertex( reflected);
                    Coord.expand( mid, expanded.coord, simplexProtocol.ExpFactor);
                    expanded.error = optima.ErrorF( expanded.coord);
                    if( expanded.error <= reflected.error)
                        simplex.s[b] = expanded;
                    else
                        simplex.s[b] = reflected;
                }
                else if( reflected.error <= simplex.s[b].error)
                    simplex.s[b] = reflected;
                else
                {
                    // Otherwise the worst vertex is pulled toward mid. If that does not help,
                    // every vertex shrinks toward the best.
                    Vertex contracted = new Vertex( simplex.s[b]);
                    Coord.contract( mid, contracted.coord, simplexProtocol.ConFactor);
                    contracted.error = optima.ErrorF( contracted.coord);
                    if( contracted.error <= simplex.s[b].error)
                        simplex.s[b] = contracted;
                    else
                    {
                        simplex.contract_all( a, simplexProtocol.ConFactor);
                        // because all of the error was changed
                        for( int i=0; i<numElem+1; ++i)
                            simplex.s[i].error = optima.ErrorF( simplex.s[i].coord);
                    }
                }
                ++innerLoop;
                // The step may have replaced the worst vertex with a better one than s[a].
                a = simplex.bestVertex();
            }
            while( simplex.s[a].error > simplexProtocol.Tolerance && innerLoop < simplexProtocol.InternalLoop);
            for( int i=0; i<numElem; ++i)
                unknowns[ i] = simplex.s[a].coord[ i];
            return simplex.s[a].error;
        }
    }
    /// <summary>
    /// ExpFactor, ConFactor and PrcntInitCoef shape the simplex steps and its starting size.
    /// Tolerance and InternalLoop end the search.
    /// </summary>
    public class SimplexProtocol
    {
        public double ExpFactor = 2.0;
        public double ConFactor = 0.5;
        public double PrcntInitCoef = 5.0; // how far from the original guess is the initial condition?
        public double Tolerance = 0.00001;
        public int InternalLoop = 100;
        /// <summary>
        /// Only Tolerance and InternalLoop come from the caller; the other settings keep their
        /// defaults.
        /// </summary>
        public SimplexProtocol( double Tolerance, int InternalLoop)
        {
            this.Tolerance = Tolerance;
            this.InternalLoop = InternalLoop;
        }
        public SimplexProtocol( SimplexProtocol simplexProtocol) { Copy( simplexProtocol);}
        public void Copy( SimplexProtocol simplexProtocol)
        {
            ExpFactor = simplexProtocol.ExpFactor;
            ConFactor = simplexProtocol.ConFactor;
            PrcntInitCoef = simplexProtocol.PrcntInitCoef;
            Tolerance = simplexProtocol.Tolerance;
            InternalLoop = simplexProtocol.InternalLoop;
        }
    }
    public class Simplex
    {
        public Vertex[] s;
        /// <summary>
        /// Vertex 0 is ukn itself. Vertex i raises coordinate i-1 by prcntInitCoef percent, or sets
        /// it to 0.01 when it is zero or below. For example, 5 and 0.4 give 0.42. Errors stay 0
        /// until SimplexOptima evaluates them.
        /// </summary>
        public Simplex( double[] ukn, double prcntInitCoef)
        {
            int numElem = ukn.Length;
            s = new Vertex[ numElem+1];
            s[0].coord = Coord.copy( ukn);

            for( int i=1; i<numElem+1; ++i)
            {
                s[i].coord = Coord.copy( ukn);
                if( ukn[i-1] <= 0)
                    s[i].coord[i-1] = 0.01;
                else
                    s[i].coord[i-1] = (1.0 + prcntInitCoef/100.0) * ukn[i-1];
            }
        }
        /// <summary>
        /// Because of the &lt;= test, ties go to the highest index.
        /// </summary>
        public int bestVertex()
        {
            int b = 0;
            double minErr = double.MaxValue;
            for( int i=0; i<s.Length; ++i)
            {
                if( s[i].error <= minErr)
                {
                    minErr = s[i].error;
                    b = i;
                }
            }
            return b;
        }
        /// <summary>
        /// Because of the &gt;= test, ties go to the highest index.
        /// </summary>
        public int worstVertex()
        {
            int b = 0;
            double maxErr = double.MinValue;
            for( int i=0; i<s.Length; ++i)
            {
                if( s[i].error >= maxErr)
                {
                    maxErr = s[i].error;
                    b = i;
                }
            }
            return b;
        }
        /// <summary>
        /// The centroid of every vertex but b, through which b is reflected.
        /// </summary>
        public double[] midPoint( int b)
        {
            int numElem = s[0].coord.Length;
            double[] mid = new double[ numElem];
            for( int i=0; i<s.Length; ++i)
                if( i != b)
                    for( int j=0; j<numElem; ++j)
                        mid[ j] += s[i].coord[ j]/(s.Length-1);
            return mid;
        }
        /// <summary>
        /// The best vertex stays put, and every other vertex moves toward it by contractFactor.
        /// </summary>
        public void contract_all( int best, double contractFactor)
        {
            for( int i=0; i<s.Length; ++i)
                if( i != best)
                    Coord.contract( s[best].coord, s[i].coord, contractFactor);
        }
    }
}
