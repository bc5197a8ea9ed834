using System;
using System.Linq;

namespace TLftn
{
    /// <summary>
    /// ソコルフスキー形グロー曲線用estimator
    /// </summary>
    public class TLglowGA2 : TLglow
    {
        /// <summary>
        /// 捕獲中心と再捕獲中心の密度比
        /// </summary>
        private double R;
        /// <summary>
        /// 再結合中心密度
        /// </summary>
        private double N;
        /// <summary>
        /// 使用率
        /// </summary>
        private double alpha;
        /// <summary>
        /// 定数
        /// </summary>
        private double q;
        /// <summary>
        /// estimator本体
        /// </summary>
        /// <param name="n0">伝導電子密度</param>
        /// <param name="E">活性化エネルギー</param>
        /// <param name="s">頻度因子</param>
        /// <param name="R">捕獲中心と再捕獲中心の密度比</param>
        /// <param name="N">再捕獲中心</param>
        /// <param name="alpha">使用率</param>
        /// <param name="tempData">温度</param>
        public TLglowGA2(double n0, double E, double s, double R, double N, 
            double alpha, TempData tempData)
        {
            setTemp(tempData);
            setParameters(n0, E, s);
            this.R = R;
            this.N = N;
            this.alpha = alpha;
            // q depends on both n0 and alpha. For example, with n0 = 100 and alpha = 0.5, q is
            // 100. alpha must be nonzero.
            q = n0 * (1 - alpha) / alpha;//定数

        }
        /// <summary>
        /// TLの配列を作る前のパラメータセット。状態が変更された場合はisChangedを立てる
        /// </summary>
        /// <param name="n0"></param>
        /// <param name="E"></param>
        /// <param name="s"></param>
        /// <param name="R"></param>
        /// <param name="N"></param>
        /// <param name="alpha"></param>
        public override void setParameters(double n0, double E, double s, double R, double N, double alpha)
        {
            setParameters(n0, E, s);
            setR(R);
            setN(N);
            setAlpha(alpha);
        }
        private void setR(double R)
        {
            if (this.R != R)
            {
                isChanged = true;
                this.R = R;
            }
        }
        private void setN(double N)
        {
            if (this.N != N)
            {
                isChanged = true;
                this.N = N;
            }
        }
        private void setAlpha(double alpha)
        {
            if (this.alpha != alpha)
            {
                isChanged = true;
                this.alpha = alpha;
            }
            // q follows both n0 and alpha, so it is recomputed on every call. setParameters calls
            // the base setter first, so a new n0 is already in place when this runs.
            q = n0 * (1 - alpha) / alpha;//定数
        }
        /// <summary>
        /// TLarraを作る（メインルーチン）
        /// </summary>
        protected override void remakeTLarray()
        {
            // There are numArray samples spanning calcTime, so the spacing is
            // calcTime/(numArray-1). For example, with calcTime 100 and numArray 101, dt is 1.
            double dt = calcTime / (numArray - 1);
            //t-n
            double[] nt = new double[numArray];
            nt[0] = n0;
            TLarray[0] = 0;
            //死に判定
            bool isDeath = false;
            //絶対に死ぬ
            if (gp(nt[0]) >= 0) isDeath = true;
            double f0 = 0;
            for (int i = 1; i < numArray; i++)
            {
                if (isDeath)
                {
                    nt[i] = 0;
                }
                else
                {
                    //間にタイムラグがあるから、間を計算しないとダメ
                    double t = dt * i;
                    double f = tempData.ft(s, E, t);
                    // The previous step's solution plus the change in f divided by the slope gives
                    // the Newton starting guess. f0 carries the last f, so only the increment
                    // since the previous sample is used.
                    nt[i] = nt[i - 1] + (f - f0) / gp(nt[i - 1]);
                    f0 = f;
                    //0は駄目
                    nt[i] = Math.Max(nt[i], 1E-7);
                    //ニュートン法で解く
                    int iter = 0;
                    double nd;
                    do
                    {
                        iter++;
                        nd = nt[i];
                        // Newton step on gn(n) = f: gp is the analytic derivative of gn, so each
                        // pass moves n toward the root. The loop stops after 16 passes or once
                        // successive values differ by 0.1% or less.
                        nt[i] = nd - (gn(nd) - f) / gp(nd);
                    } while (iter <= 15 && Math.Abs(nt[i] / nd - 1) > 0.001);
                    // Below one carrier the curve is treated as exhausted, and every later sample
                    // is pinned to zero.
                    if (nt[i] < 1) isDeath = true;
                }
                // The glow intensity is the rate of loss, -dn/dt, taken as a backward difference
                // over one step. Once the curve is dead this yields one final drop to zero and
                // then zeros.
                TLarray[i] = -(nt[i] - nt[i - 1]) / dt;
            }
            // Clearing the flag here means the curve is rebuilt only after a setter detects a
            // changed value.
            isChanged = false;
        }
        /// <summary>
        /// のなにがしかである
        /// </summary>
        /// <param name="nx"></param>
        /// <returns></returns>
        private double gn(double nx)
        {
            double result = 0;
            // The log terms are normalised by n0, so gn(n0) = 0. This matches f near zero at the
            // start of heating.
            result += -Math.Log(nx / n0) + R * Math.Log((nx + q) / (n0 + q));
            result += -R * N / n0 * Math.Log(TLmath.Ex(q / n0)) + R * N / nx * Math.Log(TLmath.Ex(q / nx));
            return result;
        }
        /// <summary>
        /// のなにがしかをnxで微分しました
        /// </summary>
        /// <param name="nx"></param>
        /// <returns></returns>
        private double gp(double nx)
        {
            // When gp is non-negative at n0, the starting check marks the curve dead at once.
            return -(nx + q + R * (N - nx)) / (nx * (nx + q));
        }
    }

    /// <summary>
    /// MOKモデル(McKeever model)
    /// に基づくglow。Literature review 2010.12.29-01参照。
    /// </summary>
    public class TLglowMOK : TLglow
    {
        /// <summary>
        /// 感度パラメータ
        /// </summary>
        private double alpha;
        /// <summary>
        /// 定数
        /// </summary>
        private double q;
        /// <summary>
        /// estimator本体
        /// </summary>
        /// <param name="n0">伝導電子密度</param>
        /// <param name="E">活性化エネルギー</param>
        /// <param name="s">頻度因子</param>
        /// <param name="alpha">使用率</param>
        /// <param name="tempData">温度</param>
        public TLglowMOK(double n0, double E, double s, double alpha, TempData tempData)
        {
            setTemp(tempData);
            setParameters(n0, E, s);
            this.alpha = alpha;
            q = n0 * (1 - alpha) / alpha;//定数
        }
        /// <summary>
        /// TLの配列を作る前のパラメータセット。状態が変更された場合はisChangedを立てる
        /// </summary>
        /// <param name="n0"></param>
        /// <param name="E"></param>
        /// <param name="s"></param>
        /// <param name="alpha"></param>
        public override void setParameters(double n0, double E, double s, double alpha)
        {
            setParameters(n0, E, s);
            setAlpha(alpha);
        }

        private void setAlpha(double alpha)
        {
            if (this.alpha != alpha)
            {
                isChanged = true;
                this.alpha = alpha;
                // As in the constructor, q = n0(1-alpha)/alpha, using the n0 just set by
                // setParameters.
                q = n0 * (1 - alpha) / alpha;//定数
            }
        }
        /// <summary>
        /// TLarraを作る（メインルーチン）
        /// </summary>
        protected override void remakeTLarray()
        {
            double dt = calcTime / (numArray - 1);
            for (int i = 0; i < numArray; i++)
            {
                double t = dt * i;
                double temp = tempData.getTemp(t);
                double kt = TLmath.Boltzman(E, temp);
                double f = tempData.ft(s, E, t);
                double fe = Math.Exp(f);
                double feq = fe - alpha;
                // Closed form with no time stepping. Intensity is proportional to
                // exp(f)/(exp(f)-alpha)^2, which is finite only while exp(f) differs from alpha.
                TLarray[i] = n0 * (1 - alpha) * s * kt * fe / (feq * feq);
            }
            isChanged = false;
        }
    }
}
