/*
 * Combines a sample's traps, the irradiation condition, the heating profile and the measuring
 * instrument into a fitted thermoluminescence glow curve, then compares, exports and plots it. The
 * constructor stores the four inputs and builds one TLglow function per trap, pairing trap i with
 * exposure.n0List[i]. Fitted output at a time is the sum of all trap functions, passed with the
 * heating temperature at that time through the instrument's getMeasVal. getAllError and ToXML
 * compare that output with the GlowData curves in dataList, and ToXML falls back to synthetic
 * samples when there are none. setGraph must run before plotGraph because it creates the axes that
 * plotGraph attaches data to.
 */
using System;
using System.Collections;
using TLftn;
using TLgraph;
using System.Drawing;
using System.Xml;

namespace TLdata {
    /// <summary>
    /// Holds one analysis case: its inputs, fitted functions, measured curves and the display flags
    /// that plotGraph reads.
    /// </summary>
    public class Treatment {
        public bool IsModified { get => isModified; set => isModified = value; }
        public Exposure exposure;
        public TempData tempData;
        public Material material;
        public Instrument instrument;
        /// <summary>
        /// TLglow objects in trap order, so entry i belongs to material.trapList[i] and
        /// exposure.n0List[i]; built by createFunctionList and updated by adjustFunctionList.
        /// </summary>
        public ArrayList functionList;
        /// <summary>
        /// Measured GlowData curves; when it is empty, getAllError returns 0 and ToXML writes
        /// synthetic rows instead of measured ones.
        /// </summary>
        public ArrayList dataList; 
        private bool isModified = false;

        // graph
        private Graph2D g2D;
        /// <summary>
        /// Bottom and left axes are created by setGraph and receive every curve except the
        /// temperature curve.
        /// </summary>
        private Axis xAxis;
        private Axis yAxis;
        /// <summary>
        /// Right axis for temperature, created by setGraph only while showTempGraph is true;
        /// plotGraph attaches the temperature curve to it under the same flag.
        /// </summary>
        private Axis yAxisR;

        private bool showTempGraph = true;      // 가열 온도 체크박스
        private bool showEachTrapGraph = true;  // Trap별 TL 선체크박스
        private bool fillEachTrapGraph = true;  // Trap별 TL 내부색칠 체크박스
        private bool showSumGraph = true;       // Trap 합산 TL 체크박스
        /// <summary>
        /// -1 means no single trap is selected, and then every trap curve gets a light fill if
        /// fillEachTrapGraph is set; any other value gives only that trap a stronger fill and
        /// removes the background fill.
        /// </summary>
        private int fillTrapIndex = -1;         // 선택된 Trap 번호
        
        /// <summary>
        /// 가열온도그래프를 보여줄지 체크상태를 가져오거나 설정한다.
        /// </summary>
        /// <value>체크상태</value>
        public bool ShowTempGraph { get => showTempGraph; set => showTempGraph = value; }

        /// <summary>
        /// Trap별 TL선 그리기 상태를 가져오거나 설정한다.
        /// </summary>
        /// <value>체크상태</value>
        public bool ShowEachTrapGraph { get => showEachTrapGraph; set => showEachTrapGraph = value; }

        /// <summary>
        /// Trap별 TL선 내부색 칠할지 상태를 가져오거나 설정한다.
        /// </summary>
        /// <value>체크상태</value>
        public bool FillEachTrapGraph { get => fillEachTrapGraph; set => fillEachTrapGraph = value; }

        /// <summary>
        /// Trap합산 TL선 그리기 상태를 가져오거나 설정한다.
        /// </summary>
        /// <value>체크상태</value>
        public bool ShowSumGraph { get => showSumGraph; set => showSumGraph = value; }

        /// <summary>
        /// 색칠할 Trap선 번호를 가져오거나 설정한다.
        /// </summary>
        /// <value>Trap 번호</value>
        public int FillTrapIndex { get => fillTrapIndex; set => fillTrapIndex = value; }

        /// <summary>
        /// 측정 실험데이터 객체를 생성한다.
        /// </summary>
        /// <param name="material">시료</param>
        /// <param name="instrument">측정장비</param>
        /// <param name="exposure">방사선조사 조건</param>
        /// <param name="tempData">가열 조건</param>
        public Treatment(Material material,Instrument instrument,Exposure exposure,TempData tempData) {
            this.exposure = exposure;
            this.tempData = tempData;
            this.material = material;
            this.instrument = instrument;
            functionList = new ArrayList();
            dataList = new ArrayList();

            // Building functions here requires exposure.n0List to have at least as many entries as
            // material.trapList.
            this.createFunctionList();
        }

        /// <summary>
        /// 시료 Trap들의 파라미터로부터 form TL 해석함수를 생성한다.
        /// </summary>
        public void createFunctionList() {
            // clear glow functions
            functionList.Clear();
            // The list is cleared first, so calling this again rebuilds the functions instead of
            // appending duplicates; n0List is read at the same index, so a shorter n0List throws.
            for (int i=0;i<material.trapList.Count;i++) {
                Trap trap = (Trap)material.trapList[i];
                Parameter n0 = (Parameter)exposure.n0List[i];
                functionList.Add(trap.createFtn(n0,tempData));
            }
        }

        /// <summary>
        /// Updates the existing functions in place with the current n0 values instead of creating
        /// new ones; functionList must already hold a TLglow for every trap index, as
        /// createFunctionList leaves it.
        /// </summary>
        public void adjustFunctionList() {
            for (int i = 0; i < material.trapList.Count; i++) {
                Trap trap = (Trap)material.trapList[i];
                Parameter n0 = (Parameter)exposure.n0List[i];
                trap.adjustFtn((TLglow)functionList[i], n0);
            }
        }

        /// <summary>
        /// 모든 해석함수들의 조명강도(TL수광양) 합을 구한다.
        /// </summary>
        /// <param name="time">측정 시간</param>
        /// <returns>조명강도</returns>
        private double getTLValue(double time) {
            // Raw light sum over all traps with no calibration, background or temperature applied;
            // an empty functionList yields 0.
            double value=0.0;            
            for (int i =0;i<functionList.Count;i++) value += ((TLglow)functionList[i]).getValue(time);
            return value;
        }

        /// <summary>
        /// 모든 트랩들에 대해 합산하고 측정장비에 대한 출력값을 구한다.
        /// </summary>
        /// <param name="timeVal">측정 시간</param>
        /// <returns>측정장비 출력값</returns>
        private double getTLDValue(double timeVal) {
            // The instrument output depends on both the emitted light and the temperature at that
            // moment, so the heating profile is evaluated at the same time.
            double tempVal = this.tempData.getTemp(timeVal);
            return instrument.getMeasVal(getTLValue(timeVal), tempVal);
        }

        /// <summary>
        /// 전체 편차를 구한다.
        /// </summary>
        /// <returns>편차</returns>
        public double getAllError() {
            // With no measured curves there is nothing to compare, so 0 is returned instead of
            // dividing by a zero curve count.
            if (this.dataList.Count == 0) return 0;
            double sum = 0.0;
            double error;
            int count = 0;
            double ave = 0.0;
            for (int i = 0; i < this.dataList.Count; i++) {
                GlowData glowData = (GlowData)dataList[i];
                int numData = glowData.getNumData();
                // count totals points across all curves, while ave totals one average per curve,
                // so a long curve weighs more in the residual sum than in the normalizer.
                count += numData;
                ave += glowData.getAverage();
                for (int j = 0; j < numData; j++) {
                    double timeVal = glowData.getTime()[j];
                    error = getTLDValue(timeVal) - glowData.getIntensity()[j];
                    sum = sum + error* error;
                }
            }
            // Relative RMS error: sqrt(sum/(count-1)) divided by the mean of the curve averages.
            // Example: two curves of 3 points each give count 6; squared residual sum 10 and
            // averages 4 and 6 give ave 5, so sqrt(10/5)/5 ≈ 0.283.
            ave = ave / this.dataList.Count;
            return System.Math.Sqrt(sum / (count - 1))/ave;
        }

        /// <summary>
        /// 분석결과를 XML형태로 만든다.
        /// </summary>
        /// <param name="doc">최상위 XML document</param>
        /// <returns>XML Element node</returns>
        public XmlElement ToXML(XmlDocument doc) {
            XmlElement element = doc.CreateElement("treatment");
            element.SetAttribute("tag", "분석결과");
            // Instrument parameters are read once; c scales the individual peak and background
            // columns, and noise is written unchanged into every data row.
            double noise = this.instrument.paramArray[(int)Instrument.Param.NOISE].val;
            double c = this.instrument.paramArray[(int)Instrument.Param.CALIBRATION].val;
            double b = this.instrument.paramArray[(int)Instrument.Param.BACKGROUND].val;
            int dataCount = this.dataList.Count;
            // Without measured data, the fitted curve is sampled at 100 evenly spaced times over
            // the heating measurement time.
            if (dataCount < 1) {
                int count = 100;
                double measTime = this.tempData.getMeasureTime();
                // make xml title row
                XmlElement rowElement = doc.CreateElement("peakdata");
                XmlElement child0 = doc.CreateElement("t");
                child0.InnerText = "Time";
                rowElement.AppendChild(child0);
                XmlElement child1 = doc.CreateElement("k");
                child1.InnerText = "Temperature";
                rowElement.AppendChild(child1);
                XmlElement child2 = doc.CreateElement("ps");
                child2.InnerText = "Fit Value";
                rowElement.AppendChild(child2);
                XmlElement[] plist = new XmlElement[functionList.Count];
                for (int i = 0; i < functionList.Count; i++) {
                    TLglow function = (TLglow)functionList[i];
                    plist[i] = doc.CreateElement("peak");
                    plist[i].InnerText = "Peak " + (i + 1);
                    rowElement.AppendChild(plist[i]);
                }
                XmlElement child3 = doc.CreateElement("blkbody");
                child3.InnerText = "Background Rad.";
                rowElement.AppendChild(child3);
                XmlElement child4 = doc.CreateElement("noise");
                child4.InnerText = "Noise";
                rowElement.AppendChild(child4);
                element.AppendChild(rowElement);

                for (int i = 0; i < count; i++) {
                    // Samples run from 0 up to but not including measTime; for example, measTime
                    // 200 with count 100 gives times 0, 2, ..., 198.
                    double timeVal = i * measTime / count;
                    double tempVal = this.tempData.getTemp(timeVal);
                    // make xml data row
                    rowElement = doc.CreateElement("peakdata");
                    child0 = doc.CreateElement("t");
                    child0.InnerText = "" + timeVal;
                    rowElement.AppendChild(child0);
                    child1 = doc.CreateElement("k");
                    child1.InnerText = "" + tempVal;
                    rowElement.AppendChild(child1);
                    child2 = doc.CreateElement("ps");
                    // The ps column is the full instrument output from getTLDValue, while the peak
                    // and blkbody columns are only the calibration factor times the raw function
                    // or radiation value.
                    child2.InnerText = "" + this.getTLDValue(timeVal);
                    rowElement.AppendChild(child2);
                    plist = new XmlElement[functionList.Count];
                    for (int j = 0; j < functionList.Count; j++) {
                        TLglow function = (TLglow)functionList[j];
                        plist[j] = doc.CreateElement("peak");
                        plist[j].InnerText = "" + (c * function.getValue(timeVal));
                        // The index attribute is zero-based, while the header row labels the same
                        // columns starting at Peak 1.
                        plist[j].SetAttribute("index", "" + j);
                        rowElement.AppendChild(plist[j]);
                    }
                    child3 = doc.CreateElement("blkbody");
                    child3.InnerText = "" + (c * instrument.getRadVal(tempVal));
                    rowElement.AppendChild(child3);
                    child4 = doc.CreateElement("noise");
                    child4.InnerText = "" + noise;
                    rowElement.AppendChild(child4);
                    element.AppendChild(rowElement);
                }
            } else {
                // With measured data, each curve gets its own header row followed by one row per
                // measured point, evaluated at the measured times instead of a uniform grid.
                for (int i = 0; i < dataCount; i++) {
                    GlowData glowData = (GlowData)dataList[i];
                    int numData = glowData.getNumData();
                    // add  xml row for titles
                    XmlElement rowElement = doc.CreateElement("peakdata");
                    XmlElement child0 = doc.CreateElement("t");
                    child0.InnerText = "Time";
                    rowElement.AppendChild(child0);
                    XmlElement child1 = doc.CreateElement("k");
                    child1.InnerText = "Temperature";
                    rowElement.AppendChild(child1);
                    XmlElement child2 = doc.CreateElement("rd");
                    child2.InnerText = "Meas. Data";
                    rowElement.AppendChild(child2);
                    XmlElement child3 = doc.CreateElement("ps");
                    child3.InnerText = "Fit Value";
                    rowElement.AppendChild(child3);
                    XmlElement[] plist = new XmlElement[functionList.Count];
                    for (int j = 0; j < functionList.Count; j++) {
                        TLglow function = (TLglow)functionList[j];
                        plist[j] = doc.CreateElement("peak");
                        plist[j].InnerText = "Peak " + (j + 1);
                        rowElement.AppendChild(plist[j]);
                    }
                    XmlElement child4 = doc.CreateElement("blkbody");
                    child4.InnerText = "Background Rad.";
                    rowElement.AppendChild(child4);
                    XmlElement child5 = doc.CreateElement("noise");
                    child5.InnerText = "Noise";
                    rowElement.AppendChild(child5);
                    element.AppendChild(rowElement);
                    // make xml data row
                    for (int j = 0; j < numData; j++) {
                        double timeVal = glowData.getTime()[j];
                        double tempVal = tempData.getTemp(timeVal);
                        // make xml data row
                        rowElement = doc.CreateElement("peakdata");
                        child0 = doc.CreateElement("t");
                        child0.InnerText = "" + timeVal;
                        rowElement.AppendChild(child0);
                        child1 = doc.CreateElement("k");
                        child1.InnerText = "" + tempVal;
                        rowElement.AppendChild(child1);
                        child2 = doc.CreateElement("rd");
                        // The rd column places the measured intensity beside the fitted value ps
                        // at the same time.
                        child2.InnerText = "" + glowData.getIntensity()[j];
                        rowElement.AppendChild(child2);
                        child3 = doc.CreateElement("ps");
                        child3.InnerText = "" + getTLDValue(timeVal);
                        rowElement.AppendChild(child3);
                        plist = new XmlElement[functionList.Count];
                        for (int k = 0; k < functionList.Count; k++) {
                            TLglow function = (TLglow)functionList[k];
                            plist[k] = doc.CreateElement("peak");
                            plist[k].InnerText = "" + (c * function.getValue(timeVal));
                            plist[k].SetAttribute("index", "" + k);
                            rowElement.AppendChild(plist[k]);
                        }
                        child4 = doc.CreateElement("blkbody");
                        child4.InnerText = "" + (c * instrument.getRadVal(tempVal));
                        rowElement.AppendChild(child4);
                        child5 = doc.CreateElement("noise");
                        child5.InnerText = "" + noise;
                        rowElement.AppendChild(child5);
                        element.AppendChild(rowElement);
                    }
                }
            }
            return element;
        }

        /// <summary>
        /// Detaches all previous data sets and axes so repeated calls rebuild the graph instead of
        /// stacking axes, then recreates the axes and replots.
        /// </summary>
        public void setGraph(Graph2D g2D) {
            this.g2D = g2D;
            g2D.detachDataSets();
            g2D.detachAxes();

            g2D.setMarkers(new Markers(997));
            this.xAxis = g2D.createAxis(Axis.BOTTOM);
            xAxis.setTitleText("Time (sec)");
            xAxis.setTitleFont(new Font("TimesRoman", 13, System.Drawing.FontStyle.Bold));
            xAxis.setLabelFont(new Font("Helvetica", 10, System.Drawing.FontStyle.Regular));

            // The left axis carries intensity for measured points, the fitted sum, the trap curves
            // and the background.
            yAxis = g2D.createAxis(Axis.LEFT);
            yAxis.setTitleText("TL Intensity");
            yAxis.isDrawMinorGrid = true;           // grid line 출력
            yAxis.setTitleFont(new Font("TimesRoman", 13, System.Drawing.FontStyle.Bold));
            yAxis.setLabelFont(new Font("Helvetica", 10, System.Drawing.FontStyle.Regular));
            yAxis.majorGridPen = new Pen(System.Drawing.Color.FromArgb(0, 0, 0), 1);
            yAxis.minorGridPen = new Pen(System.Drawing.Color.FromArgb(150, 150, 150), 1);

            // temperature graph
            if(this.showTempGraph) {
                yAxisR = g2D.createAxis(Axis.RIGHT);
                yAxisR.setTitleText("Temperature (K)");
                yAxisR.setTitleFont(new Font("TimesRoman", 13, System.Drawing.FontStyle.Bold));
                yAxisR.setLabelColor(Color.Red);
                yAxisR.isDrawMinorGrid = true;          // grid line 출력
                yAxisR.majorGridPen = new Pen(System.Drawing.Color.FromArgb(255, 150, 150), 1);
                yAxisR.minorGridPen = new Pen(System.Drawing.Color.FromArgb(255, 200, 200), 1);
                yAxisR.setLabelFont(new Font("Helvetica", 10, System.Drawing.FontStyle.Regular));
            }
            // Plots immediately, so the graph always reflects the flags and data at the time of
            // setting.
            this.plotGraph();
        }

        public Graph2D getGraph() {
            return this.g2D;
        }

        /// <summary>
        /// Needs g2D and the axes from setGraph; on a later data or flag change it can be called
        /// alone to rebuild the curves on the same axes.
        /// </summary>
        public void plotGraph() {
            double[] point;
            int dataCount = this.dataList.Count;                // 실적분발광선 수
            int functionCount = this.functionList.Count;        // 트랩수
            int numData;
            DataSet[] dataSetList = new DataSet[dataCount];     // 실적분발광선 그래프
            DataSet[] functionSetList = new DataSet[functionCount]; // 트랩별법선 그래프
            DataSet dataSet;
            DataSet backgroundSet;
            double timeMax = 0;     // x축 최대값
            // Calibration factor applied to the individual trap and background curves, matching
            // the c scaling used in ToXML.
            double k = instrument.paramArray[(int)Instrument.Param.CALIBRATION].val;    // 보정함수
            for (int i = 0; i < dataCount; i++) {
                GlowData glowData = (GlowData)this.dataList[i];
                numData = glowData.getNumData();
                // Curves with no points are skipped and leave a null slot in dataSetList.
                if (numData > 0) {
                    point = new double[2 * numData];
                    for (int j = 0; j < numData; j++) {
                        point[j * 2] = glowData.getTime()[j];
                        point[j * 2 + 1] = glowData.getIntensity()[j];
                    }
                    dataSetList[i] = g2D.loadDataSet(point, numData);
                    dataSetList[i].lineStyle = DataSet.NOLINE;
                    // Measured curves are drawn as markers only, cycling through marker styles 1
                    // to 9 and the first 12 colors of ColorSet.
                    dataSetList[i].marker = 1 + (i % 9);
                    dataSetList[i].markerScale = 2;
                    dataSetList[i].markerPen = new System.Drawing.Pen(ColorSet.color[i % 12]);
                    xAxis.attachDataSet(dataSetList[i]);
                    yAxis.attachDataSet(dataSetList[i]);
                }
            }

            // 함수의 경우
            if (functionList.Count > 0) {
                // Fitted curves are sampled at 150 points, and the same point buffer is refilled
                // for each curve in turn.
                numData = 150;
                point = new double[2 * numData];
                // timeMax starts at 0, so the fitted curves always span the heating measurement
                // time, whatever the range of the measured data.
                if (timeMax < this.tempData.getMeasureTime()) timeMax = this.tempData.getMeasureTime();
                if (showSumGraph) {
                    // 함수 합
                    for (int k1 = 0; k1 < numData; k1++) {
                        // Sample times run from 0 up to, but not including, timeMax in steps of
                        // timeMax/150.
                        double timeVal = k1 * timeMax / numData;
                        point[k1 * 2] = timeVal;
                        // The sum curve uses the full instrument output, drawn thick in color 0.
                        point[k1 * 2 + 1] = this.getTLDValue(timeVal);
                    }
                    dataSet = g2D.loadDataSet(point, numData);
                    dataSet.lineStyle = DataSet.LINE;
                    dataSet.linePen = new System.Drawing.Pen(ColorSet.color[0], 3);
                    xAxis.attachDataSet(dataSet);
                    yAxis.attachDataSet(dataSet);
                }

                // 함수 각 성분별
                if (showEachTrapGraph || fillTrapIndex != -1) {
                    for (int j = 0; j < functionCount; j++) {
                        TLglow function = (TLglow)functionList[j];
                        for (int k1 = 0; k1 < numData; k1++) {
                            double timeVal = k1 * timeMax / numData;
                            point[k1 * 2] = timeVal;
                            point[k1 * 2 + 1] = k * function.getValue(timeVal);
                        }
                        functionSetList[j] = g2D.loadDataSet(point, numData);
                        functionSetList[j].lineStyle = DataSet.LINE;
                        // j % 11 + 1 cycles trap colors through indices 1 to 11, keeping index 0
                        // for the sum curve.
                        Color color = ColorSet.color[j % 11 + 1];
                        // Trap lines are thinner while the sum curve is shown, so the sum stands
                        // out.
                        if (showSumGraph)
                            functionSetList[j].linePen = new System.Drawing.Pen(color, 1);
                        else functionSetList[j].linePen = new System.Drawing.Pen(color, 2);

                        // 색칠
                        if (fillTrapIndex == -1 || fillTrapIndex == j) {
                            if (fillTrapIndex == -1) {
                                if (fillEachTrapGraph) functionSetList[j].fillBrush = new SolidBrush(System.Drawing.Color.FromArgb(25, color));
                            } else functionSetList[j].fillBrush = new SolidBrush(System.Drawing.Color.FromArgb(75, color));
                        }
                        xAxis.attachDataSet(functionSetList[j]);
                        yAxis.attachDataSet(functionSetList[j]);
                    }
                    // background radiation
                    for (int k1 = 0; k1 < numData; k1++) {
                        double timeVal = k1 * timeMax / numData;
                        double tempVal = this.tempData.getTemp(timeVal);
                        point[k1 * 2] = timeVal;
                        point[k1 * 2 + 1] = k * this.instrument.getRadVal(tempVal);
                    }
                    backgroundSet = g2D.loadDataSet(point, numData);
                    backgroundSet.lineStyle = DataSet.LINE;
                    backgroundSet.linePen = new Pen(Color.Red, 1);
                    // The background fill is dropped when a trap is selected, so it does not hide
                    // the highlighted trap.
                    if (fillTrapIndex == -1) backgroundSet.fillBrush = new SolidBrush(System.Drawing.Color.FromArgb(80, Color.Red));
                    xAxis.attachDataSet(backgroundSet);
                    yAxis.attachDataSet(backgroundSet);
                }
            }

            // 온도 그래프 출력
            if(this.showTempGraph) { 
                double[] points;
                DataSet tempDataSet;
                // Heating rate
                if (tempData.getHeatingMethod() == HeatingMethod.Linear) {
                    points = new double[] { 0, tempData.getTemp0(), tempData.getMeasureTime(),
                    tempData.getTemp0() + tempData.getBeta() * tempData.getMeasureTime() };
                    tempDataSet = g2D.loadDataSet(points, 2);
                } else {
                    // Other heating methods plot the stored PointD list as (time, temperature)
                    // pairs.
                    numData = tempData.getDataList().Count;
                    points = new double[2*numData];
                    for(int n=0;n<numData;n++) {
                        PointD pt = ((PointD)tempData.getDataList()[n]);
                        points[n * 2] = pt.X;
                        points[n*2+1] = pt.Y;
                    }
                    tempDataSet = g2D.loadDataSet(points, numData);
                }
                
                tempDataSet.lineStyle = DataSet.LINE;
                // Markers are shown on the temperature points only when the profile is editable,
                // which shows where points can be changed.
                if (tempData.getIsEditable()) {
                    tempDataSet.marker = 10;
                    tempDataSet.markerScale = 2.0;
                }
                tempDataSet.linePen = new Pen(System.Drawing.Color.Red, 2);
                xAxis.attachDataSet(tempDataSet);
                yAxisR.attachDataSet(tempDataSet);
            }

            // 그래프 출력 준비
            g2D.PrepareGraphicBuffer();
        }
    }
}
